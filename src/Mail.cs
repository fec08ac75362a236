/*
 * Runs a mail inbox panel. It fetches the player's mail list from the server, keeps it in mailDic
 * keyed by mail id, and builds or reuses one row object per mail under root_mail, each named after
 * its key. Sort tabs set selectSortType and the date order, and SortMail then shows, hides and
 * stacks the rows 80 units apart. Checking rows fills selectSortList and the currency totals.
 * BringAllGift sends the checked ids to the server and applies the returned rewards, while
 * RealDeleteMail removes one mail; rune and item-gacha rewards open a card popup whose cards
 * animate and flip. StartInit must run before Init, because it loads the row prefab and caches the
 * card widgets that later calls index.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

public class Mail : MonoBehaviour {

	/// <summary>
	/// Set by StartInit and used for popups, atlases, money and clover refreshes, and the mail
	/// count label.
	/// </summary>
	public MenuManager		menuMng;

	/// <summary>
	/// Holds the current mail tag split on '|'. The first part picks the info text, and the second
	/// part is only read for the #monthcash# tag.
	/// </summary>
	private string[]		strarr;

	/// <summary>
	/// Running row counter while MailCheck or RefreshMail lays out rows; each row's y position is
	/// mailindex * -80.
	/// </summary>
	private 	int				mailindex;
	//나이순
	private int				dateOrder;
	/// <summary>
	/// Ids of checked mails, in the order they were checked; BringAllGift sends them to the server
	/// in this order.
	/// </summary>
	private List<string>		selectSortList = new List<string>();
	/// <summary>
	/// Same keys as selectSortList, mapped to their row objects so the checkmarks can be turned off
	/// later. Dictionary.Add throws on a repeated key, so a mail must be removed before it is
	/// checked again.
	/// </summary>
	private Dictionary<string, GameObject>		selectSortObjList = new Dictionary<string, GameObject>();
	/// <summary>
	/// One of "all", "gold", "food", "clover", "cash" or "other". After a delete or a bring, the
	/// active tab is rebuilt from it as "back_" + selectSortType.
	/// </summary>
	private	string				selectSortType = "all";
	
	/// <summary>
	/// Scratch references that many methods overwrite; they hold no meaning between calls.
	/// </summary>
	private	Transform			tempMail;
	private	GameObject			objMail;
	private string				tempMailStr;
	public	Transform			root_mail;
	private	GameObject			tempObj;
	/// <summary>
	/// Toggle state for the select-all box; SelectAll flips it on each call.
	/// </summary>
	private bool				selectAll;


	public	GameObject			orderIcon;
	public	GameObject 			selectallcheck;		//모두선택용 체크박스
	public	UISprite 			selectSortIcon;
	public	UILabel				selectSortLabel;
	public	UILabel				orderLabel;
	/// <summary>
	/// The four labels show the allclick totals and are rewritten only by SetAllClickLabel.
	/// </summary>
	public	UILabel				mailcountlabel_cash;
	public	UILabel				mailcountlabel_gold;
	public	UILabel				mailcountlabel_clover;
	public	UILabel				mailcountlabel_food;

	/// <summary>
	/// Tab backgrounds in the order time, gold, food, clover, cash, other; ClickSortMenu indexes
	/// them from 0 to 5, so at least six are needed.
	/// </summary>
	public	UISprite[]			selectback;

	/// <summary>
	/// Enabled when MailCheck starts and disabled as soon as the server callback runs, whatever the
	/// reply is.
	/// </summary>
	public	UILabel				label_empty;

	//모두선택 재화 갯수
	public	int					allclick_cash;
	public	int					allclick_gold;
	public	int					allclick_clover;
	public	int					allclick_food;

	public	UIScrollBar			mailScrollbar;

	/// <summary>
	/// True while a delete request is in flight; RealDeleteMail returns at once while it is set, so
	/// a second tap cannot send another request.
	/// </summary>
	private bool 				deletemail;

	/// <summary>
	/// Counts rows whose reading flag is false during the last MailCheck rebuild.
	/// </summary>
	private int					readindex;
	/// <summary>
	/// totalSec, days, hours and minute hold the remaining time before deletion shown on a newly
	/// built row.
	/// </summary>
	private int					totalSec;
	private int					days;
	private int					hours;
	private int					minute;
	private string				tempStr;
	/// <summary>
	/// Icon scale picked per gift kind and reset to 0.6 before each row is handled.
	/// </summary>
	private float				tempsize = 0.6f;

	/// <summary>
	/// Mail id to mail data. Its enumeration order sets the row layout, because DateOrderbyStay
	/// replaces it with a new dictionary built in sorted order, and SortMail, SelectAll and
	/// MailCheck then walk it in that order.
	/// </summary>
	Dictionary<string, Mail.tagMail> mailDic = new Dictionary<string,Mail.tagMail>();

	/// <summary>
	/// One mail as parsed from the server's JSON fields.
	/// </summary>
	public struct tagMail
	{
		/// <summary>
		/// A null kind becomes string.Empty, so every switch and comparison on gift_kind sees ""
		/// instead of null.
		/// </summary>
		public tagMail(string _date, string _tag, string _kind, int _count, bool _reading){
			date = _date;
			mailtag = _tag;
			gift_kind = _kind; 		if(_kind == null) gift_kind = string.Empty;
			gift_count = _count;
			reading = _reading;
		}
		
		public string 		mailtag;
		public string 		gift_kind;
		public	int			gift_count;
		public	bool		reading;
		/// <summary>
		/// Date text as sent by the server. Sorting compares it as a string, while MailCheck parses
		/// it with Convert.ToDateTime for the countdown.
		/// </summary>
		public	string		date;
	}
	/// <summary>
	/// Loads the row prefab and fixes ten card slots in two rows of five, with x from 360 to 920 in
	/// steps of 140 and y at -249 and -439. It then caches the named children of every revealed
	/// card. Each card must have children named label_name, effect2, out, icon_view, img, icon_sol,
	/// socket1 and socket2; otherwise Find returns null and the following GetComponent call throws.
	/// </summary>
	public void StartInit(MenuManager _menuMng){
		menuMng = _menuMng;
		maillistObj = Resources.Load("UI/mailitem") as GameObject;

		gachapos10[0] = new Vector3(360,-249,0);
		gachapos10[1] = new Vector3(500,-249,0);
		gachapos10[2] = new Vector3(640,-249,0);
		gachapos10[3] = new Vector3(780,-249,0);
		gachapos10[4] = new Vector3(920,-249,0);
		gachapos10[5] = new Vector3(360,-439,0);
		gachapos10[6] = new Vector3(500,-439,0);
		gachapos10[7] = new Vector3(640,-439,0);
		gachapos10[8] = new Vector3(780,-439,0);
		gachapos10[9] = new Vector3(920,-439,0);

		// Every cached array has one slot per item_realobj card, so the gacha methods can use the
		// same index across all of them.
		realobj_labelname = new UILabel[item_realobj.Length];
		realobj_blueeffect = new UISprite[item_realobj.Length];
		realobj_outeffect = new UISprite[item_realobj.Length];
		realobj_viewicon = new GameObject[item_realobj.Length];
		realobj_img = new UISprite[item_realobj.Length];
		realobj_solidier = new UISprite[item_realobj.Length];
		realobj_socket1 = new UISprite[item_realobj.Length];
		realobj_socket2 = new UISprite[item_realobj.Length];
		realobj_blueeffect_life = new bool[item_realobj.Length];

		for(int i=0; i<item_realobj.Length; i++){
			realobj_labelname[i] = item_realobj[i].transform.Find("label_name").GetComponent<UILabel>();
			realobj_blueeffect[i] = item_realobj[i].transform.Find("effect2").GetComponent<UISprite>();
			realobj_outeffect[i] = item_realobj[i].transform.Find("out").GetComponent<UISprite>();
			realobj_viewicon[i] = item_realobj[i].transform.Find("icon_view").gameObject;
			realobj_img[i] = item_realobj[i].transform.Find("img").GetComponent<UISprite>();
			realobj_solidier[i] = item_realobj[i].transform.Find("icon_sol").GetComponent<UISprite>();
			realobj_socket1[i] = item_realobj[i].transform.Find("socket1").GetComponent<UISprite>();
			realobj_socket2[i] = item_realobj[i].transform.Find("socket2").GetComponent<UISprite>();
			realobj_blueeffect_life[i] = false;
		}
		transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Opens the panel with a fresh state. ClickSortMenu("back_time") selects the "all" tab and
	/// lays out the rows that already exist before the fetch finishes, and the MailCheck coroutine
	/// then brings the list up to date.
	/// </summary>
	public 		void Init(){
		dateOrder = 0;
		bringallgift = false;
		deletemail = false;

		gameObject.SetActive(true);
		menuMng.worldCol.SetActive(true);
		// Also clears the selection and reapplies dateOrder, which was just reset to 0 (newest
		// first).
		ClickSortMenu("back_time");
		popup_gacha.SetActive(false);

		selectSortList.Clear();

		allclick_cash= 0; allclick_gold= 0; allclick_clover= 0; allclick_food= 0;
		SetAllClickLabel();

		selectAll = false;
		// Only the checkbox image is hidden here; the selection lists are emptied by
		// ClearAllClickLabel next.
		selectallcheck.SetActive(false);

		ClearAllClickLabel();

		// Started by name, so it runs as a coroutine on this component.
		StartCoroutine("MailCheck");
	}

	/// <summary>
	/// Fetches the list again without touching the tab, the date order or the flags that Init
	/// resets.
	/// </summary>
	public void NowMailCheck(){
		StartCoroutine("MailCheck");
	}

	/// <summary>
	/// 정렬 메뉴 클릭
	/// </summary>
	private 	void ClickSortMenu(GameObject g){
		AudioManager.Instance.Play(9,false,"effect",1);
		ClickSortMenu(g.name);
	}
	
	/// <summary>
	/// Resets every tab to its normal sprite, highlights the chosen one, and sets the sort type,
	/// icon and title text. An unmatched name leaves selectSortType unchanged, but the selection is
	/// still cleared and the rows are laid out again.
	/// </summary>
	private void ClickSortMenu(string str){

		for (int i = 0; i < selectback.Length; i++) {
			selectback [i].spriteName = "mail_tab_normal";
		}
		selectallcheck.SetActive(false);
		switch(str){
		case "back_time":
			selectSortType = "all";
			selectSortIcon.spriteName = "bigitem_time";
			selectSortLabel.text = Language.Instance.GetText(682);
			selectback [0].spriteName = "mail_tab_select";
			break;
		case "back_gold":
			selectSortType = "gold";
			selectSortIcon.spriteName = "bigitem_gold";
			selectSortLabel.text = Language.Instance.GetText(339);
			selectback [1].spriteName = "mail_tab_select";
			break;
		case "back_food":
			selectSortType = "food";
			selectSortIcon.spriteName = "bigitem_food";
			selectSortLabel.text = Language.Instance.GetText(340);
			selectback [2].spriteName = "mail_tab_select";
			break;
		case "back_clover":
			selectSortType = "clover";
			selectSortIcon.spriteName = "bigicon_clover";
			selectSortLabel.text = Language.Instance.GetText(433);
			selectback [3].spriteName = "mail_tab_select";
			break;
		case "back_cash":
			selectSortType = "cash";
			selectSortIcon.spriteName = "bigitem_cash";
			selectSortLabel.text = Language.Instance.GetText(406);
			selectback [4].spriteName = "mail_tab_select";
			break;
		case "back_other":
			selectSortType = "other";
			selectSortIcon.spriteName = "bigitem_others";
			selectSortLabel.text = Language.Instance.GetText(684);
			selectback [5].spriteName = "mail_tab_select";
			break;
		}

		// The order matters: the selection is cleared first, then mailDic is re-sorted with the
		// current dateOrder without flipping it, and only then are the rows shown or hidden.
		ClearAllClickLabel();
		DateOrderbyStay();
		SortMail();
	}

	/// <summary>
	/// 모두선택 라벨 초기화
	/// </summary>
	private 	void SetAllClickLabel(){
		mailcountlabel_cash.text = allclick_cash.ToString();
		mailcountlabel_gold.text = allclick_gold.ToString();
		mailcountlabel_clover.text = allclick_clover.ToString();
		mailcountlabel_food.text = allclick_food.ToString();
	}

	/// <summary>
	/// 모두선택 모든 정보 초기화
	/// </summary>
	private 	void ClearAllClickLabel(){
		allclick_cash= 0; allclick_gold= 0; allclick_clover= 0; allclick_food= 0;
		SetAllClickLabel();
		//모두 선택이 되었고 그곳에서 다시 리스트 갱신된다면 체크된 부분에 대한 체크를 꺼줌
		selectSortList.Clear();
		foreach(GameObject g in selectSortObjList.Values){
			if(g!=null) g.transform.Find("in_check").gameObject.SetActive(false);
		}
		selectSortObjList.Clear();
	}

	/// <summary>
	/// 모두선택 활성화
	/// </summary>
	private 	void SelectAll(){

		ClearAllClickLabel();

		bool ispossible = true;

		if(!selectAll){
			selectAll = true;
			selectallcheck.SetActive(true);
			switch(selectSortType){
			case "all":
				foreach(KeyValuePair<string,Mail.tagMail> line in mailDic){
					// Mails without a row under root_mail are skipped and add nothing to the
					// totals.
					if(root_mail.transform.Find(line.Key)!=null){
						ispossible = true;
						tempObj = root_mail.transform.Find(line.Key).gameObject;
						// mailDic[tempObj.name] is the same entry as line.Key, because rows are
						// named after their keys. Example: gold 100, gold 50, cash 3 and rune5 1
						// give gold 150 and cash 3; the rune5 row stays unchecked and three ids
						// are listed.
						switch(mailDic[tempObj.name].gift_kind){
						case "cash": allclick_cash += mailDic[line.Key].gift_count;	break;
						case "gold": allclick_gold += mailDic[line.Key].gift_count;	break;
						case "food": allclick_food += mailDic[line.Key].gift_count;	break;
						case "clover": allclick_clover += mailDic[line.Key].gift_count;	break;
						case "itemgacha": case "rune6": case "rune5": case "runegold": case "runecash": ispossible=false; break;
						}
						if(!ispossible)continue;
						tempObj.transform.Find("in_check").gameObject.SetActive(true);
						selectSortList.Add(line.Key);
						selectSortObjList.Add(line.Key, tempObj);
					}
				}
				break;
			// A single-currency tab checks only rows of that kind and adds only to that currency's
			// total.
			case "gold":
				foreach(KeyValuePair<string,Mail.tagMail> line in mailDic){
					if(line.Value.gift_kind!="gold") continue;
					if(root_mail.transform.Find(line.Key)!=null){
						tempObj = root_mail.transform.Find(line.Key).gameObject;
						tempObj.transform.Find("in_check").gameObject.SetActive(true);
						allclick_gold += mailDic[line.Key].gift_count;
						selectSortList.Add(line.Key);
						selectSortObjList.Add(line.Key, tempObj);
					}
				}
				break;
			case "food":
				foreach(KeyValuePair<string,Mail.tagMail> line in mailDic){
					if(line.Value.gift_kind!="food") continue;
					if(root_mail.transform.Find(line.Key)!=null){
						tempObj = root_mail.transform.Find(line.Key).gameObject;
						tempObj.transform.Find("in_check").gameObject.SetActive(true);
						allclick_food += mailDic[line.Key].gift_count;
						selectSortList.Add(line.Key);
						selectSortObjList.Add(line.Key, tempObj);
					}
				}
				break;
			case "clover":
				foreach(KeyValuePair<string,Mail.tagMail> line in mailDic){
					if(line.Value.gift_kind!="clover") continue;
					if(root_mail.transform.Find(line.Key)!=null){
						tempObj = root_mail.transform.Find(line.Key).gameObject;
						tempObj.transform.Find("in_check").gameObject.SetActive(true);
						allclick_clover += mailDic[line.Key].gift_count;
						selectSortList.Add(line.Key);
						selectSortObjList.Add(line.Key, tempObj);
					}
				}
				break;
			case "cash":
				foreach(KeyValuePair<string,Mail.tagMail> line in mailDic){
					if(line.Value.gift_kind!="cash") continue;
					if(root_mail.transform.Find(line.Key)!=null){
						tempObj = root_mail.transform.Find(line.Key).gameObject;
						tempObj.transform.Find("in_check").gameObject.SetActive(true);
						allclick_cash += mailDic[line.Key].gift_count;
						selectSortList.Add(line.Key);
						selectSortObjList.Add(line.Key, tempObj);
					}
				}
				break;
			case "other":
				//만약 정렬이 gold랑 food면 반복문을 돌려서 소트 타입과 맞는 키를 찾는다.
				foreach(KeyValuePair<string,Mail.tagMail> line in mailDic){
					
					if(line.Value.gift_kind=="gold" || line.Value.gift_kind=="food" ||
					   line.Value.gift_kind=="cash" || line.Value.gift_kind=="clover") continue;
					// Mails in the "other" tab add nothing to the totals, because the counters
					// track only the four currencies.
					if(root_mail.transform.Find(line.Key)!=null){
						ispossible = true;
						tempObj = root_mail.transform.Find(line.Key).gameObject;
						switch(mailDic[tempObj.name].gift_kind){
						case "itemgacha": case "rune6": case "rune5": case "runegold": case "runecash": 
							ispossible=false; 
							break;
						}

						if(!ispossible)continue;
						
						tempObj.transform.Find("in_check").gameObject.SetActive(true);
						selectSortList.Add(line.Key);
						selectSortObjList.Add(line.Key, tempObj);
					}
				}
				break;
			}
		}
		else{
			// Turning off reuses ClearAllClickLabel, which had already run at the top of the
			// method.
			selectAll = false;
			selectallcheck.SetActive(false);
			ClearAllClickLabel();
		}
		SetAllClickLabel();
	}

	/// <summary>
	/// Icon handler; the parent row's name is the mail id. It opens a popup that describes the gift
	/// kind.
	/// </summary>
	private void ViewMailItem(GameObject g){
		string tempIcon = g.transform.parent.gameObject.name;

		tempIcon = mailDic [tempIcon].gift_kind;

		switch(tempIcon){
		// An empty kind and "x" both mean the mail carries no gift and share one text.
		case "":
		case "x": 		menuMng.OpenPopupWindow(Language.Instance.GetText(882));	break;
		case "clover":	menuMng.OpenPopupWindow(Language.Instance.GetText(1600));	break;
		case "gold": 	menuMng.OpenPopupWindow(Language.Instance.GetText(1601));	break;
		case "food": 	menuMng.OpenPopupWindow(Language.Instance.GetText(1602));	break;
		case "sotang": 	menuMng.OpenPopupWindow(Language.Instance.GetText(1603));	break;
		case "potionattack": 	case "potionspeed": 	case "potionshield": 	case "potionaddspeed": 	case "potionrich": 	case "potionexp": 
			// Substring(6) removes the six-letter "potion" prefix, so "potionspeed" looks up
			// "speed" in shop_potionList.
			string potioninfo = "[ " +DataBase.Instance.shop_potionList[tempIcon.Substring(6)].title + " ]\n\n" + DataBase.Instance.shop_potionList[tempIcon.Substring(6)].sideinfo;
			menuMng.OpenPopupWindow(potioninfo);
			break;
		case "runeoptionchange":	menuMng.OpenPopupWindow(Language.Instance.GetText(1605));	break;
		case "socketsuccess": 		menuMng.OpenPopupWindow(Language.Instance.GetText(1606));	break;
		case "darksoul": 			menuMng.OpenPopupWindow(Language.Instance.GetText(1607));	break;
		case "cash": 				menuMng.OpenPopupWindow(Language.Instance.GetText(1608));	break;
		case "goldskull": 			menuMng.OpenPopupWindow(Language.Instance.GetText(1609));	break;
		case "whiteskull": 			menuMng.OpenPopupWindow(Language.Instance.GetText(1610));	break;
		case "itemgacha": 			menuMng.OpenPopupWindow(Language.Instance.GetText(1611));	break;
		case "runecash": 			menuMng.OpenPopupWindow(Language.Instance.GetText(1612));	break;
		case "runegold": 			menuMng.OpenPopupWindow(Language.Instance.GetText(1613));	break;
		case "rune5": 				menuMng.OpenPopupWindow(Language.Instance.GetText(1614));	break;
		case "rune6": 				menuMng.OpenPopupWindow(Language.Instance.GetText(1615));	break;
		default:
			// Any other kind is used as an itemInfoList key, and a kind missing from that
			// dictionary throws KeyNotFoundException.
			string iteminfo = "[ " +DataBase.Instance.itemInfoList[tempIcon].title + " ]\n\n" + DataBase.Instance.itemInfoList[tempIcon].info;
			menuMng.OpenPopupWindow(iteminfo);
			break;
		}
	}
	
	/// <summary>
	/// 개별 리스트 클릭
	/// </summary>
	private 	void ClickCheckMail(GameObject g){
		tempObj = g.transform.parent.gameObject;
		// Remembered so DeleteMail_Popup can act on the last tapped row.
		clickMailName = tempObj.name;

		AudioManager.Instance.Play(9,false,"effect",1);
		string tempitemname = tempObj.name;

		bool tempBool = false;
		bool iswarn = false;
		//모두선택으로 이용할시 처리
		if(isCheckListTicket()){
			tempBool = true;
		}

		//선택한 리스트의 체크가 이미 되어 있어 있을때
		if(tempObj.transform.Find("in_check").gameObject.activeSelf){
			//gift 종류에 따라서 
			switch(mailDic[tempitemname].gift_kind){
			// Kinds that are not currencies have nothing to subtract, so they only lose their
			// checkmark.
			case "cash": allclick_cash -= mailDic[tempitemname].gift_count;	break;
			case "gold": allclick_gold -= mailDic[tempitemname].gift_count;	break;
			case "food": allclick_food -= mailDic[tempitemname].gift_count;	break;
			case "clover": allclick_clover -= mailDic[tempitemname].gift_count;	break;
			default: break;
			}
			tempObj.transform.Find("in_check").gameObject.SetActive(false);
			selectSortList.Remove(tempitemname);
			selectSortObjList.Remove(tempitemname);
		}
		//리스트가 체크가 안되어 있을 경우
		else{
			switch(mailDic[tempObj.name].gift_kind){

			// A refused currency is not added here, and the checkmark below is also skipped, so
			// the totals stay in step with the checked rows.
			case "cash": if(!tempBool) allclick_cash += mailDic[tempitemname].gift_count;	break;
			case "gold": if(!tempBool) allclick_gold += mailDic[tempitemname].gift_count;	break;
			case "food": if(!tempBool) allclick_food += mailDic[tempitemname].gift_count;	break;
			case "clover": if(!tempBool) allclick_clover += mailDic[tempitemname].gift_count;	break;
			case "rune6": case "rune5": case "runecash": case "runegold": 
				if(SaveLoadManager.Instance.GetBuildingLevelFindMax("blackplace")==0){ iswarn = true; tempBool = true; }
				else{
					if(selectSortList.Count>0)	tempBool=true;
				}
				break;
			case "itemgacha":
				if(selectSortList.Count>0)	tempBool=true;
				break;
			}

			if(!tempBool){
				tempObj.transform.Find("in_check").gameObject.SetActive(true);
				selectSortList.Add(tempitemname);
				selectSortObjList.Add(tempitemname, tempObj);
			}
			else{
				if(iswarn)	menuMng.OpenPopupWindow(Language.Instance.GetText(382));		//켜진 룬 집이 없는 경우
				else		menuMng.OpenPopupWindow(Language.Instance.GetText(297));
			}
		}
		SetAllClickLabel();
	}

	/// <summary>
	/// Returns true if any checked mail is a ticket kind. It scans the whole list, and an empty
	/// list gives false.
	/// </summary>
	private bool isCheckListTicket(){
		bool tempBool= false;
		for(int i=0; i<selectSortList.Count; i++){
			switch(mailDic[selectSortList[i]].gift_kind){
			case "itemgacha": case "rune6": case "rune5": case "runecash": case "runegold": tempBool=true; break;
			}
		}
		return tempBool;
	}

	/// <summary>
	/// 날짜별 정렬
	/// </summary>
	private void ClickDateOrder(){
		DateOrderby();
		SortMail();
	}

	/// <summary>
	/// The flip affects only dateOrder; the sort itself happens in DateOrderbyStay.
	/// </summary>
	private void DateOrderby(){
		//내림차순 오름차순만 정하는 용도
		if(dateOrder == 0){
			dateOrder = 1;
		}
		else{
			dateOrder = 0;
		}
		DateOrderbyStay();
	}

	/// <summary>
	/// 날짜 정렬 화살표 방향 바꾸기
	/// </summary>
	private void DateOrderbyStay(){
		//내림차순 오름차순만 정하는 용도
		if(dateOrder == 0){
			orderIcon.GetComponent<UISprite>().spriteName = "mail_icon_up";
			orderLabel.text = Language.Instance.GetText(718);
			mailDic = mailDic.OrderByDescending(x => x.Value.date).ToDictionary(pair => pair.Key, pair => pair.Value);
		}
		else{
			orderIcon.GetComponent<UISprite>().spriteName = "mail_icon_down";
			orderLabel.text = Language.Instance.GetText(717);
			mailDic = mailDic.OrderBy(x => x.Value.date).ToDictionary(pair => pair.Key, pair => pair.Value);
		}
	}

	/// <summary>
	/// 정렬타입에 맞는 리스트 출력
	/// </summary>
	private 	void SortMail(){
		int index = 0;
		switch(selectSortType){
		case "all":
			foreach(KeyValuePair<string,Mail.tagMail> line in mailDic){
				tempMail = root_mail.transform.Find(line.Key);
				if(tempMail!=null){
					tempMail.gameObject.SetActive(true);
					tempMail.localPosition = new Vector3(0,index*-80,0);
					index++;
				}
			}
			break;
		case "cash":
		case "clover":
		case "food":
		case "gold":
			//만약 정렬이 gold랑 food면 반복문을 돌려서 소트 타입과 맞는 키를 찾는다.
			foreach(KeyValuePair<string,Mail.tagMail> line in mailDic){
				
				tempMail = root_mail.transform.Find(line.Key);
				if(tempMail!=null){
					if(line.Value.gift_kind != selectSortType)	{tempMail.gameObject.SetActive(false); continue; }
					tempMail.gameObject.SetActive(true);
					tempMail.localPosition = new Vector3(0,index*-80,0);
					index++;
				}
			}
			break;
		case "other":
			//만약 정렬이 gold랑 food면 반복문을 돌려서 소트 타입과 맞는 키를 찾는다.
			foreach(KeyValuePair<string,Mail.tagMail> line in mailDic){
				
				tempMail = root_mail.transform.Find(line.Key);
				if(tempMail!=null){
					if(line.Value.gift_kind == "gold" ||line.Value.gift_kind == "food" 
						||line.Value.gift_kind == "clover" ||line.Value.gift_kind == "cash")	{tempMail.gameObject.SetActive(false); continue; }
					tempMail.gameObject.SetActive(true);
					tempMail.localPosition = new Vector3(0,index*-80,0);
					index++;
				}
			}
			break;
		}
		// Resets the scroll view after moving the rows, so the view fits the new content.
		root_mail.GetComponent<UIScrollView>().InvokeReset(null, 0);
		// Shows the count of all mails, not just the rows visible in the current tab.
		menuMng.label_mailcount.text = mailDic.Count.ToString();
	}

	/// <summary>
	/// 메일 체크
	/// </summary>
	/// <returns>The check.</returns>
	public	IEnumerator MailCheck()
	{
		label_empty.enabled = true;
		WWWForm form = new WWWForm();
		form.AddField("uid",DataBase.Instance.uid);
		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			label_empty.enabled = false;
			if(!iserror){

				if(wwwtext=="error"){		//API server internal error
					BackGround.Instance.OpenErrorPopup("MAILLIST",0);
				}
				else if(wwwtext!=string.Empty){
				tempMailStr = wwwtext;
					JArray jlist = JArray.Parse(tempMailStr);
					mailDic.Clear();
					foreach(JObject json in jlist){
						// A repeated u makes Add throw, and a non-integer c makes int.Parse throw.
						mailDic.Add( json["u"].ToString(), new Mail.tagMail(json["t"].ToString(), json["tg"].ToString(),json["k"].ToString(), int.Parse(json["c"].ToString()), (json["r"].ToString()=="1")?true:false));
					}
					//삭된 목록이 있을지 모르니 우선적으로 한번 체크
					foreach(Transform child in root_mail.transform){
						//만약 목록에 child가 없다면
						if(!mailDic.ContainsKey(child.name)){
							// Destroy runs at the end of the frame, so destroying children while
							// enumerating root_mail does not break the loop.
							Destroy(child.gameObject);
						}
					}
					//리스트가 한번 돌때마다 현재 드로잉할 위치를 잡아줄 값  
					mailindex = 0;
					readindex = 0;
					// This pre-flip is undone by the flip inside DateOrderby, so the list is
					// re-sorted in the direction the user had chosen.
					if(dateOrder==0){	dateOrder = 1;	}
					else{dateOrder = 0;	}
					DateOrderby();
					foreach(KeyValuePair<string,Mail.tagMail> line in mailDic){
						//아직 배치가 안됨으로 재배치하도록 만듬
						if(root_mail.transform.Find(line.Key))	tempMail = root_mail.transform.Find(line.Key);
						else{
							//리스트에 있는게 새로운 메일이라면 리스트 생성
							objMail = (GameObject)Instantiate(maillistObj);
							tempMail = objMail.transform;
							tempMail.parent = root_mail.transform;
							tempMail.localScale = Vector3.one;
							
							// The delete button calls DeleteMail on this object; only the target
							// is set for the check box and the icon.
							tempMail.Find("btn_delete").GetComponent<UIButtonMessage>().functionName = "DeleteMail";
							tempMail.Find("btn_delete").GetComponent<UIButtonMessage>().target = gameObject;

							tempMail.Find("back_check").GetComponent<UIButtonMessage>().target = gameObject;

							tempMail.Find("icon").GetComponent<UIButtonMessage>().target = gameObject;

							//삭제 시간
							totalSec = 604800-(int)(DataBase.Instance.serverTime - Convert.ToDateTime(mailDic[line.Key].date)).TotalSeconds;

							// A mail older than seven days is clamped to zero rather than showing
							// a negative time.
							if(totalSec<0)	totalSec = 0;

							days = totalSec / 86400;
							hours = (totalSec % 86400) / 3600;
							minute = (totalSec % 86400) % 3600 / 60;
							tempStr = string.Empty;
							// Shows only the largest nonzero unit, followed by text 37, 38 or 39.
							// Under a minute, including zero, it shows "0" with the minute text.
							if(days==0 && hours==0 && minute>0)		tempStr = minute + Language.Instance.GetText(39);
							else if(days ==0 && hours>0)			tempStr = hours + Language.Instance.GetText(38);
							else if(days >0 )						tempStr = days + Language.Instance.GetText(37);
							else									tempStr = "0"+Language.Instance.GetText(39);

							tempMail.Find("label_delete").GetComponent<UILabel>().text = tempStr;
							tempMail.Find("label_delete").GetComponent<UILabel>().MakePixelPerfect();


							//태그 문구 변경
							strarr = line.Value.mailtag.Split('|');

							tempMail.Find("label_count").GetComponent<UILabel>().text = "x" + line.Value.gift_count;
							tempMail.Find("label_count").GetComponent<UILabel>().MakePixelPerfect();

							if(line.Value.mailtag != null){
								if(line.Value.mailtag != string.Empty){
									switch(strarr[0]){
									case "#monthcash#": ((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1400).Replace("X",strarr[1]); break;
									case "#gamecheck#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1401); break;
									case "#mainmission#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1402); break;
									case "#dailymission#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1403); break;
									case "#supportmission#": 		((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1404); break;
									case "#attend#": 				((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1405); break;
									case "#pumasi#": 				((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1406); break;
									case "#cleartema#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1407); break;
									case "#join#": 					((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1408); break;
									case "#adview#": 				((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1409); break;
									case "#aibattle1#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1410); break;
									case "#aibattle2#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1411); break;
									case "#battleshield#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1412); break;
									case "#leveluppack#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1413); break;
									case "#coupon#": 				((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1414); break;
									case "#shop_package#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1415); break;
									case "#connect#": 				((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1416); break;
									case "#offerwall#": 				((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1417); break;
									case "#gmpresent1#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1418); break;
									case "#gmpresent2#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1419); break;
									case "#gmpresent3#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1420); break;
									case "#gmpresent4#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1421); break;
									case "#gmpresent5#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1422); break;
									case "#gmpresent6#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1423); break;
									case "#gmpresent7#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1427); break;
									case "#gmpresent8#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1428); break;
									case "#gmpresent9#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1429); break;
										
									case "#gmpresent10#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1430); break;
									case "#gmpresent11#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1431); break;
									case "#gmpresent12#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1432); break;
									case "#gmpresent13#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1433); break;
									case "#gmpresent14#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1434); break;
									case "#gmpresent15#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1435); break;
									case "#gmpresent16#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1436); break;
									case "#gmpresent17#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1437); break;
									case "#gmpresent18#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1438); break;
									case "#gmpresent19#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1439); break;
									case "#gmpresent20#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1440); break;
									case "#sorry#": 				((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1441); break;
									case "#event#": 				((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1424); break;
									case "#wbsotang#": 				((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1426); break;
									case "#infinityshop#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1442); break;
									case "#bugreport#": 			((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1443); break;
									// An unknown tag, an empty tag and a null tag all fall back to
									// text 1425.
									default:						((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1425); break;
									}
								}
								else{((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1425);}


							}



							else{((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).text = Language.Instance.GetText(1425);}
							((UILabel)tempMail.Find("label_info").GetComponent<UILabel>()).MakePixelPerfect();

						}
						// Every row, new or reused, gets its slot position here.
						tempMail.localPosition = new Vector3(0,mailindex*-80,0);
						// Naming the row after its key is what lets Find(line.Key) locate it in
						// every other method.
						tempMail.name = line.Key;
						
						tempsize = 0.6f;

						// The atlas is reset to bigicon each time because the potion cases switch
						// it to the main atlas.
						tempMail.Find("icon").GetComponent<UISprite>().enabled = true;
						tempMail.Find("icon").GetComponent<UISprite>().atlas = menuMng.GetAtlas("bigicon");

						//아이콘 설정
						//우편 리스트 아이템에서 아이콘 보이는 값
						switch(line.Value.gift_kind){
						// No gift: the icon is hidden but keeps its slot.
						case "":
						case "x": tempMail.Find("icon").GetComponent<UISprite>().enabled = false;	break;
						case "clover":					tempsize = 0.6f;	tempMail.Find("icon").GetComponent<UISprite>().spriteName = "bigicon_clover";			break;
						case "gold": 					tempsize = 0.6f;	tempMail.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_gold";					break;
						case "food": 					tempsize = 0.6f;	tempMail.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_food";					break;
						case "sotang": 					tempsize = 0.6f;	tempMail.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_sotang";				break;
						case "potionattack": 			tempsize = 0.7f;
							tempMail.Find("icon").GetComponent<UISprite>().atlas = menuMng.GetAtlas("main");	tempMail.Find("icon").GetComponent<UISprite>().spriteName = "potion_attack_big";			break;
						case "potionspeed": 			tempsize = 0.7f;
							tempMail.Find("icon").GetComponent<UISprite>().atlas = menuMng.GetAtlas("main");	tempMail.Find("icon").GetComponent<UISprite>().spriteName = "potion_speed_big";				break;
						case "potionshield": 			tempsize = 0.7f;
							tempMail.Find("icon").GetComponent<UISprite>().atlas = menuMng.GetAtlas("main");	tempMail.Find("icon").GetComponent<UISprite>().spriteName = "potion_shield_big";				break;
						case "potionaddspeed": 			tempsize = 0.7f;
							tempMail.Find("icon").GetComponent<UISprite>().atlas = menuMng.GetAtlas("main");	tempMail.Find("icon").GetComponent<UISprite>().spriteName = "potion_addspeed_big";			break;
						case "potionrich": 				tempsize = 0.7f;
							tempMail.Find("icon").GetComponent<UISprite>().atlas = menuMng.GetAtlas("main");	tempMail.Find("icon").GetComponent<UISprite>().spriteName = "potion_rich_big";				break;
						case "potionexp": 				tempsize = 0.7f;
							tempMail.Find("icon").GetComponent<UISprite>().atlas = menuMng.GetAtlas("main");	tempMail.Find("icon").GetComponent<UISprite>().spriteName = "potion_exp_big";				break;
						case "runeoptionchange": 		tempsize = 0.3f;
							// The Persian language uses sprite variants with the "_iran" suffix.
							if(DataBase.Instance.selectLanguage == TYPE_LANGUAGE.PERSIA)
									tempMail.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_runeoptionchange_iran";
							else	tempMail.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_runeoptionchange";
							break;
						case "socketsuccess": 			tempsize = 0.3f;
							if(DataBase.Instance.selectLanguage == TYPE_LANGUAGE.PERSIA)
									tempMail.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_socketsuccess_iran";
							else	tempMail.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_socketsuccess";
							break;
						case "darksoul": 				tempsize = 0.6f;	tempMail.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_darksoul";				break;
						case "cash": 					tempsize = 0.6f;	tempMail.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_cash";					break;
						case "goldskull": 				tempsize = 0.6f;	tempMail.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_goldskull";			break;
						case "whiteskull": 				tempsize = 0.6f;	tempMail.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_skull";				break;

						case "itemgacha": 				tempsize = 0.6f;	
							if(DataBase.Instance.selectLanguage == TYPE_LANGUAGE.PERSIA)
								tempMail.Find("icon").GetComponent<UISprite>().spriteName = "ticket_itemgacha_iran";
							else tempMail.Find("icon").GetComponent<UISprite>().spriteName = "ticket_itemgacha";		break;
						case "runecash": 				tempsize = 0.6f;	
							if(DataBase.Instance.selectLanguage == TYPE_LANGUAGE.PERSIA)
								tempMail.Find("icon").GetComponent<UISprite>().spriteName = "ticket_runecash_iran";
							else tempMail.Find("icon").GetComponent<UISprite>().spriteName = "ticket_runecash";		break;
						case "runegold": 				tempsize = 0.6f;	
							if(DataBase.Instance.selectLanguage == TYPE_LANGUAGE.PERSIA)
								tempMail.Find("icon").GetComponent<UISprite>().spriteName = "ticket_runegold_iran";
							else tempMail.Find("icon").GetComponent<UISprite>().spriteName = "ticket_runegold";		break;
						case "rune5": 					tempsize = 0.6f;	
							if(DataBase.Instance.selectLanguage == TYPE_LANGUAGE.PERSIA)
								tempMail.Find("icon").GetComponent<UISprite>().spriteName = "ticket_rune5_iran";
							else tempMail.Find("icon").GetComponent<UISprite>().spriteName = "ticket_rune5";			break;
						case "rune6": 					tempsize = 0.6f;	
							if(DataBase.Instance.selectLanguage == TYPE_LANGUAGE.PERSIA)
								tempMail.Find("icon").GetComponent<UISprite>().spriteName = "ticket_rune6_iran";		
							else tempMail.Find("icon").GetComponent<UISprite>().spriteName = "ticket_rune6";			break;

						// Any other kind is parsed as an integer. Below 4 it maps to "piece_" plus
						// the NAMELIST_CHAR entry, so "2" becomes "piece_" + NAMELIST_CHAR[2]; a
						// larger number is used as the sprite name itself. A non-numeric kind
						// makes int.Parse throw.
						default:
							if(line.Value.gift_kind != string.Empty || (line.Value.gift_kind != "x" || line.Value.gift_kind != null)){
								tempsize = 0.3f;
								if(int.Parse(line.Value.gift_kind)<4){
									tempMail.Find("icon").GetComponent<UISprite>().spriteName = "piece_" + Constants.NAMELIST_CHAR[int.Parse(line.Value.gift_kind)];
									
								}else{
									tempMail.Find("icon").GetComponent<UISprite>().spriteName = "" + line.Value.gift_kind;
								}
							}
							break;
						}
						// MakePixelPerfect sets the sprite's native size first, and the scale
						// below then shrinks it by the per-kind factor.
						tempMail.Find("icon").GetComponent<UISprite>().MakePixelPerfect();

						tempMail.Find("icon").localScale = Vector3.one * tempsize;

						mailindex++;
						// readindex is counted over every mail, including reused rows.
						if(!line.Value.reading) readindex ++;
					}
					root_mail.GetComponent<UIScrollView>().InvokeReset(null, 0);
				}
				// Runs after any reply without a transport error, including "error", so the
				// current tab is always reapplied.
				DateOrderbyStay();
				SortMail();
			}else{
				BackGround.Instance.OpenErrorPopup("MAILLIST",1);
			}
		};
		// Waits until BackGround's request coroutine finishes; the callback runs inside it.
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form,"BBS/getMailList.php", "mail_getlist", sv));
	}


	/// <summary>
	/// 삭제된 메일을 지운다
	/// </summary>
	private	void RefreshDeleteMail(){
		
		foreach(Transform child in root_mail.transform){
			//만약 목록에 child가 없다면
			if(!mailDic.ContainsKey(child.name)){
				Destroy(child.gameObject);
			}
		}
	}

	/// <summary>
	/// Repositions the existing rows in mailDic order and resets their icons. It never creates
	/// rows, and the kinds it does not list fall through to the numeric default branch.
	/// </summary>
	private	void RefreshMail(){
		RefreshDeleteMail();
		//리스트가 한번 돌때마다 현재 드로잉할 위치를 잡아줄 값  
		mailindex = 0;
		foreach(KeyValuePair<string,Mail.tagMail> line in mailDic){
			//배치가 되어있어 치환
			if(root_mail.transform.Find(line.Key)){
				tempMail = root_mail.transform.Find(line.Key);
				
				tempMail.localPosition = new Vector3(0,mailindex*-80,0);
				
				tempsize = 0.6f;
				
				tempMail.Find("icon").GetComponent<UISprite>().enabled = true;
				
				switch(line.Value.gift_kind){
				case "":
				case "x": tempMail.Find("icon").GetComponent<UISprite>().enabled = false;	break;
				case "clover":					tempsize = 0.6f;	tempMail.Find("icon").GetComponent<UISprite>().spriteName = "bigicon_clover";		break;
				case "gold": 					tempsize = 0.6f;	tempMail.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_gold";			break;
				case "food": 					tempsize = 0.6f;	tempMail.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_food";			break;
				case "sotang": 					tempsize = 0.6f;	tempMail.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_sotang";		break;
				case "runeoptionchange": 		tempsize = 0.6f;	tempMail.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_";				break;
				case "socketsuccess": 			tempsize = 0.6f;	tempMail.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_";				break;
				case "darksoul": 				tempsize = 0.6f;	tempMail.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_darksoul";		break;
				case "cash": 					tempsize = 0.6f;	tempMail.Find("icon").GetComponent<UISprite>().spriteName = "bigitem_cash";			break;
				default:
					tempsize = 0.3f;
					if(int.Parse(line.Value.gift_kind)<4){
						tempMail.Find("icon").GetComponent<UISprite>().spriteName = "piece_" + Constants.NAMELIST_CHAR[int.Parse(line.Value.gift_kind)];
						
					}else{
						tempMail.Find("icon").GetComponent<UISprite>().spriteName = "" + line.Value.gift_kind;
					}
					break;
				}
				tempMail.Find("icon").GetComponent<UISprite>().MakePixelPerfect();
				
				tempMail.Find("icon").localScale = Vector3.one * tempsize;
				
				mailindex++;
			}
			
			// This reset runs once per mail in the loop, not once at the end.
			root_mail.GetComponent<UIScrollView>().InvokeReset(null, 0);
		}
	}

	/// <summary>
	/// Id of the mail that the delete request acts on; RealDeleteMail reads it after the
	/// confirmation popup.
	/// </summary>
	private string 			clickName;

	/// <summary>
	/// 삭제
	/// </summary>
	private void DeleteMail(GameObject g){
		AudioManager.Instance.Play(9,false,"effect",1);
		clickName = g.transform.parent.name;

		if(mailDic[clickName].gift_count >0 || mailDic[clickName].gift_kind != string.Empty)	menuMng.OpenPopupWindow(Language.Instance.GetText(377), gameObject,"RealDeleteMail");
		else StartCoroutine("RealDeleteMail");
	}

	/// <summary>
	/// Row prefab loaded in StartInit and cloned for each new mail.
	/// </summary>
	private GameObject								maillistObj;
	private string									clickMailName;

	/// <summary>
	/// Same as DeleteMail, but for the row last tapped through ClickCheckMail.
	/// </summary>
	private void DeleteMail_Popup(){
		AudioManager.Instance.Play(9,false,"effect",1);
		clickName = clickMailName;
		
		if(mailDic[clickName].gift_count >0 || mailDic[clickName].gift_kind != string.Empty)	menuMng.OpenPopupWindow(Language.Instance.GetText(377), gameObject,"RealDeleteMail");
		else StartCoroutine("RealDeleteMail");
	}
	
	
	/// <summary>
	/// Posts useruid and mailid to deleteMail.php. On "success" it removes the mail locally,
	/// destroys its row and reapplies the current tab, which also clears the selection. Any other
	/// non-error reply changes nothing except the guard flag. The flag is reset at the start of the
	/// callback, so it covers only the time the request is in flight.
	/// </summary>
	private	IEnumerator RealDeleteMail(){
		if(deletemail) yield break;
		deletemail = true;
		menuMng.ClosePopupWindow(true);
		AudioManager.Instance.Play(9,false,"effect",1);
		
		WWWForm form = new WWWForm();
		form.AddField("useruid", DataBase.Instance.uid);
		form.AddField("mailid", clickName);
		
		
		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			deletemail = false; 
			if(!iserror){
				if(wwwtext=="error"){		//API server internal error
					BackGround.Instance.OpenErrorPopup("MAILDELETE",0);
				}
				else if(wwwtext=="success"){
					menuMng.ClosePopupWorldCheck(null);
					mailDic.Remove(clickName);
					RefreshDeleteMail();
					ClickSortMenu("back_"+selectSortType);
				}
			}else{
				BackGround.Instance.OpenErrorPopup("MAILDELETE",1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form,"BBS/deleteMail.php", "mail_delmail", sv));
	}

	/// <summary>
	/// True while a bring request is in flight, so repeated taps are ignored.
	/// </summary>
	private bool					bringallgift;
	/// <summary>
	/// Reward tokens from the last bring reply.
	/// </summary>
	private string[]				tempstr;
	
	/// <summary>
	/// Collects the checked mails in one request. The ids are joined with a trailing '|', so "a"
	/// and "b" are sent as "a|b|". Nothing is sent when nothing is checked.
	/// </summary>
	private	IEnumerator BringAllGift(){
		if(selectSortList.Count==0) yield break;
		if(bringallgift) yield break;
		bringallgift = true;
		string tempStr = string.Empty;
		for(int i=0; i<selectSortList.Count; i++){
			tempStr = tempStr + selectSortList[i] + "|";
		}

		WWWForm form = new WWWForm();
		form.AddField("useruid", DataBase.Instance.uid);
		form.AddField("maillist",tempStr); 
		
		
		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext) {
			bringallgift = false;
			if(!iserror){
				if(wwwtext=="error"){		//API server internal error
					BackGround.Instance.OpenErrorPopup("MAILBRING",0);
				}
				else{
					// The reply is a list of tokens separated by '|'; empty tokens, such as one
					// after a trailing '|', are skipped below.
					tempstr = wwwtext.Split('|');
					//튜토리얼 문제로 인하여 정보가 업데이트 된후 우편의 정보를 활성화 시켜서 넘겨준다.
					for(int i=0; i<tempstr.Length; i++){
						if(tempstr[i]!=string.Empty && tempstr[i]!=null){
							// A clover token has the form clover_amount_time, and both values are
							// saved as text.
							if(tempstr[i].Split('_')[0] == "clover"){
								SaveLoadManager.Instance.SetSaveData("clover", tempstr[i].Split('_')[1]);
								SaveLoadManager.Instance.SetSaveData("clovertime", tempstr[i].Split('_')[2]);
							} else if(tempstr[i].Split('#')[0]=="rune6" || tempstr[i].Split('#')[0]=="rune5" || tempstr[i].Split('#')[0]=="runegold" || tempstr[i].Split('#')[0]=="runecash"){
								string[] gachetempstr = tempstr[i].Split('#')[1].Split('&');

								SaveLoadManager._tagRuneInven tempInven = new SaveLoadManager._tagRuneInven(gachetempstr[0], gachetempstr[1], gachetempstr[2], 0, 0, gachetempstr[3], 0 , 0);
								SaveLoadManager.Instance.runeInven.Add(tempInven);
								// Opens the card popup for this rune. ClickCheckMail allows a
								// ticket only when it is the sole checked mail, so one bring
								// yields at most one ticket.
								OpenGachaRune(tempInven);

								// Only rune6 and rune5 are announced through Notice_Gacha;
								// runegold and runecash are added silently.
								switch(tempstr[i].Split('#')[0]){
								case "rune6":
									SaveLoadManager.Instance.client.Notice_Gacha(0, DataBase.Instance.solidierInfoList[DataBase.Instance.runeInfoList[gachetempstr[1]].solidier].title, DataBase.Instance.runeInfoList[gachetempstr[1]].runename);
									break;
								case "rune5":
									SaveLoadManager.Instance.client.Notice_Gacha(1, "", DataBase.Instance.runeInfoList[gachetempstr[1]].runename);
									break;
								default:
									break;
								}
							} else if(tempstr[i].Split('#')[0] == "itemgacha"){
								// An item ticket token has the form
								// itemgacha#id_count&id_count...; empty parts are skipped, and
								// each item is added to the inventory before the cards are shown.
								string[] gachetempstr = tempstr[i].Split('#')[1].Split('&');
								for(int k=0; k<gachetempstr.Length; k++){
									if(CommonValue.isStringNull(gachetempstr[k]))continue;
									string[] itemgachetempstr = gachetempstr[k].Split('_');
									SaveLoadManager.Instance.AddItem(itemgachetempstr[0], int.Parse(itemgachetempstr[1]));
								}

								OpenGachaItem(tempstr[i].Split('#')[1]);
							}else if(tempstr[i].Split('_')[0]=="goldskull"){		//goldskull_100
								// The goldskull value is saved as daily_count and the whiteskull
								// value as ai_count.
								SaveLoadManager.Instance.SetSaveData("daily_count", tempstr[i].Split('_')[1]);
							}else if(tempstr[i].Split('_')[0]=="whiteskull"){
								SaveLoadManager.Instance.SetSaveData("ai_count", tempstr[i].Split('_')[1]);
							}else SaveLoadManager.Instance.SetProperty(tempstr[i].Split('_')[0], int.Parse(tempstr[i].Split('_')[1]));
						}
					}
					
					// Rewards from the reply have been saved at this point; the loop below updates
					// the local displays and inventories for each checked mail.
					AudioManager.Instance.Play(116, false, "effect", 3);
					menuMng.OpenPopupInvoke(Language.Instance.GetText(99), false);
					for(int a=0; a<selectSortList.Count; a++){
						switch(mailDic[selectSortList[a]].gift_kind){
						// Currencies only need their on-screen values refreshed, since the reply
						// tokens already stored the new amounts.
						case "gold": menuMng.RefreshMoney(); 		break;
						case "cash": menuMng.RefreshMoney(); 		break;
						case "food": menuMng.RefreshMoney(); 		break;
						// Tickets, skulls and these other kinds are handled by their reply tokens
						// or nowhere on the client, so the loop does nothing for them.
						case "darksoul": case "socketsuccess": case "runeoptionchange": case "sotang": case "goldskull": case "whiteskull": case "rune6": case "rune5": case "runegold": case "runecash": case "itemgacha":
							break;
						case "clover": menuMng.RefreshClover(); 	break;
						case "potionattack": case "potionspeed": case "potionshield": case "potionaddspeed": case "potionrich": case "potionexp":
							// An existing potion entry is read, its count raised by the mail's
							// count, and stored back; a new potion is added with that count.
							if(SaveLoadManager.Instance.potionList.ContainsKey(mailDic[selectSortList[a]].gift_kind)){
								SaveLoadManager._potioinInven tempPotion = SaveLoadManager.Instance.potionList[mailDic[selectSortList[a]].gift_kind];
								tempPotion.count += mailDic[selectSortList[a]].gift_count;
								SaveLoadManager.Instance.potionList[mailDic[selectSortList[a]].gift_kind] = tempPotion;
							}
							else SaveLoadManager.Instance.potionList.Add(mailDic[selectSortList[a]].gift_kind, new SaveLoadManager._potioinInven(null,null,mailDic[selectSortList[a]].gift_count));
							break;
						default:
							// Any remaining kind is treated as an item id, and its count is added
							// to itemInven.
							if(SaveLoadManager.Instance.itemInven.ContainsKey(mailDic[selectSortList[a]].gift_kind)){
								SaveLoadManager.Instance.itemInven[mailDic[selectSortList[a]].gift_kind] = SaveLoadManager.Instance.itemInven[mailDic[selectSortList[a]].gift_kind] + mailDic[selectSortList[a]].gift_count;
							}
							else SaveLoadManager.Instance.itemInven.Add(mailDic[selectSortList[a]].gift_kind ,mailDic[selectSortList[a]].gift_count);
							break;
						}

						// Removing from mailDic is safe here because the loop walks
						// selectSortList, not the dictionary.
						mailDic.Remove(selectSortList[a]);
					}
					RefreshDeleteMail();
					// Reapplying the tab clears the now stale selection and lays out the remaining
					// rows.
					ClickSortMenu("back_"+selectSortType);
				}
			}else{
				BackGround.Instance.OpenErrorPopup("MAILBRING",1);
			}
		};
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form,"BBS/bringAllMail.php", "mail_bringall", sv));
	}

	
	/// <summary>
	/// Plays the close sound, lets the menu manager close its world check for this panel, and hides
	/// the panel.
	/// </summary>
	public					void Close(){
		AudioManager.Instance.Play(72,false,"effect",1);
		menuMng.ClosePopupWorldCheck(gameObject);
		gameObject.SetActive(false);
	}

	//gacha 
	public 	GameObject		popup_gacha;
	/// <summary>
	/// Card backs that animate before a reveal; they are paired by index with item_realobj, the
	/// revealed card faces.
	/// </summary>
	public	UISprite[]		item_gachaani;
	public	GameObject[]	item_realobj;
	
	//실제 룬 정보

	
	private	UILabel[]		realobj_labelname;
	/// <summary>
	/// Child widgets of each card face, cached by StartInit and indexed like item_realobj.
	/// </summary>
	private UISprite[]		realobj_blueeffect;
	private UISprite[]		realobj_outeffect;
	private	GameObject[]	realobj_viewicon;
	private UISprite[]		realobj_img;
	private UISprite[]		realobj_solidier;
	private UISprite[]		realobj_socket1;
	private UISprite[]		realobj_socket2;
	/// <summary>
	/// While true for a card, AniFull keeps looping its glow animation.
	/// </summary>
	private	bool[]			realobj_blueeffect_life;
	
	public	GameObject		gacha_closebtn;

	/// <summary>
	/// The rune from the last rune ticket, shown on its card and by ViewRune.
	/// </summary>
	private SaveLoadManager._tagRuneInven	gacharune;
	/// <summary>
	/// "rune" or "item"; it tells OpenGachaCard how to fill a card face.
	/// </summary>
	private string							mailgachaType;
	
	/// <summary>
	/// Resets the popup and shows only card 0, centred at (640, -360) with scale 0.8, because a
	/// rune ticket gives one rune.
	/// </summary>
	private void OpenGachaRune(SaveLoadManager._tagRuneInven _gacharune)
	{
		gacharune = _gacharune;
		mailgachaType = "rune";
		
		GachaInit();
		
		for(int i=0; i<item_gachaani.Length; i++){
			item_gachaani[i].gameObject.SetActive(false);
		}
		item_gachaani[0].gameObject.SetActive(true);
		item_gachaani[0].transform.localPosition = new Vector3(640,-360,0);
		item_realobj[0].transform.localPosition = new Vector3(640,-360,0);
		item_gachaani[0].transform.localScale = Vector3.one * 0.8f;
		item_realobj[0].transform.localScale = Vector3.one * 0.8f;
	}

	/// <summary>
	/// Splits "id_count&amp;id_count..." and stores each pair at its own index in the slot arrays;
	/// an empty part leaves that slot's old values. It then shows every card back at its gachapos10
	/// slot with scale 0.6.
	/// </summary>
	private void OpenGachaItem(string itemlist){
		string[] gachetempstr = itemlist.Split('&');

		for(int i=0; i<gachetempstr.Length; i++){
			if(CommonValue.isStringNull(gachetempstr[i]))continue;

			gachaitemlist_name[i] = gachetempstr[i].Split('_')[0];
			gachaitemlist_count[i] = int.Parse(gachetempstr[i].Split('_')[1]);
		}
		mailgachaType = "item";
		GachaInit();

		for(int i=0; i<item_gachaani.Length; i++){
			item_gachaani[i].gameObject.SetActive(true);
			item_gachaani[i].transform.localPosition = gachapos10[i];
			item_realobj[i].transform.localPosition = gachapos10[i];

			item_gachaani[i].transform.localScale = Vector3.one * 0.6f;
			item_realobj[i].transform.localScale = Vector3.one * 0.6f;
		}
	}
	
	/// <summary>
	/// Shows the popup and puts every card back on its first frame. It hides each face and its
	/// parts and stops the glow loops. The close button stays hidden until a card is opened.
	/// </summary>
	private void GachaInit(){
		popup_gacha.SetActive(true);
		for(int i=0; i<item_realobj.Length; i++){
			//머지않아 나올데니 (첫이미지는 반드시 이거로!)
			item_gachaani[i].spriteName = "gacha_ani_0";
			item_realobj[i].SetActive(false);
			
			realobj_outeffect[i].enabled = false;
			realobj_blueeffect[i].enabled = false;
			realobj_blueeffect_life[i] = false;

			item_gachaani[i].gameObject.SetActive(true);
			
			realobj_labelname[i].enabled = false;
			realobj_solidier[i].enabled = false;
			realobj_img[i].enabled = false;
			
			realobj_socket1[i].enabled = false;
			realobj_socket2[i].enabled = false;
		}
		
		gacha_closebtn.SetActive(false);
	}

	/// <summary>
	/// The card index is parsed from the characters after the tenth in the card object's name, so
	/// card names must end in their index.
	/// </summary>
	private	void ClickGachaCard(GameObject g){
		StartCoroutine(GachaCardBang(int.Parse(g.name.Substring(10))));
	}

	/// <summary>
	/// Cycles the frames gacha_ani_0 to gacha_ani_9 with a wait of 0.005 seconds each. After two
	/// full cycles, 20 frames in all, i reaches 2 and the card is opened. Each wait lasts at least
	/// one rendered frame.
	/// </summary>
	private	IEnumerator GachaCardBang(int cardindex){

		int temp = 0;
		int maxnum = 9;
		int i=0;
		
		while(true){
			item_gachaani[cardindex].spriteName = "gacha_ani_" + temp;

			yield return new WaitForSeconds(0.005f);
			temp++;
			if(temp>maxnum){
				temp=0;
				i++;
			}

			if(i>=2){
				OpenGachaCard(cardindex);
				yield break;
			}
		}
	}

	//확률에 관한 정보는 서버에서 주기때문에 룬일경우는 그 정보만 넣기만 하면 된다.
	//아이템으로 지급될 경우는 아이템만 몇개인지만 알려주면 됨
	private 	Vector3[]			gachapos10 = new Vector3[10];

	/// <summary>
	/// Item ids and counts for each card slot, filled by OpenGachaItem; there are ten slots.
	/// </summary>
	private string[]				gachaitemlist_name = new string[10];
	private int[]					gachaitemlist_count = new int[10];

	/// <summary>
	/// Swaps the card back for its face, shows the close button, starts the glow loop, fills the
	/// face for the current type, and finally fades the outline effect in and out.
	/// </summary>
	private	void OpenGachaCard(int cardindex){
		item_gachaani[cardindex].gameObject.SetActive(false);
		item_realobj[cardindex].SetActive(true);
		gacha_closebtn.SetActive(true);
		
		realobj_outeffect[cardindex].enabled = true;
		realobj_outeffect[cardindex].transform.localScale = Vector3.one;
		
		StartCoroutine(AniFull(cardindex));
		

		if(mailgachaType == "rune"){
			// A rune card shows the name coloured by grade, the soldier sprite "sol_" plus
			// solidier, and the stone sprite "stone_type_grade".
			realobj_labelname[cardindex].text = DataBase.Instance.runeInfoList[gacharune.name].runename;
			realobj_labelname[cardindex].color = CommonValue.Instance.GetRuneColor(DataBase.Instance.runeInfoList[gacharune.name].grade);
			realobj_labelname[cardindex].enabled = true;
			
			realobj_solidier[cardindex].enabled = true;
			realobj_solidier[cardindex].spriteName = "sol_" + DataBase.Instance.runeInfoList[gacharune.name].solidier;
			
			realobj_img[cardindex].enabled = true;
			
			realobj_img[cardindex].spriteName = "stone_"+
				DataBase.Instance.runeInfoList[gacharune.name].type +"_"
					+ DataBase.Instance.runeInfoList[gacharune.name].grade;

			
			realobj_socket1[cardindex].enabled = false;
			realobj_socket2[cardindex].enabled = false;
			
			// A socket icon shows only when that socket's name is not "x".
			if(gacharune.socket1_name != "x"){
				realobj_socket1[cardindex].enabled = true;
			}else{
				realobj_socket1[cardindex].enabled = false;
			}
			
			if(gacharune.socket2_name != "x"){
				realobj_socket2[cardindex].enabled = true;
			}else{
				realobj_socket2[cardindex].enabled = false;
			}
			
			realobj_viewicon[cardindex].GetComponent<UIButtonMessage>().target = gameObject;
			realobj_viewicon[cardindex].GetComponent<UIButtonMessage>().functionName = "ViewRune";
		}
		else{
			//상위 서버에서 번호로 내려온다면 우선 풀어주고
			string tempitem = gachaitemlist_name[cardindex];
			// An id below 100 maps to a "piece_" sprite through NAMELIST_CHAR, so "3" becomes
			// "piece_" + NAMELIST_CHAR[3]; "150" stays "150".
			if(int.Parse(tempitem)<100) tempitem = "piece_" + Constants.NAMELIST_CHAR[int.Parse(tempitem)];

			realobj_socket1[cardindex].enabled = false;
			realobj_socket2[cardindex].enabled = false;

			// The name text is looked up with the raw id. The run of newlines pushes the "x" +
			// count line lower on the card, beneath the image.
			realobj_labelname[cardindex].text = DataBase.Instance.GetText("itemInfo",gachaitemlist_name[cardindex]) + "\n\n\n\n\n\n\n\n\n\n\nx" + gachaitemlist_count[cardindex];
			realobj_labelname[cardindex].color = Color.white;
			realobj_labelname[cardindex].enabled = true;
			
			realobj_img[cardindex].enabled = true;
			realobj_img[cardindex].spriteName = tempitem;

			realobj_viewicon[cardindex].GetComponent<UIButtonMessage>().target = gameObject;
			realobj_viewicon[cardindex].GetComponent<UIButtonMessage>().functionName = "ViewItem";
		}

		realobj_labelname[cardindex].MakePixelPerfect();
		realobj_img[cardindex].MakePixelPerfect();
		
		
		StartCoroutine(OutAni(cardindex));
	}


	/// <summary>
	/// Raises the outline alpha by 0.02 every 0.01 seconds until it reaches 1, then lowers it back
	/// to 0 and stops, about fifty steps each way.
	/// </summary>
	private	IEnumerator OutAni(int cardindex){
		Color outColor = Color.white;
		outColor.a = 0;
		float outSpeed = 0.02f;
		while(true){
			outColor.a += outSpeed;
			realobj_outeffect[cardindex].color = outColor;
			if(outSpeed > 0 && outColor.a >= 1f){
				outSpeed = -outSpeed;
			}else if(outSpeed < 0 && outColor.a <= 0f){
				break;
			}
			yield return new WaitForSeconds(0.01f);
		}
	}
	
	/// <summary>
	/// Plays frames bigobjeffect_0_0 to bigobjeffect_0_40, one every 0.05 seconds. The life flag is
	/// only checked between full 41-frame cycles, so clearing it stops the loop at the end of a
	/// cycle.
	/// </summary>
	private	IEnumerator AniFull(int cardindex){
		realobj_blueeffect[cardindex].enabled = true;
		realobj_blueeffect_life[cardindex] = true;
		
		while(realobj_blueeffect_life[cardindex]){
			for(int i=0; i<41; i++){
				realobj_blueeffect[cardindex].spriteName = "bigobjeffect_0_" + i;
				yield return new WaitForSeconds(0.05f);
			}
		}
	}
	
	/// <summary>
	/// StopAllCoroutines stops every coroutine on this component, which ends the glow and fade
	/// loops of the opened cards.
	/// </summary>
	private	void CloseGachaPopup()
	{
		popup_gacha.SetActive(false);
		StopAllCoroutines();
	}

	/// <summary>
	/// 아이템 내용 출력
	/// </summary>
	/// <param name="g">G.</param>
	private void ViewItem(GameObject g){
		int index = (int.Parse(g.transform.parent.name.Substring(9)));
		menuMng.mng_viewwindow.Init();
		menuMng.mng_viewwindow.DisableBBS();
		menuMng.mng_viewwindow.SetViewType("info");
	
		menuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText("itemInfo", gachaitemlist_name[index]));
		menuMng.mng_viewwindow.SetInfo("center", DataBase.Instance.GetText("itemInfo_info", gachaitemlist_name[index]), default(Color));
		menuMng.mng_viewwindow.SetSkillBtn(false, false, false);

		//리뉴얼로 변경후
		string bigiconstr = gachaitemlist_name[index];
		if(int.Parse(bigiconstr) < 100) bigiconstr = "piece_" + Constants.NAMELIST_CHAR[int.Parse(bigiconstr)];

		menuMng.mng_viewwindow.SetBigImg("bigicon", bigiconstr, 1.0f);
	}
	/// <summary>
	/// 룬 내용 출력
	/// </summary>
	private void ViewRune(){
		string runename = gacharune.name;
		menuMng.mng_viewrune.Init();

		menuMng.mng_viewrune.SetTitle(DataBase.Instance.runeInfoList[runename].runename);
		menuMng.mng_viewrune.SetTitleColor(CommonValue.Instance.GetRuneColor(DataBase.Instance.runeInfoList[runename].grade));
		menuMng.mng_viewrune.SetInfo(DataBase.Instance.GetRuneInfoText(runename,"info"));

		float[] tempvalue = new float[4];
		tempvalue[0] = DataBase.Instance.runeInfoList[runename].addvalue[0];
		tempvalue[1] = DataBase.Instance.runeInfoList[runename].addvalue[1];
		tempvalue[2] = DataBase.Instance.runeInfoList[runename].addvalue[2];
		tempvalue[3] = DataBase.Instance.runeInfoList[runename].addvalue[3];

		int count = 0;
		menuMng.mng_viewrune.SetInfoIcon(0,"infoicon_grade");
		menuMng.mng_viewrune.SetInfoTitle(0, Language.Instance.GetText (1209));
		menuMng.mng_viewrune.SetInfoValue(0,CommonValue.Instance.GetRuneText("grade",DataBase.Instance.runeInfoList[runename].grade),CommonValue.Instance.GetRuneColor(DataBase.Instance.runeInfoList[runename].grade));
		menuMng.mng_viewrune.SetInfoIcon(1,"infoicon_percent");
		menuMng.mng_viewrune.SetInfoTitle(1, Language.Instance.GetText (1232));
		menuMng.mng_viewrune.SetInfoValue(1,DataBase.Instance.runeInfoList[runename].appearPer+"%",default(Color));
		menuMng.mng_viewrune.SetInfoIcon(2,"infoicon_skilltime");
		menuMng.mng_viewrune.SetInfoTitle(2, Language.Instance.GetText (1233));
		menuMng.mng_viewrune.SetInfoValue(2,DataBase.Instance.runeInfoList[runename].cooltime + Language.Instance.GetText(40),default(Color));
		count = 3;
		if(DataBase.Instance.GetViewTitle_Rune(DataBase.Instance.runeInfoList[runename].addtype[0]) != string.Empty){
			// An atspeed_p value is negated before display; the value in runeInfoList itself is
			// not changed.
			if(DataBase.Instance.runeInfoList[runename].addtype[0] == "atspeed_p") tempvalue[0] = -tempvalue[0];
			menuMng.mng_viewrune.SetAbility(count, DataBase.Instance.runeInfoList[runename].addtype[0],tempvalue[0]);count++;
		}
		if(DataBase.Instance.GetViewTitle_Rune(DataBase.Instance.runeInfoList[runename].addtype[1]) != string.Empty){
			if(DataBase.Instance.runeInfoList[runename].addtype[1] == "atspeed_p") tempvalue[1] = -tempvalue[1];
			menuMng.mng_viewrune.SetAbility(count, DataBase.Instance.runeInfoList[runename].addtype[1],tempvalue[1]);count++;
		}if(DataBase.Instance.GetViewTitle_Rune(DataBase.Instance.runeInfoList[runename].addtype[2]) != string.Empty){
			if(DataBase.Instance.runeInfoList[runename].addtype[2] == "atspeed_p") tempvalue[2] = -tempvalue[2];
			menuMng.mng_viewrune.SetAbility(count, DataBase.Instance.runeInfoList[runename].addtype[2],tempvalue[2]);count++;
		}
		if(DataBase.Instance.GetViewTitle_Rune(DataBase.Instance.runeInfoList[runename].addtype[3]) != string.Empty){
			if(DataBase.Instance.runeInfoList[runename].addtype[3] == "atspeed_p") tempvalue[3] = -tempvalue[3];
			menuMng.mng_viewrune.SetAbility(count, DataBase.Instance.runeInfoList[runename].addtype[3],tempvalue[3]);count++;
		}
		
		menuMng.mng_viewrune.SetRuneImg(runename,DataBase.Instance.runeInfoList[runename].grade);

		// count is 3 plus the number of ability rows shown, so with two abilities the socket
		// section starts at row 5.
		menuMng.mng_viewrune.SetSocket(count,gacharune.uid);
	}
}
