/*
 * Builds and drives a weekly daily-stage popup. StartInit must run first: it loads prefabs, reads
 * today's weekday index from save data and creates one hidden left-hand entry per day and deon
 * pair, each with a row of reward icons. Init or Init(str, value) then fetches the player's
 * progress for today's deons from the server and calls Init2. Init2 selects a day tab, which shows
 * that day's entries through DayChange. Selecting an entry rebuilds the right-hand stage list
 * through RightChange, and a start button leads to GameStart. The shared fields state, realstate,
 * beforeSelect and beforeRight link these steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

public class DailyStage : MonoBehaviour
{
	public MenuManager menuMng;
	public GameObject root_left, root_right;
	/// <summary>
	/// Day indices match the positions in weekstr and the values held in state and realstate.
	/// </summary>
	public const int SUNDAY = 0x0, MONDAY =1, TUESDAY=2, WEDNESDAY=3, THURSDAY=4, FRIDAY=5, SATURDAY=6;

	public UIScrollBar leftScrollbar;
	/// <summary>
	/// Scratch set of distinct reward keys for one left entry, cleared per entry. Every value added
	/// is 0, so CreateReward hides the count labels for these icons.
	/// </summary>
	private Dictionary<string, int> itemNameList = new Dictionary<string, int>();
	private string[] weekstr = { "sunday", "monday", "tuesday", "wednesday", "thursday", "friday", "saturday" };
	public UISprite[] inmenu, outmenu;
	/// <summary>
	/// Server progress keyed as "&lt;deon&gt;_stage", each value an integer string giving the
	/// number of cleared stages. It is filled by GetDailyData.
	/// </summary>
	public Dictionary<string, string> dailydata = new Dictionary<string, string>();
	public UILabel loadinglabel;
	public UILabel label_dailycount, label_dailytime;
	/// <summary>
	/// state is the day tab being viewed. realstate is today's day, read once in StartInit; only
	/// when the two match can stages be started.
	/// </summary>
	private int state;
	private int selecttema;
	private int selectstage;
	private GameObject prefab_left, prefab_right, prefab_reward;
	private GameObject g;
	private int day, deon, undeon;
	private string str;
	private string todaylist;
	private string stagestr;
	private string[] tempstr;
	private UIScrollView root_left_view;
	private int rewardIndex;
	private GameObject tempObj;
	private UIDragScrollView tempView;
	private bool isFirst;
	private int realstate;
	/// <summary>
	/// The left entry's background sprite that is currently highlighted, reset to "back_daily"
	/// before another one is highlighted.
	/// </summary>
	private UISprite beforeSelect;
	private Transform realParent;
	private string[] temparr;
	private int maxundeon;
	/// <summary>
	/// Key of the last right panel built, so RightChange skips rebuilding the same panel.
	/// </summary>
	private string beforeRight;
	private Transform tempTrans;
	private int cashcount;
	
	public void StartInit(MenuManager _mng)
	{
		menuMng = _mng;
		prefab_left = Resources.Load<GameObject>("UI/daily_left");
		prefab_right = Resources.Load<GameObject>("UI/daily_right");
		prefab_reward = Resources.Load<GameObject>("UI/dailyinfo_reward");
		root_left_view = root_left.GetComponent<UIScrollView>();

		state = int.Parse(SaveLoadManager.Instance.GetSaveData("weekend"));
		realstate = state;
		// Per-day counter of entries created so far, used to stack each day's entries 205 units
		// apart, independently of other days.
		int[] dayincount = new int[8];
		for(int i=0; i<8; i++)
		{
			dayincount[i] = 0;
		}
		todaylist = string.Empty;
		isFirst = false;
	
		for(int i=0; i<DataBase.Instance.weekStageList.Count; i++)
		{
			day = DataBase.Instance.weekStageList[i].day;
			deon = DataBase.Instance.weekStageList[i].deon;
			undeon = DataBase.Instance.weekStageList[i].deonmax;
			if(realstate == day)
			{
				todaylist+=deon+"|";
			}

			// The name lookup keeps a second list row with the same day and deon from creating a
			// duplicate entry.
			if(root_left.transform.Find(day+"_"+deon)==null)
			{
				g = GameObject.Instantiate(prefab_left) as GameObject;
				g.transform.parent = root_left.transform;
				g.transform.localPosition = new Vector3(0f, dayincount[day] * -205, 0f);
				g.transform.localScale = Vector3.one;

				g.GetComponent<UIButtonMessage>().target = this.gameObject;

				g.transform.Find("label_title").GetComponent<UILabel>().text = DataBase.Instance.weekStageNameList[deon.ToString ()].title;
				g.transform.Find("label_title").GetComponent<UILabel>().MakePixelPerfect();
				
				Transform scroll_reward = g.transform.Find("Scroll_item").Find("Grid");
				itemNameList.Clear();

				// Gathers reward keys from stages 1 to deonmax of this deon. A reward string's key
				// is the part before the first '_'. Fixed rewards equal to "x" are skipped, and
				// the first three entries of each of per60, per30 and per10 are always read.
				for(int j=1; j<=undeon; j++)
				{
					if(DataBase.Instance.weekStageInfo.ContainsKey(deon+"_"+j))
					{
						stagestr = deon+"_"+j;
						if(DataBase.Instance.weekStageInfo[stagestr].fix1!="x")
						{
							tempstr = DataBase.Instance.weekStageInfo[stagestr].fix1.Split('_');
							if(itemNameList.ContainsKey(tempstr[0]) == false)
							{
								itemNameList.Add(tempstr[0], 0);
							}
						}

						if(DataBase.Instance.weekStageInfo[stagestr].fix2!="x")
						{
							tempstr = DataBase.Instance.weekStageInfo[stagestr].fix2.Split('_');
							if(itemNameList.ContainsKey(tempstr[0]) == false)
							{
								itemNameList.Add(tempstr[0], 0);
							}
						}

						if(DataBase.Instance.weekStageInfo[stagestr].fix3!="x")
						{
							tempstr = DataBase.Instance.weekStageInfo[stagestr].fix3.Split('_');
							if(itemNameList.ContainsKey(tempstr[0]) == false)
							{
								itemNameList.Add(tempstr[0], 0);
							}
						}
						
						if(itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[stagestr].per60[0].Split('_')[0]) == false)
						{
							itemNameList.Add(DataBase.Instance.weekStageInfo[stagestr].per60[0].Split('_')[0], 0);
						}
						if(itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[stagestr].per60[1].Split('_')[0]) == false)
						{
							itemNameList.Add(DataBase.Instance.weekStageInfo[stagestr].per60[1].Split('_')[0], 0);
						}
						if(itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[stagestr].per60[2].Split('_')[0]) == false)
						{
							itemNameList.Add(DataBase.Instance.weekStageInfo[stagestr].per60[2].Split('_')[0], 0);
						}
						
						if(itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[stagestr].per30[0].Split('_')[0]) == false)
						{
							itemNameList.Add(DataBase.Instance.weekStageInfo[stagestr].per30[0].Split('_')[0], 0);
						}
						if(itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[stagestr].per30[1].Split('_')[0]) == false)
						{
							itemNameList.Add(DataBase.Instance.weekStageInfo[stagestr].per30[1].Split('_')[0], 0);
						}
						if(itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[stagestr].per30[2].Split('_')[0]) == false)
						{
							itemNameList.Add(DataBase.Instance.weekStageInfo[stagestr].per30[2].Split('_')[0], 0);
						}

						if(itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[stagestr].per10[0].Split('_')[0]) == false)
						{
							itemNameList.Add(DataBase.Instance.weekStageInfo[stagestr].per10[0].Split('_')[0], 0);
						}
						if(itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[stagestr].per10[1].Split('_')[0]) == false)
						{
							itemNameList.Add(DataBase.Instance.weekStageInfo[stagestr].per10[1].Split('_')[0], 0);
						}
						if(itemNameList.ContainsKey(DataBase.Instance.weekStageInfo[stagestr].per10[2].Split('_')[0]) == false)
						{
							itemNameList.Add(DataBase.Instance.weekStageInfo[stagestr].per10[2].Split('_')[0], 0);
						}

					}
				}
				
				// Reset so each entry's icons start at x = 0 and step left by 85.
				rewardIndex=0;
				
				foreach(KeyValuePair< string, int > pair in itemNameList )
				{
					CreateReward(pair.Key, pair.Value, scroll_reward);
				}
				
				scroll_reward.parent.GetComponent<UIScrollView>().InvokeReset();
				
				// The name day_deon is what DayChange, Init2 and RightChange later use to find
				// this entry.
				g.name = day+"_"+deon;
				g.SetActive(false);
				dayincount[day]++;
			}
		}

		// Lays out the seven day tabs 120 units apart. Persian places Friday at the left end, then
		// runs back to Sunday and puts Saturday last. Every other language places Monday first and
		// Sunday last.
		switch(DataBase.Instance.selectLanguage)
		{
		case TYPE_LANGUAGE.PERSIA:
			inmenu[5].transform.localPosition = new Vector3(192f, -138f, 0f);
			inmenu[4].transform.localPosition = new Vector3(312f, -138f, 0f);
			inmenu[3].transform.localPosition = new Vector3(432f, -138f, 0f);
			inmenu[2].transform.localPosition = new Vector3(552f, -138f, 0f);
			inmenu[1].transform.localPosition = new Vector3(672f, -138f, 0f);
			inmenu[0].transform.localPosition = new Vector3(792f, -138f, 0f);
			inmenu[6].transform.localPosition = new Vector3(912f, -138f, 0f);
			break;
		default:
			inmenu[1].transform.localPosition = new Vector3(192f, -138f, 0f);
			inmenu[2].transform.localPosition = new Vector3(312f, -138f, 0f);
			inmenu[3].transform.localPosition = new Vector3(432f, -138f, 0f);
			inmenu[4].transform.localPosition = new Vector3(552f, -138f, 0f);
			inmenu[5].transform.localPosition = new Vector3(672f, -138f, 0f);
			inmenu[6].transform.localPosition = new Vector3(792f, -138f, 0f);
			inmenu[0].transform.localPosition = new Vector3(912f, -138f, 0f);
			break;
		}

		this.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Refreshes the timer text and the "used / max" daily count once per second until coroutines
	/// are stopped by OnDisable or Close.
	/// </summary>
	IEnumerator UpdateTime()
	{
		while(true)
		{
			label_dailytime.text = menuMng.str_dailytime==string.Empty?string.Empty:menuMng.str_dailytime;
			label_dailytime.MakePixelPerfect();
			label_dailycount.text = int.Parse(SaveLoadManager.Instance.GetSaveData("daily_count")) + " / "+DataBase.Instance.gamedataList["count_dailybattle"];
			label_dailycount.MakePixelPerfect();
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Builds one reward icon for a left entry at rewardIndex * -85 and advances rewardIndex. The
	/// added drag component forwards drags to the left list, so dragging an icon scrolls the whole
	/// list.
	/// </summary>
	private void CreateReward(string itemname, int count, Transform scroll_reward)
	{
		tempObj = GameObject.Instantiate(prefab_reward) as GameObject;
		tempObj.name = itemname;
		tempObj.transform.parent = scroll_reward;
		tempObj.transform.localScale = scroll_reward.localScale;
		tempObj.transform.localPosition = new Vector3(rewardIndex * (-85), 0f, 0f);
		tempObj.GetComponent<UIButtonMessage>().target = this.gameObject;
		tempView = tempObj.AddComponent<UIDragScrollView>();
		tempView.scrollView = root_left_view;
		
		// Keys containing "r*|" get no sprite assigned and keep the prefab's image.
		if(itemname.Contains("r*|"))
		{
			
		}
		else if(itemname == "gold")
		{
			tempObj.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_gold";
			tempObj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
			tempObj.transform.Find("img").transform.localScale = Vector3.one * 0.8f;
		}
		else if(itemname == "food")
		{
			tempObj.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_food";
			tempObj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
			tempObj.transform.Find("img").transform.localScale = Vector3.one * 0.8f;
		}
		else
		{
			// Integer keys below 4 use a character piece sprite chosen through NAMELIST_CHAR; any
			// other key is used as the sprite name.
			int itemnum;
			if(int.TryParse(itemname, out itemnum) && itemnum<4)
			{
				tempObj.transform.Find("img").GetComponent<UISprite>().spriteName = "piece_"+Constants.NAMELIST_CHAR[itemnum];
			}
			else
			{
				tempObj.transform.Find("img").GetComponent<UISprite>().spriteName = itemname;
			}
			tempObj.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
			tempObj.transform.Find("img").transform.localScale = Vector3.one * 0.5f;
		}
		
		// A count of 0 hides both labels. Otherwise the count shows as, for example, "x 3".
		if(count==0)
		{
			tempObj.transform.Find("Label").gameObject.SetActive(false);
			tempObj.transform.Find("countlabel").gameObject.SetActive(false);
		}
		else
		{			
			tempObj.transform.Find("countlabel").GetComponent<UILabel>().text = "x "+count;
		}
		scroll_reward.parent.GetComponent<UIScrollView>().InvokeReset();
		
		rewardIndex++;
	}
	
	/// <summary>
	/// Entry point that also starts the UpdateTime clock. While isFirst is false, it registers the
	/// popup and waits for server data before building the view; otherwise it reuses dailydata and
	/// builds at once.
	/// </summary>
	public void Init()
	{
		menuMng.worldCol.SetActive(true);
		for(int i=0; i<inmenu.Length; i++)
		{
			inmenu[i].spriteName = "daily_menu_normal";
		}
		state = int.Parse(SaveLoadManager.Instance.GetSaveData("weekend"));
		
		loadinglabel.enabled = true;
		
		root_left.SetActive(false);	
		root_right.SetActive(false);

		StartCoroutine("UpdateTime");

		if(isFirst == false)
		{
			menuMng.AddPopup(this.gameObject);
			StartCoroutine(GetDailyData());
		}
		else
		{
			Init2();
		}
	}

	/// <summary>
	/// Same as Init, except that it does not start UpdateTime and it passes an entry name and
	/// scrollbar value, which Init2 uses to restore a previous selection and scroll position.
	/// </summary>
	public void Init(string str, float value)
	{
		menuMng.worldCol.SetActive(true);
		for(int i=0; i<inmenu.Length; i++)
		{
			inmenu[i].spriteName = "daily_menu_normal";
		}
		state = int.Parse(SaveLoadManager.Instance.GetSaveData("weekend"));

		loadinglabel.enabled = true;

		root_left.SetActive(false);	
		root_right.SetActive(false);

		if(isFirst == false)
		{
			menuMng.AddPopup(this.gameObject);
			StartCoroutine(GetDailyData(str, value));
		}
		else
		{
			Init2(str, value);
		}
	}

	/// <summary>
	/// ss is a left entry name (day_deon) to reselect, and value is the left scrollbar position.
	/// </summary>
	private void Init2(string ss="", float value=0f)
	{
		selecttema = 1;
		// outmenu is indexed with inmenu's length, so both arrays need the same size.
		for(int i=0; i<inmenu.Length; i++)
		{
			outmenu[i].enabled = false;
		}
		outmenu[state].enabled = true;
		
		root_left.SetActive(true);		
		root_right.SetActive(true);

		// Routing through ChangeMenu sets state and lets DayChange highlight the first entry of
		// the day. An explicit ss then replaces that selection.
		ChangeMenu("menu_"+state+"_"+weekstr[state]);
		if(ss!=string.Empty)
		{
			if(beforeSelect!=null)
			{
				beforeSelect.spriteName = "back_daily";
			}
			g = root_left.transform.Find(ss).gameObject;
			beforeSelect = g.transform.Find("Sprite").GetComponent<UISprite>();
			beforeSelect.spriteName = "back_daily_select";
			RightChange(ss);
		}
		leftScrollbar.ForceUpdate();
		leftScrollbar.value = 	value;
		// When a life is being continued, the saved daily tema and stage are started right away in
		// the form "tema_stage".
		if(CommonValue.Instance.GetContinueLife())
		{
			GameStart(SaveLoadManager.Instance.GetDailyTema()+"_"+SaveLoadManager.Instance.GetDailyStage());
		}
	}
	
	void OnDisable()
	{
		StopAllCoroutines();
	}
	
	/// <summary>
	/// Posts the uid, today's weekday and todaylist. The callback opens error popup 0 when the
	/// server answers the literal "error", and popup 1 on a transport error. On success it parses
	/// the JSON object into dailydata and builds the view through Init2.
	/// </summary>
	IEnumerator GetDailyData(string ss = "",float value=0f)
	{
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("nowweek", realstate);
		form.AddField("deonlist", todaylist);
		
		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext){
			if(iserror == false)
			{
				if(wwwtext == "error")
				{
					BackGround.Instance.OpenErrorPopup("GETDAILY",0);
				}
				else
				{
					dailydata = JsonConvert.DeserializeObject<Dictionary<string, string>>(wwwtext);
					loadinglabel.enabled = false;
					Init2(ss, value);
					isFirst = false;
				}
			}
			else
			{
				BackGround.Instance.OpenErrorPopup("GETDAILY",1);
			}
		};
		
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "DAILY/getDailyStage.php", "dailystage_getdailystage", sv, true));	
	}
	
	private void ChangeMenu(GameObject g)
	{
		ChangeMenu(g.name);
	}
	
	/// <summary>
	/// Maps a tab name such as "menu_3_wednesday" to state 3. An unknown name leaves state
	/// unchanged, and the day is still redrawn.
	/// </summary>
	private void ChangeMenu(string str)
	{
		AudioManager.Instance.Play(9);
		inmenu[state].spriteName = "daily_menu_normal";
		
		switch(str)
		{
		case "menu_0_sunday":
			state=0;
			break;
		case "menu_1_monday":
			state=1;
			break;
		case "menu_2_tuesday":
			state=2;
			break;
		case "menu_3_wednesday":
			state=3;
			break;
		case "menu_4_thursday":
			state=4;
			break;
		case "menu_5_friday":
			state=5;
			break;
		case "menu_6_saturday":
			state=6;
			break;
		}

		DayChange(true);
		inmenu[state].spriteName = "daily_menu_select";
	}

	/// <summary>
	/// Handles a click on a left entry, or on one of its reward icons. A name with no '_' is
	/// treated as an icon, and the entry is found three parents up (icon, Grid, Scroll_item). A
	/// name containing '_' is taken as the entry itself.
	/// </summary>
	public void RightChange(GameObject g)
	{
		if(beforeSelect!=null)
		{
			beforeSelect.spriteName = "back_daily";
		}

		if(g.name.Contains("_")==false)
		{
			realParent = g.transform.parent.parent.parent;
		}
		else
		{
			realParent = g.transform;
		}
		str = realParent.name;
		// When the resolved ancestor's name contains "stageinfo", the key is taken two levels
		// above it, and the highlight sprite is found under g's grandparent.
		if(str.Contains("stageinfo"))
		{
			str = realParent.parent.parent.name;
			beforeSelect = g.transform.parent.parent.Find("Sprite").GetComponent<UISprite>();
			beforeSelect.spriteName = "back_daily_select";
		}
		else
		{
			beforeSelect = realParent.transform.Find("Sprite").GetComponent<UISprite>();
			beforeSelect.spriteName = "back_daily_select";
		}
		
		RightChange(str);
	}
	
	/// <summary>
	/// Rebuilds the right panel for a "day_deon" key, with one row per stage from 1 to deonmax.
	/// </summary>
	public void RightChange(string str)
	{
		AudioManager.Instance.Play(8);
		if(beforeRight==str)
		{
			return;
		}
		beforeRight = str;
		temparr = str.Split('_');
		foreach(Transform child in root_right.transform)
		{
			Destroy(child.gameObject);
		}
		
		// If no list entry matches the key, maxundeon keeps its value from the previous call.
		for(int i=0; i<DataBase.Instance.weekStageList.Count; i++)
		{
			day = DataBase.Instance.weekStageList[i].day;
			deon = DataBase.Instance.weekStageList[i].deon;

			if(day.ToString()==temparr[0] && deon.ToString()==temparr[1])
			{
				maxundeon = DataBase.Instance.weekStageList[i].deonmax;
				break;
			}
		}

		for(int i=0; i<maxundeon; i++)
		{
			g = GameObject.Instantiate(prefab_right) as GameObject;
			g.name = deon+"_"+(i+1);
			g.transform.parent = root_right.transform;
			g.transform.localPosition = new Vector3(0f, i * (-110), 0f);
			g.transform.localScale = Vector3.one;
			g.transform.Find("btn_start").GetComponent<UIButtonMessage>().target = this.gameObject;
			// Stage names use the key "deon-stage" with a hyphen, while the row names use an
			// underscore.
			g.transform.Find("label_title").GetComponent<UILabel>().text = DataBase.Instance.weekStageNameList[deon+"-"+(i+1)].title;
			// The level text id is 378 + level - 1, so level 1 shows text 378 and level 3 shows
			// text 380.
			g.transform.Find("label_level").GetComponent<UILabel>().text = Language.Instance.GetText(378+DataBase.Instance.weekStageNameList[deon+"-"+(i+1)].level-1);
			g.transform.Find("label_title").GetComponent<UILabel>().MakePixelPerfect();
			g.transform.Find("label_level").GetComponent<UILabel>().MakePixelPerfect();

			// Days other than today show every row locked with no star, and dailydata is not read.
			if(state != realstate)
			{
				g.transform.Find("btn_start").GetComponent<UISprite>().spriteName = "ai_icon_revenge_off";
				g.transform.Find("btn_start").GetComponent<BoxCollider>().enabled = false;
				g.transform.Find("star0_on").gameObject.SetActive(false);
			}
			else
			{
				// Stage i+1 unlocks once i stages are cleared. For example, a value of "2" enables
				// stages 1 to 3 and stars stages 1 and 2. The key "<deon>_stage" must be present
				// in dailydata and hold an integer.
				if(i==0 || int.Parse(dailydata[deon+"_stage"])>=i)
				{
					g.transform.Find("btn_start").GetComponent<UISprite>().spriteName = "ai_icon_revenge";
					g.transform.Find("btn_start").GetComponent<BoxCollider>().enabled = true;
				}
				else
				{
					g.transform.Find("btn_start").GetComponent<UISprite>().spriteName = "ai_icon_revenge_off";
					g.transform.Find("btn_start").GetComponent<BoxCollider>().enabled = false;
				}

				if(int.Parse(dailydata[deon+"_stage"])<i+1)
				{
					g.transform.Find("star0_on").gameObject.SetActive(false);
				}
				else
				{
					g.transform.Find("star0_on").gameObject.SetActive(true);
				}
			}
		}
		
		root_right.GetComponent<UIScrollView>().InvokeReset();		
	}
	
	/// <summary>
	/// Shows only the entries whose day equals state. Non-today entries get text 330 on their
	/// label. The first matching entry is highlighted and opened on the right. If the day has no
	/// entries, the right panel is left as it was.
	/// </summary>
	private void DayChange(bool isReset)
	{
		AudioManager.Instance.Play(8);
		int cnt = 0;
		foreach(Transform child in root_left.transform)
		{
			child.gameObject.SetActive(false);
		}
		
		for(int i=0; i<DataBase.Instance.weekStageList.Count; i++)
		{
			day = DataBase.Instance.weekStageList[i].day;
			if(day!=state)
				continue;

			deon = DataBase.Instance.weekStageList[i].deon;
			tempTrans = root_left.transform.Find(day+"_"+deon);
			if(tempTrans!=null)
			{
				tempTrans.gameObject.SetActive(true);

				if(state != realstate)
				{
					tempTrans.Find("Label").GetComponent<UILabel>().text = Language.Instance.GetText(330);
				}
				else
				{
					tempTrans.Find("Label").GetComponent<UILabel>().text = string.Empty;
				}
				tempTrans.Find("Scroll_item").GetComponent<UIScrollView>().InvokeReset();
			}

			if(cnt==0)
			{
				if(beforeSelect!=null)
				{
					beforeSelect.spriteName = "back_daily";
				}
				beforeSelect = tempTrans.Find("Sprite").GetComponent<UISprite>();
				beforeSelect.spriteName = "back_daily_select";
				RightChange(day+"_"+deon);
			}
			cnt++;
		}
		
		// isReset snaps the left list back to its start position. FinishBuy passes false to keep
		// the current scroll position.
		if(isReset)
			root_left.GetComponent<UIScrollView>().InvokeReset();
	}

	private void CheckBuyCount()
	{
	}
	
	private void BuyCount()
	{
		AudioManager.Instance.Play(9);
		SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.BuyStage("daily", selecttema, cashcount, FinishBuy));
	}
	
	/// <summary>
	/// Closes the purchase popup and redraws the current day. RightChange returns early for an
	/// unchanged key, so the right panel is not rebuilt.
	/// </summary>
	private void FinishBuy()
	{
		menuMng.ClosePopupWindow(true);
		
		DayChange(false);
	}
	
	/// <summary>
	/// The start button's parent is a right row named "deon_stage", and that name is what GameStart
	/// parses.
	/// </summary>
	private void GameStart(GameObject g)
	{
		GameStart(g.transform.parent.name);
	}
	
	private void GameStart(string str)
	{
		AudioManager.Instance.Play(9);
		DataBase.Instance.selectstage = "daily";

		temparr = str.Split('_');
		selecttema = int.Parse(temparr[0]);
		selectstage = int.Parse(temparr[1]);
		// A continued run whose tema has no progress in dailydata is paused and shows message 72.
		if(CommonValue.Instance.GetContinueLife() && dailydata.ContainsKey(selecttema+"_stage")==false )
		{
			menuMng.ClickContinuePause();
			menuMng.OpenPopupWindow(Language.Instance.GetText(72));
		}
		else if(int.Parse(SaveLoadManager.Instance.GetSaveData("daily_count")) <= 0)
		{
			if(CommonValue.Instance.GetContinueLife())
			{
				menuMng.ClickContinuePause();
			}
			menuMng.OpenPopupWindow(Language.Instance.GetText(230));
		}
		else
		{
			SaveLoadManager.Instance.SetDailyTema(selecttema);
			SaveLoadManager.Instance.SetDailyStage(selectstage);
			menuMng.mng_stageinfo.Init(string.Empty, "daily", selecttema, int.Parse(temparr[1]));
		}
	}
	
	/// <summary>
	/// Deactivating the object also triggers OnDisable, which stops the coroutines again.
	/// </summary>
	public void Close()
	{
		StopAllCoroutines();
		menuMng.PushPopup(this.gameObject);
		menuMng.CloseBigPanel(this.gameObject);
		this.gameObject.SetActive(false);
	}
}
