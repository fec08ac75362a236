/*
 * Runs the scene shown while visiting a friend's map. Start loads the sprite and UI atlases, fills
 * the header with the friend's character, level, nickname and remaining pumasi count, and
 * registers this manager with SaveLoadManager. It then starts a 60-second light loop and the
 * WaitList coroutine. OpenBuildInfo selects a building, and SetSelectBuildingNull or BuildInfo_X
 * drops it; all three share selectBuilding, openbuild and the worldDrag flag. WaitList keeps
 * buildUpgradeList in step with SaveLoadManager's upgrade list and asks the NPC manager to
 * reassign workers when an entry drops out. The three OpenPopupWindow overloads share one popup
 * and differ in whether a confirm button and a price row appear.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class FriendMapManager : MonoBehaviour
{
	public UISprite charImg;
	public UILabel label_charlevel;
	public UILabel label_nick;
	public UILabel label_pumasi;

	public FriendWorldDragCamera dragMng;
	public ShakeCamera worldShake;

	public GameObject popup_window;
	public tk2dSprite sprite_putimg;

	public UILabel label_buildview;
	public GameObject allPanelBack;
	public GameObject panel_tuto;
	public GameObject panel_friend;
	public GameObject panel_all;
	public UIButtonMessage btn_all_close;
	[HideInInspector]
	public Friend	mng_friend;
	public UILabel label_big_title;

	public GameObject popup_window_btn_blue;
	public GameObject popup_window_money;
	public UILabel popup_windows_blue_label;
	public UISprite popup_window_icon;
	public UILabel popup_window_label;
	public UILabel label_window;
	public UILabel popup_window_title;

	public GameObject worldCol;
	public GameObject backCol;
	public Camera uicamera;
	public tk2dCamera worldcamera;
	public FriendWorldMap worldmap;
	public FriendBuildManager buildMng;
	public bool isDrag;
	public LightEffect lightEffect;
	/// <summary>
	/// Buildings with an upgrade in progress, keyed like SaveLoadManager.FriendBuildingUpgradeList.
	/// WaitList ticks each entry and prunes the list every 0.1 seconds.
	/// </summary>
	public Dictionary<string, FriendBuilding> buildUpgradeList = new Dictionary<string, FriendBuilding>();
	/// <summary>
	/// Scratch list that WaitList reuses to collect finished keys. Removing from buildUpgradeList
	/// while enumerating it would throw, so keys are gathered here first.
	/// </summary>
	public List<string> deleteUpgradeList = new List<string>();
	public FriendNPCManager npcMng;
	private tk2dSpriteCollectionData atlas_worldchar;
	private tk2dSpriteCollectionData atlas_worldobj;
	private tk2dSpriteCollectionData atlas_worldbuildingani;
	private tk2dSpriteCollectionData atlas_gameobj;

	private UIAtlas atlas_bigicon;
	private UIAtlas atlas_main;
	private UIAtlas atlas_func1;
	private UIAtlas atlas_func2;
	private UIAtlas atlas_alert;

	private string[] arr;
	private string str;
	private GameObject tempObj;
	float disOld;
	float disNow;
	float orthographicSize;
	[HideInInspector]
	public bool worldDrag;
	public GameObject effect_levelup;

	private bool openbuild;
	private Vector3 viewLabelPos;
	[HideInInspector]
	public FriendBuilding selectBuilding;
	public GameObject buildInfo;
	public GameObject dontouch_buildinfo;
	public UIButtonMessage[] buildInfoIcon;
	public UISprite[] buildInfoSprite;
	public UISprite[] buildInfoEffect;
	private Ray ray;
	private int hour;
	private int min;
	private int sec;
	private float totalSecf;
	private int temp1;
	private int temp2;

	void Awake()
	{
		// Awake runs before Start, so uicamera is already found by name when BuildInfo_X casts
		// rays from it.
		SaveLoadManager.Instance.client.DepthInit("FriendMap");
		uicamera = GameObject.Find("UICamera").GetComponent<Camera>();
	}

	void Start()
	{
		// These four tk2d collections are the ones GetCollections hands out, except atlas_gameobj,
		// which stays private.
		DataBase.Instance.Set2DTexture(out atlas_worldchar, "Atlas/UIAtlas/WorldCharacter", "texture_worldcharacter_tex", true, true);
		DataBase.Instance.Set2DTexture(out atlas_worldobj, "Atlas/UIAtlas/WorldObject", "texture_worldobject", false, true);
		DataBase.Instance.Set2DTexture(out atlas_worldbuildingani, "Atlas/WorldBuildingAni", "texture_worldbuildingani_tex", true, true);
		DataBase.Instance.Set2DTexture(out atlas_gameobj, "Atlas/GameObj", "texture_gameobj", false, false);

		UIAtlas atlas;
		// All three of these loads write into the same local variable, so this class keeps no
		// reference to these atlases.
		DataBase.Instance.SetUITexture(out atlas, "Atlas/GAME", "texture_game", false);
		DataBase.Instance.SetUITexture(out atlas, "Atlas/UIAtlas/UI_POPUP", "texture_uipopup", false);
		DataBase.Instance.SetUITexture(out atlas, "Atlas/UIAtlas/UI_ILLER", "texture_uiiller", false);
		DataBase.Instance.SetUITexture(out atlas_main, "Atlas/UIAtlas/UI_MAIN", "texture_uimain", false);
		DataBase.Instance.SetUITexture(out atlas_func1, "Atlas/UIAtlas/UI_FUNCTION1", "texture_uifunction1", false);
		DataBase.Instance.SetUITexture(out atlas_func2, "Atlas/UIAtlas/UI_FUNCTION2", "texture_uifunction2", false);
		DataBase.Instance.SetUITexture(out atlas_bigicon, "Atlas/UIAtlas/UI_BIGICON", "texture_uibigicon", false);
		// The folder name uses the upper-cased language name, while the texture name uses it as
		// returned.
		DataBase.Instance.SetUITexture(out atlas_alert, "Atlas/UIAtlas/UI_ALERT_" + DataBase.Instance.GetXMLStringLanguageName().ToUpper(), "texture_uialert_" + DataBase.Instance.GetXMLStringLanguageName(), false);

		label_charlevel.text = Language.Instance.GetText(43) + " " + CommonValue.Instance.game_friendlevel.ToString();
		panel_all.transform.localPosition = Vector3.zero;
		panel_all.SetActive(false);
		RefreshPumasiCount();

		charImg.spriteName = "charicon_" + CommonValue.Instance.game_friendchar;
		label_nick.text = CommonValue.Instance.game_friendnick;
		label_nick.MakePixelPerfect();


		// Stores the world camera's starting zoom factor.
		orthographicSize = worldcamera.ZoomFactor;

		buildInfo.SetActive(false);
		dontouch_buildinfo.SetActive(false);

		isDrag = true;

		backCol.SetActive(false);
		worldCol.gameObject.SetActive(false);

		AudioManager.Instance.Play((int)AudioManager._soundEffect.EFFECT, true, "bgm");
		SaveLoadManager.Instance.friendMng = this;

		// LightEffect schedules itself again each time it runs, so this first call starts a pulse
		// that repeats every 60 seconds.
		Invoke("LightEffect", 60);

		// Started by name. OnDisable's StopAllCoroutines ends it.
		StartCoroutine("WaitList");

		// Tutorial 16 runs only on the id_haetnim friend's map, and only if the saved
		// tutorialtrigger string lacks "|16|". The bars on both sides keep an entry like "|160|"
		// from matching.
		if (CommonValue.Instance.game_friendid == CommonValue.Instance.id_haetnim && !SaveLoadManager.Instance.GetSaveData("tutorialtrigger").Contains("|16|"))
		{
			panel_tuto.SetActive(true);
			panel_tuto.GetComponent<TutorialManager>().SelectTutorial("16");
		}
		else
		{
			panel_tuto.SetActive(false);
		}
	}

	public void SetBigTitle(string t)
	{
		if (label_big_title == null)
		{
			// The title label is looked up once, as the label_title child of panel_all, and then
			// cached.
			label_big_title = panel_all.transform.Find("label_title").GetComponent<UILabel>();
		}
		label_big_title.text = t;
	}	

    private void OpenFriendUI()
    {
        OpenFriend();
    }

    private void OpenFriend()
    {
		// Opening is blocked while a tutorial is running.
		if (CommonValue.Instance.isTutoring == true) return;

		AudioManager.Instance.Play((int)AudioManager._soundEffect.UI_OPEN);
		// Tries to drop the current building selection first. BuildInfo_X keeps the selection if
		// the pointer is over a UI or DontTouch collider.
		BuildInfo_X();

		panel_all.SetActive(true);
		// The FRIEND prefab is instantiated and StartInit is called only on first open. Later
		// opens reuse the panel and only call Init.
		if (panel_friend == null)
		{
			GameObject obj = Instantiate(Resources.Load("UI_MENU/FRIEND") as GameObject) as GameObject;
			obj.transform.parent = allPanelBack.transform;
			obj.transform.localScale = Vector3.one;
			panel_friend = obj;
			mng_friend = panel_friend.GetComponent<Friend>();
			mng_friend.StartInit(null, this);
		}
		btn_all_close.target = panel_friend;
		SetBigTitle(Language.Instance.GetText(307));
		panel_friend.SetActive(true);
		mng_friend.Init();
    }

	/// <summary>
	/// Unknown names return null. atlas_main is not reachable through here.
	/// </summary>
	public UIAtlas GetAtlas(string _name)
	{
		switch (_name)
		{
			case "bigicon":
				return atlas_bigicon;
			case "alert":
				return atlas_alert;
			case "func1":
				return atlas_func1;
			case "func2":
				return atlas_func2;
			default:
				return null;
		}
	}

	public void RefreshPumasiCount()
	{
		// Shows remaining over maximum. For example, max 5 with 2 used displays "3 / 5".
		label_pumasi.text = (CommonValue.Instance.friendMaxPumasi - CommonValue.Instance.friendPumasiCount).ToString() + " / " + CommonValue.Instance.friendMaxPumasi;
		label_pumasi.MakePixelPerfect();
	}

    private void ReturnMyHome()
    {
		// Resets the friend's character, level, animal counts and pumasi maximum before returning
		// to the Menu scene.
		CommonValue.Instance.game_friendchar = string.Empty;
		CommonValue.Instance.game_friendlevel = 0;
		CommonValue.Instance.friend_squirrel = 0;
		CommonValue.Instance.friend_pig = 0;
		CommonValue.Instance.friendMaxPumasi = 0;
        SceneManager.Instance.LoadScene("Menu");
    }

	/// <summary>
	/// Unknown names return null, and so does "gameobj".
	/// </summary>
	public tk2dSpriteCollectionData GetCollections(string _name)
	{
		switch (_name)
		{
			case "worldchar":
				return atlas_worldchar;
			case "worldobj":
				return atlas_worldobj;
			case "worldbuildingani":
				return atlas_worldbuildingani;
			default:
				return null;
		}
	}

	public void StartPumasi(string item)
	{
		effect_levelup.SetActive(true);
		// The item is split at '_' into a name and an integer. For example, "name_3" passes "name"
		// and 3. A string with no '_' throws IndexOutOfRangeException, and a non-numeric second
		// part throws FormatException.
		effect_levelup.GetComponent<Lvup_popup>().pumasiInit(this, item.Split('_')[0], int.Parse(item.Split('_')[1]));
	}



	void OnDisable()
	{
		// Stops WaitList along with any other coroutine this component started.
		StopAllCoroutines();
	}	

	public void OpenPopupWindow(string text)
	{
		popup_window.SetActive(true);
		worldCol.SetActive(true);
		label_window.text = text;
		label_window.MakePixelPerfect();
		// Text-only variant. The message sits at y -327, and the confirm button and price row are
		// hidden.
		label_window.transform.localPosition = new Vector3(640f, -327f, 0);
		popup_window_title.text = Language.Instance.GetText(654);
		popup_window_money.SetActive(false);
		popup_window_btn_blue.SetActive(false);
	}

	public void OpenPopupWindow(string text, GameObject _obj, string _func)
	{
		popup_window.SetActive(true);
		worldCol.SetActive(true);
		popup_window_title.text = Language.Instance.GetText(654);
		label_window.text = text;
		label_window.MakePixelPerfect();
		label_window.transform.localPosition = new Vector3(640f, -327f, 0);
		popup_window_btn_blue.SetActive(true);
		// The blue button sends _func to _obj through UIButtonMessage.
		popup_window_btn_blue.GetComponent<UIButtonMessage>().target = _obj;
		popup_window_btn_blue.GetComponent<UIButtonMessage>().functionName = _func;
		popup_windows_blue_label.text = Language.Instance.GetText(653);
		popup_window_money.SetActive(false);
	}

	public void OpenPopupWindow(string text, GameObject _obj, string _func, string cashname, int money)
	{
		popup_window.SetActive(true);
		worldCol.SetActive(true);
		popup_window_title.text = Language.Instance.GetText(654);
		label_window.text = text;
		label_window.MakePixelPerfect();
		// The message is raised to y -300 to make room for the price row, whose icon sprite is
		// "icon_" + cashname.
		label_window.transform.localPosition = new Vector3(640f, -300f, 0);
		popup_window_btn_blue.SetActive(true);
		popup_window_btn_blue.GetComponent<UIButtonMessage>().target = _obj;
		popup_window_btn_blue.GetComponent<UIButtonMessage>().functionName = _func;
		popup_windows_blue_label.text = Language.Instance.GetText(653);
		popup_window_money.SetActive(true);
		popup_window_icon.spriteName = "icon_" + cashname;
		popup_window_label.text = money.ToString();
		popup_window_label.MakePixelPerfect();
	}

	void LightEffect()
	{
		lightEffect.LightUP();
		Invoke("LightEffect", 60);
	}

	/// <summary>
	/// Returns false after switching the selection to a new building, and true when _select is
	/// already selected. The previous building gets Up(true). This method does not itself show the
	/// buildInfo panel.
	/// </summary>
	public bool OpenBuildInfo(FriendBuilding _select)
	{
		worldDrag = false;
		backCol.SetActive(true);
		if(selectBuilding != _select)
		{
			if (selectBuilding)
			{
				selectBuilding.Up(true);
			}
			selectBuilding = _select;

			viewLabelPos = selectBuilding.GetViewLabelPos();
			label_buildview.text = "" + DataBase.Instance.GetText("buildInfo_title", _select.GetBuildName()) + " (" + Language.Instance.GetText(43) + " " + _select.GetLevel() + ") " + Language.Instance.GetText(581);
			label_buildview.MakePixelPerfect();
			openbuild = true;
            return false;
		}
		return true;
	}

	/// <summary>
	/// Unlike BuildInfo_X, this calls Up(false) on the building being deselected.
	/// </summary>
	public void SetSelectBuildingNull(bool colend = true)
	{
		if (worldDrag)	//Drag라면나가
		{
			worldDrag = false;
			return;
		}
		if (selectBuilding)
		{
			selectBuilding.Up(false);
			openbuild = false;
		}
		selectBuilding = null; 
		buildInfo.SetActive(false);
		dontouch_buildinfo.SetActive(false);
		backCol.SetActive(false);
	}

	public void SetBuildInfo(string _funcName)
	{
		// Only the middle slot is used, as a play icon that calls SendHelpFriend. The other two
		// icons and effects are hidden.
		buildInfoSprite[1].enabled = true;
		buildInfoSprite[1].transform.localPosition = new Vector3(640,-664f,0);
		buildInfoEffect[0].enabled = false;
		buildInfoEffect[1].enabled = true;
		buildInfoEffect[2].enabled = false;
		
		buildInfoIcon[0].gameObject.SetActive(false);
		buildInfoIcon[1].gameObject.SetActive(true);
		buildInfoIcon[2].gameObject.SetActive(false);

		buildInfoIcon[1].functionName = "SendHelpFriend";
		buildInfoSprite[1].spriteName = "icon_play";
	}

	void SendHelpFriend()
	{
		// Decoration buildings are refused with message 891. A building missing from buildinfoList
		// is not refused, and the help request is sent with AddPumasi as its callback.
		if (selectBuilding && DataBase.Instance.buildinfoList.ContainsKey(selectBuilding.GetBuildName()))
		{
			if (DataBase.Instance.buildinfoList[selectBuilding.GetBuildName()].type == "deco")
			{
				OpenPopupWindow(Language.Instance.GetText(891));
				return;
			}
		}
		SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.SendHelpFriend(selectBuilding.GetIndex(), selectBuilding.AddPumasi));
	}

	public void BuildInfo_X()
	{
		// Multi-touch, such as a pinch, never clears the selection.
		if (Input.touchCount > 1)
			return;

		if (worldDrag)	//Drag라면나가
		{
			worldDrag = false;
			return;
		}
		
		// Casts through every collider under the pointer. A hit tagged UI or DontTouch means the
		// tap landed on the interface, so the selection is kept.
		ray = uicamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit[] hits = Physics.RaycastAll(ray);

		for(int i = 0 ; i< hits.Length; i++)
		{
			if(hits[i].collider.CompareTag("UI") || hits[i].collider.CompareTag("DontTouch"))
			{
				return;
			}
		}
		if (selectBuilding)
		{
			selectBuilding.Up(true);
			openbuild = false;
		}
		selectBuilding = null;
		buildInfo.SetActive(false);
		dontouch_buildinfo.SetActive(false);
		backCol.SetActive(false);
	}

	public bool EqualSelectBuilding(FriendBuilding b)
	{
		if(selectBuilding == b)
		{
			return true;
		}
		return false;
	}

	public void OpenNowUpgrade()
	{
		AudioManager.Instance.Play((int)AudioManager._soundEffect.UI_OPEN);
	}

    void PopupViewClose()
    {
        AudioManager.Instance.Play((int)AudioManager._soundEffect.UI_CLOSE);
    }

	/// <summary>
	/// Hides g's parent but leaves worldCol active, unlike ParentClose.
	/// </summary>
	void RealParentClose(GameObject g)
	{
		AudioManager.Instance.Play((int)AudioManager._soundEffect.UI_CLOSE);
		g.transform.parent.gameObject.SetActive(false);
	}

	public void ClosePopupWindow()
	{
		AudioManager.Instance.Play((int)AudioManager._soundEffect.UI_CLOSE);
		popup_window.SetActive(false);
	}

	public void CloseBigPanel(GameObject g)
	{
		AudioManager.Instance.Play((int)AudioManager._soundEffect.UI_CLOSE);
		// ClosePopupWindow plays its own close sound in addition to the one above.
		ClosePopupWindow();
		panel_all.SetActive(false);

		panel_friend.SetActive(false);
		worldCol.SetActive(false);
	}

	void ParentClose(GameObject g)
	{
		AudioManager.Instance.Play((int)AudioManager._soundEffect.UI_CLOSE);
		worldCol.SetActive(false);
		g.transform.parent.gameObject.SetActive(false);
	}

	/// <summary>
	/// Each pass has three steps: collect keys that SaveLoadManager no longer lists, remove them,
	/// then refresh the countdown on the rest.
	/// </summary>
	IEnumerator WaitList()
	{
		while (true)
		{
			deleteUpgradeList.Clear();
			foreach (KeyValuePair<string, FriendBuilding> kvp in buildUpgradeList)
			{
				if (!SaveLoadManager.Instance.FriendBuildingUpgradeList.ContainsKey(kvp.Key))
				{
					deleteUpgradeList.Add(kvp.Key);
				}
			}
			foreach (string key in deleteUpgradeList)
			{
				buildUpgradeList.Remove(key);
				// Runs BuildCheck once per finished upgrade, so freed workers can move to other
				// upgrades.
				npcMng.BuildCheck();
			}
			foreach (KeyValuePair<string, FriendBuilding> kvp in buildUpgradeList)
			{
				kvp.Value.SetUpgradeTime();
			}
			// Ticks every 0.1 seconds until the coroutine is stopped.
			yield return new WaitForSeconds(0.1f);
		}
	}

	void OnApplicationFocus(bool focusStatus)
	{
		if (focusStatus)
		{
			// Regaining focus restarts the GetServerTime coroutine on BackGround.
			BackGround.Instance.StartCoroutine("GetServerTime");
		}
	}
}
