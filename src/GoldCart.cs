/*
 * Runs a timed shop panel whose offers come from a server. Init reads the cart end time, starts a
 * one-second countdown and fetches the offer list; the response fills itemlistData (slot id to
 * quantity) and buylistData (slot ids already bought), and then CreateItems builds one slot per
 * offer. A click goes through BuyItem, a confirm popup and ClickBuy to RealBuyItem, which checks
 * storage and balance, buys through SaveLoadManager, marks the slot sold locally and then replaces
 * the sold list with the server's answer. The buylife flag keeps a second purchase from starting
 * while one runs. StartInit must run before Init, because it sets the menu manager and loads the
 * slot prefab.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;

public class GoldCart : MonoBehaviour 
{
	public MenuManager menuMng;
	public UILabel label_time;
	public UILabel label_chuu;
	public GameObject root_shop;
	private GameObject prefab_shop;
	public GameObject btn_reset;
	public GameObject label_reset;
	/// <summary>
	/// Maps each offer's slot id to its quantity. It is cleared and refilled from every list
	/// response, and the ids also serve as the names of the slot objects.
	/// </summary>
	private Dictionary<int, int> itemlistData = new Dictionary<int, int>();
	/// <summary>
	/// Slot ids already bought. A slot whose id is in here is drawn as sold and cannot be clicked.
	/// </summary>
	private List<int> buylistData = new List<int>();
	/// <summary>
	/// Scratch total for the slot being drawn, found as unit price times quantity; for example, a
	/// unit price of 100 and a quantity of 5 give 500.
	/// </summary>
	private int tempprice;
	private int selectItem;
	private GameObject selectObject;
	/// <summary>
	/// Per-slot scratch flag, reset to true for each slot and cleared when the player's balance is
	/// below the slot's total. It picks the "slot_on" or "slot_normal" background.
	/// </summary>
	private bool isLabBg;
	/// <summary>
	/// Set while RealBuyItem is buying. BuyItem ignores clicks while it is set, and RealBuyItem
	/// clears it when it finishes.
	/// </summary>
	private bool buylife;
	private int tempcount;
	private int price;
	private string cashkind;
	private bool isBuyOK;
	/// <summary>
	/// End of the shop's open period, parsed from save data in Init and compared against the server
	/// time by GoldTimeCheck.
	/// </summary>
	private DateTime cartendtime;
	private int hour;
	private int min;
	private int sec;
	private int totalSec;
	private int fullnum;
	/// <summary>
	/// Last frame index of the purchase effect; FullAni shows frames 0 through 40, 41 frames at
	/// 0.05 s each, so about 2 s.
	/// </summary>
	private int fullmax = 40;
	
	/// <summary>
	/// Must run before Init and before any slot is built, since CreateItems instantiates
	/// prefab_shop and every method relies on menuMng.
	/// </summary>
	public void StartInit(MenuManager _mng)
	{
		menuMng = _mng;
		prefab_shop = Resources.Load("UI/shop_item") as GameObject;
		transform.localPosition = Vector3.zero;
	}
	
	/// <summary>
	/// The countdown starts before the list request, so the timer keeps running while the server
	/// call is pending. The tutorial check waits until the list coroutine has finished.
	/// </summary>
	public IEnumerator Init()
	{
		// DateTime.Parse throws if the saved "cart_endtime" value is missing or not a date string.
		cartendtime = DateTime.Parse(SaveLoadManager.Instance.GetSaveData("cart_endtime"));
		StartCoroutine("GoldTimeCheck");
		menuMng.fulleffect.gameObject.SetActive(false);
		menuMng.fulleffect.depth = 10;
		menuMng.worldCol.SetActive(true);
		label_chuu.text = SaveLoadManager.Instance.GetProperty("chuu").ToString();
		buylife = false;
		yield return StartCoroutine(GetSecretStoreList());
		// Opens the tutorial only when the trigger marker is absent from the saved tutorial
		// string.
		if(SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|24|") == false)
		{
			menuMng.panel_tuto.SetActive(true);
			menuMng.panel_tuto.GetComponent<TutorialManager>().SelectTutorial("34");
		}
	}
	
	/// <summary>
	/// Fetches the offer list. The response is either one of the plain markers "nomoney" and
	/// "error" or a JSON object of strings holding "buylist", "itemlist" and "isreset". With
	/// isReset true the form sends reset=1, which is how a finished rewarded video asks for a new
	/// list.
	/// </summary>
	IEnumerator GetSecretStoreList(bool isReset=false)
	{
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("reset", (isReset ? 1 : 0));
		BackGround.ServerCallback sv = (iserror, wwwtext) => {
			if(!iserror)
			{
				if(wwwtext == "nomoney")
					menuMng.OpenGoCash();
				else if(wwwtext == "error")
					BackGround.Instance.OpenErrorPopup("CARTLIST", 0);
				else
				{
					Dictionary<string, string> tempdic = JsonConvert.DeserializeObject<Dictionary<string,string>>(wwwtext);			

					// Both collections are cleared before refilling, so the new list replaces the
					// old one instead of merging with it.
					itemlistData.Clear();
					buylistData.Clear();

					// buylist is pipe-separated slot ids; "3|7|" gives 3 and 7, and the empty
					// trailing segment is skipped. int.Parse throws on any non-numeric segment.
					string[] tempstr = tempdic["buylist"].Split('|');
					for(int i=0; i<tempstr.Length; i++)
					{
						if(tempstr[i] != string.Empty && tempstr[i] != null)
							buylistData.Add(int.Parse(tempstr[i]));
					}

					// itemlist is pipe-separated "id_quantity" pairs; "3_5|7_1" gives {3:5, 7:1}.
					// Dictionary.Add throws if an id repeats.
					tempstr = tempdic["itemlist"].Split('|');
					for(int i=0; i<tempstr.Length; i++)
					{
						if(tempstr[i] != string.Empty && tempstr[i] != null)
						{
							string[] itemdata = tempstr[i].Split('_');
							itemlistData.Add(int.Parse(itemdata[0]), int.Parse(itemdata[1]));
						}
					}

					// "1" means the reset has already been used, so the reset button and its label
					// are hidden; any other value shows them.
					if(tempdic["isreset"].ToString() == "1")
					{
						btn_reset.SetActive(false);
						label_reset.SetActive(false);
					}
					else
					{
						btn_reset.SetActive(true);
						label_reset.SetActive(true);
					}
					// The slots are rebuilt only after both collections and the reset state are
					// set, because CreateItems reads all of them.
					CreateItems();
				}
			}
			else
				BackGround.Instance.OpenErrorPopup("CARTLIST", 1);
		}; 

		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, 
			                                                                         "MYZIP/getSecretStoreList.php", 
		                                                                             "goldcart_getlist", 
		                                                                             sv,
		                                                                             true));
	}

	/// <summary>
	/// Rebuilds every slot from itemlistData. Each slot gets an icon and a name chosen by the item
	/// name, a price icon and a price colour chosen by the price type, and a sold, affordable or
	/// unaffordable look. The slot's object name is set to its id, which both BuyItem and
	/// RefreshItem depend on.
	/// </summary>
	private void CreateItems()
	{
		// The purchase effects may have been reparented under a slot by FinishBuy. Moving them
		// back first keeps them from being destroyed along with the old slots below.
		menuMng.fulleffect.transform.parent = menuMng.root_FullEffect.transform;
		menuMng.fullbackeffect.transform.parent = menuMng.root_FullEffect.transform;

		foreach(Transform trans in root_shop.transform)
			Destroy(trans.gameObject);

		int i = 0;
		foreach(KeyValuePair<int, int> pair in itemlistData)
		{
			isLabBg = true;
			GameObject copy = Instantiate(prefab_shop) as GameObject;
			copy.transform.parent = root_shop.transform;
			// Slots are laid out in one row 220 units apart, so the third offer (i = 2) sits at x
			// = 440.
			copy.transform.localPosition = new Vector3(220 * i, 0f, 0f);
			copy.transform.localScale = Vector3.one;
			copy.transform.Find("icon_best").gameObject.SetActive(false);
			copy.transform.Find("cashplus_on").gameObject.SetActive(false);
			// The price is the catalog unit price times the quantity from the server.
			// DataBase.Instance.goldcartList must hold every id the server sends.
			tempprice = DataBase.Instance.goldcartList[pair.Key].price * pair.Value;

			switch(DataBase.Instance.goldcartList[pair.Key].itemname)
			{
			case "gold":
				copy.transform.Find("img").GetComponent<UISprite>().spriteName = "bigicon_gold_0";
				copy.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(EUITEXT_DICTIONARY.GOLD);
				copy.transform.Find("label_input").GetComponent<UILabel>().text = tempprice.ToString();
				break;
			case "food":
				copy.transform.Find("img").GetComponent<UISprite>().spriteName = "bigicon_food_0";
				copy.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(EUITEXT_DICTIONARY.FOOD);
				copy.transform.Find("label_input").GetComponent<UILabel>().text = tempprice.ToString();
				break;
			case "cash":
				copy.transform.Find("img").GetComponent<UISprite>().spriteName = "bigicon_cash300";
				copy.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(EUITEXT_DICTIONARY.CASH);
				copy.transform.Find("label_input").GetComponent<UILabel>().text = tempprice.ToString();
				break;
			case "clover":
				copy.transform.Find("img").GetComponent<UISprite>().spriteName = "clover_50";
				copy.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(EUITEXT_DICTIONARY.CLOVER);
				copy.transform.Find("label_input").GetComponent<UILabel>().text = tempprice.ToString();
				break;
			case "whiteskull":
				copy.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_skull158";
				copy.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(EUITEXT_DICTIONARY.ITEM_SKULL);
				copy.transform.Find("label_input").GetComponent<UILabel>().text = tempprice.ToString();
				break;
			case "goldskull":
				copy.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_goldskull158";
				copy.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(EUITEXT_DICTIONARY.ITEM_GOLDSKULL);
				copy.transform.Find("label_input").GetComponent<UILabel>().text = tempprice.ToString();
				break;
			case "socketsuccess":
				// In Persian, item names with a Persian variant use the "_iran" sprite instead of
				// the default one.
				if(DataBase.Instance.selectLanguage == TYPE_LANGUAGE.PERSIA)
					copy.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_socketsuccess_iran";
				else
					copy.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_socketsuccess";
				copy.transform.Find("label_name").GetComponent<UILabel>().text 
					= Language.Instance.GetText(EUITEXT_DICTIONARY.ITEM_SOCKETSUCCESS).Replace("#", "\n");
				copy.transform.Find("label_input").GetComponent<UILabel>().text = tempprice.ToString();
				break;
			case "runeoptionchange":
				if(DataBase.Instance.selectLanguage == TYPE_LANGUAGE.PERSIA)
					copy.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_runeoptionchange_iran";
				else
					copy.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_runeoptionchange";
				copy.transform.Find("label_name").GetComponent<UILabel>().text 
					= Language.Instance.GetText(EUITEXT_DICTIONARY.ITEM_RUNEOPTIONCHANGE).Replace("#", "\n");
				copy.transform.Find("label_input").GetComponent<UILabel>().text = tempprice.ToString();
				break;
			case "sotang":
				copy.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_sotang_158";
				copy.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(EUITEXT_DICTIONARY.ITEM_SOTANG);
				copy.transform.Find("label_input").GetComponent<UILabel>().text = tempprice.ToString();
				break;

			// Any other item name is treated as a number. Values below 4 index
			// Constants.NAMELIST_CHAR to build a "piece_" sprite name; larger values are the
			// sprite name itself. A non-numeric name makes int.Parse throw here.
			default:
				if(int.Parse(DataBase.Instance.goldcartList[pair.Key].itemname) < 4)
					copy.transform.Find("img").GetComponent<UISprite>().spriteName = "piece_" + Constants.NAMELIST_CHAR[int.Parse(DataBase.Instance.goldcartList[pair.Key].itemname)];
				else
					copy.transform.Find("img").GetComponent<UISprite>().spriteName = DataBase.Instance.goldcartList[pair.Key].itemname;
				copy.transform.Find("label_name").GetComponent<UILabel>().text 
					= DataBase.Instance.itemInfoList[DataBase.Instance.goldcartList[pair.Key].itemname].title;
				copy.transform.Find("label_input").GetComponent<UILabel>().text = tempprice.ToString();
				break;
			}

			copy.transform.Find("label_much").GetComponent<UILabel>().text = pair.Value.ToString();
			copy.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
			// Sets the popup atlas as the default for the price icon. Every price type listed
			// below then switches it to the common icon atlas, and a type not listed keeps this
			// one with its prefab sprite.
			copy.transform.Find("icon_input").GetComponent<UISprite>().atlas = menuMng.GetAtlas("popup");

			switch(DataBase.Instance.goldcartList[pair.Key].pricetype)
			{
			// Each price type checks the matching balance: the price turns red and the slot
			// background turns off when the balance is below the total. An equal balance counts as
			// affordable.
			case "chuu":
				copy.transform.Find("icon_input").GetComponent<UISprite>().atlas = menuMng.GetAtlas("commonicon");
				copy.transform.Find("icon_input").GetComponent<UISprite>().spriteName = "icon_chuu";
				if(SaveLoadManager.Instance.GetProperty("chuu") < tempprice)
				{
					copy.transform.Find("label_input").GetComponent<UILabel>().color = Constants.COLOR_DEFAULTRED;
					isLabBg = false;
				}
				else
					copy.transform.Find("label_input").GetComponent<UILabel>().color = Color.white;
				break;
			case "darksoul":
				copy.transform.Find("icon_input").GetComponent<UISprite>().atlas = menuMng.GetAtlas("commonicon");
				copy.transform.Find("icon_input").GetComponent<UISprite>().spriteName = "icon_darksoul";
				if(SaveLoadManager.Instance.GetProperty("darksoul") < tempprice)
				{
					copy.transform.Find("label_input").GetComponent<UILabel>().color = Constants.COLOR_DEFAULTRED;
					isLabBg = false;
				}
				else
					copy.transform.Find("label_input").GetComponent<UILabel>().color = Color.white;
				break;
			case "gold":
				copy.transform.Find("icon_input").GetComponent<UISprite>().atlas = menuMng.GetAtlas("commonicon");
				copy.transform.Find("icon_input").GetComponent<UISprite>().spriteName = "icon_gold";
				if(SaveLoadManager.Instance.GetProperty("gold") < tempprice)
				{
					copy.transform.Find("label_input").GetComponent<UILabel>().color = Constants.COLOR_DEFAULTRED;
					isLabBg = false;
				}
				else
					copy.transform.Find("label_input").GetComponent<UILabel>().color = Color.white;
				break;
			case "cash":
				copy.transform.Find("icon_input").GetComponent<UISprite>().atlas = menuMng.GetAtlas("commonicon");
				copy.transform.Find("icon_input").GetComponent<UISprite>().spriteName = "icon_cash";
				if(SaveLoadManager.Instance.GetProperty("cash") < tempprice)
				{
					copy.transform.Find("label_input").GetComponent<UILabel>().color = Constants.COLOR_DEFAULTRED;
					isLabBg = false;
				}
				else
					copy.transform.Find("label_input").GetComponent<UILabel>().color = Color.white;
				break;
			case "food":
				copy.transform.Find("icon_input").GetComponent<UISprite>().atlas = menuMng.GetAtlas("commonicon");
				copy.transform.Find("icon_input").GetComponent<UISprite>().spriteName = "icon_food";
				if(SaveLoadManager.Instance.GetProperty("food") < tempprice)
				{
					copy.transform.Find("label_input").GetComponent<UILabel>().color = Constants.COLOR_DEFAULTRED;
					isLabBg = false;
				}
				else
					copy.transform.Find("label_input").GetComponent<UILabel>().color = Color.white;
				break;
			case "clover":
				copy.transform.Find("icon_input").GetComponent<UISprite>().atlas = menuMng.GetAtlas("commonicon");
				copy.transform.Find("icon_input").GetComponent<UISprite>().spriteName = "infoicon_exp";
				// The clover balance is read from the save data string and parsed, unlike the
				// other currencies, which come from GetProperty.
				if(int.Parse(SaveLoadManager.Instance.GetSaveData("clover")) < tempprice)
				{
					copy.transform.Find("label_input").GetComponent<UILabel>().color = Constants.COLOR_DEFAULTRED;
					isLabBg = false;
				}
				else
					copy.transform.Find("label_input").GetComponent<UILabel>().color = Color.white;
				break;
			}
			copy.transform.Find("icon_input").GetComponent<UISprite>().MakePixelPerfect();

			// Bought slots lose their click handler because functionName is emptied, and their
			// price widgets are swapped for the "back_not" marker.
			if(buylistData.Contains(pair.Key) == true)
			{
				copy.GetComponent<UIButtonMessage>().functionName = string.Empty;
				copy.transform.Find("back").GetComponent<UISprite>().atlas = menuMng.GetAtlas("popup");
				copy.transform.Find("back").GetComponent<UISprite>().spriteName = "slot_normal";
				copy.transform.Find("label_input").gameObject.SetActive(false);
				copy.transform.Find("icon_input").gameObject.SetActive(false);
				copy.transform.Find("back_input").gameObject.SetActive(false);
				copy.transform.Find("back_not").gameObject.SetActive(true);
			}
			else
			{
				copy.transform.Find("back_not").gameObject.SetActive(false);
				// UIButtonMessage calls BuyItem on this object and passes the clicked slot, whose
				// name carries its id.
				copy.GetComponent<UIButtonMessage>().target = gameObject;
				copy.GetComponent<UIButtonMessage>().functionName = "BuyItem";
				if(isLabBg)
				{
					copy.transform.Find("back").GetComponent<UISprite>().atlas = menuMng.GetAtlas("popup");
					copy.transform.Find("back").GetComponent<UISprite>().spriteName = "slot_on";
				}
				else
				{
					copy.transform.Find("back").GetComponent<UISprite>().atlas = menuMng.GetAtlas("popup");
					copy.transform.Find("back").GetComponent<UISprite>().spriteName = "slot_normal";
				}
			}
			copy.transform.Find("label_name").GetComponent<UILabel>().MakePixelPerfect();
			// RefreshItem and BuyItem look slots up by this name, so it must stay the id as a
			// string.
			copy.name = pair.Key.ToString();
			
			i++;
		}
		// Resets the scroll view so the rebuilt row starts from its beginning.
		root_shop.GetComponent<UIScrollView>().InvokeReset();
	}

	/// <summary>
	/// Updates the existing slots in place instead of rebuilding them. It finds each slot by its id
	/// name, skips ids that have no slot, applies the sold state and recomputes affordability.
	/// Icons, names and positions are left unchanged.
	/// </summary>
	private void RefreshItem()
	{
		foreach(KeyValuePair<int, int> pair in itemlistData)
		{
			Transform temp = root_shop.transform.Find(pair.Key.ToString());
			if(temp != null)
			{
				GameObject copy = temp.gameObject;
				if(buylistData.Contains(pair.Key) == true)
				{
					copy.GetComponent<UIButtonMessage>().functionName = string.Empty;
					copy.transform.Find("back").GetComponent<UISprite>().atlas = menuMng.GetAtlas("popup");
					copy.transform.Find("back").GetComponent<UISprite>().spriteName = "slot_normal";
					copy.transform.Find("label_input").gameObject.SetActive(false);
					copy.transform.Find("icon_input").gameObject.SetActive(false);
					copy.transform.Find("back_input").gameObject.SetActive(false);
					copy.transform.Find("back_not").gameObject.SetActive(true);
				}
				else
				{
					// The flag is reset per slot; otherwise an unaffordable slot would leave every
					// later slot showing as unaffordable.
					isLabBg = true;
					copy.transform.Find("back_not").gameObject.SetActive(false);
					copy.GetComponent<UIButtonMessage>().target = gameObject;
					copy.GetComponent<UIButtonMessage>().functionName = "BuyItem";
					tempprice = DataBase.Instance.goldcartList[pair.Key].price * pair.Value;

					switch(DataBase.Instance.goldcartList[pair.Key].pricetype)
					{
					case "chuu":
						if(SaveLoadManager.Instance.GetProperty("chuu") < tempprice)
						{
							copy.transform.Find("label_input").GetComponent<UILabel>().color = Constants.COLOR_DEFAULTRED;
							isLabBg = false;
						}
						else
							copy.transform.Find("label_input").GetComponent<UILabel>().color = Color.white;
						break;
					case "darksoul":
						if(SaveLoadManager.Instance.GetProperty("darksoul") < tempprice)
						{
							copy.transform.Find("label_input").GetComponent<UILabel>().color = Constants.COLOR_DEFAULTRED;
							isLabBg = false;
						}
						else
							copy.transform.Find("label_input").GetComponent<UILabel>().color = Color.white;
						break;
					case "gold":
						if(SaveLoadManager.Instance.GetProperty("gold") < tempprice)
						{
							copy.transform.Find("label_input").GetComponent<UILabel>().color = Constants.COLOR_DEFAULTRED;
							isLabBg = false;
						}
						else
							copy.transform.Find("label_input").GetComponent<UILabel>().color = Color.white;
						break;
					case "cash":
						if(SaveLoadManager.Instance.GetProperty("cash") < tempprice)
						{
							copy.transform.Find("label_input").GetComponent<UILabel>().color = Constants.COLOR_DEFAULTRED;
							isLabBg = false;
						}
						else
							copy.transform.Find("label_input").GetComponent<UILabel>().color = Color.white;
						break;
					case "food":
						if(SaveLoadManager.Instance.GetProperty("food") < tempprice)
						{
							copy.transform.Find("label_input").GetComponent<UILabel>().color = Constants.COLOR_DEFAULTRED;
							isLabBg = false;
						}
						else
							copy.transform.Find("label_input").GetComponent<UILabel>().color = Color.white;
						break;
					case "clover":
						if(int.Parse(SaveLoadManager.Instance.GetSaveData("clover")) < tempprice)
						{
							copy.transform.Find("label_input").GetComponent<UILabel>().color = Constants.COLOR_DEFAULTRED;
							isLabBg = false;
						}
						else
							copy.transform.Find("label_input").GetComponent<UILabel>().color = Color.white;
						break;
					}

					if(isLabBg)
					{
						copy.transform.Find("back").GetComponent<UISprite>().atlas = menuMng.GetAtlas("popup");
						copy.transform.Find("back").GetComponent<UISprite>().spriteName = "slot_on";
					}
					else
					{
						copy.transform.Find("back").GetComponent<UISprite>().atlas = menuMng.GetAtlas("popup");
						copy.transform.Find("back").GetComponent<UISprite>().spriteName = "slot_normal";
					}				
				}
			}
		}
	}
	
	/// <summary>
	/// The clicked slot is stored in selectItem and selectObject until the confirm popup calls
	/// ClickBuy. Clicks that arrive while buylife is set only play the sound.
	/// </summary>
	private void BuyItem(GameObject g)
	{
		AudioManager.Instance.Play(8);
		if(!buylife)
		{
			selectItem = int.Parse(g.name);
			selectObject = g;
			menuMng.OpenPopupWindow(Language.Instance.GetText(EUITEXT_DICTIONARY.BUY), gameObject, "ClickBuy");
		}
	}
	
	public void ClickBuy()
	{
		AudioManager.Instance.Play(9);
		menuMng.ClosePopupWindow(true);
		// Started by name, so it can be stopped by name; the OnDisable and Close calls to
		// StopAllCoroutines also end it.
		StartCoroutine("RealBuyItem");
	}

	/// <summary>
	/// Runs one purchase for selectItem. It checks storage space, then the balance for the price
	/// type, buys through SaveLoadManager, marks the slot sold locally and then syncs the sold list
	/// with the server. The storage-full exit happens before buylife is set, so it leaves the flag
	/// unchanged.
	/// </summary>
	IEnumerator RealBuyItem()
	{
		// Every item name except goldskull, whiteskull, clover, sotang, gold, food and cash needs
		// a free storage slot. A full storage (count greater than or equal to capacity) stops the
		// purchase with a popup.
		if(DataBase.Instance.goldcartList[selectItem].itemname != "goldskull")
		{
			if(DataBase.Instance.goldcartList[selectItem].itemname != "whiteskull")
			{
				if(DataBase.Instance.goldcartList[selectItem].itemname != "clover")
				{
					if(DataBase.Instance.goldcartList[selectItem].itemname != "sotang"
					   && DataBase.Instance.goldcartList[selectItem].itemname != "gold"
					   && DataBase.Instance.goldcartList[selectItem].itemname != "food"
					   && DataBase.Instance.goldcartList[selectItem].itemname != "cash")
					{
						if(SaveLoadManager.Instance.GetItemCount() >= SaveLoadManager.Instance.GetItemStorage())
						{
							menuMng.OpenPopupWindow(Language.Instance.GetText(EUITEXT_DICTIONARY.ITEM_BUYFULL));
							yield break;
						}
					}
				}
			}
		}

		isBuyOK = false;
		tempcount = itemlistData[selectItem];
		cashkind = DataBase.Instance.goldcartList[selectItem].pricetype;
		// The total is computed the same way as the shown price, unit price times quantity, and is
		// passed on to SaveLoadManager as the amount to charge.
		price = DataBase.Instance.goldcartList[selectItem].price * tempcount;
		if(buylife)
			yield break;
		buylife = true;
		// Each currency sends the player to its own shortfall route or popup when the total
		// exceeds the balance. A price type that matches none of these leaves isBuyOK false, so
		// nothing is bought.
		if(cashkind == "cash")
		{
			if(price > SaveLoadManager.Instance.GetProperty("cash"))
				menuMng.OpenGoCash();
			else
				isBuyOK = true;
		}
		else if(cashkind == "chuu")
		{
			if(price > SaveLoadManager.Instance.GetProperty("chuu"))
				menuMng.OpenPopupWindow(Language.Instance.GetText(EUITEXT_DICTIONARY.ITEM_NOMONEY2));
			else
				isBuyOK = true;
		}
		else if(cashkind == "darksoul")
		{
			if(price > SaveLoadManager.Instance.GetProperty("darksoul"))
				menuMng.OpenPopupWindow(Language.Instance.GetText(EUITEXT_DICTIONARY.ITEM_NOMONEY3));
			else
				isBuyOK = true;
		}
		else if(cashkind == "gold")
		{
			if(price > SaveLoadManager.Instance.GetProperty("gold"))
				menuMng.OpenGoGold();
			else
				isBuyOK = true;
		}
		else if(cashkind == "food")
		{
			if(price > SaveLoadManager.Instance.GetProperty("food"))
				menuMng.OpenGoFood();
			else
				isBuyOK = true;
		}
		else if(cashkind == "clover")
		{
			if(price > int.Parse(SaveLoadManager.Instance.GetSaveData("clover")))
				menuMng.OpenGoClover();
			else
				isBuyOK = true;
		}

		if(isBuyOK)
		{
			switch(DataBase.Instance.goldcartList[selectItem].itemname)
			{
			// These named resources and consumables go through BuyOtherItem. Any other item name
			// is a storage item and goes through GachaItem as a one-element item and count list.
			// Both paths call FinishGoldCart when they complete.
			case "gold":
			case "food":
			case "cash":
			case "darksoul":
			case "sotang":
			case "socketsuccess":
			case "runeoptionchange":
			case "clover":
			case "goldskull":
			case "whiteskull":
			{
				SaveLoadManager.CallBack_Void tmp1 = FinishGoldCart;
				yield return SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.BuyOtherItem("goldcart", DataBase.Instance.goldcartList[selectItem].itemname, tempcount, cashkind, price, tmp1, null));
				break;
			}
			default:
			{
				string[] bringSelectItem = { DataBase.Instance.goldcartList[selectItem].itemname };
				int[] bringSelectCount = { tempcount };
				SaveLoadManager.CallBack_Void tmp1 = FinishGoldCart;
				yield return SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.GachaItem(false, cashkind, price, 1, bringSelectItem, bringSelectCount, tmp1));
				break;
			}
			}

			// The slot is marked sold locally before the server call, so it cannot be clicked
			// again while the request is pending. The server's list then replaces the local one.
			BuyGoldCart_Prev(selectItem);
			yield return StartCoroutine(BuyGoldCart(selectItem));
		}
		// Reached on both success and failure after the flag was set, so the panel accepts the
		// next click.
		buylife = false;
	}
	
	/// <summary>
	/// Called back by SaveLoadManager after the purchase. It plays the effect on the bought slot
	/// and refreshes the displayed "chuu" balance, which may have been spent.
	/// </summary>
	private void FinishGoldCart()
	{
		FinishBuy(selectObject);
		label_chuu.text = SaveLoadManager.Instance.GetProperty("chuu").ToString();
	}

	private void BuyGoldCart_Prev(int _name)
	{
		buylistData.Add(_name);
		RefreshItem();
	}

	/// <summary>
	/// Reports the bought slot id to the server. The reply is the full pipe-separated sold list,
	/// and it replaces buylistData rather than adding to it.
	/// </summary>
	private IEnumerator BuyGoldCart(int _name)
	{
		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("itemnum", _name);

		BackGround.ServerCallback sv = (iserror, wwwtext) => {
			if(!iserror)
			{
				buylistData.Clear();
				string[] tempstr = wwwtext.Split('|');
				for(int i=0; i<tempstr.Length; i++)
				{
					if(tempstr[i] != string.Empty && tempstr[i] != null)
						buylistData.Add(int.Parse(tempstr[i]));
				}
				RefreshItem();
			}
			else
				BackGround.Instance.OpenErrorPopup("GC_BUY", 1);
		}; 

		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, 
			                                                                         "MYZIP/setSecretBuyList.php", 
		                                                                             "goldcart_setbuylist", 
		                                                                             sv,
		                                                                             true));
	}

	/// <summary>
	/// Ticks once per second against DataBase.Instance.serverTime. Once the end time has passed, it
	/// shows the expiry popup and closes the panel.
	/// </summary>
	IEnumerator GoldTimeCheck()
	{
		while(true)
		{
			if(DateTime.Compare(DataBase.Instance.serverTime, cartendtime) > 0)
			{
				menuMng.OpenPopupWindow(Language.Instance.GetText(EUITEXT_DICTIONARY.ITEM_COUNT1));
				StopAllCoroutines();
				menuMng.CloseBigPanel(gameObject);
				gameObject.SetActive(false);
			}

			// The remaining time is clamped at zero so the label never shows a negative value.
			totalSec = (int)(cartendtime - DataBase.Instance.serverTime).TotalSeconds;
			if(totalSec < 0)
				totalSec = 0;
			// totalSec = 3725 gives hour 1, min 2 and sec 5, shown as "01:02:05". Under an hour,
			// 125 gives "02:05".
			hour = Mathf.FloorToInt(totalSec / 3600);
			min = Mathf.FloorToInt((totalSec % 3600) / 60f);
			sec = Mathf.FloorToInt(totalSec % 60f);
			
			if(hour == 0)
				label_time.text = string.Format("{0:00}:{1:00}", min, sec);
			else
				label_time.text = string.Format("{0:00}:{1:00}:{2:00}", hour, min, sec);				

			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Steps the full effect through frames "bigobjeffect_0_0" to "bigobjeffect_0_40" at 0.05 s
	/// each, then hides it.
	/// </summary>
	IEnumerator FullAni()
	{
		menuMng.fulleffect.gameObject.SetActive(true);
		menuMng.fulleffect.spriteName = "bigobjeffect_0_0";
		fullnum = 0;
		
		while(true)
		{
			menuMng.fulleffect.spriteName = "bigobjeffect_" + "0_" + fullnum;
			yield return new WaitForSeconds(0.05f);
			fullnum++;
			if(fullnum > fullmax)
			{
				menuMng.fulleffect.gameObject.SetActive(false);
				break;
			}
		}
	}
	
	/// <summary>
	/// Shows the back effect at full alpha, holds it for 0.3 s, then fades it by 0.05 every 0.02 s
	/// (about 20 steps, roughly 0.4 s) and hides it once alpha reaches zero.
	/// </summary>
	IEnumerator FullBackAni()
	{
		menuMng.fullbackeffect.gameObject.SetActive(true);
		menuMng.fullbackeffect.alpha = 1f;

		yield return new WaitForSeconds(0.3f);

		while(true)
		{
			menuMng.fullbackeffect.alpha -= 0.05f;
			yield return new WaitForSeconds(0.02f);
			
			if(menuMng.fullbackeffect.alpha <= 0f)
			{
				menuMng.fullbackeffect.gameObject.SetActive(false);
				break;
			}
		}
	}

	/// <summary>
	/// Hides the reset controls at once. A rewarded video is shown only when one is ready;
	/// otherwise the controls stay hidden and nothing else happens.
	/// </summary>
	private void ResetView()
	{
		btn_reset.SetActive(false);
		label_reset.SetActive(false);

		if(Advertisement.IsReady("rewardedVideo"))
		{
			BackGround.Instance.isNoExit = true;
			ShowOptions options = new ShowOptions();
			options.resultCallback = HandleShowResult;
			Advertisement.Show("rewardedVideo", options);
		}
	}
	
	/// <summary>
	/// Only a finished video requests a reset list. Skipped or failed results do nothing, and the
	/// reset button stays hidden.
	/// </summary>
	private void HandleShowResult (ShowResult result)
	{
		switch (result)
		{
		case ShowResult.Finished:
			StartCoroutine(GetSecretStoreList(true));
			break;
		}
	}

	/// <summary>
	/// Reparents both effects under the bought slot and centers them there. The back effect gets
	/// depth -3, so it draws below widgets with a higher depth.
	/// </summary>
	private void FinishBuy(GameObject g)
	{
		menuMng.fulleffect.transform.parent = g.transform;
		menuMng.fullbackeffect.transform.parent = g.transform;
		menuMng.fulleffect.transform.localPosition = Vector3.zero;
		menuMng.fullbackeffect.transform.localPosition = Vector3.zero;
		menuMng.fullbackeffect.depth = -3;
		// Stopping by name before restarting keeps a fast second purchase from running two
		// animations on the same sprites. Stopping by name works here because both coroutines are
		// started by name.
		StopCoroutine("FullAni");
		StopCoroutine("FullBackAni");
		StartCoroutine("FullAni");
		StartCoroutine("FullBackAni");		
	}
	
	/// <summary>
	/// Runs on every hide, including the expiry path and Close, and stops the timer, any running
	/// purchase and the effect animations.
	/// </summary>
	private void OnDisable()
	{
		StopAllCoroutines();
		menuMng.fulleffect.GetComponent<DisableParent>().Init();
		menuMng.fullbackeffect.GetComponent<DisableParent>().Init();
	}
	
	public void Close()
	{
		StopAllCoroutines();
		menuMng.CloseBigPanel(gameObject);
		gameObject.SetActive(false);
	}
}
