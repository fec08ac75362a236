/*
 * Four in-app package panels and an inquiry form, each a MonoBehaviour driven by MenuManager and
 * filled from DataBase.Instance.shop_inappList entries whose itemlist strings are split on '|',
 * '_', '-' and '#'. The panels that need server state (Package_Levelup, Package_Month) first move
 * themselves 3000 units up, yield on a GetMyPack coroutine that posts the uid through
 * BackGround.StartWWW and sets fields in its callback, then read those fields to build the view
 * and move back to zero. Package_BanJjack instead runs a once-per-second countdown against
 * DataBase.Instance.serverTime. Closing plays a sound, tells menuMng through ClosePopupWorldCheck,
 * and hides or destroys the panel, and OnDisable stops any running coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;


/// <summary>
/// Shows the "star" package as a row of item tiles and a countdown to a saved end time; StartInit
/// must run before Init because Init uses menuMng.
/// </summary>
public class Package_BanJjack : MonoBehaviour
{
	public MenuManager menuMng;
	public Transform itemroot_trans;
	public UIScrollView itemroot_view;
	public UILabel label_shoptitle;
	public UILabel label_time;
	public UILabel label_price;
	GameObject prefab_pack;
	/// <summary>
	/// Parsed in Init from the "banjjack_endtime" save entry and compared each tick with the server
	/// time.
	/// </summary>
	System.DateTime endtime;
	int hour;
	int min;
	int sec;
	int totalSec;

	/// <summary>
	/// Each '|' entry of itemlist is "type_count"; for "cash_100|rune5_3" two tiles are made at x=0
	/// and x=130, labelled "x100" and "x3".
	/// </summary>
	public void StartInit(MenuManager _menuMng)
	{
		menuMng = _menuMng;
		prefab_pack = Resources.Load("UI/shop_pack_banjjack") as GameObject;
		label_shoptitle.text = DataBase.Instance.shop_inappList["star"].title;
		label_price.text = DataBase.Instance.shop_inappList["star"].price+" "+Language.Instance.GetText(166);

		string[] _item = DataBase.Instance.shop_inappList["star"].itemlist.Split('|');

		for(int i = 0; i < _item.Length; i++)
		{
			// Empty entries, such as the one after a trailing '|', get no tile, but i still
			// advances, so the following tiles keep their 130-unit slots.
			if(CommonValue.isStringNull(_item[i]))
				continue;

			GameObject pPack = Instantiate(prefab_pack) as GameObject;
			pPack.transform.parent = itemroot_trans;
			pPack.transform.localPosition = new Vector3(130 * i, 0, 0);
			pPack.transform.localScale = Vector3.one;

			// Every non-empty entry needs a '_', since _item_data[1] is read in every case.
			string[] _item_data = _item[i].Split('_');

			// The tile is created before this switch, so an unrecognised type keeps the prefab's
			// default label and sprite.
			switch(_item_data[0])
			{
				case "cash":
					
					pPack.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(406);
					pPack.transform.Find("label_much").GetComponent<UILabel>().text = "x"+_item_data[1].ToString();
					pPack.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_cash";
					pPack.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
				break;

				case "rune5":
					
					// '#' in the localized text marks where the name wraps onto a new line.
					pPack.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(686).Replace("#","\n");
					pPack.transform.Find("label_name").GetComponent<UILabel>().MakePixelPerfect();
					pPack.transform.Find("label_much").GetComponent<UILabel>().text = "x"+_item_data[1].ToString();
					pPack.transform.Find("img").GetComponent<UISprite>().spriteName = "rune_rand";
					pPack.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
					pPack.transform.Find("img").transform.localScale = Vector3.one * 0.6f;
				break;

				case "rune6":
					
					pPack.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(690).Replace("#","\n");
					pPack.transform.Find("label_name").GetComponent<UILabel>().MakePixelPerfect();
					pPack.transform.Find("label_much").GetComponent<UILabel>().text = "x"+_item_data[1].ToString();
					pPack.transform.Find("img").GetComponent<UISprite>().spriteName = "rune_rand6";
					pPack.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
					pPack.transform.Find("img").transform.localScale = Vector3.one * 0.6f;
				break;

				case "socketsuccess":
					
					pPack.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(265).Replace("#","\n");
					pPack.transform.Find("label_name").GetComponent<UILabel>().MakePixelPerfect();
					pPack.transform.Find("label_much").GetComponent<UILabel>().text = "x"+_item_data[1].ToString();

					// Persian uses its own sprite variant for this item.
					if(DataBase.Instance.selectLanguage == TYPE_LANGUAGE.PERSIA)
						pPack.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_socketsuccess_iran";
					else
						pPack.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_socketsuccess";

					pPack.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
					pPack.transform.Find("img").localScale = Vector3.one * 0.7f;
				break;

				case "runeoptionchange":
					
					pPack.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(266).Replace("#","\n");
					pPack.transform.Find("label_name").GetComponent<UILabel>().MakePixelPerfect();
					pPack.transform.Find("label_much").GetComponent<UILabel>().text = "x"+_item_data[1].ToString();

					if(DataBase.Instance.selectLanguage == TYPE_LANGUAGE.PERSIA)
						pPack.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_runeoptionchange_iran";
					else
						pPack.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_runeoptionchange";

					pPack.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
					pPack.transform.Find("img").localScale = Vector3.one * 0.7f;
				break;

				// Substring(6) drops the six-letter "potion" prefix, so "potionexp" looks up
				// shop_potionList["exp"] and the sprite "potion_exp_big".
				case "potionattack":
				case "potionspeed":
				case "potionshield":
				case "potionaddspeed":
				case "potionrich":
				case "potionexp":
					
					pPack.transform.Find("label_name").GetComponent<UILabel>().text = DataBase.Instance.shop_potionList[_item_data[0].Substring(6)].title;
					pPack.transform.Find("label_much").GetComponent<UILabel>().text = "x"+_item_data[1].ToString();
					pPack.transform.Find("img").GetComponent<UISprite>().spriteName = "potion_"+_item_data[0].Substring(6)+"_big";
					pPack.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
					pPack.transform.Find("img").transform.localScale = Vector3.one * 0.8f;
				break;
			}
		}
		
		// Called once, after all tiles are parented, so the scroll view resets with the full row
		// present.
		itemroot_view.InvokeReset();
		
		transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// DateTime.Parse throws if the saved end time is missing or unparsable; the countdown is
	/// started by name and OnDisable stops it, so each reopening must call Init again.
	/// </summary>
	public void Init()
	{
		menuMng.worldCol.SetActive(false);

		endtime = System.DateTime.Parse(SaveLoadManager.Instance.GetSaveData("banjjack_endtime"));

		StartCoroutine("TimeCheck");
	}

	/// <summary>
	/// Confirmation goes through a popup that calls "ClickBuyPackage" on this object by name, so
	/// that method name must stay as it is.
	/// </summary>
	void BuyPackage()
	{
		AudioManager.Instance.Play(8);

		menuMng.OpenPopupWindow(Language.Instance.GetText(207), gameObject, "ClickBuyPackage");
	}

	void ClickBuyPackage()
	{
		RealBuyPackage();
	}

	/// <summary>
	/// The purchase request is sent only on the two store platforms checked here; elsewhere the
	/// popup just closes with a sound.
	/// </summary>
	void RealBuyPackage()
	{
		menuMng.ClosePopupWindow();

		AudioManager.Instance.Play(9);

		if (DataBase.Instance.selectPlatform == TYPE_PLATFORM.GOOGLE || DataBase.Instance.selectPlatform == TYPE_PLATFORM.APPLE) {
			VelrotixIap.Instance.BuyProduct(DataBase.Instance.shop_inappList["star"].productid);
		}
	}

	/// <summary>
	/// Runs once per second. Example: 3725 seconds left gives hour 1, min 2, sec 5, shown as
	/// "01:02:05"; with under an hour only "mm:ss" is shown.
	/// </summary>
	IEnumerator TimeCheck()
	{
		while(true)
		{
			// Once server time passes the end time, the panel shows the expiry message, stops this
			// loop and hides itself; the rest of this pass still runs and shows zero.
			if(System.DateTime.Compare(DataBase.Instance.serverTime,endtime) > 0)
			{
				menuMng.OpenPopupWindow(Language.Instance.GetText(435));
				StopAllCoroutines();
				menuMng.CloseBigPanel(gameObject);
				gameObject.SetActive(false);
			}

			totalSec = (int)(endtime - DataBase.Instance.serverTime).TotalSeconds;
			
			// Clamped so the label never shows negative values.
			if(totalSec < 0)
				totalSec = 0;

			hour = Mathf.FloorToInt(totalSec / 3600);
			min = Mathf.FloorToInt((totalSec % 3600) / 60);
			sec = Mathf.FloorToInt((totalSec % 60));

			if(hour == 0)
				label_time.text = Language.Instance.GetText(420)+" "+string.Format("{0:00}:{1:00}",min,sec);
			else
				label_time.text = Language.Instance.GetText(420)+" "+string.Format("{0:00}:{1:00}:{2:00}",hour,min,sec);

			yield return new WaitForSeconds(1);
		}
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}

	public void ClosePackInfo()
	{
		AudioManager.Instance.Play(72);
		menuMng.ClosePopupWorldCheck(gameObject);
		gameObject.SetActive(false);
	}
}
/// <summary>
/// Shows the titles of the four character products and sends the player to the shop pack when
/// buying.
/// </summary>
public class Package_Character : MonoBehaviour
{
	public MenuManager menuMng;
	public Transform itemroot_trans;
	public UIScrollView itemroot_view;
	public UILabel label_shoptitle;
	public UILabel label_hark;
	public UILabel label_frank;
	public UILabel label_drain;
	public UILabel label_miho;

	public void StartInit(MenuManager _menuMng)
	{
		menuMng = _menuMng;

		label_shoptitle.text = Language.Instance.GetText(852);

		// Spaces become line breaks so each title wraps one word per line.
		label_hark.text = DataBase.Instance.shop_inappList["hark"].title.Replace(" ","\n");
		label_frank.text = DataBase.Instance.shop_inappList["frank"].title.Replace(" ","\n");
		label_miho.text = DataBase.Instance.shop_inappList["miho"].title.Replace(" ","\n");
		label_drain.text = DataBase.Instance.shop_inappList["drain"].title.Replace(" ","\n");
		
		transform.localPosition = Vector3.zero;
	}

	public void Init()
	{
	}

	/// <summary>
	/// Opens the shop pack first, then closes this panel.
	/// </summary>
	void BuyPackage()
	{
		AudioManager.Instance.Play(8);
		menuMng.OpenShopPack();
		ClosePackInfo();
	}

	public void ClosePackInfo()
	{
		AudioManager.Instance.Play(72);
		menuMng.ClosePopupWorldCheck(gameObject);
		gameObject.SetActive(false);
	}
}
/// <summary>
/// Shows nine level-reward tiers and their claim buttons; Start caches each tier's widgets, Init
/// fetches ownership and claimed levels, and BringLevelPresent claims a tier and reruns Init.
/// </summary>
public class Package_Levelup : MonoBehaviour
{
	public MenuManager menuMng;
	public Transform transScroll;
	public UILabel label_shoptitle;

	public UIScrollView scrollview;
	
	UILabel[] label_title;
	UILabel[] label_count_gold;
	UILabel[] label_count_food;
	UILabel[] label_count_cash;

	UISprite[] btn_complete;
	UILabel[] label_btn;

	bool isHavePack;

	List<int> myLevelPackList = new List<int>();

	/// <summary>
	/// Tier index i matches the scroll child named levels[i] (for example "10") and the i-th
	/// itemlist entry.
	/// </summary>
	int[] levels = new int[]{1,5,10,15,20,25,30,35,40};

	void Start()
	{
		label_shoptitle.text = DataBase.Instance.shop_inappList["levelup"].title;

		label_title = new UILabel[levels.Length];
		label_count_gold = new UILabel[levels.Length];
		label_count_food = new UILabel[levels.Length];
		label_count_cash = new UILabel[levels.Length];
		label_btn =  new UILabel[levels.Length];
		btn_complete =  new UISprite[levels.Length];

		for(int i = 0; i < levels.Length; i++)
		{
			// A level with no matching child leaves its array slots null, and the later loops read
			// every slot.
			Transform trs = transScroll.Find(levels[i].ToString());
			
			if(trs != null)
			{
				label_title[i] = trs.transform.Find("label_name").GetComponent<UILabel>();
				label_count_gold[i] = trs.transform.Find("label_gold").GetComponent<UILabel>();
				label_count_gold[i].text = "x0";
				label_count_food[i] = trs.transform.Find("label_food").GetComponent<UILabel>();
				label_count_food[i].text = "x0";
				label_count_cash[i] = trs.transform.Find("label_cash").GetComponent<UILabel>();
				label_count_cash[i].text = "x0";

				btn_complete[i] = trs.transform.Find("button").GetComponent<UISprite>();

				label_btn[i] = btn_complete[i].transform.Find("label_btn").GetComponent<UILabel>();
			}
		}

		// Each entry is "<prefix>-reward#reward", e.g. "xx10-cash_50#gold_1000" gives a title with
		// "10" in place of "X", cash "x50" and gold "x1000"; untouched counts stay "x0".
		string[] _item = DataBase.Instance.shop_inappList["levelup"].itemlist.Split('|');

		for(int i = 0;i < _item.Length;i++)
		{
			if(_item[i] != string.Empty && _item[i] != null)
			{
				// Substring(2) drops the first two characters before '-', leaving the level
				// number.
				label_title[i].text = Language.Instance.GetText(638).Replace("X",_item[i].Split('-')[0].Substring(2));

				string[] amount = _item[i].Split('-')[1].Split('#');

				for(int j = 0; j < amount.Length;j++)
				{
					switch(amount[j].Split('_')[0])
					{
					case "cash":
						label_count_cash[i].text = "x"+amount[j].Split('_')[1].ToString();
					break;
					case "gold":
						label_count_gold[i].text = "x"+amount[j].Split('_')[1].ToString();
					break;
					case "food":
						label_count_food[i].text = "x"+amount[j].Split('_')[1].ToString();
					break;
					}
				}
			}
		}
		// Start runs only on first activation and ends hidden, so the panel is shown later through
		// Init.
		transform.localPosition = Vector3.zero;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Kept off-screen until the server reply arrives. Tiers above the player's level show "not
	/// yet" and are disabled, claimed tiers show "bring ok" and are disabled, and the rest are
	/// enabled as "ready".
	/// </summary>
	public IEnumerator Init()
	{
		menuMng.worldCol.SetActive(true);
		transform.localPosition = new Vector3(0,3000,0);

		yield return StartCoroutine("GetMyPack");

		if(isHavePack)
		{
			for(int i=0; i < btn_complete.Length;i++)
			{
				if(SaveLoadManager.Instance.GetPlayerLevel() < levels[i])
				{
					btn_complete[i].spriteName = "inapp_btn_levelup_notyet";
					btn_complete[i].GetComponent<BoxCollider>().enabled = false;
					label_btn[i].text = Language.Instance.GetText(577);
				}
				else
				{
					if(myLevelPackList.Contains(levels[i]))
					{
						btn_complete[i].spriteName = "inapp_btn_levelup_bringok";
						btn_complete[i].GetComponent<BoxCollider>().enabled = false;
						label_btn[i].text = Language.Instance.GetText(649);
					}
					else
					{
						btn_complete[i].spriteName = "inapp_btn_levelup_ready";
						btn_complete[i].GetComponent<BoxCollider>().enabled = true;
						label_btn[i].text = Language.Instance.GetText(176);
					}
				}
			}
			transform.localPosition = Vector3.zero;
		}
		else
		{
			// Without the package, the popup offers "OpenShopPack" on the menu object and this
			// panel hides.
			menuMng.OpenPopupWindow(Language.Instance.GetText(650),Language.Instance.GetText(651),menuMng.gameObject,"OpenShopPack");
			gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// The reply is "flag|levels", e.g. "1|5_10" sets isHavePack true and the list to {5, 10}; a
	/// flag of "0" sets it false. On "error" or a network error isHavePack keeps its previous
	/// value, false before any success.
	/// </summary>
	IEnumerator GetMyPack()
	{
		WWWForm form = new WWWForm();
		form.AddField("uid",DataBase.Instance.uid);

		BackGround.ServerCallback sv = delegate(bool iserror,string wwwtext) {
			
			if(!iserror)
			{
				if(wwwtext == "error")
				{
					BackGround.Instance.OpenErrorPopup("GETMYLEVELUPPACK",0);
				}
				else
				{
					// Cleared first so rerunning Init after a claim does not duplicate levels.
					myLevelPackList.Clear();

					string[] _value = wwwtext.Split('|');

					if(_value[0] == "0")
					{
						isHavePack = false;
					}
					else
					{
						isHavePack = true;
					}

					if(_value.Length > 1)
					{
						if(_value[1] != string.Empty && _value[1] != null)
						{
							string[] levelpackitem = _value[1].Split('_');

							for(int i = 0; i < levelpackitem.Length; i++)
							{
								if(levelpackitem[i] != null && levelpackitem[i] != string.Empty)
									myLevelPackList.Add(int.Parse(levelpackitem[i]));
								
							}
						}
					}
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("GETMYLEVELUPPACK",1);
			}
		};

		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form,"SHOP/getMyLevelPackage.php","event_getmylevelpack",sv));
	}

	/// <summary>
	/// g is the pressed button; its parent's name is the level number sent as clicklevel. Replies
	/// other than the four known codes count as success, which shows a popup and reruns Init to
	/// refresh every button.
	/// </summary>
	IEnumerator BringLevelPresent(GameObject g)
	{
		WWWForm form = new WWWForm();
		form.AddField("uid",DataBase.Instance.uid);
		form.AddField("clicklevel",g.transform.parent.name);
		
		BackGround.ServerCallback sv = delegate(bool iserror,string wwwtext) {
			
			if(!iserror)
			{
				if(wwwtext == "error")
				{
					BackGround.Instance.OpenErrorPopup("BRINGLEVELKPRESENT",0);
				}
				else if(wwwtext == "noitem")
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(700));
				}
				else if(wwwtext == "already")
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(304));
				}
				else if(wwwtext == "nolevel")
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(715));
				}
				else
				{
					menuMng.OpenPopupInvoke(Language.Instance.GetText(442),false);
					StartCoroutine("Init");
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("BRINGLEVELKPRESENT",1);
			}
		};
		
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form,"SHOP/bringMyLevelupPresent.php","event_bringmyleveluppresent",sv));
	}
	
	void OnDisable()
	{
		StopAllCoroutines();
	}

	public void ClosePackInfo()
	{
		AudioManager.Instance.Play(72);
		menuMng.ClosePopupWorldCheck(gameObject);
		gameObject.SetActive(false);
	}
}

/// <summary>
/// Shows a 28-day monthly pass, marking which days can be claimed and which were claimed, from a
/// day list saved by GetMyPack.
/// </summary>
public class Package_Month : MonoBehaviour
{
	public MenuManager menuMng;
	public GameObject listroot;
	public UILabel label_shoptitle;
	public UILabel label_cash;
	public UILabel label_darksoul;

	bool isHavePack;
	/// <summary>
	/// listroot must have children "day1" to "day28".
	/// </summary>
	int MAX_DAY = 28;

	public void StartInit(MenuManager _menuMng)
	{
		menuMng = _menuMng;
		menuMng.worldCol.SetActive(false);

		label_shoptitle.text = DataBase.Instance.shop_inappList["monthcash"].title;
		
		string[] _v = DataBase.Instance.shop_inappList["monthcash"].itemlist.Split('|');
		// Only the first two itemlist entries are read, taking the amount after '_' in each.
		label_cash.text = _v[0].Split('_')[1];
		label_darksoul.text = _v[1].Split('_')[1];

		transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Whether the pack is owned is decided from the saved "monthcash" string read after GetMyPack,
	/// not from isHavePack.
	/// </summary>
	public IEnumerator Init()
	{
		menuMng.worldCol.SetActive(true);
		transform.localPosition = new Vector3(0,3000,0);

		yield return StartCoroutine("GetMyPack");

		string _monthtext = SaveLoadManager.Instance.GetSaveData("monthcash");

		if(CommonValue.isStringNull(_monthtext))
		{
			menuMng.OpenPopupWindow(Language.Instance.GetText(650),Language.Instance.GetText(651),menuMng.gameObject,"OpenShopPack");
			gameObject.SetActive(false);
		}
		else
		{
			//받을수있는날
			string[] _v = _monthtext.Split('|');
			// Ends as the last non-empty number, so "1|2|" gives 2; with no numbers it stays 1.
			int canbringday = 1;

			for(int i = 0; i < _v.Length; i++)
			{
				if(CommonValue.isStringNull(_v[i]))
					continue;

				canbringday = int.Parse(_v[i]);
			}

			// The leading '|' brackets day numbers so a match needs bars on both sides: "|1|2|"
			// matches "|2|" for day 2, while "|12|" would match neither day 1 nor day 2.
			_monthtext = "|"+_monthtext;
			GameObject g;

			for(int i = 0; i < MAX_DAY; i++)
			{
				g = listroot.transform.Find("day"+(i+1)).gameObject;
				g.transform.Find("label_day").GetComponent<UILabel>().text = Language.Instance.GetText(610).Replace("X",(i+1).ToString());
				
				//받을수있는 상태
				if(i+1 <= canbringday)
				{
					g.transform.Find("dayon").gameObject.SetActive(true);
					if(_monthtext.Contains("|"+(i+1)+"|"))
						g.transform.Find("dayon").GetComponent<UISprite>().spriteName = "inapp_month_bring_ok";
					else
						g.transform.Find("dayon").GetComponent<UISprite>().spriteName = "inapp_month_bring_no";
				}
				else
				{
					g.transform.Find("dayon").gameObject.SetActive(false);
				}
			}
			
			transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// The reply is "flag#data"; a non-zero flag stores data under "monthcash" for Init to read.
	/// </summary>
	IEnumerator GetMyPack()
	{
		WWWForm form = new WWWForm();
		form.AddField("uid",DataBase.Instance.uid);

		BackGround.ServerCallback sv = delegate(bool iserror,string wwwtext) {
			
			if(!iserror)
			{
				if(wwwtext == "error")
				{
					BackGround.Instance.OpenErrorPopup("GETMYMONTHPACK",0);
				}
				else
				{
					string[] _value = wwwtext.Split('#');

					if(_value[0] == "0")
					{
						isHavePack = false;
					}
					else
					{
						isHavePack = true;
						SaveLoadManager.Instance.SetSaveData("monthcash",_value[1]);
					}
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("GETMYMONTHPACK",1);
			}
		};

		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form,"SHOP/getMyMonthPackage.php","event_getmymonthpack",sv));
	}
	
	void OnDisable()
	{
		StopAllCoroutines();
	}

	/// <summary>
	/// This panel is destroyed, not hidden, so a later opening needs a new instance.
	/// </summary>
	public void ClosePackInfo()
	{
		AudioManager.Instance.Play(72);
		menuMng.ClosePopupWorldCheck(gameObject);
		Destroy(gameObject);
	}
}

/// <summary>
/// Inquiry form with a three-option category dropdown; SendQA posts the chosen category and text.
/// </summary>
public class QnA : MonoBehaviour
{
	public MenuManager menuMng;
	public GameObject[] combobox;
	public UILabel[] combolabel;
	public UILabel titleComboLabel;
	public UIInput label_info;

	bool isComboOpen;
	int combostate;
	/// <summary>
	/// Built when the component is created, so Language.Instance must already exist then.
	/// </summary>
	string[] comboLabelList = new string[]{Language.Instance.GetText(428),Language.Instance.GetText(429),Language.Instance.GetText(430)};

	/// <summary>
	/// combolabel and combobox must be the same length and at most three long, since each index
	/// reads comboLabelList and the other array.
	/// </summary>
	public void Init()
	{
		combostate = 0;
		titleComboLabel.text = comboLabelList[combostate];

		for(int i = 0 ; i < combolabel.Length;i++)
		{
			combolabel[i].text = comboLabelList[i];
			combobox[i].SetActive(false);
			combolabel[i].enabled = false;
		}

		label_info.value = string.Empty;

		isComboOpen = false;

		menuMng.worldCol.SetActive(true);
	}

	/// <summary>
	/// "title" toggles the list open or closed, "bot0" to "bot2" pick a category and close it; any
	/// other name only refreshes the title.
	/// </summary>
	void ClickCombobox(GameObject g)
	{
		AudioManager.Instance.Play(9);

		switch(g.name)
		{
			case "title":

				if(!isComboOpen)
				{
					for(int i =0; i < combobox.Length; i++)
					{
						combobox[i].SetActive(true);
						combolabel[i].enabled = true;
					}
					isComboOpen = true;
				}
				else
				{
					for(int i =0; i < combobox.Length; i++)
					{
						combobox[i].SetActive(false);
						combolabel[i].enabled = false;
					}
					isComboOpen = false;
				}
				break;

			case "bot0":
				combostate = 0;
				for(int i =0; i < combobox.Length; i++)
				{
					combobox[i].SetActive(false);
					combolabel[i].enabled = false;
				}
				isComboOpen = false;
			break;

			case "bot1":
				combostate = 1;
				for(int i =0; i < combobox.Length; i++)
				{
					combobox[i].SetActive(false);
					combolabel[i].enabled = false;
				}
				isComboOpen = false;
			break;

			case "bot2":
				combostate = 2;
				for(int i =0; i < combobox.Length; i++)
				{
					combobox[i].SetActive(false);
					combolabel[i].enabled = false;
				}
				isComboOpen = false;
			break;
		}

		titleComboLabel.text = comboLabelList[combostate];
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}

	/// <summary>
	/// Only a successful non-"error" reply gives feedback and closes the form; otherwise the form
	/// stays open with its text.
	/// </summary>
	IEnumerator SendQA()
	{
		WWWForm form = new WWWForm();
		form.AddField("id",DataBase.Instance.id);
		form.AddField("qatype",combostate);
		form.AddField("info",label_info.value);
		
		BackGround.ServerCallback sv = delegate(bool iserror,string wwwtext) {
			
			if(!iserror)
			{
				if(wwwtext == "error")
				{
				}
				else
				{
					menuMng.OpenPopupWindow(Language.Instance.GetText(432));
					Close();
				}
			}
			else
			{
			}
		};
		
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form,"BBS/sendQA.php","sendqa",sv));
	}

	/// <summary>
	/// Also stops SendQA if it is still waiting.
	/// </summary>
	public void Close()
	{
		AudioManager.Instance.Play(72);
		StopAllCoroutines();
		menuMng.ClosePopupWorldCheck(gameObject);
		gameObject.SetActive(false);
	}
}
