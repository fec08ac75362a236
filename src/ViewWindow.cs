/*
 * Runs a reusable popup that shows a title, a large image, up to sixteen rows of icon, title,
 * value and arrow text, upgrade costs and buttons, and a message-board panel whose entries are
 * loaded, posted, voted on and deleted through server requests. Start caches the sixteen rows and
 * hides the window, and each use then calls Init to reset everything before SetViewType and the
 * setters fill in content. The main view and the board panel swap through chained 0.1 second
 * tweens: each tween names the next step as its finish callback, and the final step issues the
 * server load. Close either reverses that swap or hides the whole window, depending on isBBS.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

/// <summary>
/// Callers must run Init before the setters on each use, because setters only enable and fill what
/// they touch, and the leftovers from a previous use are cleared only by Init.
/// </summary>
public class ViewWindow : MonoBehaviour
{
	#region Const value & Enumeration

	#endregion

	#region The variable that inspector be set

	[Header("[ Manager ]")]		public MenuManager menuMng;

	[Header("[ Background ]")]		public GameObject root_back;

	[Header("[ BBS ]")]
	public GameObject root_bbs;
	/// <summary>
	/// Parent of the board entry rows; its child names double as post keys and are read back by
	/// CommandBBS and DeleteBBS.
	/// </summary>
	public GameObject root_in_bbsscroll;

	[Header("[ Main ]")]
	public GameObject root_view;
	public GameObject root_up_icon;
	public GameObject root_up_storage;
	public GameObject root_up_myzipbuilding;
	public GameObject root_up_blackplace;
	public GameObject root_down_info;
	public GameObject root_down_upgrade;
	public GameObject root_up_iconscroll;
	public UIScrollView scrolllabel;

	[Header("[ Title Text ]")]		public UILabel label_title;

	[Header("[ Info Text ]")]		public UILabel label_infocenter;		public UILabel label_infoscroll;
									public UILabel label_skillinfo;

	[Header("[ Other Label ]")]
	public UILabel label_empty;
	public UILabel label_deletelabel;
	public UILabel label_scroll;
	public UILabel label_btn_blue;
	public UILabel label_btn_now;
	public UILabel label_deleteinfo;

	[Header("[ Storage ]")]
	public GameObject storage_darksoul;
	public UILabel label_storage_darksoul;

	[Header("[ Button ]")]
	public UISprite btn_upgrade_now;
	public UISprite btn_upgrade_blue;

	[Header("[ Etc ]")]
	public UISprite icon_elemental;
	public UISprite sprite_mainimg;
	public UISprite barrackicon;

	[Header("[ Object ]")]
	public GameObject obj_upgrade_now;
	public GameObject obj_upgrade_blue;
	public GameObject icon_bbs;
	public GameObject obj_skillinfo;
	public GameObject obj_yelloskill;
	public UIButtonMessage btn_close;
	public UISprite icon_upgrade_gold;

	#endregion

	#region The variable that be used internal
	
	/// <summary>
	/// True only while the board panel is shown; set in AniBBS, cleared in AniInfo, and read by
	/// Close to decide whether to animate back or hide the window.
	/// </summary>
	private bool				isBBS;
	public UIInput				bbs_input;
	private int					bbsindex;
	private Transform			tempBBS;
	private GameObject			objBBS;
	/// <summary>
	/// Holds the raw JSON text of the last board load before it is parsed into mailDic.
	/// </summary>
	private string				tempBBSStr;
	/// <summary>
	/// Board kind and stage set by SetBBSType and sent with every load, post, vote and delete
	/// request, so SetBBSType must run before the board opens.
	/// </summary>
	private string				openBBSname;
	private string				BBSstage;
	/// <summary>
	/// Three skill buttons, shown or hidden together by SetSkillBtn and placed beside a value row
	/// by SetSkillBtnInfo.
	/// </summary>
	public GameObject[]			btn_skill = new GameObject[3];		
	/// <summary>
	/// Per-row widget caches filled by Start from children named icon_N, arrow_N, icontitle_N,
	/// iconlabel_N and arrowlabel_N for N from 0 to 15; every row setter indexes these, so an index
	/// outside 0 to 15 throws.
	/// </summary>
	private UISprite[]			sprite_info_icon = new UISprite[MAXLENGTH];
	private UISprite[]			sprite_arrow_icon = new UISprite[MAXLENGTH];
	private UILabel[]			label_info_title = new UILabel[MAXLENGTH];	
	private UILabel[]			label_info_value = new UILabel[MAXLENGTH];	
	private UILabel[]			label_info_arrow = new UILabel[MAXLENGTH];
	private const int			MAXLENGTH = 16;

	/// <summary>
	/// Board posts from the last load, keyed by the post uid string from the server; keys must be
	/// unique or Add throws during parsing.
	/// </summary>
	private Dictionary<string , tagBBS>	mailDic = new Dictionary<string , tagBBS>();
	
	public UILabel title_worldbattle;
	public UILabel label_upgrade_time;
	public UILabel label_upgrade_gold;
	public UILabel label_upgrade_item;
	public UILabel label_upgrade_cash;
	public UISprite sprite_upgrade_item;
	public UnityEngine.GameObject upgrade_materialitemObj;
	public UILabel upgrade_materialcount;
	
	/// <summary>
	/// Row prefab loaded once in Start from Resources and instantiated for each board row.
	/// </summary>
	private GameObject prefab_bbs;
	/// <summary>
	/// Post key and vote kind of the last vote or delete; the vote callback reads selectAct after
	/// the request returns.
	/// </summary>
	private string selectBBS;
	private string selectAct;

    /// <summary>
    /// One board post as parsed from the server: author uid, nickname, text and the good and bad
    /// vote counts.
    /// </summary>
    public struct tagBBS
    {
        public string useruid;
        public  string nick;
        public  string info;
        public  int good;
        public  int bad;

        public tagBBS(string _useruid, string _nick, string _info, int _good, int _bad)
        {
            useruid = _useruid;
            nick = _nick;
            info = _info;
            good = _good;
            bad = _bad;
        }
    };

	#endregion

	#region Inspector events

	/// <summary>
	/// Looks up all sixteen row widgets once, because Init and the setters never search the
	/// hierarchy again. The window is then centred and hidden until Init reactivates it.
	/// </summary>
	void Start()
	{

		for(int i = 0 ; i < MAXLENGTH ; ++i)
		{
			// FindChildGameObject results are used without a null check, so each of the five named
			// children must exist under root_up_iconscroll for every index.
			sprite_info_icon[i] = Utility.FindChildGameObject(root_up_iconscroll , "icon_" + i).GetComponent<UISprite>();
			sprite_arrow_icon[i] = Utility.FindChildGameObject(root_up_iconscroll , "arrow_" + i).GetComponent<UISprite>();
			label_info_title[i] = Utility.FindChildGameObject(root_up_iconscroll , "icontitle_" + i).GetComponent<UILabel>();	
			label_info_value[i] = Utility.FindChildGameObject(root_up_iconscroll , "iconlabel_" + i).GetComponent<UILabel>();
			label_info_arrow[i] = Utility.FindChildGameObject(root_up_iconscroll , "arrowlabel_" + i).GetComponent<UILabel>();
		}

        prefab_bbs = Resources.Load("UI/bbsitem") as GameObject;

        transform.localPosition = Constants.SCREEN_HALF;
		this.gameObject.SetActive(false);
	}

	#endregion

	#region Initialization
	
	/// <summary>
	/// Restores the window to a blank info view: the board is hidden, optional labels are off, and
	/// dynamic list children are destroyed. Each of the sixteen rows is reset to hidden white text,
	/// a 0.7 scale common icon and a title x of -123. It reads the arrays Start filled, so Start
	/// must have run first. Activation comes last so the window appears only after the reset.
	/// </summary>
	public void Init()
	{
		root_bbs.SetActive(false);
		root_view.SetActive(true);
		obj_skillinfo.SetActive(false);

		title_worldbattle.enabled = false;
		icon_elemental.enabled = false;
		label_empty.enabled = false;		
		label_deletelabel.enabled = false;	
		label_deleteinfo.enabled = false;
		label_scroll.enabled = false;

		label_infocenter.color = Color.white;
		label_infoscroll.color = Color.white;
		label_upgrade_item.color = Color.white;
		
		upgrade_materialitemObj.SetActive(false);
		storage_darksoul.SetActive(false);
		isBBS = false;

		// The close button is pointed back at Close on this window, undoing any redirect made by
		// SetBtnClose during the previous use.
		btn_close.target = gameObject;
		btn_close.functionName = "Close";
		barrackicon.enabled = false;

		SetSkillBtn(false , false , false);
		// Children of the three scroll lists are destroyed, so callers rebuild those lists after
		// each Init.
		foreach(Transform c in root_up_blackplace.transform)
			Destroy(c.gameObject);
		foreach(Transform c in root_up_myzipbuilding.transform)
			Destroy(c.gameObject);
		foreach(Transform c in root_up_storage.transform)
			Destroy(c.gameObject);

		for(int i = 0 ; i < MAXLENGTH ; ++i)
		{
			sprite_info_icon[i].enabled = false;
			sprite_info_icon[i].MakePixelPerfect();
			sprite_info_icon[i].transform.localScale = Vector3.one * 0.7f;
			sprite_info_icon[i].atlas = menuMng.GetAtlas("commonicon");
			sprite_arrow_icon[i].enabled = false;
			label_info_title[i].enabled = false;	label_info_title[i].color = Color.white;
			label_info_value[i].enabled = false;	label_info_value[i].color = Color.white;
			label_info_arrow[i].enabled = false;

			Vector3 tempposition = label_info_title[i].transform.localPosition;
			tempposition.x = -123.0f;
			label_info_title[i].transform.localPosition = tempposition;
		}

		this.gameObject.SetActive(true);
	}

	#endregion

	#region Function that set the ViewPopup

	/// <summary>
	/// Only "upgrade" and "info" are handled; both show the icon rows and hide the storage and two
	/// scroll lists, and they differ only in which bottom panel is shown. Any other string leaves
	/// every panel as it was.
	/// </summary>
	public void SetViewType(string str)
	{
		switch(str)
		{
		case "upgrade":
			root_down_info.SetActive(false);			root_up_storage.SetActive(false);
			root_up_icon.SetActive(true);				root_down_upgrade.SetActive(true);
			root_up_myzipbuilding.SetActive(false);		root_up_blackplace.SetActive(false);
			break;
		case "info":
			root_down_info.SetActive(true);				root_up_storage.SetActive(false);
			root_up_icon.SetActive(true);				root_down_upgrade.SetActive(false);
			root_up_myzipbuilding.SetActive(false);		root_up_blackplace.SetActive(false);
			break;
		}
	}
	public void ActiveStorageList()
	{
		root_up_storage.SetActive(true);
	}
	/// <summary>
	/// Shows the scroll list with a caption and resets its scroll view so newly added children are
	/// laid out from the top.
	/// </summary>
	public void ActiveMyzipList(string language)
	{
		label_scroll.enabled = true;
		label_scroll.text = language;

		root_up_myzipbuilding.SetActive(true);
		root_up_myzipbuilding.GetComponent<UIScrollView>().InvokeReset(null , 0.0f);
	}
	public void ActiveBlackplaceList(string language)
	{
		label_scroll.enabled = true;
		label_scroll.text = language;

		root_up_blackplace.SetActive(true);
		root_up_blackplace.GetComponent<UIScrollView>().InvokeReset(null , 0.0f);
	}
	public void ActiveStorageLabel()
	{
		label_empty.enabled = true;
	}
	public void ActiveDelete(string text)
	{
		label_deletelabel.enabled = true;
		label_deletelabel.text = text;
	}

	/// <summary>
	/// The default argument is new Color(), which is transparent black, and that value is treated
	/// as "no colour given" and replaced with white. A caller who passes transparent black
	/// explicitly also gets white. "center" hides the scroll view and uses the fixed label;
	/// "scroll" does the reverse and resets the scroll position. Other type strings change nothing.
	/// </summary>
	public void SetInfo(string type , string text , Color color=new Color())
	{
		switch(type)
		{
		case "center":
			scrolllabel.gameObject.SetActive(false);
			label_infocenter.enabled = true;			label_infocenter.text = text;
			if(color.Equals(new Color()) == true) label_infocenter.color = Color.white;
			else label_infocenter.color = color;
			break;
		case "scroll":
			scrolllabel.gameObject.SetActive(true);
			label_infocenter.enabled = false;
			label_infoscroll.text = text;
			if(color.Equals(new Color()) == true) label_infoscroll.color = Color.white;
			else label_infoscroll.color = color;
			scrolllabel.InvokeReset(null , 0.0f);
			break;
		}
	}
	public void SetDeleteInfo(string text)
	{
		label_deleteinfo.enabled = true;			label_deleteinfo.text = text;
		label_deleteinfo.MakePixelPerfect();
	}

	public void SetBtnClose(GameObject target , string funcname)
	{
		btn_close.target = target;					btn_close.functionName = funcname;
	}


	/// <summary>
	/// The required count is shown white when the saved count for item key "400" covers it and red
	/// otherwise; for example, needing 3 with 2 held gives red.
	/// </summary>
	public void SetUpgradeMaterial(int count)
	{
		upgrade_materialitemObj.SetActive(true);
		upgrade_materialcount.text = count.ToString();

		if(SaveLoadManager.Instance.GetItemCount("400") >= count)
			upgrade_materialcount.color = Color.white;
		else
			upgrade_materialcount.color = Constants.COLOR_DEFAULTRED;
	}
	
	/// <summary>
	/// Rewires the blue button's click target and method name, sprite, collider and caption, then
	/// moves it to pos. Disabling the collider leaves the button visible but unclickable.
	/// </summary>
	public void SetUpgradeBlue(GameObject target , string funcname , Vector3 pos , string spriteName , bool collider , string btntext)
	{
		obj_upgrade_blue.SetActive(true);
		btn_upgrade_blue.GetComponent<UIButtonMessage>().target = target;			btn_upgrade_blue.GetComponent<UIButtonMessage>().functionName = funcname;
		btn_upgrade_blue.spriteName = spriteName;									btn_upgrade_blue.GetComponent<BoxCollider>().enabled = collider;
		obj_upgrade_blue.transform.localPosition = pos;
		label_btn_blue.text = btntext;												label_btn_blue.MakePixelPerfect();
	}
	public void SetUpgradeNow(GameObject target , string funcname , Vector3 pos , string spriteName , bool collider , string btntext)
	{
		obj_upgrade_now.SetActive(true);			
		btn_upgrade_now.GetComponent<UIButtonMessage>().target = target;			btn_upgrade_now.GetComponent<UIButtonMessage>().functionName = funcname;
		btn_upgrade_now.spriteName = spriteName;									btn_upgrade_now.GetComponent<BoxCollider>().enabled = collider;
		obj_upgrade_now.transform.localPosition = pos;
		label_btn_now.text = btntext;												label_btn_now.MakePixelPerfect();
	}
	/// <summary>
	/// Toggles the button and still moves it to pos even when hiding it.
	/// </summary>
	public void ActiveUpgradeBlue(bool life , Vector3 pos)
	{
		obj_upgrade_blue.SetActive(life);
		obj_upgrade_blue.transform.localPosition = pos;
	}
	public void ActiveUpgradeNow(bool life , Vector3 pos)
	{
		obj_upgrade_now.SetActive(life);
		obj_upgrade_now.transform.localPosition = pos;
		
	}
	
	/// <summary>
	/// The icon is resized with MakePixelPerfect before the scale is applied, so scale multiplies
	/// the sprite's native size.
	/// </summary>
	public void SetUpgradeItem(string atlas , string spritename , float scale , Color color , string text)
	{
		sprite_upgrade_item.atlas = menuMng.GetAtlas(atlas);			sprite_upgrade_item.spriteName = spritename;
		sprite_upgrade_item.MakePixelPerfect();							sprite_upgrade_item.transform.localScale = Vector3.one * scale;
		label_upgrade_item.color = color;								label_upgrade_item.text = text;
	}
	/// <summary>
	/// Turns the price red when it is more than the saved "cash" property; an equal amount stays
	/// white.
	/// </summary>
	public void SetUpgradeCash(int cash)
	{
		label_upgrade_cash.text = cash.ToString();

		if(cash <= SaveLoadManager.Instance.GetProperty("cash"))
			label_upgrade_cash.color = Color.white;
		else
			label_upgrade_cash.color = Constants.COLOR_DEFAULTRED;

	}
	public void SetUpgradeTime(string text)
	{
		label_upgrade_time.text = text;
	}
	/// <summary>
	/// The icon sprite is "icon_" plus type. Affordability colouring checks the "gold" or "food"
	/// property only for those two types, so any other type keeps whatever colour the label already
	/// had. For example, type "food" with a price of 500 and 300 food held turns the label red.
	/// </summary>
	public void SetUpgradeGold(string type , int gold)
	{
		icon_upgrade_gold.spriteName = "icon_" + type;
		label_upgrade_gold.text = gold.ToString();

		if(type == "gold")
		{
			if(gold <= SaveLoadManager.Instance.GetProperty("gold"))
				label_upgrade_gold.color = Color.white;
			else
				label_upgrade_gold.color = Constants.COLOR_DEFAULTRED;
		}
		else if(type == "food")
		{
			if(gold <= SaveLoadManager.Instance.GetProperty("food"))
				label_upgrade_gold.color = Color.white;
			else
				label_upgrade_gold.color = Constants.COLOR_DEFAULTRED;
		}
	}
	public void SetTitle(string text)
	{
		label_title.text = text;		label_title.MakePixelPerfect();			label_title.color = Color.white;
	}
	public void SetTitleColor(Color color)
	{
		label_title.color = color;
	}
	
	/// <summary>
	/// All three buttons are hidden first, so each call fully replaces the previous visibility.
	/// </summary>
	public void SetSkillBtn(bool l1 , bool l2 , bool l3)
	{
		btn_skill[0].SetActive(false);
		btn_skill[1].SetActive(false);
		btn_skill[2].SetActive(false);
		if(l1 == true) btn_skill[0].SetActive(true);
		if(l2 == true) btn_skill[1].SetActive(true);
		if(l3 == true) btn_skill[2].SetActive(true);
	}
	/// <summary>
	/// Places the skill button at x 255 and 10 units below the value label of row labelpos, so that
	/// row should be laid out before this call.
	/// </summary>
	public void SetSkillBtnInfo(int index , int labelpos , GameObject target , string funcname)
	{
		btn_skill[index].transform.localPosition = new Vector3(255 , label_info_value[labelpos].transform.localPosition.y - 10.0f , 0.0f);;
		btn_skill[index].GetComponent<UIButtonMessage>().target = target;			btn_skill[index].GetComponent<UIButtonMessage>().functionName = funcname;
	}
	/// <summary>
	/// The popup position is the button's local position plus its parent's, shifted by (0, -143)
	/// and then (800, -303), a total of (800, -446), to bring it into the coordinate space of
	/// obj_yelloskill.
	/// </summary>
	public void SetSkillInfo(int btnindex , string text)
	{
		obj_skillinfo.SetActive(true);
		obj_yelloskill.transform.localPosition = btn_skill[btnindex].transform.localPosition + btn_skill[btnindex].transform.parent.localPosition + new Vector3(0.0f , -143.0f , 0.0f) + new Vector3(800.0f , -303.0f , 0.0f);
		label_skillinfo.text = text;	
	}
	public void SetDarksoul(int count)
	{
		storage_darksoul.SetActive(true);
		label_storage_darksoul.text = count.ToString();
	}
	/// <summary>
	/// Not called in this file; it can only be reached by name, so renaming it breaks that link.
	/// </summary>
	private void CloseSkillInfo()
	{
		AudioManager.Instance.Play((int)AudioManager._soundEffect.BUTTONCLICK_1);
		obj_skillinfo.SetActive(false);
	}
	/// <summary>
	/// An empty _atlas string selects the "commonicon" atlas. The sprite is made pixel perfect and
	/// then scaled, 0.8 by default.
	/// </summary>
	public void SetInfoIcon(int index , string iconname , string _atlas="" , float _scale=0.8f)
	{
		if(_atlas != string.Empty)
			sprite_info_icon[index].atlas = menuMng.GetAtlas(_atlas);			
		else
			sprite_info_icon[index].atlas = menuMng.GetAtlas("commonicon");

		sprite_info_icon[index].enabled = true;
		sprite_info_icon[index].spriteName = iconname;
		sprite_info_icon[index].MakePixelPerfect();
		sprite_info_icon[index].transform.localScale = Vector3.one * _scale;
	}
	/// <summary>
	/// Recomputes both scroll views after their content changes; callers use it after filling rows
	/// or list children.
	/// </summary>
	public void InvokeReset()
	{
		root_up_iconscroll.GetComponent<UIScrollView>().InvokeReset(null , 0.0f);
		root_up_myzipbuilding.GetComponent<UIScrollView>().InvokeReset(null , 0.0f);
	}

	public void SetInfoTitle(int index , string text)
	{
		label_info_title[index].enabled = true;			label_info_title[index].text = text;
		label_info_title[index].MakePixelPerfect();
	}
	public void SetTitlePos(int index , float posX)
	{
		Vector3 tempposition = label_info_title[index].transform.localPosition;
		tempposition.x = posX;
		label_info_title[index].transform.localPosition = tempposition;
	}
	public void SetTitleColor(int index , Color color)
	{
		label_info_title[index].color = color;
	}

	/// <summary>
	/// Uses the same rule as SetInfo, where an omitted or transparent black colour becomes white.
	/// The row scroll view is reset on every call so its bounds follow the newly sized label.
	/// </summary>
	public void SetInfoValue(int index , string text , Color color=new Color())
	{
		label_info_value[index].enabled = true;			label_info_value[index].text = text;
		if(color.Equals(new Color()) == true) label_info_value[index].color = Color.white;
		else label_info_value[index].color = color;

		label_info_value[index].MakePixelPerfect();
		root_up_iconscroll.GetComponent<UIScrollView>().InvokeReset(null , 0.0f);
	}

	/// <summary>
	/// Goes through menuMng.mng_viewwindow rather than this instance. With the arrow shown, the row
	/// displays the next value, and the arrow shows the gain only while below max level. For
	/// example, level 2 of 5 with a current value of 10 and a next value of 15 shows 15 with an
	/// arrow of 5. At level 0 the arrow shows the full 15. At max level no arrow is set. With the
	/// arrow off, only the current value is shown.
	/// </summary>
	public void SetUpgradeArrow(int viewindex , int templevel , int maxlevel , float nowvalue , float nextvalue , bool _isArrowView)
	{
		if(_isArrowView == true)
		{
			menuMng.mng_viewwindow.SetInfoValue(viewindex , nextvalue.ToString(),new Color());

			if(templevel != maxlevel)
			{
				if(templevel > 0) menuMng.mng_viewwindow.SetInfoArrow(viewindex , (nextvalue - nowvalue).ToString());
				else menuMng.mng_viewwindow.SetInfoArrow(viewindex , nextvalue.ToString());
			}
		}
		else
			menuMng.mng_viewwindow.SetInfoValue(viewindex , nowvalue.ToString(),new Color());
	}
	/// <summary>
	/// Enables the world battle title and aligns it vertically with row index, keeping its own x.
	/// </summary>
	public void SetEnableWorldBattleTitle(int index)
	{
		title_worldbattle.enabled = true;
		title_worldbattle.transform.localPosition = new Vector3(title_worldbattle.transform.localPosition.x,
		                                                        label_info_title[index].transform.localPosition.y , 0.0f);
	}

	/// <summary>
	/// Puts barrackicon at x -34 on the same height as row index. It switches that row's icon to
	/// the "iller" atlas, and both sprites are drawn at half scale after MakePixelPerfect.
	/// </summary>
	public void SetBarrackIcon(int index , string leftname , string spritename)
	{
		barrackicon.transform.localPosition = new Vector3(-34 , sprite_info_icon[index].transform.localPosition.y , 0.0f);

		sprite_info_icon[index].atlas = menuMng.GetAtlas("iller");
		sprite_info_icon[index].spriteName = leftname;
		sprite_info_icon[index].enabled = true;
		sprite_info_icon[index].MakePixelPerfect();
		sprite_info_icon[index].transform.localScale = Vector3.one * 0.5f;

		barrackicon.enabled = true;
		barrackicon.spriteName = spritename;
		barrackicon.MakePixelPerfect();
		barrackicon.transform.localScale = Vector3.one * 0.5f;

		
	}
	/// <summary>
	/// Enables the arrow sprite and label for the row; Init is the only method here that hides them
	/// again.
	/// </summary>
	public void SetInfoArrow(int index , string text)
	{
		sprite_arrow_icon[index].enabled = true;
		label_info_arrow[index].enabled = true;			label_info_arrow[index].text = text;
	}
	public void SetSmallIcon(string atlas , string iconname , float scale=1.0f)
	{
		icon_elemental.enabled = true;
		icon_elemental.atlas = menuMng.GetAtlas(atlas);
		icon_elemental.spriteName = iconname;
		icon_elemental.MakePixelPerfect();
		icon_elemental.transform.localScale = Vector3.one * scale;
	}
	public void SetBigImg(string atlas , string imgname , float scale=1.0f)
	{
		sprite_mainimg.atlas = menuMng.GetAtlas(atlas);
		sprite_mainimg.spriteName = imgname;
		sprite_mainimg.MakePixelPerfect();

		sprite_mainimg.transform.localScale = Vector3.one * scale;
	}
	/// <summary>
	/// Fills one row from the rune tables: the icon via GetViewInfo_Rune with "p", the title and
	/// the formatted value all come from DataBase for the given attribute type.
	/// </summary>
	public void SetAbility(int _index , string _runeattrtype , float _val)
	{
		SetInfoIcon(_index , DataBase.Instance.GetViewInfo_Rune(_runeattrtype , "p"));
		SetInfoTitle(_index , DataBase.Instance.GetViewTitle_Rune(_runeattrtype));
		SetInfoValue(_index , DataBase.Instance.GetViewValue_Rune(_runeattrtype , _val) );
	}

	public void DisableBBS()
	{
		icon_bbs.SetActive(false);
	}
	/// <summary>
	/// Only "char", "pet" and "solidier" update the board kind and stage; any other kind still
	/// shows the board icon but keeps the previous values.
	/// </summary>
	public void SetBBSType(string _kind , string _name)
	{
		icon_bbs.SetActive(true);

		switch(_kind)
		{
		case "char":			openBBSname = "char";				BBSstage = _name;				break;
		case "pet":				openBBSname = "pet";				BBSstage = _name;				break;
		case "solidier":		openBBSname = "solidier";			BBSstage = _name;				break;
		}
	}
	/// <summary>
	/// First half of opening the board. The background and main view move down 360 units and squash
	/// to a tenth of their height over 0.1 s. When root_view's scale tween finishes it calls AniBBS
	/// by name, so the method name string must match.
	/// </summary>
	private void OpenBBS()
	{
		AudioManager.Instance.Play((int)AudioManager._soundEffect.BUTTONCLICK_1);

		root_back.GetComponent<TweenPosition>().ResetToBeginning();
		root_back.GetComponent<TweenPosition>().from = Vector3.zero;
		root_back.GetComponent<TweenPosition>().to = new Vector3(0.0f , -360.0f , 0.0f);
		root_back.GetComponent<TweenPosition>().duration = 0.1f;
		root_back.GetComponent<TweenPosition>().PlayForward();

		root_view.GetComponent<TweenPosition>().ResetToBeginning();
		root_view.GetComponent<TweenPosition>().from = Vector3.zero;
		root_view.GetComponent<TweenPosition>().to = new Vector3(0.0f , -360.0f , 0.0f);
		root_view.GetComponent<TweenPosition>().duration = 0.1f;
		root_view.GetComponent<TweenPosition>().PlayForward();

		root_back.GetComponent<TweenScale>().ResetToBeginning();
		root_back.GetComponent<TweenScale>().from = Vector3.one;
		root_back.GetComponent<TweenScale>().to = new Vector3(1.0f , 0.1f , 1.0f);
		root_back.GetComponent<TweenScale>().duration = 0.1f;
		root_back.GetComponent<TweenScale>().PlayForward();

		root_view.GetComponent<TweenScale>().ResetToBeginning();
		root_view.GetComponent<TweenScale>().from = Vector3.one;
		root_view.GetComponent<TweenScale>().to = new Vector3(1.0f , 0.1f , 1.0f);
		root_view.GetComponent<TweenScale>().duration = 0.1f;
		root_view.GetComponent<TweenScale>().eventReceiver = gameObject;
		root_view.GetComponent<TweenScale>().callWhenFinished = "AniBBS";
		root_view.GetComponent<TweenScale>().PlayForward();
	}
	/// <summary>
	/// Second half: swaps the main view for the board panel and clears the input. The panel then
	/// grows and slides back into place, and the scale tween's finish callback starts the
	/// OpenBBS_Server coroutine by name.
	/// </summary>
	private void AniBBS()
	{
		root_view.SetActive(false);	
		root_bbs.SetActive(true);			
		isBBS = true;
		bbs_input.value = string.Empty;

		root_back.GetComponent<TweenPosition>().ResetToBeginning();
		root_back.GetComponent<TweenPosition>().from = new Vector3(0.0f , -360.0f , 0.0f);
		root_back.GetComponent<TweenPosition>().to = Vector3.zero;
		root_back.GetComponent<TweenPosition>().duration = 0.1f;
		root_back.GetComponent<TweenPosition>().PlayForward();
		
		root_bbs.GetComponent<TweenPosition>().ResetToBeginning();
		root_bbs.GetComponent<TweenPosition>().from = new Vector3(0.0f , -360.0f , 0.0f);
		root_bbs.GetComponent<TweenPosition>().to = Vector3.zero;
		root_bbs.GetComponent<TweenPosition>().duration = 0.1f;
		root_bbs.GetComponent<TweenPosition>().PlayForward();
		
		root_back.GetComponent<TweenScale>().ResetToBeginning();
		root_back.GetComponent<TweenScale>().from = new Vector3(1.0f , 0.1f , 1.0f);
		root_back.GetComponent<TweenScale>().to = Vector3.one;
		root_back.GetComponent<TweenScale>().duration = 0.1f;
		root_back.GetComponent<TweenScale>().PlayForward();
		
		root_bbs.GetComponent<TweenScale>().ResetToBeginning();
		root_bbs.GetComponent<TweenScale>().from = new Vector3(1.0f , 0.1f , 1.0f);
		root_bbs.GetComponent<TweenScale>().to = Vector3.one;
		root_bbs.GetComponent<TweenScale>().duration = 0.1f;
		root_bbs.GetComponent<TweenScale>().eventReceiver = gameObject;
		root_bbs.GetComponent<TweenScale>().callWhenFinished = "OpenBBS_Server";
		root_bbs.GetComponent<TweenScale>().PlayForward();
	}
	/// <summary>
	/// Loads the board for the current kind and stage. The callback parses a JSON array of objects
	/// with uid, useruid, nick, info, good and bad fields into mailDic, and it throws if a count is
	/// not an integer. Rows are then rebuilt under root_in_bbsscroll, and a transport failure or an
	/// "error" reply opens an error popup instead.
	/// </summary>
	private IEnumerator OpenBBS_Server()
	{
		WWWForm form = new WWWForm();
		form.AddField("tema", openBBSname);
		form.AddField("stage", BBSstage);
		
		BackGround.ServerCallback sv = (bool iserror , string wwwtext) =>
		{
			if(iserror == false)
			{
				if(wwwtext == "error") BackGround.Instance.OpenErrorPopup("BBSOPEN" , 0);
				else
				{
					tempBBSStr = wwwtext;
					
					JArray jarr = JArray.Parse(tempBBSStr);
					// mailDic is cleared before refilling, so it reflects only the latest
					// response.
					mailDic.Clear();
					
					foreach(JObject jo in jarr)
						mailDic.Add(jo["uid"].ToString() , new tagBBS(jo["useruid"].ToString() , jo["nick"].ToString() , jo["info"].ToString() , int.Parse(jo["good"].ToString()) , int.Parse(jo["bad"].ToString())));

					// Rows whose name is not a current key are destroyed, including every "best_"
					// row from the previous load, because keys never carry that prefix.
					foreach(Transform c in root_in_bbsscroll.transform)
					{
						if(mailDic.ContainsKey(c.gameObject.name) == false)
							Destroy(c.gameObject);
					}
					
					// First pass: up to three posts with the most good votes become "best_" rows
					// at y 0, -105 and -210. An existing row named by the plain key is reused and
					// renamed, and a new one is created otherwise.
					bbsindex = 0;
					foreach(KeyValuePair<string , tagBBS> pair  in  mailDic.OrderByDescending(num => num.Value.good))
					{
						if(root_in_bbsscroll.transform.Find(pair.Key))
							tempBBS = root_in_bbsscroll.transform.Find(pair.Key);
						else
						{
							objBBS = Instantiate(prefab_bbs) as GameObject;
							tempBBS = objBBS.transform;
							tempBBS.parent = root_in_bbsscroll.transform; 
							tempBBS.localScale = Vector3.one;
							tempBBS.Find("btn_delete").GetComponent<UIButtonMessage>().target = this.gameObject;
							tempBBS.Find("icon_good").GetComponent<UIButtonMessage>().target = this.gameObject;
							tempBBS.Find("icon_bad").GetComponent<UIButtonMessage>().target = this.gameObject;
						}
						
						// A null or empty nickname is replaced by localized text 426.
						if(pair.Value.nick == null || pair.Value.nick == string.Empty)
							tempBBS.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(426);
						else
							tempBBS.Find("label_name").GetComponent<UILabel>().text = pair.Value.nick;
						
						tempBBS.Find("label_info").GetComponent<UILabel>().text = pair.Value.info;
						tempBBS.Find("count_good").GetComponent<UILabel>().text = pair.Value.good.ToString();
						tempBBS.Find("count_bad").GetComponent<UILabel>().text = pair.Value.bad.ToString();
						tempBBS.Find("best").GetComponent<UISprite>().enabled = true;
						
						// On the reader's own post the delete button is live and the bad count and
						// bad button are hidden; on others the delete button is off and voting bad
						// is allowed.
						if(pair.Value.useruid == DataBase.Instance.uid)
						{
							tempBBS.Find("btn_delete").GetComponent<UISprite>().enabled = true;				tempBBS.Find("btn_delete").GetComponent<BoxCollider>().enabled = true;
							tempBBS.Find("count_bad").GetComponent<UILabel>().enabled = false;
							tempBBS.Find("icon_bad").GetComponent<BoxCollider>().enabled = false;			tempBBS.Find("icon_bad").GetComponent<UISprite>().enabled = false;
						}
						else
						{
							tempBBS.Find("btn_delete").GetComponent<UISprite>().enabled = false;			tempBBS.Find("btn_delete").GetComponent<BoxCollider>().enabled = false;
							tempBBS.Find("count_bad").GetComponent<UILabel>().text = pair.Value.bad.ToString();
							tempBBS.Find("count_bad").GetComponent<UILabel>().enabled = true;				
							tempBBS.Find("icon_bad").GetComponent<BoxCollider>().enabled = true;			tempBBS.Find("icon_bad").GetComponent<UISprite>().enabled = true;
						}
						
						// Rows stack 105 units apart in processing order; for example, with five
						// posts the best rows sit at 0, -105 and -210 and the full list continues
						// from -315 down to -735.
						tempBBS.localPosition = new Vector3(0.0f , bbsindex * -105 , 0.0f);
						tempBBS.name = "best_" + pair.Key;
						bbsindex += 1;
						if(bbsindex == 3) break;
					}
					
					// Second pass: every post gets a plain-named row in dictionary order,
					// continuing bbsindex after the best rows. Because the best rows were renamed,
					// the top posts appear twice: once with the best marker and once in the full
					// list.
					foreach(KeyValuePair<string , tagBBS> pair in mailDic)
					{
						if(root_in_bbsscroll.transform.Find(pair.Key))
							tempBBS = root_in_bbsscroll.transform.Find(pair.Key);
						else
						{
							objBBS = Instantiate(prefab_bbs) as GameObject;
							tempBBS = objBBS.transform;
							tempBBS.parent = root_in_bbsscroll.transform; 
							tempBBS.localScale = Vector3.one;
							tempBBS.Find("btn_delete").GetComponent<UIButtonMessage>().target = this.gameObject;
							tempBBS.Find("icon_good").GetComponent<UIButtonMessage>().target = this.gameObject;
							tempBBS.Find("icon_bad").GetComponent<UIButtonMessage>().target = this.gameObject;
						}
						
						if(pair.Value.nick == null || pair.Value.nick == string.Empty)
							tempBBS.Find("label_name").GetComponent<UILabel>().text = Language.Instance.GetText(426);
						else
							tempBBS.Find("label_name").GetComponent<UILabel>().text = pair.Value.nick;
						tempBBS.Find("label_info").GetComponent<UILabel>().text = pair.Value.info;
						tempBBS.Find("count_good").GetComponent<UILabel>().text = pair.Value.good.ToString();
						// The best marker is turned off here, and reused rows do not get count_bad
						// rewritten for the reader's own posts, since that label stays hidden for
						// them.
						tempBBS.Find("best").GetComponent<UISprite>().enabled = false;
						
						if(pair.Value.useruid == DataBase.Instance.uid)
						{
							tempBBS.Find("btn_delete").GetComponent<UISprite>().enabled = true;				tempBBS.Find("btn_delete").GetComponent<BoxCollider>().enabled = true;
							tempBBS.Find("count_bad").GetComponent<UILabel>().enabled = false;
							tempBBS.Find("icon_bad").GetComponent<BoxCollider>().enabled = false;			tempBBS.Find("icon_bad").GetComponent<UISprite>().enabled = false;
						}
						else
						{
							tempBBS.Find("btn_delete").GetComponent<UISprite>().enabled = false;			tempBBS.Find("btn_delete").GetComponent<BoxCollider>().enabled = false;
							tempBBS.Find("count_bad").GetComponent<UILabel>().text = pair.Value.bad.ToString();
							tempBBS.Find("count_bad").GetComponent<UILabel>().enabled = true;				
							tempBBS.Find("icon_bad").GetComponent<BoxCollider>().enabled = true;			tempBBS.Find("icon_bad").GetComponent<UISprite>().enabled = true;
						}
						
						tempBBS.localPosition = new Vector3(0.0f , bbsindex * -105 , 0.0f);
						tempBBS.name = pair.Key;
						bbsindex += 1;
					}
					
					root_in_bbsscroll.GetComponent<UIScrollView>().InvokeReset(null , 0.0f);
				}
			}
			else
				BackGround.Instance.OpenErrorPopup("BBSOPEN" , 1);
			
		};
		
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "BBS/getBBS.php", "viewwindow_getbbs", sv , true));
	}
	/// <summary>
	/// An empty or null input opens a popup instead of sending. Otherwise the text is passed
	/// through SearchFilter and written back into the field before sending. An "already" reply
	/// shows a popup; on success the input and its label are cleared and the board is reloaded.
	/// </summary>
	private IEnumerator WriteBBS()
	{
		if(bbs_input.value == string.Empty || bbs_input.value == null)
			menuMng.OpenPopupWindow(Language.Instance.GetText(492));
		else
		{
			bbs_input.value = DataBase.Instance.SearchFilter(bbs_input.value);

			WWWForm form = new WWWForm();
			form.AddField("uid", DataBase.Instance.uid);
			form.AddField("tema", openBBSname);
			form.AddField("stage", BBSstage);
			form.AddField("info", bbs_input.value);
			
			BackGround.ServerCallback sv = (bool iserror , string wwwtext) =>
			{
				if(iserror == false)
				{
					if(wwwtext == "error") BackGround.Instance.OpenErrorPopup("BBSWRITE" , 0);
					else if(wwwtext == "already") menuMng.OpenPopupWindow(Language.Instance.GetText(667));
					else
					{
						bbs_input.value = string.Empty;				bbs_input.label.text = string.Empty;
						StartCoroutine("OpenBBS_Server");
					}
				}
				else
					BackGround.Instance.OpenErrorPopup("BBSWRITE" , 1);
				
			};
			
			yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "BBS/sendBBS.php", "viewwindow_sendbbs", sv , true));
		}
	}
	/// <summary>
	/// The post key comes from the row name of the clicked button's parent, and a "best_" prefix
	/// (five characters) is stripped so both copies of a post vote the same key. Clicking icon_bad
	/// votes bad and any other sender votes good. The "already" and "mybbs" replies show popups,
	/// and success shows a vote message and reloads the board.
	/// </summary>
	private IEnumerator CommandBBS(GameObject g)
	{
		if(g.transform.parent.name.Contains("best_") == true)
			selectBBS = g.transform.parent.name.Substring(5);
		else
			selectBBS = g.transform.parent.name;

		if(g.name == "icon_bad") selectAct = "bad";
		else selectAct = "good";

		WWWForm form = new WWWForm();
		form.AddField("useruid", DataBase.Instance.uid);
		form.AddField("uid", selectBBS);
		form.AddField("tema", openBBSname);
		form.AddField("select", selectAct);
		
		BackGround.ServerCallback sv = (bool iserror , string wwwtext) =>
		{
			if(iserror == false)
			{
				if(wwwtext == "already") menuMng.OpenPopupInvoke(Language.Instance.GetText(811) , false);
				else if(wwwtext == "mybbs") menuMng.OpenPopupInvoke(Language.Instance.GetText(113) , false);
				else if(wwwtext == "error") BackGround.Instance.OpenErrorPopup("BBSCOMMAND" , 0);
				else
				{
					if(selectAct == "good") menuMng.OpenPopupInvoke(Language.Instance.GetText(106) , false);
					else menuMng.OpenPopupInvoke(Language.Instance.GetText(107) , false);
					StartCoroutine("OpenBBS_Server");
				}
			}
			else
				BackGround.Instance.OpenErrorPopup("BBSCOMMAND" , 1);
			
		};
		
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "BBS/commandBBS.php", "viewwindow_combbs", sv , true));
	}
	/// <summary>
	/// Resolves the post key the same way CommandBBS does. The reload runs after both an "error"
	/// reply and a success reply, and only a transport failure skips it.
	/// </summary>
	private IEnumerator DeleteBBS(GameObject g)
	{
		if(g.transform.parent.name.Contains("best_") == true)
			selectBBS = g.transform.parent.name.Substring(5);
		else
			selectBBS = g.transform.parent.name;
		
		WWWForm form = new WWWForm();
		form.AddField("uid", selectBBS);
		form.AddField("tema", openBBSname);
		
		BackGround.ServerCallback sv = (bool iserror , string wwwtext) =>
		{
			if(iserror == false)
			{
				if(wwwtext == "error") BackGround.Instance.OpenErrorPopup("BBSDELETE" , 0);
				else menuMng.OpenPopupWindow(Language.Instance.GetText(108));
				StartCoroutine("OpenBBS_Server");
			}
			else
				BackGround.Instance.OpenErrorPopup("BBSDELETE" , 1);
			
		};
		
		yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "BBS/deleteBBS.php", "viewwindow_delbbs", sv , true));
	}
	/// <summary>
	/// Mirror of OpenBBS for the board panel: it shrinks and lowers the panel, then AniInfo runs by
	/// name when the scale tween finishes.
	/// </summary>
	private void CloseBBS()
	{
		root_back.GetComponent<TweenPosition>().ResetToBeginning();
		root_back.GetComponent<TweenPosition>().from = Vector3.zero;
		root_back.GetComponent<TweenPosition>().to = new Vector3(0.0f , -360.0f , 0.0f);
		root_back.GetComponent<TweenPosition>().duration = 0.1f;
		root_back.GetComponent<TweenPosition>().PlayForward();
		
		root_bbs.GetComponent<TweenPosition>().ResetToBeginning();
		root_bbs.GetComponent<TweenPosition>().from = Vector3.zero;
		root_bbs.GetComponent<TweenPosition>().to = new Vector3(0.0f , -360.0f , 0.0f);
		root_bbs.GetComponent<TweenPosition>().duration = 0.1f;
		root_bbs.GetComponent<TweenPosition>().PlayForward();
		
		root_back.GetComponent<TweenScale>().ResetToBeginning();
		root_back.GetComponent<TweenScale>().from = Vector3.one;
		root_back.GetComponent<TweenScale>().to = new Vector3(1.0f , 0.1f , 1.0f);
		root_back.GetComponent<TweenScale>().duration = 0.1f;
		root_back.GetComponent<TweenScale>().PlayForward();
		
		root_bbs.GetComponent<TweenScale>().ResetToBeginning();
		root_bbs.GetComponent<TweenScale>().from = Vector3.one;
		root_bbs.GetComponent<TweenScale>().to = new Vector3(1.0f , 0.1f , 1.0f);
		root_bbs.GetComponent<TweenScale>().duration = 0.1f;
		root_bbs.GetComponent<TweenScale>().eventReceiver = gameObject;
		root_bbs.GetComponent<TweenScale>().callWhenFinished = "AniInfo";
		root_bbs.GetComponent<TweenScale>().PlayForward();
	}
	
	/// <summary>
	/// Restores the main view and destroys all board rows, so the next open starts from an empty
	/// list. The finish callback on root_view is set to empty so this reused tween does not fire
	/// AniBBS again.
	/// </summary>
	private void AniInfo()
	{
		isBBS = false;
		root_view.SetActive(true);	
		root_bbs.SetActive(false);	

		foreach(Transform c in root_in_bbsscroll.transform)
			Destroy(c.gameObject);
		
		root_back.GetComponent<TweenPosition>().ResetToBeginning();
		root_back.GetComponent<TweenPosition>().from = new Vector3(0.0f , -360.0f , 0.0f);
		root_back.GetComponent<TweenPosition>().to = Vector3.zero;
		root_back.GetComponent<TweenPosition>().duration = 0.1f;
		root_back.GetComponent<TweenPosition>().PlayForward();
		
		root_view.GetComponent<TweenPosition>().ResetToBeginning();
		root_view.GetComponent<TweenPosition>().from = new Vector3(0.0f , -360.0f , 0.0f);
		root_view.GetComponent<TweenPosition>().to = Vector3.zero;
		root_view.GetComponent<TweenPosition>().duration = 0.1f;
		root_view.GetComponent<TweenPosition>().PlayForward();
		
		root_back.GetComponent<TweenScale>().ResetToBeginning();
		root_back.GetComponent<TweenScale>().from = new Vector3(1.0f , 0.1f , 1.0f);
		root_back.GetComponent<TweenScale>().to = Vector3.one;
		root_back.GetComponent<TweenScale>().duration = 0.1f;
		root_back.GetComponent<TweenScale>().PlayForward();
		
		root_view.GetComponent<TweenScale>().ResetToBeginning();
		root_view.GetComponent<TweenScale>().from = new Vector3(1.0f , 0.1f , 1.0f);
		root_view.GetComponent<TweenScale>().to = Vector3.one;
		root_view.GetComponent<TweenScale>().duration = 0.1f;
		root_view.GetComponent<TweenScale>().eventReceiver = gameObject;
		root_view.GetComponent<TweenScale>().callWhenFinished = string.Empty;
		root_view.GetComponent<TweenScale>().PlayForward();
	}

	#endregion

	#region The event that happen user's control

	/// <summary>
	/// While the board is shown, Close only animates back to the main view. Otherwise the window is
	/// reported to menuMng and hidden, and reopening needs Init again.
	/// </summary>
	public void Close()
	{
		AudioManager.Instance.Play((int)AudioManager._soundEffect.BUTTONCLICK_16);

        if (isBBS)
        {
            CloseBBS();
        }
        else
        {
            menuMng.ClosePopupWorldCheck(gameObject);
			this.gameObject.SetActive(false);
        }
		
	}
	
	#endregion

	#region Other functions

	#endregion

	#region Other events

	#endregion
}
