/*
 * Runs the in-game shop screen. It builds item slots for gold and food, cash packs, potions,
 * packages and decorations from the DataBase tables, switches between tab panels, and runs the
 * rune and item gacha draws with their reveal animation. StartInit must run once to load prefabs,
 * cache the eleven result slots and read gacha prices, and Init must run each time the shop is
 * shown to refresh the slots and open a tab. Every purchase is a chain: a Buy* handler stores the
 * clicked slot and opens a confirm popup, whose Click* callback starts a Real* coroutine guarded
 * by a *life flag, and SaveLoadManager then calls a Finish* method that plays the full-screen
 * effect on that slot. A gacha draw goes from StartNewGacha through SaveLoadManager's result and
 * StartAni callbacks into a chain of coroutines that reveal up to eleven results per page, and
 * many scratch fields are shared along that chain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json.Linq;

public class Shop : MonoBehaviour
{
	public MenuManager menuMng;

	/// <summary>
	/// Tab panels indexed by the state constants, except GACHAITEM and DECO, which use state-1.
	/// Both gacha tabs therefore share panel[4] and the decoration tab uses panel[5]. Init turns on
	/// panel[i] for every scrollview index, so this array needs at least as many entries as
	/// scrollview.
	/// </summary>
	public GameObject[] panel;
	public GameObject panel_package;
	/// <summary>
	/// Shown only while the "cashplus" event is running, as Init checks each time the shop opens.
	/// </summary>
	public GameObject icon_pluscash;
	public GameObject root_gold;
	public GameObject root_cash;
	public GameObject root_potion;
	public GameObject root_package;
	public GameObject root_package_info;
	public GameObject root_deco;
	/// <summary>
	/// Camera shaker used when each gacha result lands. Its rest position is captured once in
	/// StartInit and passed back before every shake.
	/// </summary>
	public ShakeCamera shake;
	public UILabel label_smalltitle;

	public UIButtonMessage btn_packinfo_buy;
	public UILabel label_packinfo_price;
	public UILabel label_packinfo_title;

	//0골드,1캐쉬,2포션,3패키지,4가챠룬,5가챠아이템
	public UIScrollView[] scrollview;
	/// <summary>
	/// Tab sprites indexed by GOLD, CASH, POTION, PACKAGE, GACHARUNE, GACHAITEM and DECO, so
	/// ChangeMenu needs at least seven entries here.
	/// </summary>
	public UISprite[] outmenu;
	//0일반,1특별
	public UISprite gachamenu;
	/// <summary>
	/// Tab indexes used with outmenu and panel. GOLD is an ordinary int field that is never
	/// assigned, so it stays 0 and the gold tab always uses index 0.
	/// </summary>
	const int CASH=1;
	const int POTION=2;
	const int PACKAGE=3;
	const int GACHARUNE=4;
	const int GACHAITEM=5;
	const int DECO=6;
	/// <summary>
	/// state is the tab now shown. ChangeMenu copies it into beforestate before switching.
	/// </summary>
	int state;
	int beforestate;
	int GOLD;

	//가챠
	bool isNot;
	/// <summary>
	/// Container of the "real_item" result slots, toggled on and off around the reveal sequence.
	/// </summary>
	public GameObject gacha_item;
	public UILabel label_itemstorage;
	public UISprite gacha_view_effect;
	public UISprite gacha_view_bg;
	public UISprite gacha_back;
	public GameObject btn_closeGacha;
	public GameObject btn_nextGacha;
	/// <summary>
	/// OBJMAXCOUNT is the number of result slots on screen (real_item0 to real_item10).
	/// REALMAXCOUNT is the largest item draw, which fills three pages of eleven slots: 3 × 11 = 33.
	/// </summary>
	const int OBJMAXCOUNT = 11;
	const int REALMAXCOUNT = 33;
	GameObject[] realItem;
	UISprite[] gacha_view_out;
	UISprite[] gacha_solicon;
	UISprite[] gacha_view_img;
	UISprite[] gacha_socket1;	//소켓1
	UISprite[] gacha_socket2;	//소켓2
	UISprite[] gacha_view_effect2;
	bool[] gacha_view_effect2life;
	UILabel[] gacha_view_name;
	/// <summary>
	/// Slot layouts for 6-, 10- and 33-result draws. All three are sized OBJMAXCOUNT, and
	/// poslist_33 holds only the eleven positions that each page reuses.
	/// </summary>
	Vector3[] poslist_6;
	Vector3[] poslist_10;
	Vector3[] poslist_33;

	/// <summary>
	/// Camera position recorded in StartInit so that each shake starts from the same point.
	/// </summary>
	Vector3 beforeShakePos;

	bool templife;

	/// <summary>
	/// Slot prefabs loaded from Resources in StartInit: regular item, package content and level-up
	/// package content.
	/// </summary>
	GameObject prefab_shop;
	GameObject prefab_shop_pack;
	GameObject prefab_shop_levelup;
	GameObject g;
	Transform transItem;

	bool isPlusBuy;

	/// <summary>
	/// Maps each gold or food slot name to the amount it grants. SetCreateItem rebuilds it on every
	/// call.
	/// </summary>
	Dictionary<string,int> goldfoodlist;
	int selectCount;
	int gachaIndex;
	/// <summary>
	/// Scale multiplier for a result slot's pop animation. It is set per draw size, and smaller
	/// values shrink slots when more results share the screen.
	/// </summary>
	float gob;
	string str;
	[HideInInspector] int rand1,rand2;

	int selectMinGrade;
	int selectMaxGrade;
	int tempruneper;
	int tutoindex;
	string tempstr;
	int index2;
	string tempstr2;
	int selectNum;
	string[] arr;
	TextAsset textasset;
	int infoindex;

	public GameObject gachaback;
	public GameObject gachaon;
	public GameObject gacha_noitem_question;
	public UISprite gacha_boximg;
	public UISprite gacha_boxeffectimg;
	public UISprite[] gacha_smalleffect;
	public GameObject gacharoot_back;
	public GameObject gacharoot_rune;
	public GameObject gacharoot_item;
	public UISprite gacha_rune_normal;
	public UISprite gacha_rune_special;

	public UILabel gacha_item_cash;
	public UISprite gacha_item_cashicon;
	public GameObject gacha_item_selectcount0;
	public GameObject gacha_item_selectcount1;
	public UISprite gacha_item_selectcount_back;
	public UISprite gacha_item_selectcount_backline;
	public UISprite gacha_item_selectcount_img;
	public UISprite gacha_item_selectcount_out;
	public UISprite gacha_item_check_itemtype;
	public UISprite gacha_item_check_char;
	public UISprite gacha_item_check_elemental;
	public UISprite gacha_item_check_solidier;
	public UISprite gacha_item_real_back_itemtype;
	public UISprite gacha_item_real_back_char;
	public UISprite gacha_item_real_back_elemental;
	public UISprite gacha_item_real_back_solidier;
	public UISprite gacha_item_real_backline_itemtype;
	public UISprite gacha_item_real_backline_char;
	public UISprite gacha_item_real_backline_elemental;
	public UISprite gacha_item_real_backline_solidier;
	public UISprite gacha_item_real_img_itemtype;
	public UISprite gacha_item_real_img_char;
	public UISprite gacha_item_real_img_elemental;
	public UISprite gacha_item_real_img_solidier;
	public UISprite gacha_item_selectitem_itemtype;
	public UISprite gacha_item_selectitem_char;
	public UISprite gacha_item_selectitem_elemental;
	public UISprite gacha_item_selectitem_solidier;
	public UILabel gacha_item_cash_itemtype;
	public UILabel gacha_item_cash_char;
	public UILabel gacha_item_cash_elemental;
	public UILabel gacha_item_cash_solidier;

	public UILabel gacha_rune_cash;
	public UISprite gacha_rune_cashicon;
	public GameObject gacha_rune_selectcount0;
	public GameObject gacha_rune_selectcount1;
	public UISprite gacha_rune_selectcount_back;
	public UISprite gacha_rune_selectcount_backline;
	public UISprite gacha_rune_selectcount_img;
	public UISprite gacha_rune_selectcount_out;

	/// <summary>
	/// One-time setup that must run before Init. It loads prefabs, caches the children of every
	/// result slot, fills the layout tables and reads gacha prices through StartGachaSet.
	/// </summary>
	public void StartInit(MenuManager _mng){
		this.menuMng = _mng;
		this.prefab_shop  = Resources.Load("UI/shop_item") as GameObject;
		this.prefab_shop_pack  = Resources.Load("UI/shop_pack_item") as GameObject;
		this.prefab_shop_levelup  = Resources.Load("UI/shop_pack_levelup") as GameObject;

		this.realItem = new GameObject[OBJMAXCOUNT];
		this.gacha_view_out = new UISprite[OBJMAXCOUNT];
		this.gacha_solicon = new UISprite[OBJMAXCOUNT];
		this.gacha_view_img = new UISprite[OBJMAXCOUNT];
		this.gacha_socket1 = new UISprite[OBJMAXCOUNT];
		this.gacha_socket2 = new UISprite[OBJMAXCOUNT];
		this.gacha_view_effect2 = new UISprite[OBJMAXCOUNT];
		this.gacha_view_effect2life = new bool[OBJMAXCOUNT];
		this.gacha_view_name = new UILabel[OBJMAXCOUNT];
		this.poslist_6 = new Vector3[OBJMAXCOUNT];
		this.poslist_10 = new Vector3[OBJMAXCOUNT];
		this.poslist_33 = new Vector3[OBJMAXCOUNT];
		// Each slot is looked up by the name "real_item"+i under gacha_back, with children out,
		// img, socket1, socket2, effect2, label_name and icon_sol. If any child is missing, Find
		// returns null and the chained call throws.
		for( int i = 0; i < OBJMAXCOUNT; i++ ) {
			this.realItem[i] = this.gacha_back.transform.Find("real_item" + i).gameObject;
			this.gacha_view_out[i] = this.gacha_back.transform.Find("real_item" + i).Find("out").GetComponent<UISprite>();
			this.gacha_view_img[i] = this.gacha_back.transform.Find("real_item" + i).Find("img").GetComponent<UISprite>();
			this.gacha_socket1[i] = this.gacha_back.transform.Find("real_item" + i).Find("socket1").GetComponent<UISprite>();
			this.gacha_socket2[i] = this.gacha_back.transform.Find("real_item" + i).Find("socket2").GetComponent<UISprite>();
			this.gacha_view_effect2[i] = this.gacha_back.transform.Find("real_item" + i).Find("effect2").GetComponent<UISprite>();
			this.gacha_view_name[i] = this.gacha_back.transform.Find("real_item" + i).Find("label_name").GetComponent<UILabel>();
			this.gacha_solicon[i] = this.gacha_back.transform.Find("real_item" + i).Find("icon_sol").GetComponent<UISprite>();
			// Pins the soldier icon to a fixed corner of the slot and draws it at the same depth
			// as the item image.
			this.gacha_solicon[i].transform.localPosition = new Vector3(74f,109f,0f);
			this.gacha_solicon[i].depth = this.gacha_view_img[i].depth;

			this.realItem[i].SetActive(false);
		}
		// Single row of six with 180 spacing, except that the sixth slot jumps 226 further. The x
		// values are -475, -295, -115, 65, 245 and 471.
		this.poslist_6[0] = new Vector3(-475f,0f,0f);
		this.poslist_6[1] = new Vector3(-475f+180f,0f,0f);
		this.poslist_6[2] = new Vector3(-475f+360f,0f,0f);
		this.poslist_6[3] = new Vector3(-475f+540f,0f,0f);
		this.poslist_6[4] = new Vector3(-475f+720f,0f,0f);
		this.poslist_6[5] = new Vector3(-475f+946f,0f,0f);
		// Two rows of five, 180 apart, at y = 120 and y = -120, starting at x = -365.
		this.poslist_10[0] = new Vector3(-365f,120f,0f);
		this.poslist_10[1] = new Vector3(-365f+180f,120f,0f);
		this.poslist_10[2] = new Vector3(-365f+360f,120f,0f);
		this.poslist_10[3] = new Vector3(-365f+540f,120f,0f);
		this.poslist_10[4] = new Vector3(-365f+720f,120f,0f);
		this.poslist_10[5] = new Vector3(-365f,-120f,0f);
		this.poslist_10[6] = new Vector3(-365f+180f,-120f,0f);
		this.poslist_10[7] = new Vector3(-365f+360f,-120f,0f);
		this.poslist_10[8] = new Vector3(-365f+540f,-120f,0f);
		this.poslist_10[9] = new Vector3(-365f+720f,-120f,0f);
		//x축 160

		this.poslist_33[0] = new Vector3(-443f,119f,0f);
		// Two rows of five, 160 apart, at y = 119 and y = -104, starting at x = -443. Slot 10 sits
		// alone at (438, 0) to the right of the grid.
		this.poslist_33[1] = new Vector3(-443f+160f,119f,0f);
		this.poslist_33[2] = new Vector3(-443f+320f,119f,0f);
		this.poslist_33[3] = new Vector3(-443f+480f,119f,0f);
		this.poslist_33[4] = new Vector3(-443f+640f,119f,0f);
		this.poslist_33[5] = new Vector3(-443f,-104f,0f);
		this.poslist_33[6] = new Vector3(-443f+160f,-104f,0f);
		this.poslist_33[7] = new Vector3(-443f+320f,-104f,0f);
		this.poslist_33[8] = new Vector3(-443f+480f,-104f,0f);
		this.poslist_33[9] = new Vector3(-443f+640f,-104f,0f);
		this.poslist_33[10] = new Vector3(438f,0f,0f);
		// Reads gacha prices and caches the option buttons under gacharoot_item. It has to run
		// after gacharoot_item is assigned in the inspector.
		StartGachaSet();
		transform.localPosition = Vector3.zero;

		// Captured after the shop is positioned, so that SetBeforePos later restores the camera to
		// this point after every shake.
		beforeShakePos = shake.transform.position;
	}
	
	/// <summary>
	/// FinishBuy reparents the shared full-screen effect sprites under a shop slot. Calling
	/// DisableParent.Init on both whenever the shop is disabled lets that component deal with them
	/// before the shop goes away.
	/// </summary>
	void OnDisable(){
		menuMng.fulleffect.GetComponent<DisableParent>().Init();
		menuMng.fullbackeffect.GetComponent<DisableParent>().Init();
	}

	/// <summary>
	/// Fills one shop slot named _objname under _par. If a child with that name already exists it
	/// is reused, so repeated Init calls update the slots instead of duplicating them. Position and
	/// scale are set only when the slot is created: index 3 gives x = 660 (220 × 3). Price colour
	/// and background show whether the current balance covers a gold or cash price, and iap prices
	/// are always drawn as available.
	/// </summary>
	void CreateShopItem(int _index,Transform _par,string _objname,bool isplus,bool isbest,string _itemname,string _much,string _atlas,string _imgname,string pricetype,string price,string funcname,string backnotstr,Vector3 backnotpos,string backnotatlas="",float imgy=-102f){
		if(_par.Find(_objname)==null){
			this.g = (GameObject)Instantiate(prefab_shop);
			this.transItem = this.g.transform;
			this.g.name = _objname;
			this.transItem.parent = _par;
			this.transItem.localPosition = new Vector3(220*_index,0f,0f);
			this.transItem.localScale = Vector3.one;
		}else{
			this.transItem = _par.Find(_objname);
		}

		transItem.Find("label_name").GetComponent<UILabel>().text = _itemname;
		transItem.Find("label_name").GetComponent<UILabel>().MakePixelPerfect();

		transItem.Find("label_much").GetComponent<UILabel>().text = _much;
		transItem.Find("label_much").GetComponent<UILabel>().MakePixelPerfect();

		transItem.Find("icon_best").gameObject.SetActive(false);

		// imgy defaults to -102. Decoration slots pass -165 to seat taller building sprites.
		transItem.Find("img").transform.localPosition = new Vector3(0f,imgy,0f);

		transItem.Find("cashplus_on").gameObject.SetActive(false);

		// An empty backnotstr means the item is purchasable. Any other value shows the back_not
		// overlay instead of a badge.
		if(backnotstr==string.Empty){
			transItem.Find("back_not").gameObject.SetActive(false);
			// isplus takes priority over isbest. It shows the "oneplus" badge and a cashplus_on
			// sprite built from _imgname.Substring(12). For cash items _imgname is
			// "bigicon_"+packcode, and packcode has a four-character prefix before its number, so
			// the substring is that number. A 13-character name ending in 5 gives "cashplus_5".
			if(isplus){
				transItem.Find("icon_best").gameObject.SetActive(true);
				transItem.Find("icon_best").GetComponent<UISprite>().spriteName = "oneplus";
				transItem.Find("icon_best").transform.localPosition = new Vector3(50f,-150f,0f);

				transItem.Find("cashplus_on").gameObject.SetActive(true);
				transItem.Find("cashplus_on").GetComponent<UISprite>().spriteName = "cashplus_"+_imgname.Substring(12);
				transItem.Find("cashplus_on").GetComponent<UISprite>().MakePixelPerfect();
			}else if(isbest){
				transItem.Find("icon_best").gameObject.SetActive(true);
			}else{
				transItem.Find("icon_best").gameObject.SetActive(false);
			}
		}else{
			transItem.Find("back_not").gameObject.SetActive(true);
			transItem.Find("back_not").GetComponent<UISprite>().atlas = menuMng.GetAtlas(backnotatlas);
			transItem.Find("back_not").GetComponent<UISprite>().spriteName=backnotstr;
			transItem.Find("back_not").GetComponent<UISprite>().MakePixelPerfect();
			transItem.Find("back_not").localPosition = backnotpos;
			// The "shop_chuu" overlay is drawn at 80% size. Every other overlay keeps the scale
			// from the prefab.
			if(backnotstr=="shop_chuu"){
				transItem.Find("back_not").localScale = Vector3.one*0.8f;
			}
		}

		// The atlas is set before spriteName so that the name is looked up in the new atlas, and
		// MakePixelPerfect then sizes the sprite from it.
		transItem.Find("img").GetComponent<UISprite>().atlas = menuMng.GetAtlas(_atlas);
		transItem.Find("img").GetComponent<UISprite>().spriteName=_imgname;
		transItem.Find("img").GetComponent<UISprite>().MakePixelPerfect();

		transItem.Find("label_input").GetComponent<UILabel>().text=price;
		transItem.Find("label_input").GetComponent<UILabel>().MakePixelPerfect();

		// For gold and cash items the price text must be a plain integer, because int.Parse throws
		// on anything else. A price equal to the balance still counts as affordable and gets the
		// "slot_on" background and white text.
		if(pricetype=="gold"){
			transItem.Find("icon_input").GetComponent<UISprite>().spriteName = "icon_gold";
			if(int.Parse(price) <= SaveLoadManager.Instance.GetProperty("gold")){
				transItem.Find("label_input").GetComponent<UILabel>().color = Color.white;
				transItem.Find("back").GetComponent<UISprite>().atlas = menuMng.GetAtlas("popup");
				transItem.Find("back").GetComponent<UISprite>().spriteName="slot_on";
			}else{
				transItem.Find("label_input").GetComponent<UILabel>().color=Constants.COLOR_DEFAULTRED;
				transItem.Find("back").GetComponent<UISprite>().atlas = menuMng.GetAtlas("popup");
				transItem.Find("back").GetComponent<UISprite>().spriteName="slot_normal";
			}
		}else if(pricetype=="cash"){
			transItem.Find("icon_input").GetComponent<UISprite>().spriteName = "icon_cash";
			if(int.Parse(price) <= SaveLoadManager.Instance.GetProperty("cash")){
				transItem.Find("label_input").GetComponent<UILabel>().color = Color.white;
				transItem.Find("back").GetComponent<UISprite>().atlas = menuMng.GetAtlas("popup");
				transItem.Find("back").GetComponent<UISprite>().spriteName="slot_on";
			}else{
				transItem.Find("label_input").GetComponent<UILabel>().color = Constants.COLOR_DEFAULTRED;
				transItem.Find("back").GetComponent<UISprite>().atlas = menuMng.GetAtlas("popup");
				transItem.Find("back").GetComponent<UISprite>().spriteName="slot_normal";
			}
		}else if(pricetype=="iap"){
			transItem.Find("icon_input").GetComponent<UISprite>().spriteName = "icon_iap";
			transItem.Find("label_input").GetComponent<UILabel>().color = Color.white;
			transItem.Find("back").GetComponent<UISprite>().atlas = menuMng.GetAtlas("popup");
			transItem.Find("back").GetComponent<UISprite>().spriteName="slot_on";
		}
		
		// NGUI's UIButtonMessage sends functionName to target with the clicked object, so handlers
		// such as BuyGold and OpenPackInfo receive the slot GameObject and read its name.
		transItem.gameObject.GetComponent<UIButtonMessage>().target = gameObject;
		transItem.gameObject.GetComponent<UIButtonMessage>().functionName = funcname;
	}
	/// <summary>
	/// Prepares the shop each time it is shown and opens the tab whose suffix is _stage. Slots are
	/// refreshed before the panels are reset, so scroll views measure their current content. The
	/// full-screen effects are moved back under root_FullEffect, because FinishBuy may have left
	/// them parented to a slot.
	/// </summary>
	public void Init(string _stage){
		//이벤트관련
		if(!SaveLoadManager.Instance.isIngEvent("cashplus")){
			// With no "cashplus" event the icon is hidden. Otherwise the loop animation is stopped
			// and started again, so it begins from its first frame.
			this.icon_pluscash.SetActive(false);
		}else{
			this.icon_pluscash.SetActive(true);
			this.icon_pluscash.GetComponent<LoopAnimation>().Stop();
			this.icon_pluscash.GetComponent<LoopAnimation>().StartAni();
		}



		// Hides any result view left from a previous visit and destroys leftover package-info
		// entries before the slots are rebuilt.
		gacha_item.SetActive(false);
		gacha_back.gameObject.SetActive(false);
		ClosePackInfo();
		SetCreateItem();
		PackageInit();
		GachaInit();
		DecoInit();

		// The flash is drawn above the slot (depth 10) and the back glow below it (depth -1).
		menuMng.fulleffect.gameObject.SetActive(false);
		menuMng.fulleffect.depth = 10;
		menuMng.fullbackeffect.gameObject.SetActive(false);
		menuMng.fullbackeffect.depth = -1;
		menuMng.fulleffect.transform.parent = menuMng.root_FullEffect.transform;
		menuMng.fullbackeffect.transform.parent = menuMng.root_FullEffect.transform;

		// Each panel is switched on before its scroll view is reset, and the next loop switches
		// every panel off again, leaving ChangeMenu to show only the selected one.
		for(int i=0;i<scrollview.Length;i++){
			panel[i].SetActive(true);
			scrollview[i].InvokeReset(null,0f);
		}

		for(int i=0;i<panel.Length;i++){
			panel[i].SetActive(false);
		}
		// _stage is a tab suffix such as "gold", which becomes "menu_gold". An unknown suffix
		// leaves state unchanged, so the previously selected panel reopens.
		ChangeMenu("menu_"+_stage);
		// Close stops all coroutines. A Real* purchase coroutine stopped that way never clears its
		// guard flag, so the flags are cleared here to let purchases start again.
		goldlife = false;
		cloverlife = false;
		foodlife = false;
		decolife = false;
		potionlife = false;
		PackageInit();

		// Turns on the menu manager's world collider when the shop opens.
		menuMng.worldCol.SetActive(true);
	}

	/// <summary>
	/// Builds or refreshes every slot in the gold/food, potion, package, cash and decoration
	/// groups. Each group counts its own index from 0, so slots are packed left to right without
	/// gaps even when table entries are skipped.
	/// </summary>
	void SetCreateItem(){
		// 패널ing 돈형 생성
		if(goldfoodlist==null){
			goldfoodlist = new Dictionary<string, int>();
		}
		// Dictionary.Add throws on a duplicate key, so the map is cleared first and this method
		// can run on every Init.
		this.goldfoodlist.Clear();
		// Gold and food packs grant 1/10, 1/2 and all of the current maximum, using integer
		// division. A maximum of 1234 gives 123, 617 and 1234. Each cash price comes from
		// menuMng.GetBuyGold_Cash for that amount.
		int tempCount = SaveLoadManager.Instance.GetMaxGold()/10;
		int tempcash = menuMng.GetBuyGold_Cash(tempCount);
		CreateShopItem(0,root_gold.transform,"gold10",false,false,Language.Instance.GetText(318),Language.Instance.GetText(339)+" "+tempCount,"bigicon","bigicon_gold_0", "cash",tempcash.ToString(),"BuyGold",string.Empty,Vector3.zero);

		this.goldfoodlist.Add("gold10",tempCount);
		tempCount = SaveLoadManager.Instance.GetMaxGold()/2;
		tempcash = menuMng.GetBuyGold_Cash(tempCount);
		CreateShopItem(1,root_gold.transform,"gold50",false,false,Language.Instance.GetText(319),Language.Instance.GetText(339)+" "+tempCount,"bigicon","bigicon_gold_3", "cash",tempcash.ToString(),"BuyGold",string.Empty,Vector3.zero);

		this.goldfoodlist.Add("gold50",tempCount);
		tempCount = SaveLoadManager.Instance.GetMaxGold();
		tempcash = menuMng.GetBuyGold_Cash(tempCount);
		CreateShopItem(2,root_gold.transform,"gold100",false,false,Language.Instance.GetText(320),Language.Instance.GetText(339)+" "+tempCount,"bigicon","bigicon_gold_5", "cash",tempcash.ToString(),"BuyGold",string.Empty,Vector3.zero);
		
		this.goldfoodlist.Add("gold100",tempCount);
		tempCount = SaveLoadManager.Instance.GetMaxFood()/10;
		tempcash = menuMng.GetBuyGold_Cash(tempCount);
		CreateShopItem(3,root_gold.transform,"food10",false,false,Language.Instance.GetText(386),Language.Instance.GetText(340)+" "+tempCount,"bigicon","bigicon_food_0","cash",tempcash.ToString(),"BuyFood",string.Empty,Vector3.zero);

		this.goldfoodlist.Add("food10",tempCount);
		tempCount = SaveLoadManager.Instance.GetMaxFood()/2;
		tempcash = menuMng.GetBuyGold_Cash(tempCount);
		CreateShopItem(4,root_gold.transform,"food50",false,false,Language.Instance.GetText(387),Language.Instance.GetText(340)+" "+tempCount,"bigicon","bigicon_food_3", "cash",tempcash.ToString(),"BuyFood",string.Empty,Vector3.zero);

		this.goldfoodlist.Add("food50",tempCount);
		tempCount = SaveLoadManager.Instance.GetMaxFood();
		tempcash = menuMng.GetBuyGold_Cash(tempCount);
		CreateShopItem(5,root_gold.transform,"food100",false,false,Language.Instance.GetText(388),Language.Instance.GetText(340)+" "+tempCount,"bigicon","bigicon_food_5", "cash",tempcash.ToString(),"BuyFood",string.Empty,Vector3.zero);

		this.goldfoodlist.Add("food100",tempCount);

		// Potion slots take their text from shop_potionList. The "X" in info is replaced with the
		// clover quantity, the shield count (1, 3 or 5) or the potion's time value.
		CreateShopItem(0,root_potion.transform,"clover20",false,false,Language.Instance.GetText(433),DataBase.Instance.shop_potionList["clover"].info.Replace("X",DataBase.Instance.gamedataList["shopclover"].ToString()),"bigicon","clover_100", "cash",DataBase.Instance.shop_potionList["clover"].price.ToString(),"BuyClover",string.Empty,Vector3.zero);
		CreateShopItem(1,root_potion.transform,"battleshield_1",false,false,DataBase.Instance.shop_potionList["battleshield1"].title,DataBase.Instance.shop_potionList["battleshield1"].info.Replace("X","1"),"bigicon","battleshield_bronze", "cash",DataBase.Instance.shop_potionList["battleshield1"].price.ToString(),"BuyPotion",string.Empty,Vector3.zero);
		CreateShopItem(2,root_potion.transform,"battleshield_3",false,false,DataBase.Instance.shop_potionList["battleshield3"].title,DataBase.Instance.shop_potionList["battleshield3"].info.Replace("X","3"),"bigicon","battleshield_silver", "cash",DataBase.Instance.shop_potionList["battleshield3"].price.ToString(),"BuyPotion",string.Empty,Vector3.zero);
		CreateShopItem(3,root_potion.transform,"battleshield_5",false,false,DataBase.Instance.shop_potionList["battleshield5"].title,DataBase.Instance.shop_potionList["battleshield5"].info.Replace("X","5"),"bigicon","battleshield_gold", "cash",DataBase.Instance.shop_potionList["battleshield5"].price.ToString(),"BuyPotion",string.Empty,Vector3.zero);
		CreateShopItem(4,root_potion.transform,"potionattack",false,false,DataBase.Instance.shop_potionList["attack"].title,DataBase.Instance.shop_potionList["attack"].info.Replace("X",DataBase.Instance.shop_potionList["attack"].time.ToString())  ,"bigicon","potion_attack_big", "cash",DataBase.Instance.shop_potionList["attack"].price.ToString(),"BuyPotion",string.Empty,Vector3.zero);
		CreateShopItem(5,root_potion.transform,"potionspeed",false,false,DataBase.Instance.shop_potionList["speed"].title,DataBase.Instance.shop_potionList["speed"].info.Replace("X",DataBase.Instance.shop_potionList["speed"].time.ToString()),"bigicon","potion_speed_big","cash",DataBase.Instance.shop_potionList["speed"].price.ToString(),"BuyPotion",string.Empty,Vector3.zero);
		CreateShopItem(6,root_potion.transform,"potionshield",false,false,DataBase.Instance.shop_potionList["shield"].title,DataBase.Instance.shop_potionList["shield"].info.Replace("X",DataBase.Instance.shop_potionList["shield"].time.ToString()),"bigicon","potion_shield_big", "cash",DataBase.Instance.shop_potionList["shield"].price.ToString(),"BuyPotion",string.Empty,Vector3.zero);
		CreateShopItem(7,root_potion.transform,"potionaddspeed",false,false,DataBase.Instance.shop_potionList["addspeed"].title,DataBase.Instance.shop_potionList["addspeed"].info.Replace("X",DataBase.Instance.shop_potionList["addspeed"].time.ToString()),"bigicon","potion_addspeed_big","cash",DataBase.Instance.shop_potionList["addspeed"].price.ToString(),"BuyPotion",string.Empty,Vector3.zero);
		CreateShopItem(8,root_potion.transform,"potionrich",false,false,DataBase.Instance.shop_potionList["rich"].title,DataBase.Instance.shop_potionList["rich"].info.Replace("X",DataBase.Instance.shop_potionList["rich"].time.ToString()),"bigicon","potion_rich_big", "cash",DataBase.Instance.shop_potionList["rich"].price.ToString(),"BuyPotion",string.Empty,Vector3.zero);
		CreateShopItem(9,root_potion.transform,"potionexp",false,false,DataBase.Instance.shop_potionList["exp"].title,DataBase.Instance.shop_potionList["exp"].info.Replace("X",DataBase.Instance.shop_potionList["exp"].time.ToString()),"bigicon","potion_exp_big", "cash",DataBase.Instance.shop_potionList["exp"].price.ToString(),"BuyPotion",string.Empty,Vector3.zero);

		// Package slots list only entries with packtype "pack" and isview set, and index advances
		// only for entries that are shown.
		int index = 0;
		foreach(KeyValuePair<string,DataBase._tagShopInApp> iter in DataBase.Instance.shop_inappList){
			if(iter.Value.packtype!="pack"){
				continue;
			}
			if(!iter.Value.isview){
				continue;
			}
			CreateShopItem (index, root_package.transform,iter.Value.packcode, false, iter.Value.isbest, iter.Value.title, string.Empty, "shop", "shop_pack_"+iter.Value.packcode, "iap", iter.Value.price+" TWD","OpenPackInfo",string.Empty,Vector3.zero);
			index++;
		}


		index=0;
		foreach(KeyValuePair<string,DataBase._tagShopInApp> iter in DataBase.Instance.shop_inappList){
			if(iter.Value.packtype!="cash"){
				continue;
			}
			if(!iter.Value.isview){
				continue;
			}

			bool isbest_cash = false;
			// Cash pack codes are a four-character prefix followed by a number, and that number
			// names the matching "cashplus" event. A code without digits after the fourth
			// character makes int.Parse throw.
			int num_Event = int.Parse(iter.Value.packcode.Substring(4));
			// The bonus badge needs all three: the pack is marked best, its "cashplus"+n event is
			// running, and the bonus has not been claimed. The claim check searches mypacklist for
			// the code followed by '|', so "cashplus1" does not match inside "cashplus10|".
			if(iter.Value.isbest && SaveLoadManager.Instance.isIngEvent("cashplus"+num_Event) && !SaveLoadManager.Instance.GetSaveData("mypacklist").Contains("cashplus"+num_Event+"|")){
				isbest_cash = true;
			}

			CreateShopItem (index, root_cash.transform,iter.Value.packcode, isbest_cash, false, iter.Value.title, string.Empty ,"bigicon", "bigicon_"+iter.Value.packcode, "iap",iter.Value.price+" TWD","OpenCashInfo",string.Empty,Vector3.zero);

			index++;
		}

		index=0;
		string tempdeco=string.Empty;
		// One slot per decoration, keyed by building id. The sprite is the level-1 building image
		// from that building's atlas, and DecoInit later marks the ones that have reached their
		// limit.
		foreach(KeyValuePair<string,DataBase._tagShopDeco> iter in DataBase.Instance.shop_decolist){
			tempdeco = DataBase.Instance.GetDecoStr(iter.Key,iter.Value.bufftype,iter.Value.buffvalue,true);
			CreateShopItem (index, root_deco.transform,iter.Key, false, false, DataBase.Instance.buildinfoList[iter.Key].title, tempdeco ,"build"+DataBase.Instance.buildinfoList[iter.Key].atlas, iter.Key+"_1","cash",iter.Value.price.ToString(),"BuyDeco",string.Empty,Vector3.zero,string.Empty,-165f);
			index++;
		}
	}

	/// <summary>
	/// Called by button message and passes straight through to SaveLoadManager.
	/// </summary>
	void GoPlatformPay(){
		SaveLoadManager.Instance.GoPlatformPay();
	}

	/// <summary>
	/// Tab buttons are named after the menu keys ("menu_gold", "menu_cash" and so on), so the
	/// button's name selects the tab.
	/// </summary>
	void ChangeMenu(GameObject g){
		ChangeMenu(g.name);
	}
	
	/// <summary>
	/// Switches the visible tab. It resets every tab sprite to off, hides the current panel, stops
	/// the idle box animation, then turns on the chosen tab's sprite, title and panel. The gacha
	/// tabs restart the box animation and reset their gacha options.
	/// </summary>
	void ChangeMenu(string str){
		AudioManager.Instance.Play(9,false,"effect",1,-1);
		// beforestate is set equal to state here, so the else branch below hides the panel that is
		// current at this moment.
		beforestate = state;
		outmenu[GOLD].GetComponent<UISprite>().spriteName = "tab_shop_gold_off";
		outmenu[CASH].GetComponent<UISprite>().spriteName = "tab_shop_cash_off";
		outmenu[POTION].GetComponent<UISprite>().spriteName = "tab_shop_potion_off";
		outmenu[PACKAGE].GetComponent<UISprite>().spriteName = "tag_shop_package_off";
		outmenu[GACHARUNE].GetComponent<UISprite>().spriteName = "tab_shop_gacharune_off";
		outmenu[GACHAITEM].GetComponent<UISprite>().spriteName = "tab_shop_gachaitem_off";
		outmenu[DECO].GetComponent<UISprite>().spriteName = "tab_build_deco_off";

		// Uses the same state-to-panel mapping as the show step at the end, so the panel hidden is
		// the one that was shown.
		if(state==GACHAITEM || state == DECO){
			panel[state-1].SetActive(false);
		}else{
			panel[beforestate].SetActive(false);
		}

		// Only the two gacha tabs show the box. It is stopped for every switch and restarted only
		// in their cases.
		StopCoroutine("BoxIdleAni");

		switch(str){
		case "menu_gold":
			outmenu[GOLD].GetComponent<UISprite>().spriteName = "tab_shop_gold_on";
			state = GOLD;
			label_smalltitle.text = Language.Instance.GetText(294);
			break;
		// Food packs live in the gold tab's panel, so "menu_food" opens the gold tab.
		case "menu_food":
			outmenu[GOLD].GetComponent<UISprite>().spriteName = "tab_shop_gold_on";
			state = GOLD;
			label_smalltitle.text = Language.Instance.GetText(294);
			break;
		case "menu_cash":
			outmenu[CASH].GetComponent<UISprite>().spriteName = "tab_shop_cash_on";
			state = CASH;
			label_smalltitle.text = Language.Instance.GetText(406);
			break;
		case "menu_potion":
			outmenu[POTION].GetComponent<UISprite>().spriteName = "tab_shop_potion_on";
			state = POTION;
			label_smalltitle.text = Language.Instance.GetText(5);
			break;
		case "menu_package":
			outmenu[PACKAGE].GetComponent<UISprite>().spriteName = "tag_shop_package_on";
			state = PACKAGE;
			// Refreshes the sold-out marks in case a package was bought since the slots were
			// built.
			PackageInit();
			label_smalltitle.text = Language.Instance.GetText(632);
			break;
		case "menu_gacharune":
			outmenu[GACHARUNE].GetComponent<UISprite>().spriteName = "tab_shop_gacharune_on";
			state = GACHARUNE;
			// SelectGachaType runs before ChangeGachaMenu because ChangeGachaMenu reads gachastate
			// to decide whether gachaon is shown. The rune tab opens on gold pricing.
			StartCoroutine("BoxIdleAni");
			SelectGachaType("rune");
			ChangeGachaMenu("menu_normal");
			SetRuneStorage();
			label_smalltitle.text = Language.Instance.GetText(634);
			break;
		// The item gacha tab opens on "menu_special", which is cash pricing, and its storage label
		// shows the item count.
		case "menu_gachaitem":
			outmenu[GACHAITEM].GetComponent<UISprite>().spriteName = "tab_shop_gachaitem_on";
			state = GACHAITEM;
			StartCoroutine("BoxIdleAni");
			SelectGachaType("item");
			SetItemStorage();
			ChangeGachaMenu("menu_special");
			label_smalltitle.text = Language.Instance.GetText(633);
			break;
		case "menu_deco":
			outmenu[DECO].GetComponent<UISprite>().spriteName = "tab_build_deco_on";
			state = DECO;
			label_smalltitle.text = Language.Instance.GetText(890);
			break;
		}

		// Uses the same mapping as the hide step: gacha item and rune share panel[4], and deco
		// uses panel[5].
		if(state==GACHAITEM || state==DECO){
			panel[state-1].SetActive(true);
		}else{
			panel[state].SetActive(true);
		}
	}

	/// <summary>
	/// Shows item inventory as count/capacity and turns red once the count reaches capacity. The
	/// label is shared with the rune tab, which overwrites it through SetRuneStorage.
	/// </summary>
	void SetItemStorage(){
		label_itemstorage.text = Language.Instance.GetText(343)+" : "+SaveLoadManager.Instance.GetItemCount()+"/"+SaveLoadManager.Instance.GetItemStorage();
		if(SaveLoadManager.Instance.GetItemCount() >= SaveLoadManager.Instance.GetItemStorage()){
			label_itemstorage.color = Constants.COLOR_DEFAULTRED;
		}else{
			label_itemstorage.color = Color.white;
		}
		label_itemstorage.MakePixelPerfect();
	}

	void SetRuneStorage(){
		// Rune capacity is stored as text in the save data and parsed each time, so a non-numeric
		// value throws.
		label_itemstorage.text = Language.Instance.GetText(343)+" : "+SaveLoadManager.Instance.runeInven.Count+"/"+SaveLoadManager.Instance.GetSaveData("runeinven");
		if(SaveLoadManager.Instance.runeInven.Count >= int.Parse(SaveLoadManager.Instance.GetSaveData("runeinven"))){
			label_itemstorage.color = Constants.COLOR_DEFAULTRED;
		}else{
			label_itemstorage.color = Color.white;
		}
		label_itemstorage.MakePixelPerfect();
	}


	
	/// <summary>
	/// Rolls one item result for draw slot index and stores its id and count in bringSelectItem and
	/// bringSelectCount. A category is chosen by weight first: every category starts at 1 and the
	/// type picked in the options gets gacha_selectper added. An entry inside that category is then
	/// chosen the same way. With gacha_selectper 3 and "elemental" picked, the weights [1,4,1,1,1]
	/// become the running totals [1,5,6,7,8], so a roll of 0 is char, 1–4 elemental, 5 soldier, 6
	/// scroll and 7 other.
	/// </summary>
	void SelectItem(string name,int index){
		if(name=="item"){

			// itemPercent is a shared field accumulated in place, so it is reset to base weights
			// on every call.
			for(int i=0;i<5;i++){
				itemPercent[i]=1;
			}

			// Placeholder count, replaced by the chosen branch with a count between that
			// category's min and max.
			bringSelectCount[index]=1;
			// Only an item type picked in the options gets a bonus. With no type picked all five
			// categories weigh 1.
			switch(this.addgacha_item_itemtype){
			case "char":
				itemPercent[0] += int.Parse(DataBase.Instance.gamedataList["gacha_selectper"]);
				break;
			case "elemental":
				itemPercent[1] += int.Parse(DataBase.Instance.gamedataList["gacha_selectper"]);
				break;
			case "solidier":
				itemPercent[2] += int.Parse(DataBase.Instance.gamedataList["gacha_selectper"]);
				break;
			case "scroll":
				itemPercent[3] += int.Parse(DataBase.Instance.gamedataList["gacha_selectper"]);
				break;
			case "other":
				itemPercent[4] += int.Parse(DataBase.Instance.gamedataList["gacha_selectper"]);
				break;
			}
			// Converts the weights into running totals, so each category owns a slice of the range
			// that is as wide as its weight.
			for(int i=0;i<5;i++){
				if(i!=0){
					itemPercent[i] += itemPercent[i-1];
				}
			}
			// Random.Range with ints excludes the upper bound, so rand1 lies in 0 to total-1 and
			// always falls inside the last slice.
			rand1 = UnityEngine.Random.Range(0,itemPercent[itemPercent.Length-1]);
			if(rand1 < itemPercent[0]){
				//char
				int[] tempper = new int[4];
				// Inside the char category each of the four characters weighs 1, and the one
				// matching the picked character gets the same bonus. The loop stops at the first
				// match.
				for(int i=0;i<4;i++){
					tempper[i]= 1;
				}
				for(int i=0;i<4;i++){
					if(this.addgacha_item_char==Constants.NAMELIST_CHAR[i]){
						tempper[i] += int.Parse(DataBase.Instance.gamedataList["gacha_selectper"]);
						break;
					}
				}
				for(int i=0;i<4;i++){
					if(i!=0){
						tempper[i] += tempper[i-1];
					}
				}
				// The matched index 0–3 is itself the item id. Ids under 100 are shown later as
				// "piece_" plus the name at that index.
				rand2 = UnityEngine.Random.Range(0,tempper[tempper.Length-1]);
				for(int i=0;i<4;i++){
					if(rand2 < tempper[i]){
						rand2 = i;
						// Adding 1 to the max makes it inclusive: a min of 2 and max of 5 draw
						// from 2, 3, 4 or 5.
						bringSelectCount[index] = UnityEngine.Random.Range(int.Parse(DataBase.Instance.gamedataList["gacha_item_char_min"]), int.Parse(DataBase.Instance.gamedataList["gacha_item_char_max"])+1);	
						break;
					}
				}
			}else if(rand1 < itemPercent[1]){
				//element
				int[] tempper = new int[4];
				
				// Elemental weights follow NAMELIST_ELEMENTAL order, and the picked element gets
				// the bonus.
				for(int i=0;i<4;i++){
					tempper[i]= 1;
				}
				for(int i=0;i<4;i++){
					if(this.addgacha_item_elemental==Constants.NAMELIST_ELEMENTAL[i]){
						tempper[i] += int.Parse(DataBase.Instance.gamedataList["gacha_selectper"]);
						break;
					}
				}
				for(int i=0;i<4;i++){
					if(i!=0){
						tempper[i] += tempper[i-1];
					}
				}
				rand2 = UnityEngine.Random.Range(0,tempper[tempper.Length-1]);
				for(int i=0;i<4;i++){
					if(rand2 < tempper[i]){
						// Maps the weighted index to an elemental item id: 0 gives 103, 1 gives
						// 101, 2 gives 102 and 3 gives 100.
						switch(i){
						case 0:
							rand2 = 103;
							break;
						case 1:
							rand2 = 101;
							break;
						case 2:
							rand2 = 102;
							break;
						case 3:
							rand2 = 100;
							break;
						}
						bringSelectCount[index] = UnityEngine.Random.Range(int.Parse(DataBase.Instance.gamedataList["gacha_item_ele_min"]), int.Parse(DataBase.Instance.gamedataList["gacha_item_ele_max"])+1);	
						break;
					}
				}
			}else if(rand1 < itemPercent[2]){
				//solidier
				int[] tempper = new int[8];
				// Eight soldiers, weighted by NAMELIST_SOLIDIER order. The result id is 300 plus
				// the index.
				for(int i=0;i<8;i++){
					tempper[i]= 1;
				}
				for(int i=0;i<8;i++){
					if(this.addgacha_item_solidier==Constants.NAMELIST_SOLIDIER[i]){
						tempper[i] += int.Parse(DataBase.Instance.gamedataList["gacha_selectper"]);
						break;
					}
				}
				for(int i=0;i<8;i++){
					if(i!=0){
						tempper[i] += tempper[i-1];
					}
				}
				rand2 = UnityEngine.Random.Range(0,tempper[tempper.Length-1]);
				for(int i=0;i<8;i++){
					if(rand2 < tempper[i]){
						rand2 = 300+i;
						bringSelectCount[index] = UnityEngine.Random.Range(int.Parse(DataBase.Instance.gamedataList["gacha_item_sol_min"]), int.Parse(DataBase.Instance.gamedataList["gacha_item_sol_max"])+1);	
						break;
					}
				}
			}else if(rand1 < itemPercent[3]){
				//scroll
				int[] tempper = new int[5];
				// Scrolls have no option to pick, so all five weigh 1 and the id is 200 plus a
				// uniformly drawn index.
				for(int i=0;i<5;i++){
					tempper[i]= 1;
				}
				for(int i=0;i<5;i++){
					if(i!=0){
						tempper[i] += tempper[i-1];
					}
				}
				rand2 = UnityEngine.Random.Range(0,tempper[tempper.Length-1]);
				for(int i=0;i<5;i++){
					if(rand2 < tempper[i]){
						rand2 = 200+i;
						bringSelectCount[index] = UnityEngine.Random.Range(int.Parse(DataBase.Instance.gamedataList["gacha_item_scr_min"]), int.Parse(DataBase.Instance.gamedataList["gacha_item_scr_max"])+1);	
						break;
					}
				}
			}else if(rand1 < itemPercent[4]){
				//other
				int[] tempper = new int[1];
				// A single entry, so rand2 is always 0, the first loop pass matches and the id is
				// always 400.
				for(int i=0;i<1;i++){
					tempper[i]= 1;
				}
				for(int i=0;i<1;i++){
					if(i!=0){
						tempper[i] += tempper[i-1];
					}
				}
				rand2 = UnityEngine.Random.Range(0,tempper[tempper.Length-1]);
				for(int i=0;i<5;i++){
					if(rand2 < tempper[i]){
						rand2 = 400+i;
						bringSelectCount[index] = UnityEngine.Random.Range(int.Parse(DataBase.Instance.gamedataList["gacha_item_other_min"]), int.Parse(DataBase.Instance.gamedataList["gacha_item_other_max"])+1);	
						break;
					}
				}
			}
			// Ids are stored as strings because the same array holds rune names returned by the
			// server for rune draws.
			bringSelectItem[index] = rand2.ToString();
		}
	}

	/// <summary>
	/// Opens the detail popup for a clicked result. The clicked button is a child of the slot, and
	/// its sibling "img" supplies the icon name.
	/// </summary>
	void OpenGachaInfo(GameObject g){
		this.tempstr = g.transform.parent.Find("img").GetComponent<UISprite>().spriteName;

		// Slot objects are named "real_item"+n, and Substring(9) drops those nine characters:
		// "real_item7" gives 7.
		selectNum = int.Parse(g.transform.parent.name.Substring(9));
		if(gachastate == "item"){
            this.menuMng.mng_viewwindow.Init();
			this.menuMng.mng_viewwindow.DisableBBS();
			this.menuMng.mng_viewwindow.SetViewType("info");

			// Item draws can span pages, so the slot number is offset by the page. Slot 3 on page
			// 2 reads entry 3 + 2 × 11 = 25.
			int index = selectNum + nowPage * Shop.OBJMAXCOUNT;
			this.menuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText("itemInfo",bringSelectItem[index]));
			this.menuMng.mng_viewwindow.SetInfo("center",DataBase.Instance.GetText("itemInfo_info",bringSelectItem[index]));
			this.menuMng.mng_viewwindow.SetSkillBtn(false,false,false);
            this.menuMng.mng_viewwindow.SetBigImg("bigicon",this.tempstr);
        }else if(gachastate == "rune"){
			// Rune draws never exceed six, so the slot number is used directly as the result index
			// and as the uid index.
			this.menuMng.mng_viewrune.Init();

			this.menuMng.mng_viewrune.SetTitle(DataBase.Instance.runeInfoList[bringSelectItem[selectNum]].runename);
			this.menuMng.mng_viewrune.SetTitleColor(CommonValue.Instance.GetRuneColor(DataBase.Instance.runeInfoList[bringSelectItem[selectNum]].grade));
			this.menuMng.mng_viewrune.SetInfo(DataBase.Instance.GetRuneInfoText(bringSelectItem[selectNum],"info"));

			// Copied into a scratch array so the display sign can be flipped without touching
			// DataBase values.
			tempval[0] = DataBase.Instance.runeInfoList[bringSelectItem[selectNum]].addvalue[0];
			tempval[1] = DataBase.Instance.runeInfoList[bringSelectItem[selectNum]].addvalue[1];
			tempval[2] = DataBase.Instance.runeInfoList[bringSelectItem[selectNum]].addvalue[2];
			tempval[3] = DataBase.Instance.runeInfoList[bringSelectItem[selectNum]].addvalue[3];

			//0등급,1확률,2쿨타임,3능력치1,...
			infoindex=0;
			// Rows 0–2 are fixed: grade, appearance chance and cooldown. Ability rows start at row
			// 3.
			this.menuMng.mng_viewrune.SetInfoIcon(0,"infoicon_grade");
			this.menuMng.mng_viewrune.SetInfoTitle(0,Language.Instance.GetText(1209));
			this.menuMng.mng_viewrune.SetInfoValue(0,CommonValue.Instance.GetRuneText("grade",DataBase.Instance.runeInfoList[bringSelectItem[selectNum]].grade),CommonValue.Instance.GetRuneColor(DataBase.Instance.runeInfoList[bringSelectItem[selectNum]].grade));
			this.menuMng.mng_viewrune.SetInfoIcon(1,"infoicon_percent");
			this.menuMng.mng_viewrune.SetInfoTitle(1,Language.Instance.GetText(1232));
			this.menuMng.mng_viewrune.SetInfoValue(1,DataBase.Instance.runeInfoList[bringSelectItem[selectNum]].appearPer+"%");
			this.menuMng.mng_viewrune.SetInfoIcon(2,"infoicon_skilltime");
			this.menuMng.mng_viewrune.SetInfoTitle(2,Language.Instance.GetText(1233));
			this.menuMng.mng_viewrune.SetInfoValue(2,(DataBase.Instance.runeInfoList[bringSelectItem[selectNum]].cooltime)+Language.Instance.GetText(40));
			infoindex=3;
			// An ability is listed only when it has a view title. Its "atspeed_p" value is shown
			// negated, and infoindex grows only for listed abilities, so the rows stay contiguous.
			// Types [a, hidden, atspeed_p, hidden] fill rows 3 and 4.
			if(DataBase.Instance.GetViewTitle_Rune(DataBase.Instance.runeInfoList[bringSelectItem[selectNum]].addtype[0])!=string.Empty){
				if(DataBase.Instance.runeInfoList[bringSelectItem[selectNum]].addtype[0] == "atspeed_p"){
					tempval[0] *= -1;
				}
				this.menuMng.mng_viewrune.SetAbility(infoindex,DataBase.Instance.runeInfoList[bringSelectItem[selectNum]].addtype[0],tempval[0]);
				infoindex++;
			}
			if(DataBase.Instance.GetViewTitle_Rune(DataBase.Instance.runeInfoList[bringSelectItem[selectNum]].addtype[1])!=string.Empty){
				if(DataBase.Instance.runeInfoList[bringSelectItem[selectNum]].addtype[1] == "atspeed_p"){
					tempval[1] *= -1;
				}
				this.menuMng.mng_viewrune.SetAbility(infoindex,DataBase.Instance.runeInfoList[bringSelectItem[selectNum]].addtype[1],tempval[1]);
				infoindex++;
			}
			if(DataBase.Instance.GetViewTitle_Rune(DataBase.Instance.runeInfoList[bringSelectItem[selectNum]].addtype[2])!=string.Empty){
				if(DataBase.Instance.runeInfoList[bringSelectItem[selectNum]].addtype[2] == "atspeed_p"){
					tempval[2] *= -1;
				}
				this.menuMng.mng_viewrune.SetAbility(infoindex,DataBase.Instance.runeInfoList[bringSelectItem[selectNum]].addtype[2],tempval[2]);
				infoindex++;
			}
			if(DataBase.Instance.GetViewTitle_Rune(DataBase.Instance.runeInfoList[bringSelectItem[selectNum]].addtype[3])!=string.Empty){
				if(DataBase.Instance.runeInfoList[bringSelectItem[selectNum]].addtype[3] == "atspeed_p"){
					tempval[3] *= -1;
				}
				this.menuMng.mng_viewrune.SetAbility(infoindex,DataBase.Instance.runeInfoList[bringSelectItem[selectNum]].addtype[3],tempval[3]);
				infoindex++;
			}

			menuMng.mng_viewrune.SetRuneImg(bringSelectItem[selectNum],DataBase.Instance.runeInfoList[bringSelectItem[selectNum]].grade);
			
			// Socket rows follow the last ability row, and the uid identifies the drawn rune
			// instance.
			menuMng.mng_viewrune.SetSocket(infoindex,bringUid[selectNum]);
		}
	}
	
	/// <summary>
	/// Ends a draw and returns to the box idle state. It stops the looping reveal sound and resets
	/// the flags so that StartNewGacha accepts a new draw.
	/// </summary>
	void GachaClose(){
		AudioManager.Instance.StopSound(50,"effect");
		AudioManager.Instance.Play(72,false,"effect",1,-1);

		gachaLife = true;
		isAniStart = false;
		isAniFinish = false;

		// Stops every coroutine on this component, including reveal loops, glow loops, idle
		// animation and any purchase coroutine still running. The idle box is restarted only if
		// the shop is still active.
		this.StopAllCoroutines();
		if(gameObject.activeSelf){
			StartCoroutine("BoxIdleAni");
		}
		// Clearing these keeps Update from moving the small option effects after the view closes.
		for(int i=0;i<smallEffectStartIn.Length;i++){
			smallEffectStartIn[i] = false;
		}
		gacha_boxeffectimg.enabled = false;
		gachaback.SetActive(false);
		gacha_back.gameObject.SetActive(false);
	}
	/// <summary>
	/// GachaClose may restart BoxIdleAni, so all coroutines are stopped again before the panel is
	/// handed back to the menu manager and deactivated.
	/// </summary>
	public void Close(){
		GachaClose();
		this.StopAllCoroutines();
		menuMng.CloseBigPanel(gameObject);
		gameObject.SetActive(false);
	}
	/// <summary>
	/// True while no draw is running. StartNewGacha sets it false, and GachaClose, GachaInit and a
	/// failed balance check set it back.
	/// </summary>
	[HideInInspector] public bool gachaLife=true;
	/// <summary>
	/// Base gacha prices read from gamedataList in StartGachaSet: runes in single and six-pack
	/// draws, items in 10- and 33-draws, each in cash and in gold.
	/// </summary>
	int price_rune_1;
	int price_rune_6;
	int price_rune_gold_1;
	int price_rune_gold_6;

	int price_item_10;
	int price_item_33;
	int price_item_gold_10;
	int price_item_gold_33;

	/// <summary>
	/// Surcharge for each item option picked. Every field is read from the same "gacha_item_add"
	/// key, so all options and both draw sizes cost the same.
	/// </summary>
	int price_item_itemtype_10;
	int price_item_itemtype_33;
	int price_item_char_10;
	int price_item_char_33;
	int price_item_elemental_10;
	int price_item_elemental_33;
	int price_item_solidier_10;
	int price_item_solidier_33;

	/// <summary>
	/// Option buttons under each check_* group. ClearOption resets their background sprites.
	/// </summary>
	GameObject[] gacha_item_list_itemtype;
	GameObject[] gacha_item_list_char;
	GameObject[] gacha_item_list_elemental;
	GameObject[] gacha_item_list_solidier;

	/// <summary>
	/// Items are drawn 10 or REALMAXCOUNT at a time and runes 1 or 6. SetGachaCash prices only
	/// these values.
	/// </summary>
	int itemBringCount;
	int runeBringCount;
	/// <summary>
	/// "rune" or "item". It selects which gacha UI and pricing every gacha method uses.
	/// </summary>
	string gachastate;

	/// <summary>
	/// Reads every gacha price with int.Parse. A missing key throws KeyNotFoundException and a
	/// non-numeric value throws FormatException, either of which aborts StartInit.
	/// </summary>
	void StartGachaSet(){
		price_rune_1 = int.Parse(DataBase.Instance.gamedataList["gacha_rune_1"]);
		price_rune_6 = int.Parse(DataBase.Instance.gamedataList["gacha_rune_6"]);
		price_rune_gold_1 = int.Parse(DataBase.Instance.gamedataList["gacha_rune_gold_1"]);
		price_rune_gold_6 = int.Parse(DataBase.Instance.gamedataList["gacha_rune_gold_6"]);

		price_item_10 = int.Parse(DataBase.Instance.gamedataList["gacha_item_10"]);
		price_item_33 = int.Parse(DataBase.Instance.gamedataList["gacha_item_33"]);
		price_item_gold_10 = int.Parse(DataBase.Instance.gamedataList["gacha_item_gold_10"]);
		price_item_gold_33 = int.Parse(DataBase.Instance.gamedataList["gacha_item_gold_33"]);

		price_item_itemtype_10 = int.Parse(DataBase.Instance.gamedataList["gacha_item_add"]);
		price_item_itemtype_33 = int.Parse(DataBase.Instance.gamedataList["gacha_item_add"]);
		price_item_char_10 = int.Parse(DataBase.Instance.gamedataList["gacha_item_add"]);
		price_item_char_33 = int.Parse(DataBase.Instance.gamedataList["gacha_item_add"]);
		price_item_elemental_10 = int.Parse(DataBase.Instance.gamedataList["gacha_item_add"]);
		price_item_elemental_33 = int.Parse(DataBase.Instance.gamedataList["gacha_item_add"]);
		price_item_solidier_10 = int.Parse(DataBase.Instance.gamedataList["gacha_item_add"]);
		price_item_solidier_33 = int.Parse(DataBase.Instance.gamedataList["gacha_item_add"]);
		// Option buttons are found by fixed child names under each check_* group, in the same
		// order as the NAMELIST arrays that SelectItem uses.
		gacha_item_list_itemtype = new GameObject[4];
		gacha_item_list_itemtype[0] = this.gacharoot_item.transform.Find("check_itemtype").Find("back_char").gameObject;
		gacha_item_list_itemtype[1] = this.gacharoot_item.transform.Find("check_itemtype").Find("back_elemental").gameObject;
		gacha_item_list_itemtype[2] = this.gacharoot_item.transform.Find("check_itemtype").Find("back_solidier").gameObject;
		gacha_item_list_itemtype[3] = this.gacharoot_item.transform.Find("check_itemtype").Find("back_scroll").gameObject;
		gacha_item_list_char = new GameObject[4];
		gacha_item_list_char[0] = this.gacharoot_item.transform.Find("check_char").Find("back_hark").gameObject;
		gacha_item_list_char[1] = this.gacharoot_item.transform.Find("check_char").Find("back_frank").gameObject;
		gacha_item_list_char[2] = this.gacharoot_item.transform.Find("check_char").Find("back_miho").gameObject;
		gacha_item_list_char[3] = this.gacharoot_item.transform.Find("check_char").Find("back_drain").gameObject;
		gacha_item_list_elemental = new GameObject[4];
		gacha_item_list_elemental[0] = this.gacharoot_item.transform.Find("check_elemental").Find("back_air").gameObject;
		gacha_item_list_elemental[1] = this.gacharoot_item.transform.Find("check_elemental").Find("back_earth").gameObject;
		gacha_item_list_elemental[2] = this.gacharoot_item.transform.Find("check_elemental").Find("back_water").gameObject;
		gacha_item_list_elemental[3] = this.gacharoot_item.transform.Find("check_elemental").Find("back_fire").gameObject;
		gacha_item_list_solidier = new GameObject[8];
		
		gacha_item_list_solidier[0] = this.gacharoot_item.transform.Find("check_solidier").Find("back_shieldelemental").gameObject;
		gacha_item_list_solidier[1] = this.gacharoot_item.transform.Find("check_solidier").Find("back_goblinwarrior").gameObject;
		gacha_item_list_solidier[2] = this.gacharoot_item.transform.Find("check_solidier").Find("back_skeletonarcher").gameObject;
		gacha_item_list_solidier[3] = this.gacharoot_item.transform.Find("check_solidier").Find("back_goblinbig").gameObject;
		gacha_item_list_solidier[4] = this.gacharoot_item.transform.Find("check_solidier").Find("back_gabbywarrior").gameObject;
		gacha_item_list_solidier[5] = this.gacharoot_item.transform.Find("check_solidier").Find("back_goblinmagic").gameObject;
		gacha_item_list_solidier[6] = this.gacharoot_item.transform.Find("check_solidier").Find("back_mummybig").gameObject;
		gacha_item_list_solidier[7] = this.gacharoot_item.transform.Find("check_solidier").Find("back_reapermagic").gameObject;

	}
	/// <summary>
	/// Resets the gacha UI to its defaults: one rune, ten items, selectors on the first option,
	/// rune mode and gold pricing. Any draw state is cleared.
	/// </summary>
	void GachaInit(){
		this.gacha_boxeffectimg.enabled = false;
		this.gachaback.SetActive(false);
		this.gacha_noitem_question.SetActive(false);
		this.boxstate = string.Empty;
		gachaLife = true;
		isAniStart = false;
		isAniFinish = false;

		for(int i=0;i<this.gacha_smalleffect.Length;i++){
			this.gacha_smalleffect[i].enabled = false;
		}

		// Defaults are written to the counts before the labels and selectors are drawn from them.
		itemBringCount = 10;
		runeBringCount = 1;

		this.gacha_rune_cash.text = price_rune_1.ToString();
		this.gacha_item_cash.text = price_item_10.ToString();

		this.gacha_item_cash_itemtype.text = price_item_itemtype_10.ToString();
		this.gacha_item_cash_char.text = price_item_char_10.ToString();
		this.gacha_item_cash_elemental.text = price_item_elemental_10.ToString();
		this.gacha_item_cash_solidier.text = price_item_solidier_10.ToString();

		// Counter sprites are named "selectcount_" plus the count, such as "selectcount_10".
		this.gacha_item_selectcount_img.spriteName = "selectcount_"+itemBringCount;
		this.gacha_rune_selectcount_img.spriteName = "selectcount_"+runeBringCount;

		this.gacha_item_selectcount_out.transform.localPosition = this.gacha_item_selectcount0.transform.localPosition;
		this.gacha_rune_selectcount_out.transform.localPosition = this.gacha_rune_selectcount0.transform.localPosition;
		// ChangeGachaMenu reads gachastate, so it is set before the calls below. The final
		// ChangeGachaMenu switches to gold pricing and recomputes the price label.
		gachastate = "rune";

		SetGachaCash();
		ChangeGachaMenu("menu_normal");
	}

	/// <summary>
	/// Drops every picked gacha option, for runes and items alike. The large preview boxes go back
	/// to the question-mark piece and every small option background goes off, so the next price
	/// computed carries no surcharges.
	/// </summary>
	void ClearOption(){
		this.gacha_item_selectitem_itemtype.enabled = false;
		this.gacha_item_selectitem_char.enabled = false;
		this.gacha_item_selectitem_elemental.enabled = false;
		this.gacha_item_selectitem_solidier.enabled = false;

		this.gacha_item_check_itemtype.enabled = false;
		this.gacha_item_check_char.enabled = false;
		this.gacha_item_check_elemental.enabled = false;
		this.gacha_item_check_solidier.enabled = false;
		this.addgacha_rune_runetype = string.Empty;
		this.addgacha_rune_solidier = string.Empty;
		this.addgacha_rune_special = string.Empty;
		this.addgacha_item_itemtype = string.Empty;
		this.addgacha_item_char = string.Empty;
		this.addgacha_item_elemental = string.Empty;
		this.addgacha_item_solidier = string.Empty;

		// Every preview image is put back on the "func2" atlas, which the char and elemental
		// previews keep when a new option is picked.
		this.gacha_item_real_back_itemtype.spriteName = "gacha_bigcheckback_off";
		this.gacha_item_real_backline_itemtype.spriteName = "gacha_select_line_off";
		this.gacha_item_real_img_itemtype.atlas = menuMng.GetAtlas("func2");
		this.gacha_item_real_img_itemtype.spriteName = "piece_ques";

		this.gacha_item_real_back_char.spriteName = "gacha_bigcheckback_off";
		this.gacha_item_real_backline_char.spriteName = "gacha_select_line_off";
		this.gacha_item_real_img_char.atlas = menuMng.GetAtlas("func2");
		this.gacha_item_real_img_char.spriteName = "piece_ques";

		this.gacha_item_real_back_elemental.spriteName = "gacha_bigcheckback_off";
		this.gacha_item_real_backline_elemental.spriteName = "gacha_select_line_off";
		this.gacha_item_real_img_elemental.atlas = menuMng.GetAtlas("func2");
		this.gacha_item_real_img_elemental.spriteName = "piece_ques";

		this.gacha_item_real_back_solidier.spriteName = "gacha_bigcheckback_off";
		this.gacha_item_real_backline_solidier.spriteName = "gacha_select_line_off";
		this.gacha_item_real_img_solidier.atlas = menuMng.GetAtlas("func2");
		this.gacha_item_real_img_solidier.spriteName = "piece_ques";



		for(int i=0;i<this.gacha_item_list_itemtype.Length;i++){
			this.gacha_item_list_itemtype[i].GetComponent<UISprite>().spriteName = "gacha_smallcheckback_off";
		}
		for(int i=0;i<this.gacha_item_list_char.Length;i++){
			this.gacha_item_list_char[i].GetComponent<UISprite>().spriteName = "gacha_smallcheckback_off";
		}
		for(int i=0;i<this.gacha_item_list_elemental.Length;i++){
			this.gacha_item_list_elemental[i].GetComponent<UISprite>().spriteName = "gacha_smallcheckback_off";
		}
		for(int i=0;i<this.gacha_item_list_solidier.Length;i++){
			this.gacha_item_list_solidier[i].GetComponent<UISprite>().spriteName = "gacha_smallcheckback_off";
		}
	}
	/// <summary>
	/// Shows the rune or item gacha controls and records the mode. Options are cleared and the
	/// price recomputed, because surcharges from the other mode do not apply.
	/// </summary>
	void SelectGachaType(string name){
		switch(name){
		case "rune":
			this.gacha_rune_normal.gameObject.SetActive(true);
			this.gacha_rune_special.gameObject.SetActive(true);
			this.gacharoot_rune.SetActive(true);
			this.gacharoot_item.SetActive(false);
			gachastate = "rune";
			break;
		case "item":
			this.gacha_rune_normal.gameObject.SetActive(false);
			this.gacha_rune_special.gameObject.SetActive(false);
			this.gacharoot_rune.SetActive(false);
			this.gacharoot_item.SetActive(true);
			gachastate = "item";
			break;
		}
		ClearOption();
		SetGachaCash();
	}

	/// <summary>
	/// Gacha sub-tab buttons are named "menu_normal" or "menu_special".
	/// </summary>
	void ChangeGachaMenu(GameObject g){
		ChangeGachaMenu(g.name);
	}

	/// <summary>
	/// "gold" or "cash". It decides which base price, which balance check and which shortfall popup
	/// a draw uses.
	/// </summary>
	[HideInInspector] public string pricestate;
	/// <summary>
	/// "menu_normal" means gold pricing and "menu_special" means cash pricing. Switching clears all
	/// options, so surcharges are never carried across currencies.
	/// </summary>
	void ChangeGachaMenu(string str){
		switch(str){
		case "menu_normal":
			this.gacha_rune_normal.spriteName = "rune_normal_select";
			this.gacha_rune_special.spriteName = "rune_special";
			this.gachaon.SetActive(true);
			pricestate = "gold";
			this.gacha_rune_cashicon.spriteName = "icon_gold";
			this.gacha_item_cashicon.spriteName = "icon_gold";
			break;
		case "menu_special":
			this.gacha_rune_normal.spriteName = "rune_normal";
			this.gacha_rune_special.spriteName = "rune_special_select";
			// In item mode the special sub-tab hides gachaon. In rune mode it stays visible.
			if(gachastate=="rune"){
				this.gachaon.SetActive(true);
			}else{
				this.gachaon.SetActive(false);
			}
			pricestate = "cash";
			this.gacha_rune_cashicon.spriteName = "icon_cash";
			this.gacha_item_cashicon.spriteName = "icon_cash";
			break;
		}
		this.gacha_rune_cashicon.MakePixelPerfect();
		this.gacha_item_cashicon.MakePixelPerfect();
		ClearOption();

		SetGachaCash();
	}
	
	/// <summary>
	/// Count selector buttons are named "selectcount_0" (10 items or 1 rune) and "selectcount_1"
	/// (33 items or 6 runes). The highlight is moved onto the matching stored selector, and the
	/// price is recomputed at the end.
	/// </summary>
	void SelectBringCount(GameObject g){

		switch(g.name){
		case "selectcount_0":
			if(gachastate=="item"){
				this.gacha_item_selectcount_out.transform.localPosition = g.transform.localPosition;
				itemBringCount = 10;
				this.gacha_item_selectcount_img.spriteName = "selectcount_"+itemBringCount;
				this.gacha_item_selectcount_out.transform.localPosition = this.gacha_item_selectcount0.transform.localPosition;
				
				// Option surcharge labels follow the chosen draw size.
				this.gacha_item_cash_itemtype.text = price_item_itemtype_10.ToString();
				this.gacha_item_cash_char.text = price_item_char_10.ToString();
				this.gacha_item_cash_elemental.text = price_item_elemental_10.ToString();
				this.gacha_item_cash_solidier.text = price_item_solidier_10.ToString();
			}
			if(gachastate=="rune"){
				this.gacha_rune_selectcount_out.transform.localPosition = g.transform.localPosition;
				runeBringCount = 1;
				this.gacha_rune_selectcount_img.spriteName = "selectcount_"+runeBringCount;
				this.gacha_rune_selectcount_out.transform.localPosition = this.gacha_rune_selectcount0.transform.localPosition;
			}
			break;
		case "selectcount_1":
			if(gachastate=="item"){
				this.gacha_item_selectcount_out.transform.localPosition = g.transform.localPosition;
				itemBringCount = REALMAXCOUNT;
				this.gacha_item_selectcount_img.spriteName = "selectcount_"+itemBringCount;
				this.gacha_item_selectcount_out.transform.localPosition = this.gacha_item_selectcount1.transform.localPosition;

				this.gacha_item_cash_itemtype.text = price_item_itemtype_33.ToString();
				this.gacha_item_cash_char.text = price_item_char_33.ToString();
				this.gacha_item_cash_elemental.text = price_item_elemental_33.ToString();
				this.gacha_item_cash_solidier.text = price_item_solidier_33.ToString();
			}
			if(gachastate=="rune"){
				this.gacha_rune_selectcount_out.transform.localPosition = g.transform.localPosition;
				runeBringCount = 6;
				this.gacha_rune_selectcount_img.spriteName = "selectcount_"+runeBringCount;
				this.gacha_rune_selectcount_out.transform.localPosition = this.gacha_rune_selectcount1.transform.localPosition;
			}
			break;
		}
		SetGachaCash();
	}

	/// <summary>
	/// Confirm callback from the full-inventory popup. SetRuneStorage is passed as the completion
	/// callback, so the storage label updates once the capacity change is done.
	/// </summary>
	void AddMaxRuneInven(){
		SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.AddMaxRuneInven(SetRuneStorage));
	}

	/// <summary>
	/// Price of the draw about to start, copied from realprice_rune or realprice_item after they
	/// are recomputed.
	/// </summary>
	int cash;

	/// <summary>
	/// Starts a draw. It first checks that the building exists and, for runes, that the inventory
	/// has room; a full inventory opens a popup offering more capacity. It then rolls item results
	/// locally, recomputes the price, checks the balance or the tutorial and hands the draw to
	/// SaveLoadManager. SaveLoadManager calls StartAni to begin the reveal.
	/// </summary>
	IEnumerator StartNewGacha(){
		AudioManager.Instance.Play(9,false,"effect",1,-1);
		if(gachastate == "rune"){
			if(SaveLoadManager.Instance.GetBuildingLevelFindMax("blackplace")==0){
				menuMng.OpenPopupWindow(Language.Instance.GetText(382));
				yield break;
			}
			// Capacity is compared before any draw size is considered, so a six-rune draw with one
			// free space passes this check.
			if(SaveLoadManager.Instance.runeInven.Count >= int.Parse(SaveLoadManager.Instance.GetSaveData("runeinven"))){
				menuMng.OpenPopupWindow(Language.Instance.GetText(314).Replace("X","5"),gameObject,"AddMaxRuneInven","cash",int.Parse(DataBase.Instance.gamedataList["runeinven_add_price"]));
				yield break;
			}
		}else if(gachastate =="item"){
			if(SaveLoadManager.Instance.GetBuildingLevelFindMax("itemstorage")==0){
				menuMng.OpenPopupWindow(Language.Instance.GetText(383));
				yield break;
			}
		}
		// The precondition popups run before this guard, so they can still appear while a draw is
		// running.
		if(!gachaLife){
			yield break;
		}
		gachaLife = false;
		// Stops the idle box and any reveal still running before the counters are reset.
		this.StopAllCoroutines();
		btn_closeGacha.SetActive(false);
		btn_nextGacha.SetActive(false);
		gachaIndex = 0;
		nowOverCount = 0;
		nowPage = 0;

		// Only the first eleven result entries are cleared. The rest are overwritten by SelectItem
		// for items or by SetGachaResult for runes.
		for(int i=0;i<OBJMAXCOUNT;i++){
			this.gacha_view_out[i].enabled = false;
			this.gacha_view_effect2[i].enabled = false;
			this.bringSelectItem[i] = string.Empty;
		}
		// A single rune is revealed at full size, and larger draws are scaled down so that they
		// fit.
		if(gachastate == "rune"){
			selectCount = runeBringCount;
			if(runeBringCount ==1){
				gob = 1f;
			}else{
				gob = 0.6f;
			}
		}else if(gachastate == "item"){
			selectCount = itemBringCount;
			gob = 0.6f;

			// Item results are rolled here and sent with the request. Rune results come back from
			// the server through SetGachaResult.
			for(int i=0;i<selectCount;i++){
				SelectItem("item",i);
			}
		}
		for(int i=0;i<OBJMAXCOUNT;i++){
			realItem[i].SetActive(false);
		}
		gachaIndex=0;

		// Recomputes realprice so the balance check uses the current options and draw size.
		SetGachaCash();
		if(gachastate == "rune"){
			cash = realprice_rune;
		}
		if(gachastate =="item"){
			cash = realprice_item;
		}
		// && binds tighter than ||, so the check reads: tutorial active, or (cash pricing and
		// enough cash), or (gold pricing and enough gold). A price equal to the balance passes.
		if(menuMng.panel_tuto.activeSelf || (pricestate=="cash" && cash<= SaveLoadManager.Instance.GetProperty("cash") || pricestate=="gold" && cash <= SaveLoadManager.Instance.GetProperty("gold"))){
			if(gachastate == "rune"){
				// Outside the tutorial index 0 is sent. During the tutorial the tutorial manager's
				// rune gacha index is sent, and StartAni compares it with 1.
				if(menuMng.panel_tuto.activeSelf){
					tutogachaindex = menuMng.mng_tuto.runegachaindex;
				}else{
					tutogachaindex = 0;
				}
				yield return SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.GachaRune(true,this.pricestate,this.realprice_rune,this.runeBringCount,tutogachaindex,SetGachaResult,StartAni));
			}else{
				// A 33-item draw also sends gacha notice type 3.
				if(itemBringCount!=10){
					SaveLoadManager.Instance.client.Notice_Gacha(3,string.Empty,string.Empty);
				}
				yield return SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.GachaItem(true, pricestate, realprice_item, itemBringCount, bringSelectItem,bringSelectCount,StartAni));
			}
		}else{
			// The draw never started, so the guard is released before the top-up popup opens.
			this.gachaLife = true;
			if(pricestate == "cash"){
				menuMng.OpenGoCash();
			}
			if(pricestate == "gold"){
				menuMng.OpenGoGold();
			}
		}
	}

	int tutogachaindex;
	
	/// <summary>
	/// Results for the current draw, indexed by overall draw position. Sized for the largest draw
	/// of 33.
	/// </summary>
	private string[] bringSelectItem = new string[Shop.REALMAXCOUNT];
	private int[] bringSelectCount = new int[Shop.REALMAXCOUNT];
	string[] bringUid = new string[Shop.REALMAXCOUNT];
	/// <summary>
	/// Called by SaveLoadManager with the drawn runes in order. Each rune's name and uid are stored
	/// at the next index, and a list longer than 33 would run past the arrays.
	/// </summary>
	private void SetGachaResult(JArray list){
		int index = 0;
		foreach (JObject rune_info in list) {
			bringSelectItem[index] = rune_info["runename"].ToString();
			bringUid[index] = rune_info["uid"].ToString();
			index++;
		}
	}

	/// <summary>
	/// Totals written by SetGachaCash and read when a draw starts.
	/// </summary>
	int realprice_rune;
	int realprice_item;

	/// <summary>
	/// Picked gacha options, taken from option button names. An empty string means nothing is
	/// picked in that group.
	/// </summary>
	public string addgacha_rune_runetype;
	public string addgacha_rune_solidier;
	public string addgacha_rune_special;

	public string addgacha_item_itemtype;
	public string addgacha_item_char;
	public string addgacha_item_elemental;
	public string addgacha_item_solidier;

	/// <summary>
	/// Option group that the last click came from, used to find the previously selected sibling
	/// button.
	/// </summary>
	Transform clickParent;

	/// <summary>
	/// Clicking a large preview box clears the pick in that group: the previous small button is
	/// turned off, the preview goes back to the question-mark piece and the price is recomputed.
	/// The box must be a direct child of a group named "check_itemtype", "check_char",
	/// "check_elemental" or "check_solidier".
	/// </summary>
	void ClickBigCheck(GameObject g){
		this.clickParent = g.transform.parent;

		if(gachastate == "item"){
			switch(g.transform.parent.name){
			case "check_itemtype":
				this.gacha_item_selectitem_itemtype.enabled = false;
				// The previous pick names its button "back_"+pick, so an empty pick means there is
				// no button to turn off.
				if(addgacha_item_itemtype != string.Empty){
					this.clickParent.Find("back_"+addgacha_item_itemtype).GetComponent<UISprite>().spriteName = "gacha_smallcheckback_off";
				}

				this.gacha_item_check_itemtype.enabled = false;

				this.gacha_item_real_back_itemtype.spriteName = "gacha_bigcheckback_off";
				this.gacha_item_real_backline_itemtype.spriteName = "gacha_select_line_off";
				this.gacha_item_real_img_itemtype.atlas = menuMng.GetAtlas("func2");
				this.gacha_item_real_img_itemtype.spriteName = "piece_ques";
				
				addgacha_item_itemtype = string.Empty;
				break;
			case "check_char":
				this.gacha_item_selectitem_char.enabled = false;
				if(addgacha_item_char != string.Empty){
					this.clickParent.Find("back_"+addgacha_item_char).GetComponent<UISprite>().spriteName = "gacha_smallcheckback_off";
				}

				this.gacha_item_check_char.enabled = false;
				
				this.gacha_item_real_back_char.spriteName = "gacha_bigcheckback_off";
				this.gacha_item_real_backline_char.spriteName = "gacha_select_line_off";
				this.gacha_item_real_img_char.atlas = menuMng.GetAtlas("func2");
				this.gacha_item_real_img_char.spriteName = "piece_ques";
				
				addgacha_item_char = string.Empty;
				break;
			case "check_elemental":
				this.gacha_item_selectitem_elemental.enabled = false;
				if(addgacha_item_elemental != string.Empty){
					this.clickParent.Find("back_"+addgacha_item_elemental).GetComponent<UISprite>().spriteName = "gacha_smallcheckback_off";
				}

				this.gacha_item_check_elemental.enabled = false;
				
				this.gacha_item_real_back_elemental.spriteName = "gacha_bigcheckback_off";
				this.gacha_item_real_backline_elemental.spriteName = "gacha_select_line_off";
				this.gacha_item_real_img_elemental.atlas = menuMng.GetAtlas("func2");
				this.gacha_item_real_img_elemental.spriteName = "piece_ques";
				
				addgacha_item_elemental = string.Empty;
				break;
			case "check_solidier":
				this.gacha_item_selectitem_solidier.enabled = false;
				if(addgacha_item_solidier != string.Empty){
					this.clickParent.Find("back_"+addgacha_item_solidier).GetComponent<UISprite>().spriteName = "gacha_smallcheckback_off";
				}

				this.gacha_item_check_solidier.enabled = false;
				
				this.gacha_item_real_back_solidier.spriteName = "gacha_bigcheckback_off";
				this.gacha_item_real_backline_solidier.spriteName = "gacha_select_line_off";
				this.gacha_item_real_img_solidier.atlas = menuMng.GetAtlas("func2");
				this.gacha_item_real_img_solidier.spriteName = "piece_ques";
				
				addgacha_item_solidier = string.Empty;
				break;
			}
		}
		SetGachaCash();
		
	}

	/// <summary>
	/// Toggles one option inside a group. Buttons are named "back_"+value, and Substring(5) gives
	/// the value ("back_miho" gives "miho"). Clicking the current pick deselects it, and any other
	/// button becomes the pick. The previous pick's button is turned off first either way.
	/// </summary>
	void ClickRightSmallBtn(GameObject g){
		this.clickParent = g.transform.parent;

		if(gachastate == "item"){
			switch(g.transform.parent.name){
			case "check_itemtype":
				this.gacha_item_selectitem_itemtype.transform.localPosition = g.transform.localPosition;
				if(addgacha_item_itemtype != string.Empty){
					this.clickParent.Find("back_"+addgacha_item_itemtype).GetComponent<UISprite>().spriteName = "gacha_smallcheckback_off";
				}
				// Compared before addgacha_item_itemtype is overwritten, so a second click on the
				// same button deselects.
				if(addgacha_item_itemtype == g.name.Substring(5)){
					this.gacha_item_selectitem_itemtype.enabled = false;
					
					this.gacha_item_check_itemtype.enabled = false;
					
					this.gacha_item_real_back_itemtype.spriteName = "gacha_bigcheckback_off";
					this.gacha_item_real_backline_itemtype.spriteName = "gacha_select_line_off";
					this.gacha_item_real_img_itemtype.atlas = menuMng.GetAtlas("func2");
					this.gacha_item_real_img_itemtype.spriteName = "piece_ques";
					
					addgacha_item_itemtype = string.Empty;
				}else{
					this.gacha_item_selectitem_itemtype.enabled = true;
					
					this.gacha_item_check_itemtype.enabled = true;
					
					g.transform.GetComponent<UISprite>().spriteName = "gacha_smallcheckback_on";
					this.gacha_item_real_back_itemtype.spriteName = "gacha_bigcheckback_on";
					this.gacha_item_real_backline_itemtype.spriteName = "gacha_select_line_on";
					// Item type previews switch to the "alert" atlas and soldier previews to
					// "bigicon". Char and elemental previews keep "func2", so their icons must
					// exist in that atlas.
					this.gacha_item_real_img_itemtype.atlas = menuMng.GetAtlas("alert");
					this.gacha_item_real_img_itemtype.spriteName = g.transform.Find("in").GetComponent<UISprite>().spriteName;
					
					addgacha_item_itemtype = g.name.Substring(5);
				}
				break;
			case "check_char":
				this.gacha_item_selectitem_char.transform.localPosition = g.transform.localPosition;
				if(addgacha_item_char != string.Empty){
					this.clickParent.Find("back_"+addgacha_item_char).GetComponent<UISprite>().spriteName = "gacha_smallcheckback_off";
				}
				if(addgacha_item_char == g.name.Substring(5)){
					this.gacha_item_selectitem_char.enabled = false;
					
					this.gacha_item_check_char.enabled = false;
					
					this.gacha_item_real_back_char.spriteName = "gacha_bigcheckback_off";
					this.gacha_item_real_backline_char.spriteName = "gacha_select_line_off";
					this.gacha_item_real_img_char.atlas = menuMng.GetAtlas("func2");
					this.gacha_item_real_img_char.spriteName = "piece_ques";
					
					addgacha_item_char = string.Empty;
				}else{
					this.gacha_item_selectitem_char.enabled = true;
					
					this.gacha_item_check_char.enabled = true;
					
					g.transform.GetComponent<UISprite>().spriteName = "gacha_smallcheckback_on";
					this.gacha_item_real_back_char.spriteName = "gacha_bigcheckback_on";
					this.gacha_item_real_backline_char.spriteName = "gacha_select_line_on";
					this.gacha_item_real_img_char.spriteName = g.transform.Find("in").GetComponent<UISprite>().spriteName;
					
					addgacha_item_char = g.name.Substring(5);
				}
				break;
			case "check_elemental":
				this.gacha_item_selectitem_elemental.transform.localPosition = g.transform.localPosition;
				if(addgacha_item_elemental != string.Empty){
					this.clickParent.Find("back_"+addgacha_item_elemental).GetComponent<UISprite>().spriteName = "gacha_smallcheckback_off";
				}
				if(addgacha_item_elemental == g.name.Substring(5)){
					this.gacha_item_selectitem_elemental.enabled = false;
					
					this.gacha_item_check_elemental.enabled = false;
					
					this.gacha_item_real_back_elemental.spriteName = "gacha_bigcheckback_off";
					this.gacha_item_real_backline_elemental.spriteName = "gacha_select_line_off";
					this.gacha_item_real_img_elemental.atlas = menuMng.GetAtlas("func2");
					this.gacha_item_real_img_elemental.spriteName = "piece_ques";
					
					addgacha_item_elemental = string.Empty;
				}else{
					this.gacha_item_selectitem_elemental.enabled = true;
					
					this.gacha_item_check_elemental.enabled = true;
					
					g.transform.GetComponent<UISprite>().spriteName = "gacha_smallcheckback_on";
					this.gacha_item_real_back_elemental.spriteName = "gacha_bigcheckback_on";
					this.gacha_item_real_backline_elemental.spriteName = "gacha_select_line_on";
					this.gacha_item_real_img_elemental.spriteName = g.transform.Find("in").GetComponent<UISprite>().spriteName;
					
					addgacha_item_elemental = g.name.Substring(5);
				}
				break;
			case "check_solidier":
				this.gacha_item_selectitem_solidier.transform.localPosition = g.transform.localPosition;
				if(addgacha_item_solidier != string.Empty){
					this.clickParent.Find("back_"+addgacha_item_solidier).GetComponent<UISprite>().spriteName = "gacha_smallcheckback_off";
				}
				if(addgacha_item_solidier == g.name.Substring(5)){
					this.gacha_item_selectitem_solidier.enabled = false;
					
					this.gacha_item_check_solidier.enabled = false;
					
					this.gacha_item_real_back_solidier.spriteName = "gacha_bigcheckback_off";
					this.gacha_item_real_backline_solidier.spriteName = "gacha_select_line_off";
					this.gacha_item_real_img_solidier.atlas = menuMng.GetAtlas("func2");
					this.gacha_item_real_img_solidier.spriteName = "piece_ques";
					
					addgacha_item_solidier = string.Empty;
				}else{
					this.gacha_item_selectitem_solidier.enabled = true;
					
					this.gacha_item_check_solidier.enabled = true;
					
					g.transform.GetComponent<UISprite>().spriteName = "gacha_smallcheckback_on";
					this.gacha_item_real_back_solidier.spriteName = "gacha_bigcheckback_on";
					this.gacha_item_real_backline_solidier.spriteName = "gacha_select_line_on";
					this.gacha_item_real_img_solidier.atlas = menuMng.GetAtlas("bigicon");
					this.gacha_item_real_img_solidier.spriteName = g.transform.Find("in").GetComponent<UISprite>().spriteName;
					
					addgacha_item_solidier = g.name.Substring(5);
				}
				break;
			}
		}
		SetGachaCash();
	}

	/// <summary>
	/// Recomputes the displayed gacha price and turns it red when the balance for the current
	/// currency falls short. Runes use the base price for 1 or 6. Items use the base price for 10
	/// or 33 plus one surcharge for each group with a pick. A 10-item cash draw with base P and two
	/// picks costs P + 2A.
	/// </summary>
	void SetGachaCash(){
		if(gachastate=="rune"){
			// Any other rune count leaves the price at 0.
			realprice_rune = 0;
			if(runeBringCount == 1){
				if(pricestate == "gold"){
					realprice_rune += price_rune_gold_1;
				}else{
					realprice_rune += price_rune_1;
				}
			}else if(runeBringCount == 6){
				if(pricestate == "gold"){
					realprice_rune += price_rune_gold_6;
				}else{
					realprice_rune += price_rune_6;
				}
			}

			gacha_rune_cash.text = this.realprice_rune.ToString();
			// Only the currency chosen in pricestate is compared, and an equal balance keeps the
			// label white.
			if(pricestate == "cash"){
				if(SaveLoadManager.Instance.GetProperty("cash") < this.realprice_rune){
					gacha_rune_cash.color = Constants.COLOR_DEFAULTRED;
				}else{
					gacha_rune_cash.color = Color.white;
				}
			}else if(pricestate == "gold"){
				if(SaveLoadManager.Instance.GetProperty("gold") < this.realprice_rune){
					gacha_rune_cash.color = Constants.COLOR_DEFAULTRED;
				}else{
					gacha_rune_cash.color = Color.white;
				}
			}
		}else if(gachastate == "item"){
			realprice_item = 0;
			// Any item count other than 10 or 33 leaves the price at 0.
			if(itemBringCount == 10){
				if(pricestate == "gold"){
					realprice_item += price_item_gold_10;
				}else{
					realprice_item += price_item_10;
				}

				// Each group with a pick adds its surcharge once.
				if(addgacha_item_itemtype!=string.Empty){
					realprice_item += price_item_itemtype_10;
				}
				if(addgacha_item_char!=string.Empty){
					realprice_item += price_item_char_10;
				}
				if(addgacha_item_elemental!=string.Empty){
					realprice_item += price_item_elemental_10;
				}
				if(addgacha_item_solidier!=string.Empty){
					realprice_item += price_item_solidier_10;
				}

			}else if(itemBringCount == REALMAXCOUNT){
				// The 33-draw uses its own base prices and the _33 surcharges.
				if(pricestate == "gold"){
					realprice_item += price_item_gold_33;
				}else{
					realprice_item += price_item_33;
				}

				if(addgacha_item_itemtype!=string.Empty){
					realprice_item += price_item_itemtype_33;
				}
				if(addgacha_item_char!=string.Empty){
					realprice_item += price_item_char_33;
				}
				if(addgacha_item_elemental!=string.Empty){
					realprice_item += price_item_elemental_33;
				}
				if(addgacha_item_solidier!=string.Empty){
					realprice_item += price_item_solidier_33;
				}
			}

			// The colour rule matches the rune branch: red only when the balance is strictly below
			// the price.
			gacha_item_cash.text = this.realprice_item.ToString();
			
			if(pricestate == "cash"){
				if(SaveLoadManager.Instance.GetProperty("cash") < this.realprice_item){
					gacha_item_cash.color = Constants.COLOR_DEFAULTRED;
				}else{
					gacha_item_cash.color = Color.white;
				}
			}else if(pricestate == "gold"){
				if(SaveLoadManager.Instance.GetProperty("gold") < this.realprice_item){
					gacha_item_cash.color = Constants.COLOR_DEFAULTRED;
				}else{
					gacha_item_cash.color = Color.white;
				}
			}
		}
	}

	/// <summary>
	/// Idle box animation state. boxstate is "stun" or "idle", and nowboxnum counts up to maxboxnum
	/// before a new state is rolled.
	/// </summary>
	string boxstate;
	int maxboxnum=0;
	int nowboxnum=0;
	int randbox=0;
	/// <summary>
	/// Loops the gacha box animation forever, one frame every 0.05 s. It runs until
	/// StopCoroutine("BoxIdleAni") or StopAllCoroutines.
	/// </summary>
	IEnumerator BoxIdleAni(){
		// Keeps the current state and frame when restarted mid-cycle. Only an empty or unknown
		// state starts over at frame 0 of "stun".
		if(boxstate != "stun" && boxstate!="idle"){
			boxstate="stun";
			maxboxnum=14;
			nowboxnum=0;
		}
		// Restores the idle atlas, because BoxAni switches the same sprite to the "gacha_gamble"
		// atlas.
		gacha_boximg.atlas = menuMng.GetAtlas("gacha_idle");
		
		while(true){
			gacha_boximg.spriteName = boxstate+"_"+nowboxnum;
			this.gacha_boximg.MakePixelPerfect();
			yield return new WaitForSeconds(0.05f);
			
			nowboxnum++;
			// Frames run from 0 to maxboxnum inclusive: 15 for stun and 11 for idle.
			if(nowboxnum > maxboxnum){
				// Range(0,10) gives 0–9, so values 0–6 (70%) choose stun and 7–9 (30%) choose
				// idle.
				randbox = UnityEngine.Random.Range(0,10);
				if(randbox < 7){
					boxstate="stun";
					maxboxnum=14;
				}else{
					boxstate="idle";
					maxboxnum=10;
				}
				nowboxnum=0;
			}
		}
	}

	/// <summary>
	/// Shared scratch for the option effect arcs. The per-effect results are kept in the arrays
	/// below, and the scalars are overwritten by each SetSmallBoxJump call.
	/// </summary>
	float fendtime=0f;
	float fheight=0f;
	float fendheight=0f;
	Vector3 temppos;
	float fmaxtime;
	float[] tempval = new float[4];
	/// <summary>
	/// Added to both start and target before the arc is computed. Only differences of the shifted
	/// values are used, so the offset does not change the arc.
	/// </summary>
	Vector3 halfPos = new Vector3(0f,720f,0f);
	Vector3 tempTargetPos;
	Vector3 tempStartPos;
	float fmaxheight=20f;
	/// <summary>
	/// Per-effect start position, elapsed time, x speed, initial y speed, gravity and the a, b, c
	/// terms of the landing equation, indexed like gacha_smalleffect.
	/// </summary>
	Vector3[] SmallStartPos = new Vector3[4];
	float[] fTime = new float[4];
	float[] fv_x = new float[4];
	float[] fv_y = new float[4];
	float[] fa = new float[4];
	float[] fb = new float[4];
	float[] fc = new float[4];
	float[] fg = new float[4];
	bool[] smallEffectStartIn = new bool[4];
	bool smallEffectStart=false;
	/// <summary>
	/// Local position where the option effects land, read by both SetSmallBoxJump and Update.
	/// </summary>
	Vector3 TargetSmallPos = new Vector3(382f,-189f,0f);

	bool[] temprunelife = new bool[5];

	/// <summary>
	/// Plans a ballistic arc from the effect's current position to TargetSmallPos. The time to the
	/// peak is the distance divided by 1000, never below 0.3 s, and the peak sits 100 above the
	/// higher of the two ends. Gravity and launch speed are chosen so the peak is reached at that
	/// time, then the landing time is solved and the x speed spreads the horizontal gap over it.
	/// </summary>
	void SetSmallBoxJump(int index){
		SmallStartPos[index] = this.gacha_smalleffect[index].transform.localPosition;

		tempTargetPos = this.TargetSmallPos+halfPos;
		tempStartPos = SmallStartPos[index]+halfPos;
		// From (0,0) to (382,-189) the distance is about 426, so fmaxtime is 0.426 s. fmaxtime is
		// a single field, and Update reads the value set by the last call for every effect.
		fmaxtime = Vector3.Distance(tempStartPos,tempTargetPos);
		fmaxtime/=1000f;
		if(fmaxtime<0.3f){
			fmaxtime=0.3f;
		}
		fTime[index]=0f;
		
		// The peak is 100 above whichever end is higher. For a start at 0 and a target at -189 the
		// peak is 100, so the rise h is 100.
		if(tempStartPos.y > tempTargetPos.y){
			fmaxheight = tempStartPos.y + 100f;
		}else{
			fmaxheight = tempTargetPos.y + 100f;
		}
		// Vertical drop or rise from start to target: -189 in the example.
		fendheight = tempTargetPos.y - tempStartPos.y;
		fheight = fmaxheight - tempStartPos.y;
		
		// From h = ½ g T², g = 2h / T², which is about 1101 for h = 100 and T = 0.426. Then vy =
		// √(2gh), about 469, so the upward speed reaches zero exactly at the peak.
		fg[index] = (2f * fheight)/(fmaxtime*fmaxtime);
		fv_y[index] = Mathf.Sqrt(2f*fg[index]*fheight);
		
		// The landing condition vy·t − ½ g t² = Δy, multiplied by 2, becomes g t² − 2vy t + 2Δy =
		// 0.
		fa[index] = fg[index];
		fb[index] = -2f*fv_y[index];
		fc[index] = 2f*fendheight;
		
		// The larger root is the landing after the peak. In the example that is (938.6 + √2545682)
		// / 2202, about 1.15 s.
		fendtime = (-fb[index] + Mathf.Sqrt(fb[index]*fb[index] - 4f*fa[index]*fc[index]))/(2f*fa[index]);
		// x speed covers the horizontal gap by the landing time: 382 / 1.15 is about 332 per
		// second.
		fv_x[index] = -(tempStartPos.x - tempTargetPos.x)/fendtime;
	}

	/// <summary>
	/// Scratch integers kept alongside the other rune fields.
	/// </summary>
	int[] tempruneval = new int[5];

	/// <summary>
	/// Moves each released option effect along its arc each frame, using the start position, speeds
	/// and gravity stored by SetSmallBoxJump.
	/// </summary>
	void Update(){
		// Runs only between DelaySmallAni, which sets the flag, and frame 9 of BoxAni, which
		// clears it.
		if(smallEffectStart){
			for(int i=0;i<this.gacha_smalleffect.Length;i++){
				if(!smallEffectStartIn[i]){
					continue;
				}
				// Once past the peak time and at or below the target height, the effect is snapped
				// onto the target and stops moving. Adding halfPos to both sides does not change
				// the comparison.
				if(fTime[i]>fmaxtime){
					if(this.gacha_smalleffect[i].transform.localPosition.y+this.halfPos.y <= this.TargetSmallPos.y+halfPos.y){
						this.gacha_smalleffect[i].transform.localPosition = this.TargetSmallPos;
						continue;
					}
				}
				// Integrates time and evaluates the closed-form arc, x = x0 + vx·t and y = y0 +
				// vy·t − ½ g t², instead of stepping velocity, so the path does not depend on
				// frame rate.
				fTime[i]+=Time.deltaTime;
				this.temppos.x = SmallStartPos[i].x + fv_x[i]*fTime[i];
				this.temppos.y = SmallStartPos[i].y + fv_y[i]*fTime[i] - 0.5f*fg[i]*fTime[i]*fTime[i];
				this.gacha_smalleffect[i].transform.localPosition = this.temppos;
			}
		}
	}

	/// <summary>
	/// Public progress flags. isAniStart becomes true when a draw's animation begins, and
	/// isAniFinish becomes true once every result is revealed.
	/// </summary>
	public bool isAniStart;
	public bool isAniFinish;

	/// <summary>
	/// Callback from SaveLoadManager after a draw succeeds, and the start of the reveal. It updates
	/// storage labels and sends broadcast notices for high-grade runes. For item draws it launches
	/// one small effect from each picked option toward the box, then starts DelaySmallAni.
	/// </summary>
	void StartAni(){
		AudioManager.Instance.Play(75,false,"effect",1,-1);
		// Lets the building manager refresh its lab state after the draw.
		menuMng.buildMng.CheckLabUpdate();

		//가챠
		if(menuMng.panel_tuto.activeSelf && tutogachaindex==1){
			// In the tutorial's first rune gacha step, the first drawn rune's uid is passed to the
			// tutorial so it can point at that rune.
			menuMng.mng_tuto.SetFindRune(bringUid[0]);
		}
		
		// noGachaItem stays true unless an option is picked, and BoxAni then shows the question
		// mark instead of the effects.
		isAniStart = true;
		noGachaItem=true;
		gachaback.SetActive(true);
		gachaback.GetComponent<UISprite>().spriteName = "alpha";
		// SetGachaResult has already filled bringSelectItem by this point, so every drawn rune can
		// be looked up.
		if(gachastate == "rune"){
			SetRuneStorage();
			for(int i=0;i<runeBringCount;i++){
				// Grade 6 sends notice type 0 with the soldier title and rune name, and grade 5
				// sends type 1 with the rune name only.
				if(DataBase.Instance.runeInfoList[bringSelectItem[i]].grade == 5 || DataBase.Instance.runeInfoList[bringSelectItem[i]].grade == 6){
					if(DataBase.Instance.runeInfoList[bringSelectItem[i]].grade == 6){
						SaveLoadManager.Instance.client.Notice_Gacha(0,DataBase.Instance.solidierInfoList[DataBase.Instance.runeInfoList[bringSelectItem[i]].solidier].title,DataBase.Instance.runeInfoList[bringSelectItem[i]].runename);
					}else if(DataBase.Instance.runeInfoList[bringSelectItem[i]].grade == 5){
						SaveLoadManager.Instance.client.Notice_Gacha(1,string.Empty,DataBase.Instance.runeInfoList[bringSelectItem[i]].runename);
					}
				}
			}
		}else if(gachastate == "item"){
			

			SetItemStorage();
			// Effect slot 0 belongs to item type, 1 to char, 2 to elemental and 3 to soldier. Each
			// starts at its preview box, whose local position is added to its parent's, at 30%
			// scale.
			if(this.addgacha_item_itemtype!=string.Empty){
				noGachaItem = false;
				this.gacha_smalleffect[0].enabled=true;
				this.gacha_smalleffect[0].transform.localPosition = gacha_item_real_back_itemtype.transform.localPosition+gacha_item_real_back_itemtype.transform.parent.localPosition;
				this.gacha_smalleffect[0].transform.localScale = Vector3.one*0.3f;
				this.SetSmallBoxJump(0);
			}
			
			if(this.addgacha_item_char!=string.Empty){
				noGachaItem = false;
				this.gacha_smalleffect[1].enabled=true;
				this.gacha_smalleffect[1].transform.localPosition = gacha_item_real_back_char.transform.localPosition+gacha_item_real_back_char.transform.parent.localPosition;
				this.gacha_smalleffect[1].transform.localScale = Vector3.one*0.3f;
				this.SetSmallBoxJump(1);
			}
			
			if(this.addgacha_item_elemental!=string.Empty){
				noGachaItem = false;
				this.gacha_smalleffect[2].enabled=true;
				this.gacha_smalleffect[2].transform.localPosition = gacha_item_real_back_elemental.transform.localPosition+gacha_item_real_back_elemental.transform.parent.localPosition;
				this.gacha_smalleffect[2].transform.localScale = Vector3.one*0.3f;
				this.SetSmallBoxJump(2);
			}
			
			if(this.addgacha_item_solidier!=string.Empty){
				noGachaItem = false;
				this.gacha_smalleffect[3].enabled=true;
				this.gacha_smalleffect[3].transform.localPosition = gacha_item_real_back_solidier.transform.localPosition+gacha_item_real_back_solidier.transform.parent.localPosition;
				this.gacha_smalleffect[3].transform.localScale = Vector3.one*0.3f;
				this.SetSmallBoxJump(3);
			}
		}
		// Started by name so that StopCoroutine and StopAllCoroutines can end it.
		StartCoroutine("DelaySmallAni");
	}
	/// <summary>
	/// More scratch shared by the reveal coroutines. speed is the background frame delay and pos is
	/// the scale being animated.
	/// </summary>
	float tempalpha=0f;
	int boxaninum;
	int rand3;
	Color tempColor;
	float speed;
	Vector3 pos;
	
	/// <summary>
	/// Fades the enabled option effects in one after another, 0.05 alpha every 0.01 s, about 20
	/// steps each. An effect is released to fly only after the next one has faded in, or after 0.2
	/// s when there is no next one. When all are released, the idle box stops and the eating
	/// animation starts.
	/// </summary>
	IEnumerator DelaySmallAni(){
		for(int i=0;i<this.gacha_smalleffect.Length;i++){
			this.gacha_smalleffect[i].alpha = 0f;
		}
		// Setting smallEffectStart lets Update run, but each effect moves only after its
		// smallEffectStartIn entry is set below.
		tempalpha = 0f;
		smallEffectStart = true;

		// A disabled effect is skipped without delay, so a draw with no picked options passes
		// straight to BoxAni.
		if(this.gacha_smalleffect[0].enabled){
			AudioManager.Instance.Play(103,false,"effect",1,-1);
			while(true){
				this.gacha_smalleffect[0].alpha+=0.05f;
				yield return new WaitForSeconds(0.01f);
				if(this.gacha_smalleffect[0].alpha>=1f){
					break;
				}
			}
		}
		if(this.gacha_smalleffect[1].enabled){
			AudioManager.Instance.Play(103,false,"effect",1,-1);
			while(true){
				this.gacha_smalleffect[1].alpha+=0.05f;
				yield return new WaitForSeconds(0.01f);
				if(this.gacha_smalleffect[1].alpha>=1f){
					break;
				}
			}
			// Effect 0 is released only after effect 1 has finished fading in, which staggers the
			// launches.
			this.smallEffectStartIn[0] = true;
		}else if(this.gacha_smalleffect[0].enabled){
			yield return new WaitForSeconds(0.2f);
			this.smallEffectStartIn[0] = true;
		}

		if(this.gacha_smalleffect[2].enabled){
			AudioManager.Instance.Play(103,false,"effect",1,-1);
			while(true){
				this.gacha_smalleffect[2].alpha+=0.05f;
				yield return new WaitForSeconds(0.01f);
				if(this.gacha_smalleffect[2].alpha>=1f){
					break;
				}
			}
			this.smallEffectStartIn[1] = true;
		}else if(this.gacha_smalleffect[1].enabled){
			yield return new WaitForSeconds(0.2f);
			this.smallEffectStartIn[1] = true;
		}

		if(this.gacha_smalleffect[3].enabled){
			AudioManager.Instance.Play(103,false,"effect",1,-1);
			while(true){
				this.gacha_smalleffect[3].alpha+=0.05f;
				yield return new WaitForSeconds(0.01f);
				if(this.gacha_smalleffect[3].alpha>=1f){
					break;
				}
			}
			this.smallEffectStartIn[2] = true;
		}else if(this.gacha_smalleffect[2].enabled){
			yield return new WaitForSeconds(0.2f);
			this.smallEffectStartIn[2] = true;
		}
		// The last effect has no successor to wait for, so it is released after a fixed 0.2 s.
		if(this.gacha_smalleffect[3].enabled){
			yield return new WaitForSeconds(0.2f);
			this.smallEffectStartIn[3] = true;
		}

		// Swaps the idle loop for the one-time eating sequence, since both drive gacha_boximg.
		StopCoroutine("BoxIdleAni");
		StartCoroutine("BoxAni");
	}

	/// <summary>
	/// Plays the box sequence: 20 eating frames and 12 gamble frames at 0.1 s each. A flash then
	/// grows by 1 unit of scale every 0.01 s until it passes 40 and swaps the backgrounds, fades
	/// out at 0.05 alpha per step, and hands off to StartGachaBack.
	/// </summary>
	IEnumerator BoxAni(){
		gacha_boximg.atlas = menuMng.GetAtlas("gacha_gamble");
		gacha_boximg.spriteName = "eating_"+0;
		this.gacha_boximg.MakePixelPerfect();
		AudioManager.Instance.Play(104,false,"effect",1,-1);

		// Frames are named "eating_0" to "eating_19".
		for(int i=0;i<20;i++){
			gacha_boximg.spriteName = "eating_"+i;
			this.gacha_boximg.MakePixelPerfect();
			// By frame 9 the option effects have reached the box, so they are hidden and Update
			// stops moving them.
			if(i==9){
				this.smallEffectStart = false;
				for(int j=0;j<this.gacha_smalleffect.Length;j++){
					this.gacha_smalleffect[j].enabled = false;
				}
				// With no picked options, the question mark shows for 0.4 s, which lengthens this
				// one frame.
				if(noGachaItem){
					this.gacha_noitem_question.SetActive(true);
					yield return new WaitForSeconds(0.4f);
					this.gacha_noitem_question.SetActive(false);
				}
			}
			yield return new WaitForSeconds(0.1f);
		}

		AudioManager.Instance.Play(105,false,"effect",1,-1);
		for(int i=0;i<12;i++){
			gacha_boximg.spriteName = "gamble_"+i;
			this.gacha_boximg.MakePixelPerfect();	
			yield return new WaitForSeconds(0.1f);
		}

		// The flash grows from scale 1 and passes 40 after 40 increments, about 0.4 s.
		this.gacha_boxeffectimg.enabled = true;
		gacha_boxeffectimg.transform.localScale = Vector3.one;
		pos = Vector3.one;
		tempColor = Color.white;
		gacha_boxeffectimg.color = tempColor;
		
		// When the flash covers the screen, the view background is hidden, the result backdrop is
		// enabled, the overlay turns black and the idle box restarts behind it.
		while(true){
			pos.x++;
			pos.y++;
			gacha_boxeffectimg.transform.localScale = pos;
			if(pos.x>40f){
				gacha_view_bg.enabled = false;
				gacha_back.enabled = true;
				gachaback.GetComponent<UISprite>().spriteName = "black";
				StartCoroutine("BoxIdleAni");
				break;
			}
			yield return new WaitForSeconds(0.01f);
		}
		
		// Alpha drops 0.05 per step, so the flash is gone after 20 steps.
		while(true){
			tempColor.a -= 0.05f;
			gacha_boxeffectimg.color = tempColor;
			if(tempColor.a<=0){
				break;
			}
			yield return new WaitForSeconds(0.01f);
		}
		StartCoroutine("StartGachaBack");
	}

	/// <summary>
	/// Loops the 10-frame background animation six times. The frame delay is 0.025, 0.02, 0.015,
	/// 0.01, 0.005 and 0.005 s, because it shrinks only after the first four loops. The result
	/// reveal starts as the sixth loop begins.
	/// </summary>
	IEnumerator StartGachaBack(){
		AudioManager.Instance.Play(51,false,"effect",1,-1);
		this.gacha_back.gameObject.SetActive(true);
		this.gacha_item.SetActive(true);
		gacha_view_effect.enabled = false;
		this.gacha_boxeffectimg.enabled = false;
		this.gacha_view_bg.enabled = true;
		speed = 0.025f;
		for(int j=0;j<6;j++){
			// StartGachaEffect starts at the beginning of the last loop, so the first result
			// appears while the background is still spinning.
			if(j==5){
				StartCoroutine("StartGachaEffect");
			}
			for(int i=0;i<10;i++){
				gacha_view_bg.spriteName = "gacha_ani_"+i;
				yield return new WaitForSeconds(speed);
			}
			// j runs 0–3 here, so the delay drops four times from 0.025 to 0.005 and then holds.
			if(j<4){
				speed-=0.005f;
			}
		}
		
	}

	/// <summary>
	/// Hides gacha_item and waits one short delay before StartGachaGGang starts revealing results.
	/// </summary>
	IEnumerator StartGachaEffect(){
		gacha_item.SetActive(false);
		yield return new WaitForSeconds(0.01f);
		StartCoroutine("StartGachaGGang");
	}
	
	/// <summary>
	/// Handler for the next-page button of a 33-item draw. Every slot is hidden and its effect flag
	/// is cleared so its AniFull loop ends after its current cycle. Then the page counter advances
	/// and the reveal resumes at the gachaIndex already reached.
	/// </summary>
	void ResetNext(){
		for(int i=0;i<this.realItem.Length;i++){
			this.realItem[i].SetActive(false);
			this.gacha_view_out[i].enabled = false;
			this.gacha_view_effect2[i].enabled = false;
			// AniFull checks this flag only between full 41-frame cycles, so the loop ends at the
			// end of its current cycle.
			this.gacha_view_effect2life[i]=false;
		}
		// OpenGachaInfo adds nowPage × 11 to the slot number, so it has to track the page
		// nowOverCount is on.
		nowPage++;
		StartCoroutine("StartGachaGGang");
	}
	
	/// <summary>
	/// gachaRealIndex is the on-screen slot, 0–10. nowOverCount counts completed pages of a
	/// 33-draw, and nowPage is the page shown.
	/// </summary>
	int gachaRealIndex=0;
	int nowOverCount = 0;
	int nowPage=0;

	bool noGachaItem = true;

	int[] runePercent = new int[8];
	int[] itemPercent = new int[5];
	/// <summary>
	/// Reveals one result per call and restarts itself by name for the next. It fills the slot,
	/// places it by the draw size and pops it with a scale-up and scale-down, then shakes the
	/// camera, starts the glow and decides whether to continue, wait for the next page or show the
	/// close button.
	/// </summary>
	IEnumerator StartGachaGGang(){
		btn_nextGacha.SetActive(false);
		gacha_view_effect.enabled = false;
		// Maps the overall result index to a slot on the current page. In a 33-draw, result 25
		// with two full pages (nowOverCount 2) lands in slot 25 − 22 = 3.
		gachaRealIndex = gachaIndex - nowOverCount*OBJMAXCOUNT;

		// gob is set again here from the draw size, replacing the value from StartNewGacha: 1 for
		// one rune, 0.7 for six, 0.65 for ten items and 0.6 for 33.
		if(gachastate == "rune"){
			if(this.runeBringCount==1){
				gob=1f;
			}else{
				gob=0.7f;
			}
			
			// Rune stone sprites are named "stone_" plus the rune's type and grade.
			gacha_view_img[gachaRealIndex].spriteName = "stone_"+DataBase.Instance.runeInfoList[bringSelectItem[gachaIndex]].type+"_"+DataBase.Instance.runeInfoList[bringSelectItem[gachaIndex]].grade;
			this.gacha_view_img[gachaRealIndex].MakePixelPerfect();
			this.gacha_view_name[gachaRealIndex].text = DataBase.Instance.runeInfoList[bringSelectItem[gachaIndex]].runename;
			this.gacha_view_name[gachaRealIndex].color = CommonValue.Instance.GetRuneColor(DataBase.Instance.runeInfoList[bringSelectItem[gachaIndex]].grade);
			this.gacha_view_name[gachaRealIndex].MakePixelPerfect();

			// Runes limited to one soldier show that soldier's icon at 70% scale, and runes for
			// "all" hide it.
			if(DataBase.Instance.runeInfoList[bringSelectItem[gachaIndex]].solidier != "all"){
				this.gacha_solicon[gachaRealIndex].enabled = true;
				this.gacha_solicon[gachaRealIndex].spriteName = "sol_"+DataBase.Instance.runeInfoList[bringSelectItem[gachaIndex]].solidier;
				this.gacha_solicon[gachaRealIndex].MakePixelPerfect();
				this.gacha_solicon[gachaRealIndex].transform.localScale = Vector3.one*0.7f;
			}else{
				this.gacha_solicon[gachaRealIndex].enabled = false;
			}
			
			this.gacha_socket1[gachaRealIndex].enabled=false;
			this.gacha_socket2[gachaRealIndex].enabled=false;

			// A socket icon is shown for each socket whose name is not "x". The uid is read at the
			// slot index, which matches the result index for rune draws because those never pass
			// eleven.
			if(SaveLoadManager.Instance.GetRuneSocketName(this.bringUid[gachaRealIndex],1)!="x"){
				this.gacha_socket1[gachaRealIndex].enabled=true;
			}
			
			if(SaveLoadManager.Instance.GetRuneSocketName(this.bringUid[gachaRealIndex],2)!="x"){
				this.gacha_socket2[gachaRealIndex].enabled=true;
			}
		}else if(gachastate == "item"){
			// The 10-item layout is drawn slightly larger than the 33-item layout.
			if(this.itemBringCount==10){
				gob=0.65f;
			}else{
				gob=0.6f;
			}
			
			// Ids below 100 are character pieces and are shown as "piece_" plus NAMELIST_CHAR at
			// that index. Any other id is used as the sprite name directly.
			this.tempstr = this.bringSelectItem[gachaIndex];
			if(int.Parse(this.tempstr)<100){
				this.tempstr = "piece_"+Constants.NAMELIST_CHAR[int.Parse(this.tempstr)];
			}
			
			gacha_view_img[gachaRealIndex].spriteName = tempstr;
			this.gacha_view_img[gachaRealIndex].MakePixelPerfect();
			this.gacha_socket1[gachaRealIndex].enabled=false;
			this.gacha_socket2[gachaRealIndex].enabled=false;

			// The newlines push the "x"+count line below the icon, under the name.
			this.gacha_view_name[gachaRealIndex].text = DataBase.Instance.GetText ("itemInfo", bringSelectItem [gachaIndex])+"\n\n\n\n\n\n\n\n\n\nx"+bringSelectCount[gachaIndex];
			this.gacha_view_name[gachaRealIndex].color = Color.white;
			this.gacha_view_name[gachaRealIndex].MakePixelPerfect();

			this.gacha_solicon[gachaRealIndex].enabled = false;
		}

		// Positions come from the table for the draw size. Sizes not in the table leave the slot
		// where it last was.
		this.realItem[gachaRealIndex].SetActive(true);
		//위치변경 여기
		if(this.selectCount == 1){
			this.realItem[gachaRealIndex].transform.localPosition = Vector3.zero;	
		}else if(this.selectCount == 6){
			this.realItem[gachaRealIndex].transform.localPosition = this.poslist_6[gachaRealIndex];	
		}else if(this.selectCount == 10){
			this.realItem[gachaRealIndex].transform.localPosition = this.poslist_10[gachaRealIndex];	
		}else if(this.selectCount == Shop.REALMAXCOUNT){
			this.realItem[gachaRealIndex].transform.localPosition = this.poslist_33[gachaRealIndex];	
		}
		// Pop animation: the slot starts at 2.7 × gob, grows by 0.2 × gob until it passes 3 × gob,
		// then shrinks by 0.3 × gob until it drops below 1 and snaps to gob. With gob 0.6 it runs
		// 1.62 → 1.98, then 1.80, 1.62, 1.44, 1.26, 1.08, 0.90, and ends at 0.6.
		this.realItem[gachaRealIndex].transform.localScale = Vector3.one*2.7f*gob;
		pos = Vector3.one*2.7f*gob;
		yield return new WaitForSeconds(0.1f);
		while(true){
			pos.x+=0.2f*gob;
			pos.y+=0.2f*gob;
			this.realItem[gachaRealIndex].transform.localScale = pos;
			if(pos.x > 3f*gob){
				break;
			}
			yield return new WaitForSeconds(0.005f);
		}
		AudioManager.Instance.Play(52,false,"effect",5,-1);
		yield return new WaitForSeconds(0.02f);
		while(true){
			pos.x-=0.3f*gob;
			pos.y-=0.3f*gob;
			this.realItem[gachaRealIndex].transform.localScale = pos;
			if(pos.x<1f){
				// A single result lands with a longer, stronger shake (0.5 s) than each result of
				// a multi-draw (0.2 s).
				if(selectCount==1){	
					this.shake.SetOption(0.1f, 10f);
					this.shake.SetBeforePos(this.beforeShakePos);
					this.shake.StartLTopRBottomShake(0.5f);
				}else{
					this.shake.SetOption(0.05f, 10f);
					this.shake.SetBeforePos(this.beforeShakePos);
					this.shake.StartLTopRBottomShake(0.2f);
				}
				this.realItem[gachaRealIndex].transform.localScale = Vector3.one*gob;
				break;
			}
			yield return new WaitForSeconds(0.007f);
		}

		// Looping sound, stopped in GachaClose.
		AudioManager.Instance.Play(50,true,"effect",1,-1);
		// Starts the glow on this slot. The slot index is recomputed here, before gachaIndex
		// advances below.
		StartCoroutine(StartGachaOut(gachaIndex-nowOverCount*OBJMAXCOUNT));
		yield return new WaitForSeconds(0.1f);
		// 0.1 s after the glow starts, gachaIndex moves to the next result.
		gachaIndex++;
		// A 33-draw reveals eleven per page. When a page fills, the next button appears, and after
		// the third page the close button appears and isAniFinish is set.
		if(selectCount == REALMAXCOUNT){
			if(gachaIndex-nowOverCount*OBJMAXCOUNT < OBJMAXCOUNT){
				StartCoroutine("StartGachaGGang");
			}else{
				nowOverCount++;
				if(nowOverCount == 3){
					btn_nextGacha.SetActive(false);
					btn_closeGacha.SetActive(true);
					isAniFinish = true;
				}else{
					btn_nextGacha.SetActive(true);
				}
			}
		}else{
			// Smaller draws never fill a page, so the reveal simply continues until selectCount
			// results are shown.
			if(gachaIndex<selectCount){
				StartCoroutine("StartGachaGGang");
			}else{
				btn_closeGacha.SetActive(true);
				isAniFinish = true;
			}
		}
	}

	/// <summary>
	/// Per-slot glow state for StartGachaOut, sized for eleven slots.
	/// </summary>
	float[] outSpeed = new float[11];
	Color[] outColor = new Color[11];
	/// <summary>
	/// Last frame index of the full-screen flash, giving frames 0–40 like AniFull.
	/// </summary>
	int fullmax = 40;
	/// <summary>
	/// Glows slot i and starts its effect loop. The alpha changes by 0.02 every 0.01 s. A single
	/// result pulses forever between 0.4 and 1, while each result of a multi-draw fades in once,
	/// fades out and the coroutine ends.
	/// </summary>
	IEnumerator StartGachaOut(int i){
		this.gacha_view_out[i].enabled = true;
		StartCoroutine(AniFull(i));
		gacha_view_out[i].transform.localScale = Vector3.one;
		outColor[i] = Color.white;
		outColor[i].a=0f;
		outSpeed[i]=0.02f;
		// The single-result pulse never exits on its own. GachaClose's StopAllCoroutines ends it.
		if(selectCount == 1){
			while(true){
				this.outColor[i].a += outSpeed[i];
				this.gacha_view_out[i].color = outColor[i];
				if(outSpeed[i]>0 && outColor[i].a >= 1f){
					outSpeed[i] = -outSpeed[i];
				}else if(outSpeed[i]<0 && outColor[i].a <= 0.4f){
					outSpeed[i] = -outSpeed[i];
				}
				yield return new WaitForSeconds(0.01f);
			}
		}else{
			// The glow ends when alpha falls to 0, about 100 steps (roughly 1 s) after it started.
			while(true){
				this.outColor[i].a += outSpeed[i];
				this.gacha_view_out[i].color = outColor[i];
				if(outSpeed[i]>0 && outColor[i].a >= 1f){
					outSpeed[i] = -outSpeed[i];
				}else if(outSpeed[i]<0 && outColor[i].a <= 0f){
					break;
				}
				yield return new WaitForSeconds(0.01f);
			}
		}
	}
	
	/// <summary>
	/// Cycles the 41 effect frames on slot k, 0.05 s each, for as long as its life flag stays true.
	/// ResetNext clears the flag, and StopAllCoroutines also ends the loop.
	/// </summary>
	IEnumerator AniFull(int k){
		gacha_view_effect2[k].enabled = true;
		gacha_view_effect2life[k] = true;
		// The flag is checked only between cycles, so a cleared flag takes effect after the
		// current cycle finishes.
		while(gacha_view_effect2life[k]){
			for(int i=0;i<41;i++){
				gacha_view_effect2[k].spriteName = "bigobjeffect_0_"+i;
				yield return new WaitForSeconds(0.05f);
			}
		}
	}

	/// <summary>
	/// Plays the purchase effect on the bought slot. The shared flash and glow sprites are
	/// reparented under it and centred, and both animations are stopped and started again so that a
	/// second purchase restarts them from the first frame.
	/// </summary>
	void FinishBuy(GameObject g){
		menuMng.fulleffect.transform.parent = g.transform;
		menuMng.fullbackeffect.transform.parent = g.transform;
		menuMng.fulleffect.transform.localPosition = Vector3.zero;
		menuMng.fullbackeffect.transform.localPosition = Vector3.zero;
		// Stopped by name because they were started by name. A restart while the previous run is
		// still playing starts from the first frame.
		StopCoroutine("FullAni");
		StopCoroutine("FullBackAni");
		StartCoroutine("FullAni");
		StartCoroutine("FullBackAni");
	}

	int fullnum=0;
	/// <summary>
	/// Steps through frames 0 to fullmax, 0.05 s each (about 2 s in all), then hides the flash.
	/// </summary>
	IEnumerator FullAni(){
		menuMng.fulleffect.gameObject.SetActive(true);
		menuMng.fulleffect.spriteName = "bigobjeffect_0_"+0;
		fullnum=0;
		while(true){
			menuMng.fulleffect.spriteName = "bigobjeffect_0_"+fullnum;
			yield return new WaitForSeconds(0.05f);
			fullnum++;
			// The check comes after the increment, so frame fullmax (40) is shown before the
			// sprite is hidden.
			if(fullnum>fullmax){
				menuMng.fulleffect.gameObject.SetActive(false);
				break;
			}
		}
	}
	
	/// <summary>
	/// Holds the back glow fully opaque for 0.3 s, then fades it 0.05 every 0.02 s, about 0.4 s,
	/// and hides it.
	/// </summary>
	IEnumerator FullBackAni(){
		menuMng.fullbackeffect.gameObject.SetActive(true);
		menuMng.fullbackeffect.alpha = 1f;
		yield return new WaitForSeconds(0.3f);
		// Alpha is checked after the wait, so the glow is hidden on the step that reaches 0.
		while(true){
			menuMng.fullbackeffect.alpha-=0.05f;
			yield return new WaitForSeconds(0.02f);
			if(menuMng.fullbackeffect.alpha<=0f){
				menuMng.fullbackeffect.gameObject.SetActive(false);
				break;
			}
		}
	}
	/// <summary>
	/// tempmoney is the amount being bought. The select*Obj fields keep the slot that each purchase
	/// chain started from, so the Finish* callbacks can aim the effect at it.
	/// </summary>
	int tempmoney;
	GameObject selectGoldObj;
	GameObject selectFoodObj;
	GameObject selectCashObj;
	GameObject selectCloverObj;
	GameObject selectDecoObj;


	/// <summary>
	/// First step of a gold purchase: the clicked slot is stored and a confirm popup opens whose
	/// accept button calls ClickBuyGold by name.
	/// </summary>
	void BuyGold(GameObject g){
		AudioManager.Instance.Play(8,false,"effect",1,-1);
		this.selectGoldObj = g;
		menuMng.OpenPopupWindow(Language.Instance.GetText(207),gameObject,"ClickBuyGold");
	}
	/// <summary>
	/// Buying is refused while gold is already at the maximum. Below the maximum, any pack can be
	/// bought.
	/// </summary>
	void ClickBuyGold(){
		AudioManager.Instance.Play(9,false,"effect",1,-1);
		if(SaveLoadManager.Instance.GetProperty("gold") < SaveLoadManager.Instance.GetMaxGold()){
			StartCoroutine("RealBuyGold");
		}else{
			this.menuMng.OpenPopupWindow(Language.Instance.GetText(594));
		}
	}
	/// <summary>
	/// Guard flag set for the whole of a gold purchase. Init also clears it.
	/// </summary>
	bool goldlife;
	/// <summary>
	/// Closes the popup and works out the amount and cash price again from the slot name, using the
	/// same formula as SetCreateItem. It refuses a zero amount or price, sends an unaffordable
	/// purchase to the cash top-up, and otherwise waits for SaveLoadManager.BuyOtherItem. That call
	/// is given RefreshMoney and FinishGold as its two callbacks.
	/// </summary>
	IEnumerator RealBuyGold(){
		this.menuMng.ClosePopupWindow(true);
		AudioManager.Instance.Play(9,false,"effect",1,-1);
		// A second confirm while a purchase is running does nothing.
		if(goldlife){
			yield break;
		}
		goldlife = true;

		this.tempmoney = 0;
		int tempcash = 0;

		// Slot names match the keys written by SetCreateItem. Any other name leaves both values 0
		// and takes the zero branch below.
		switch(this.selectGoldObj.name){
		case "gold10":
			this.tempmoney = SaveLoadManager.Instance.GetMaxGold()/10;
			tempcash = menuMng.GetBuyGold_Cash(tempmoney);
			break;
		case "gold50":
			this.tempmoney = SaveLoadManager.Instance.GetMaxGold()/2;
			tempcash = menuMng.GetBuyGold_Cash(tempmoney);
			break;
		case "gold100":
			this.tempmoney = SaveLoadManager.Instance.GetMaxGold();
			tempcash = menuMng.GetBuyGold_Cash(tempmoney);
			break;
		}

		// A zero price or amount, for example from a small maximum, opens an error popup instead
		// of sending a purchase.
		if(tempcash==0 || tempmoney==0){
			this.menuMng.OpenPopupWindow(Language.Instance.GetText(724));
			yield break;
		}



		// The purchase is sent when the cash balance covers the price, including an exact match.
		if(tempcash > SaveLoadManager.Instance.GetProperty("cash")){
			menuMng.OpenGoCash();
		}else{
			yield return SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.BuyOtherItem("shop","gold",this.tempmoney,"cash",tempcash, menuMng.RefreshMoney, this.FinishGold));
		}
		goldlife = false;
	}

	/// <summary>
	/// Purchase completion callback, which plays the effect on the gold slot the chain started
	/// from.
	/// </summary>
	void FinishGold(){
		FinishBuy(selectGoldObj);
	}
	/// <summary>
	/// Food purchase follows the gold chain: the slot is stored and ClickBuyFood is called through
	/// the popup.
	/// </summary>
	void BuyFood(GameObject g){
		AudioManager.Instance.Play(8,false,"effect",1,-1);
		this.selectFoodObj = g;
		menuMng.OpenPopupWindow(Language.Instance.GetText(207),gameObject,"ClickBuyFood");
	}
	/// <summary>
	/// Refused while food is already at its maximum.
	/// </summary>
	void ClickBuyFood(){
		AudioManager.Instance.Play(9,false,"effect",1,-1);
		if(SaveLoadManager.Instance.GetProperty("food") < SaveLoadManager.Instance.GetMaxFood()){
			StartCoroutine("RealBuyFood");
		}else{
			this.menuMng.OpenPopupWindow(Language.Instance.GetText(594));
		}
	}
	/// <summary>
	/// Guard flag for food purchases. Init also clears it.
	/// </summary>
	bool foodlife;
	/// <summary>
	/// Same flow as RealBuyGold, using the food maximum and the "food" item code.
	/// </summary>
	IEnumerator RealBuyFood(){
		this.menuMng.ClosePopupWindow(true);
		AudioManager.Instance.Play(9,false,"effect",1,-1);

		if(foodlife){
			yield break;
		}
		foodlife = true;
	
		this.tempmoney = 0;
		int tempcash = 0;

		
		// Food slots are named "food10", "food50" and "food100", for 1/10, 1/2 and all of the
		// maximum.
		switch(this.selectFoodObj.name){
		case "food10":
			this.tempmoney = SaveLoadManager.Instance.GetMaxFood()/10;
			tempcash = menuMng.GetBuyGold_Cash(tempmoney);
			break;
		case "food50":
			this.tempmoney = SaveLoadManager.Instance.GetMaxFood()/2;
			tempcash = menuMng.GetBuyGold_Cash(tempmoney);
			break;
		case "food100":
			this.tempmoney = SaveLoadManager.Instance.GetMaxFood();
			tempcash = menuMng.GetBuyGold_Cash(tempmoney);
			break;
		}
		
		if(tempcash==0 || tempmoney==0){
			this.menuMng.OpenPopupWindow(Language.Instance.GetText(724));
			yield break;
		}


		
		// Cash that does not cover the price opens the top-up. Otherwise the purchase is sent with
		// RefreshMoney and FinishFood as callbacks.
		if(tempcash > SaveLoadManager.Instance.GetProperty("cash")){
			menuMng.OpenGoCash();
		}else{
			yield return SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.BuyOtherItem("shop","food",this.tempmoney,"cash",tempcash, menuMng.RefreshMoney, this.FinishFood));
		}
		foodlife = false;
	}
	
	/// <summary>
	/// Plays the purchase effect on the food slot.
	/// </summary>
	void FinishFood(){
		FinishBuy(selectFoodObj);
	}

	/// <summary>
	/// Scratch for splitting itemlist entries, shared by both package-info builders.
	/// </summary>
	string[] arr2;

	/// <summary>
	/// Opens the info panel for a cash pack and points its buy button at BuyCash. The pack's
	/// itemlist is split on '|' into "name_count" entries, and each one is shown as cash times its
	/// count. An entry of "cash_100" shows "x100".
	/// </summary>
	void OpenCashInfo(GameObject gg){
		AudioManager.Instance.Play(8,false,"effect",1,-1);
		panel_package.SetActive(true);
		// The info panel serves cash packs and packages alike, so the buy button's message is
		// retargeted on every open.
		this.btn_packinfo_buy.functionName = "BuyCash";
		this.selectCashObj = gg;
		panel_package.SetActive(true);
	
		this.label_packinfo_price.text = DataBase.Instance.shop_inappList[ this.selectCashObj.name ].price +" "+Language.Instance.GetText(166);
		this.label_packinfo_price.MakePixelPerfect();
		
		// A trailing '|' leaves an empty last entry, which the check below skips.
		arr = DataBase.Instance.shop_inappList[ this.selectCashObj.name ].itemlist.Split('|');
		for(int i=0;i<arr.Length;i++){
			if(arr[i]!=string.Empty && arr[i]!=null){
				arr2 = arr[i].Split('_');

				this.g = (GameObject)Instantiate(this.prefab_shop_pack);
				this.g.transform.parent = root_package_info.transform;
				// The initial x uses the entry index, skipped entries included. UIGrid.Reposition
				// below lays the children out again anyway.
				this.g.transform.localPosition = new Vector3(150*i,0f,0f);
				this.g.transform.localScale = Vector3.one;

				this.g.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(406);
				this.g.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_cash";
				this.g.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
				this.g.transform.Find("label_much").GetComponent<UILabel>().text = "x"+arr2[1];
				this.label_packinfo_title.text= DataBase.Instance.shop_inappList[ this.selectCashObj.name ].title;
				this.label_packinfo_title.MakePixelPerfect();
				this.g.transform.Find("label_name").GetComponent<UILabel>().MakePixelPerfect();
				this.g.transform.Find("label_much").GetComponent<UILabel>().MakePixelPerfect();
			}
		}
		// Lays out the new children and resets the scroll view to fit them.
		root_package_info.GetComponent<UIGrid>().Reposition();
		root_package_info.transform.parent.GetComponent<UIScrollView>().InvokeReset(null,0f);
	}
	/// <summary>
	/// Buy button of a cash pack, which opens the confirm popup for ClickBuyCash.
	/// </summary>
	void BuyCash(){
		AudioManager.Instance.Play(9,false,"effect",1,-1);

		this.menuMng.OpenPopupWindow(Language.Instance.GetText(207),this.gameObject,"ClickBuyCash");
	}
	/// <summary>
	/// Confirm callback of the cash pack popup.
	/// </summary>
	void ClickBuyCash(){
		AudioManager.Instance.Play(9,false,"effect",1,-1);
		RealBuyCash();
		
	}
	/// <summary>
	/// Starts the store purchase for the selected cash pack. The same SaveLoadManager.BuyCash call
	/// is made on Apple and Google, and on any other platform nothing is sent.
	/// </summary>
	void RealBuyCash(){
		menuMng.ClosePopupWindow(true);
		if(DataBase.Instance.selectPlatform == TYPE_PLATFORM.APPLE){
			SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.BuyCash(DataBase.Instance.shop_inappList[this.selectCashObj.name].packcode, DataBase.Instance.shop_inappList[this.selectCashObj.name].price));
		}else if(DataBase.Instance.selectPlatform == TYPE_PLATFORM.GOOGLE){
			SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.BuyCash(DataBase.Instance.shop_inappList[this.selectCashObj.name].packcode, DataBase.Instance.shop_inappList[this.selectCashObj.name].price));
		}
	}
	/// <summary>
	/// Public completion for cash packs. It plays the effect when asked and a slot is stored,
	/// rebuilds the cash slots so the bonus badge reflects a claim, and closes the info panel.
	/// </summary>
	public void FinishCash(bool effect = true){
		if(effect && this.selectCashObj != null){
			this.FinishBuy(this.selectCashObj);
		}
		// Rebuilding the slots refreshes the bonus badge once its "cashplus" claim appears in
		// mypacklist.
		this.SetCashItemList();
		this.ClosePackInfo();
	}

	
	/// <summary>
	/// Refreshes only the cash slots, with the same filtering, ordering and badge rule as
	/// SetCreateItem. Here the price suffix is localized text 166 rather than the fixed currency
	/// code.
	/// </summary>
	void SetCashItemList(){
		int index = 0;
		foreach(KeyValuePair<string,DataBase._tagShopInApp> iter in DataBase.Instance.shop_inappList){
			if(iter.Value.packtype!="cash"){
				continue;
			}
			if(!iter.Value.isview){
				continue;
			}

			bool isbest_cash = false;
			int num_Event = int.Parse(iter.Value.packcode.Substring(4));
			if(iter.Value.isbest && SaveLoadManager.Instance.isIngEvent("cashplus"+num_Event) && !SaveLoadManager.Instance.GetSaveData("mypacklist").Contains("cashplus"+num_Event+"|")){
				isbest_cash = true;
			}
			
			// Slots are found by packcode, so existing slots are updated in place.
			CreateShopItem (index, root_cash.transform,iter.Value.packcode, isbest_cash, false, iter.Value.title, string.Empty, "bigicon", "bigicon_"+iter.Value.packcode, "iap",iter.Value.price+" "+Language.Instance.GetText(166),"OpenCashInfo",string.Empty,Vector3.zero);
			
			index++;
		}
	}
	
	/// <summary>
	/// Clover purchase follows the same chain: the slot is stored and ClickBuyClover is called
	/// through the popup.
	/// </summary>
	void BuyClover(GameObject g){
		AudioManager.Instance.Play(8,false,"effect",1,-1);
		this.selectCloverObj = g;
		menuMng.OpenPopupWindow(Language.Instance.GetText(207),gameObject,"ClickBuyClover");
	}
	/// <summary>
	/// Clover has no maximum check. The coroutine starts as soon as the purchase is confirmed.
	/// </summary>
	void ClickBuyClover(){
		AudioManager.Instance.Play(9,false,"effect",1,-1);
		StartCoroutine("RealBuyClover");
	}
	/// <summary>
	/// Guard flag for clover purchases. Init also clears it.
	/// </summary>
	bool cloverlife;
	/// <summary>
	/// The price comes from the "clover" potion entry and the quantity from gamedataList
	/// "shopclover". FinishClover is passed as BuyOtherItem's first callback, the position where
	/// gold passes RefreshMoney.
	/// </summary>
	IEnumerator RealBuyClover(){
		this.menuMng.ClosePopupWindow(true);
		AudioManager.Instance.Play(9,false,"effect",1,-1);
		if(cloverlife){
			yield break;
		}
		cloverlife = true;
		int buycash=0;
		// Only "clover20" sets a price. Any other slot name leaves buycash at 0, which always
		// passes the balance check.
		switch(this.selectCloverObj.name){
		case "clover20":
			buycash = DataBase.Instance.shop_potionList["clover"].price;
			break;
		}
		
		if(buycash > SaveLoadManager.Instance.GetProperty("cash")){
			menuMng.OpenGoCash();
		}else{
			yield return SaveLoadManager.Instance.StartCoroutine( SaveLoadManager.Instance.BuyOtherItem("shop", "clover", int.Parse(DataBase.Instance.gamedataList["shopclover"]), "cash", buycash, FinishClover, null));
		}
		cloverlife = false;
	}
	
	
//	클로버용.
	void FinishClover(){
		// Plays the purchase effect on the clover slot.
		FinishBuy(selectCloverObj);
	}



	/// <summary>
	/// Decoration purchase follows the chain: the slot is stored and ClickBuyDeco is called through
	/// the popup.
	/// </summary>
	void BuyDeco(GameObject g){
		AudioManager.Instance.Play(8,false,"effect",1,-1);
		this.selectDecoObj = g;
		menuMng.OpenPopupWindow(Language.Instance.GetText(207),gameObject,"ClickBuyDeco");
	}
	/// <summary>
	/// Confirm callback that starts the decoration purchase coroutine.
	/// </summary>
	void ClickBuyDeco(){
		AudioManager.Instance.Play(9,false,"effect",1,-1);
		StartCoroutine("RealBuyDeco");
	}
	/// <summary>
	/// Guard flag for decoration purchases. Init also clears it.
	/// </summary>
	bool decolife;
	/// <summary>
	/// The slot name is the decoration key, used both for the price lookup and for
	/// SaveLoadManager.BuyDeco. FinishDeco runs on success.
	/// </summary>
	IEnumerator RealBuyDeco(){
		this.menuMng.ClosePopupWindow(true);
		AudioManager.Instance.Play(9,false,"effect",1,-1);
		if(decolife){
			yield break;
		}
		decolife = true;
		int buycash=0;

		// The price is checked here only to choose between the top-up and the purchase. BuyDeco
		// gets the key alone, not the price.
		buycash = DataBase.Instance.shop_decolist[this.selectDecoObj.name].price;
		
		if(buycash > SaveLoadManager.Instance.GetProperty("cash")){
			menuMng.OpenGoCash();
		}else{
			yield return SaveLoadManager.Instance.StartCoroutine( SaveLoadManager.Instance.BuyDeco(this.selectDecoObj.name, FinishDeco, null));
		}
		decolife = false;
	}


	
	
	/// <summary>
	/// After the effect, DecoInit runs again so that a decoration that has just reached its limit
	/// is locked at once.
	/// </summary>
	void FinishDeco(){
		FinishBuy(selectDecoObj);

		DecoInit();
	}
	/// <summary>
	/// Scratch reference to the slot being updated, shared by DecoInit and PackageInit.
	/// </summary>
	GameObject gameObj;
	/// <summary>
	/// Refreshes every decoration slot's buff text and locks any decoration whose owned count has
	/// reached the building limit for its level-1 id. Slots are found by key, so SetCreateItem must
	/// have created them first.
	/// </summary>
	void DecoInit(){
		foreach(KeyValuePair<string,DataBase._tagShopDeco> iter in DataBase.Instance.shop_decolist){
			this.gameObj = this.root_deco.transform.Find(iter.Key).gameObject;
			
			this.isNot = false;
			// A decoration never owned is always available. An owned one is locked at count ≥
			// limit: with a limit of 3, owning 3 locks it.
			if(SaveLoadManager.Instance.decoList.ContainsKey(iter.Key) && SaveLoadManager.Instance.decoList[iter.Key]>=DataBase.Instance.myzipBulidingList[iter.Key+"_1"]){
				this.isNot = true;
			}
			
			string tempdeco = DataBase.Instance.GetDecoStr(iter.Key,iter.Value.bufftype,iter.Value.buffvalue,true);
			
			this.gameObj.transform.Find("label_much").GetComponent<UILabel>().text = tempdeco;
			this.gameObj.transform.Find("label_much").GetComponent<UILabel>().MakePixelPerfect();
			// A locked slot shows back_not, stops sending clicks and hides its badge. Nothing here
			// unlocks a slot.
			if(this.isNot){
				this.gameObj.transform.Find("back_not").gameObject.SetActive(true);
				this.gameObj.GetComponent<UIButtonMessage>().enabled = false;
				this.gameObj.transform.Find("icon_best").gameObject.SetActive(false);
			}
		}
	}







	
	
	
	
	
	
	
	
	/// <summary>
	/// Slot whose potion or shield purchase is in progress.
	/// </summary>
	GameObject selectPotionObj;
	
	/// <summary>
	/// Potion purchase follows the chain. Buying a shield while one is already active shows confirm
	/// text 220 instead of the usual 207.
	/// </summary>
	void BuyPotion(GameObject g){
		AudioManager.Instance.Play(8,false,"effect",1,-1);
		this.selectPotionObj = g;
		if(g.name.Contains("battleshield") && SaveLoadManager.Instance.potionList.ContainsKey("battleshield")){
			menuMng.OpenPopupWindow(Language.Instance.GetText(220),gameObject,"ClickBuyPotion");
		}else{
			menuMng.OpenPopupWindow(Language.Instance.GetText(207),gameObject,"ClickBuyPotion");
		}
	}
	/// <summary>
	/// Confirm callback that starts the potion purchase coroutine.
	/// </summary>
	void ClickBuyPotion(){
		AudioManager.Instance.Play(9,false,"effect",1,-1);
		StartCoroutine("RealBuyPotion");
	}
	/// <summary>
	/// Guard flag for potion purchases. Init also clears it.
	/// </summary>
	bool potionlife;
	/// <summary>
	/// Maps the slot name to its potion price, then buys one unit, with the slot name itself as the
	/// item code. FinishPotion runs on success.
	/// </summary>
	IEnumerator RealBuyPotion(){
		this.menuMng.ClosePopupWindow(true);
		AudioManager.Instance.Play(9,false,"effect",1,-1);
		if(potionlife){
			yield break;
		}
		potionlife = true;
		int buycash=0;


		// Slot names differ from table keys ("battleshield_1" reads "battleshield1",
		// "potionattack" reads "attack"). A name not listed leaves the price at 0.
		switch(this.selectPotionObj.name){
		case "battleshield_1":
			buycash = DataBase.Instance.shop_potionList["battleshield1"].price;
			break;
		case "battleshield_3":
			buycash = DataBase.Instance.shop_potionList["battleshield3"].price;
			break;
		case "battleshield_5":
			buycash = DataBase.Instance.shop_potionList["battleshield5"].price;
			break;
		case "potionattack":
			buycash = DataBase.Instance.shop_potionList["attack"].price;
			break;
		case "potionspeed":
			buycash = DataBase.Instance.shop_potionList["speed"].price;
			break;
		case "potionshield":
			buycash = DataBase.Instance.shop_potionList["shield"].price;
			break;
		case "potionaddspeed":
			buycash = DataBase.Instance.shop_potionList["addspeed"].price;
			break;
		case "potionrich":
			buycash = DataBase.Instance.shop_potionList["rich"].price;
			break;
		case "potionexp":
			buycash = DataBase.Instance.shop_potionList["exp"].price;
			break;
		}
		
		if(buycash > SaveLoadManager.Instance.GetProperty("cash")){
			menuMng.OpenGoCash();
		}else{
			// The slot name goes to BuyOtherItem as the item code, with a quantity of 1.
			yield return SaveLoadManager.Instance.StartCoroutine( SaveLoadManager.Instance.BuyOtherItem("shop", this.selectPotionObj.name, 1, "cash", buycash, FinishPotion,null) );
		}
		
		potionlife = false;
	}
	
	
	
	/// <summary>
	/// Plays the purchase effect on the potion slot.
	/// </summary>
	void FinishPotion(){
		FinishBuy(selectPotionObj);
	} 
	
	
	/// <summary>
	/// Package slot whose info panel is open. PackItemSetting, RealBuyPackage and FinishPackage
	/// read it.
	/// </summary>
	GameObject selectPackObj;
	
	/// <summary>
	/// Opens the info panel for a package and points its buy button at BuyPackage. The "levelup"
	/// package lists its rewards per level; every other package lists "name_count" entries joined
	/// by '|'.
	/// </summary>
	void OpenPackInfo(GameObject gg){
		AudioManager.Instance.Play(8,false,"effect",1,-1);
		panel_package.SetActive(true);
		this.btn_packinfo_buy.functionName = "BuyPackage";
		this.selectPackObj = gg;
		panel_package.SetActive(true);
		// The itemlist is split on '|', and empty entries from a trailing separator are skipped
		// below.
		this.arr = DataBase.Instance.shop_inappList[ this.selectPackObj.name ].itemlist.Split('|');

		this.label_packinfo_price.text = DataBase.Instance.shop_inappList[ this.selectPackObj.name ].price +" "+Language.Instance.GetText(166);
		this.label_packinfo_price.MakePixelPerfect();
		
		int tempindex = 0;
		// A level-up entry reads "<2 chars><level>-name_n#name_n…". For "xx12-gold_500#cash_20"
		// the first two characters are skipped to get level 12, giving gold 500, cash 20 and food
		// 0. Reward names other than gold, cash and food are ignored.
		if(this.selectPackObj.name == "levelup"){
			for(int i=0;i<arr.Length;i++){
				if(arr[i]!=string.Empty && arr[i]!=null){
					arr2 = arr[i].Split('-')[1].Split('#');
					int gold=0;
					int cash=0;
					int food=0;
					for(int j=0;j<arr2.Length;j++){
						string[] temparr = arr2[j].Split('_');
						switch(temparr[0]){
						case "gold":
							gold=int.Parse(temparr[1]);
							break;
						case "cash":
							cash=int.Parse(temparr[1]);
							break;
						case "food":
							food=int.Parse(temparr[1]);
							break;
						}
					}
				
					// tempindex counts only the entries that are added, so skipped blanks leave no
					// gaps.
					LevelupItemSetting(tempindex,int.Parse(arr[i].Split('-')[0].Substring(2)),cash,food,gold);
					tempindex++;
				}
			}

		}else{
			for(int i=0;i<arr.Length;i++){
				if(arr[i]!=string.Empty && arr[i]!=null){
					arr2 = arr[i].Split('_');
					
					// A count that is not an integer makes int.Parse throw, and the panel is left
					// half built.
					PackItemSetting(tempindex,arr2[0],int.Parse(arr2[1]));
					tempindex++;
					
				}
			}
		}
		// Lays out the new entries and resets the scroll view, as in OpenCashInfo.
		root_package_info.GetComponent<UIGrid>().Reposition();
		root_package_info.transform.parent.GetComponent<UIScrollView>().InvokeReset(null,0f);
	}
	
	
	/// <summary>
	/// Adds one level-up reward card to the info panel showing the level and its cash, gold and
	/// food amounts. The panel title is reset to the package title for every card.
	/// </summary>
	void LevelupItemSetting(int index, int level, int cash, int food, int gold){
		this.g = (GameObject)Instantiate(this.prefab_shop_levelup);
		this.g.transform.parent = root_package_info.transform;
		this.g.transform.localPosition = new Vector3(150*index,0f,0f);
		this.g.transform.localScale = Vector3.one;
		
		// Text 638 has an "X" placeholder that is replaced with the level number.
		this.g.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(638).Replace("X",level.ToString());
		this.g.transform.Find("label_levelup_cash").GetComponent<UILabel>().text = "x"+cash;
		this.g.transform.Find("label_levelup_gold").GetComponent<UILabel>().text = "x"+gold;
		this.g.transform.Find("label_levelup_food").GetComponent<UILabel>().text = "x"+food;
		this.label_packinfo_title.text= DataBase.Instance.shop_inappList[ this.selectPackObj.name ].title;
		this.label_packinfo_title.MakePixelPerfect();
	}
	
	/// <summary>
	/// Adds one package content card, with name and icon chosen by item code and "x"+count
	/// underneath. Fixed codes have their own text and sprite. Potion codes drop the six-character
	/// "potion" prefix to get their table key ("potionrich" gives "rich"). Any other code is
	/// treated as a numeric item id.
	/// </summary>
	void PackItemSetting(int index, string itemname, int itemcount){
		this.g = (GameObject)Instantiate(this.prefab_shop_pack);
		this.g.transform.parent = root_package_info.transform;
		this.g.transform.localPosition = new Vector3(150*index,0f,0f);
		this.g.transform.localScale = Vector3.one;
		
		switch(itemname){
		case "gold":
			this.g.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(339);
			this.g.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_gold";
			this.g.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
			break;
		case "food":
			this.g.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(340);
			this.g.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_food";
			this.g.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
			break;
		case "cash":
			this.g.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(406);
			this.g.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_cash";
			this.g.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
			break;
		case "darksoul":
			this.g.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(561);
			this.g.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_darksoul";	
			this.g.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
			break;
		case "clover":
			this.g.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(433);
			this.g.transform.Find("img").GetComponent<UISprite>().spriteName = "bigicon_clover";
			this.g.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
			break;
		case "potionattack":
		case "potionspeed":
		case "potionshield":
		case "potionaddspeed":
		case "potionrich":
		case "potionexp":
			// The six-character prefix is cut so that the same key as shop_potionList is used for
			// the title and sprite name.
			this.g.transform.Find("label_name").GetComponent<UILabel>().text = DataBase.Instance.shop_potionList[ itemname.Substring(6)].title;
			this.g.transform.Find("img").GetComponent<UISprite>().spriteName = "potion_"+itemname.Substring(6)+"_big";
			this.g.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
			this.g.transform.Find("img").transform.localScale = Vector3.one*0.8f;
			break;
		case "sotang":
			this.g.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(642);
			this.g.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_sotang";
			this.g.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
			break;
		case "goldskull":
			this.g.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(454);
			this.g.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_goldskull";
			this.g.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
			break;
		case "runeoptionchange":
			this.g.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(266).Replace("#","\n");
			this.g.transform.Find("img").GetComponent<UISprite>().spriteName = "bigitem_runeoptionchange";
			this.g.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
			g.transform.Find("img").localScale = Vector3.one*0.7f;
			break;
		// A code matching no case must be an itemInfoList key and also a numeric string. Otherwise
		// the lookup or int.Parse throws.
		default:
			this.g.transform.Find("label_name").GetComponent<UILabel>().text = DataBase.Instance.itemInfoList[ itemname ].title;
			// Ids 0–3 are character pieces and use the "piece_" sprite for that name. Higher ids
			// use the id itself as the sprite name, as in the gacha reveal.
			if(int.Parse(itemname)<4){
				this.g.transform.Find("img").GetComponent<UISprite>().spriteName = "piece_"+Constants.NAMELIST_CHAR[int.Parse(itemname)];
			}else{
				this.g.transform.Find("img").GetComponent<UISprite>().spriteName = itemname;
			}
			this.g.transform.Find("img").GetComponent<UISprite>().MakePixelPerfect();
			g.transform.Find("img").localScale = Vector3.one*0.8f;
			break;
		}
		// These two packages override the name after the switch: "levelup" fills text 638 with the
		// word "level", and "monthcash" uses text 637.
		if(DataBase.Instance.shop_inappList[this.selectPackObj.name].packcode == "levelup"){
			this.g.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(638).Replace("X","level");
		}
		if(DataBase.Instance.shop_inappList[this.selectPackObj.name].packcode == "monthcash"){
			this.g.transform.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(637);

		}
		this.g.transform.Find("label_much").GetComponent<UILabel>().text = "x"+itemcount;
		this.label_packinfo_title.text= DataBase.Instance.shop_inappList[ this.selectPackObj.name ].title;
		this.label_packinfo_title.MakePixelPerfect();
		this.g.transform.Find("label_name").GetComponent<UILabel>().MakePixelPerfect();
		this.g.transform.Find("label_much").GetComponent<UILabel>().MakePixelPerfect();
	}
	
	/// <summary>
	/// Destroys every card in the info panel and hides it. Init also calls it, so no cards are left
	/// from a previous visit.
	/// </summary>
	public void ClosePackInfo(){
		AudioManager.Instance.Play(72,false,"effect",1,-1);
		// Destroy takes effect at the end of the frame, so the children are still present while
		// this loop runs.
		foreach(Transform child in root_package_info.transform){
			Destroy(child.gameObject);
		}
		panel_package.SetActive(false);
	}
	
	/// <summary>
	/// Buy button of a package, which opens the confirm popup for ClickBuyPackage.
	/// </summary>
	void BuyPackage(){
		AudioManager.Instance.Play(8,false,"effect",1,-1);
		this.menuMng.OpenPopupWindow(Language.Instance.GetText(207),this.gameObject,"ClickBuyPackage");
	}
	/// <summary>
	/// Confirm callback of the package popup.
	/// </summary>
	void ClickBuyPackage(){
		
		RealBuyPackage();
	}
	/// <summary>
	/// Starts the purchase of the selected package. A pack with packcode "free" goes straight to
	/// SaveLoadManager.BuyPackage with the platform name and a price of 0. Any other pack is sent
	/// to the in-app purchase singleton by productid. Platforms other than Google and Apple send
	/// nothing.
	/// </summary>
	void RealBuyPackage(){
		menuMng.ClosePopupWindow(true);
		AudioManager.Instance.Play(9,false,"effect",1,-1);
		if(DataBase.Instance.selectPlatform == TYPE_PLATFORM.GOOGLE){
			// The Google and Apple branches differ only in the platform string sent with free
			// packs.
			if(DataBase.Instance.shop_inappList[this.selectPackObj.name].packcode != "free"){
				VelrotixIap.Instance.BuyProduct(DataBase.Instance.shop_inappList[this.selectPackObj.name].productid);
			}else{
				SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.BuyPackage("google","free",0,string.Empty,string.Empty,string.Empty));
			}
		}else if(DataBase.Instance.selectPlatform == TYPE_PLATFORM.APPLE){
			if(DataBase.Instance.shop_inappList[this.selectPackObj.name].packcode != "free"){
				VelrotixIap.Instance.BuyProduct(DataBase.Instance.shop_inappList[this.selectPackObj.name].productid);
			}else{
				SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.BuyPackage("apple","free",0,string.Empty,string.Empty,string.Empty));
			}
		}
	}
	
	/// <summary>
	/// Public completion for packages. It plays the effect when asked and a slot is stored,
	/// re-marks the bought packages and closes the info panel.
	/// </summary>
	public void FinishPackage(bool effect = true){
		if(effect && this.selectPackObj != null){
			this.FinishBuy(this.selectPackObj);
		}
		// Runs before the panel closes, so the bought pack is already locked when the list is seen
		// again.
		this.PackageInit();
		this.ClosePackInfo();
	}
	
	/// <summary>
	/// Locks package slots that have been bought. mypacklist holds packcodes joined by '|', and a
	/// shown pack whose packcode appears there gets back_not, loses its click handler and hides its
	/// badge. Packs not bought are left as SetCreateItem drew them.
	/// </summary>
	void PackageInit(){
		string tempmypacklist = SaveLoadManager.Instance.GetSaveData("mypacklist");
		// Splitting on '|' can leave empty pieces, which the loop below skips.
		arr = tempmypacklist.Split('|');
		bool isAdd;
		foreach(KeyValuePair<string,DataBase._tagShopInApp> iter in DataBase.Instance.shop_inappList){
			if(iter.Value.packtype!="pack"){
				continue;
			}
			if(!iter.Value.isview){
				continue;
			}
			
			// Each slot is found by its dictionary key, and the search below compares the
			// packcode. Find returns null for a key with no slot and the .gameObject access then
			// throws, so SetCreateItem must have created the slots first.
			this.gameObj = this.root_package.transform.Find(iter.Key).gameObject;
			isAdd = true;
			
			// Exact string comparison, so a packcode only matches a list entry that is exactly
			// that code.
			for(int i=0;i<arr.Length;i++){
				if(arr[i]!=null && arr[i]!=string.Empty){
					
					//					각 패키지 마다 구매 했는지 안했는지 여부
					if(arr[i]==iter.Value.packcode){
						//구매 완료된 아이템이다.
						isAdd = false;
						break;
					}
					
				}
			}
			
			//인앱결제에 추가
			if(isAdd){
				// A pack not found in the list keeps its current state. This method never unlocks
				// a slot.
				continue;
			}
			
			// Locked packages show the back_not overlay, ignore clicks and hide the best badge.
			this.gameObj.transform.Find("back_not").gameObject.SetActive(true);
			this.gameObj.GetComponent<UIButtonMessage>().enabled = false;
			this.gameObj.transform.Find("icon_best").gameObject.SetActive(false);
		}			
	}
}
