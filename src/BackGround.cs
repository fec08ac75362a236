/*
 * Keeps one object alive across scene loads to handle app-wide input, popups, loading display and
 * network coroutines. The Escape key and app pause both route through CallESC, which picks an
 * action from SceneManager's current scene name. The general popup and the exit popup invoke
 * handler methods on this object by name through popup_button. Request and bundle coroutines add a
 * name to DataBase's loading list before waiting and remove it afterwards. While isLoad is set,
 * Update shows the first name in that list beside a spinning indicator, and every frame it
 * advances DataBase.serverTime by RealTime.deltaTime.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections;
using System.Diagnostics;
using IgaworksUnityAOS;

public class BackGround : MonoBehaviour {
	/// <summary>
	/// Cached by the Instance getter only; Awake never assigns it, so the first access searches the
	/// scene.
	/// </summary>
	static BackGround	instance	= null;
	// 객체가 생성되자마자 바로 호출됩니다.
	void Awake() {
		isNoExit = false;
		// Surviving scene loads keeps the loading panel and popups available after scene changes,
		// and the screen is kept from sleeping for the whole run.
		DontDestroyOnLoad(gameObject);
		Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;
	}

	public bool	isError;

	public GameObject	loadingpanel;
	public GameObject	loadingback;
	public UISprite		loadimg_sol;
	public UILabel		loadlabel;
	public Transform	load_outtrans;
	
	public GameObject	popup_exit;
	public UITexture	texture_exit;
	string				exit_downloadurl;

	/// <summary>
	/// When set, the next back press that would open the exit popup or the menu popup only clears
	/// this flag.
	/// </summary>
	public bool isNoExit;

	public bool isLoad;

	public GameObject PopupWindow;
	public UILabel Popup_info;
	public UIButtonMessage popup_button;

	public MenuManager menuMng;

	public static BackGround Instance {
		get {
			if( instance == null ) {
				// Returns null if no BackGround is in the scene yet, and the search repeats on
				// each access until one is found.
				instance = (BackGround)FindObjectOfType( typeof(BackGround) );
			}
			return instance;
		}
	}
	
	// Use this for initialization
	void Start(){
		DataBase.Instance.GetCafeLink();
	}

	void ClickExitDownload() {
		// The stored cafe link is escaped, so it is unescaped before opening.
		string url = WWW.UnEscapeURL(DataBase.Instance.cafeurl);
		Application.OpenURL(url : url);
	}

	public void DestroyInit() {
	}
	
	
	public void mOnBtnClickListener(bool finish) {
		if(finish) {
			// Killing the process ends it immediately, without Unity's normal quit sequence.
			Process.GetCurrentProcess().Kill();
		}
	}

	void OnDestroy() {
	}

	public void SetError() {
		isError = true;
	}

	public void ExitBtn() {
		// A pending isNoExit swallows exactly one exit request and leaves the popup closed.
		if(isNoExit) {
			isNoExit = false;
		}else {
			popup_exit.SetActive(true);
		}
	}

	void OnApplicationPause(bool pause)
	{
		// Going to the background in any scene except these four counts as a back press. On resume
		// CallESC gets false: it closes an open exit popup or, in Game, calls ClickPause again;
		// other scenes do nothing.
		if(SceneManager.Instance.nowScene != "Dummy" && SceneManager.Instance.nowScene != "Title" && SceneManager.Instance.nowScene != "Loading" && SceneManager.Instance.nowScene != "MainStory") {
			CallESC(pause);
		}

		// The plugin session ends on pause and restarts on return, with LiveOps resumed.
		if(pause == true)
		{
			IgaworksUnityPluginAOS.Common.endSession();
		}
		else
		{
			IgaworksUnityPluginAOS.Common.startSession();
			IgaworksUnityPluginAOS.LiveOps.resume();
		}
	}

	/// <summary>
	/// Order matters: an active continue-life prompt blocks everything, then an open exit popup is
	/// simply closed, and only then is the scene-specific action taken.
	/// </summary>
	void CallESC(bool pause) {
		if(CommonValue.Instance.GetContinueLife()) {
			return;
		}

		if(popup_exit.activeSelf) {
			popup_exit.SetActive(false);
			return;
		}

		// In Game, ClickPause runs whether or not pause is true.
		if(SceneManager.Instance.nowScene == "Game") {
			GameManager.Instance.ClickPause();
		}else if(SceneManager.Instance.nowScene != "Loading"){
			if(pause) {
				if(SceneManager.Instance.nowScene == "Menu") {
					if(menuMng != null) {
						// While the tutorial panel is open, Menu falls back to the exit popup
						// instead of the menu's own popup.
						if(menuMng.panel_tuto.activeSelf == true) {
							ExitBtn();
							return;
						}
						if(isNoExit) {
							isNoExit = false;
						}else {
							menuMng.PushPopupEsc();
						}
					}
				}else if(SceneManager.Instance.nowScene != "PigRacing") {
					// Outside FriendMap and WorldBattle the game clock is stopped before the exit
					// popup shows; PigRacing gets no action at all.
					if(SceneManager.Instance.nowScene != "FriendMap" && SceneManager.Instance.nowScene != "WorldBattle") {
						Time.timeScale = 0;
						SceneManager.Instance.appPause = 0;
					}
					ExitBtn();
				}
			}
		}
	}

	/// <summary>
	/// Index 2 shows a fixed message. Otherwise code gets _ERROR for index 0 or _NOCONNECT for any
	/// other index, e.g. "E01" with index 1 gives text 208 + "E01_NOCONNECT" + text 209. In every
	/// case the connection closes and Title loads at once, not when the popup is dismissed.
	/// </summary>
	public void OpenErrorPopup(string code, int index) {
		if(index == 2) {
			OpenPopup(Language.Instance.GetText(889));
		}else {
			OpenPopup(Language.Instance.GetText(208) + code + (index == 0 ? "_ERROR" : "_NOCONNECT") + " \n\n" + Language.Instance.GetText(209));
		}
		SaveLoadManager.Instance.client.ConnectExit();
		SceneManager.Instance.LoadScene("Title");
	}

	/// <summary>
	/// func picks the method the popup button calls on this object: empty closes the popup, "exit"
	/// also sets isError and returns to Title, "GoMarket" opens the store page, and "appexit" kills
	/// the process. Any other value keeps the button's previous target.
	/// </summary>
	public void OpenPopup(string _info, string func = "") {
		PopupWindow.SetActive(true);
		Popup_info.text = _info;
		Popup_info.MakePixelPerfect();
		if(func == string.Empty) {
			popup_button.target = gameObject;
			popup_button.functionName = "PopupClose";
		}else if(func == "exit") {
			SetError();
			popup_button.target = gameObject;
			popup_button.functionName = "GoTitle";
		}else if(func == "GoMarket") {
			popup_button.target = gameObject;
			popup_button.functionName = "GoMarket";
		}else if(func == "appexit") {
			popup_button.target = gameObject;
			popup_button.functionName = "AppExit";
		}
	}

	void AppExit() {
		Process.GetCurrentProcess().Kill();
	}

	void GoMarket() {
		// Only the Google and Apple platforms open a store page; any other platform value does
		// nothing.
		if (DataBase.Instance.selectPlatform == TYPE_PLATFORM.GOOGLE) {
			Application.OpenURL("market://details?id=com.evnorextw.tundradevilking");
		}else if(DataBase.Instance.selectPlatform == TYPE_PLATFORM.APPLE) {
			Application.OpenURL("itms-apps://itunes.apple.com/app/id1457175900");
		}
	}

	void GoTitle() {
		// Closes both popups and the server connection before Title reloads.
		PopupClose();
		popup_exit.SetActive(false);
		SaveLoadManager.Instance.client.ConnectExit();
		SceneManager.Instance.LoadScene("Title");
	}

	void PopupClose() {
		PopupWindow.SetActive(false);
	}

	void ExitYes() {
		Process.GetCurrentProcess().Kill();
	}

	void ExitClose() {
		popup_exit.SetActive(false);
	}

	void Update() {
		// Escape is handled like a pause-time back press in every scene but Dummy.
		if(SceneManager.Instance.nowScene != "Dummy" && Input.GetKeyDown(KeyCode.Escape)) {
			CallESC(true);
		}

		// Keeps serverTime ticking locally between server syncs.
		DataBase.Instance.serverTime = DataBase.Instance.serverTime.AddSeconds(RealTime.deltaTime);

		if(isLoad) {
			loadtime += RealTime.deltaTime;
			// Steps the shield sprite every 0.1 s through frames 0 to 15, so one cycle takes about
			// 1.6 s. Any time past 0.1 is dropped when loadtime resets to 0.
			if(loadtime >= 0.1f) {
				loadtime = 0;
				shieldnum ++ ;
				if(shieldnum > 15) {
					shieldnum = 0;
				}
				
				loadimg_sol.spriteName = "search_loading_shield_" + shieldnum;
			}
			if(DataBase.Instance.loadingList.Count > 0) {
				loadlabel.text = DataBase.Instance.loadingList[0];
			}else {
				loadlabel.text = string.Empty;
			}
			pos = load_outtrans.localEulerAngles;
			// Turns the outer ring by 200 degrees per second of real time.
			pos.z -= 200f * RealTime.deltaTime;
			load_outtrans.localEulerAngles = pos;
		}
	}
	/// <summary>
	/// Animation state used only by Update: time toward the next shield frame, the current frame
	/// index and a scratch rotation vector.
	/// </summary>
	float	loadtime;
	int		shieldnum;
	Vector3			pos;

	/// <summary>
	/// li shows or hides the panel and starts or stops the Update animation. backcol sets the
	/// backdrop on its own and defaults to true, even when hiding.
	/// </summary>
	public void SetLoad(bool li, bool backcol = true) {
		loadingpanel.SetActive(li);
		loadingback.SetActive(backcol);
        
		isLoad = li;
	}

	public void StartVibrate() {
		// Vibrates only when the saved "viberate" option equals 1.
		if(SaveLoadManager.Instance.GetOption("viberate") == 1)
			Handheld.Vibrate();
	}

	public IEnumerator StartWWWBefore(WWW www, string name, bool backcol = true) {
		DataBase.Instance.AddLoadingList(name, backcol);
		yield return www;
		DataBase.Instance.DeleteLoadingList(name);
	}

	/// <summary>
	/// Posts to CommonValue's ip plus url. With no form given, a form holding one field with an
	/// empty name and empty value is sent instead.
	/// </summary>
	public IEnumerator StartWWW(WWWForm form, string url, string name, ServerCallback sv, bool backcol = true) {
		DataBase.Instance.AddLoadingList(name, backcol);
		UnityWebRequest	www;

		if(form == null) {
			WWWForm _form = new WWWForm();
			_form.AddField(string.Empty, string.Empty);
			www = UnityWebRequest.Post(CommonValue.Instance.ip + url, _form);
		}else {
			www = UnityWebRequest.Post(CommonValue.Instance.ip + url, form);
		}

		yield return www.Send();

		DataBase.Instance.DeleteLoadingList(name);

		if(sv != null) {
			// sv gets true when error is set, plus the response text. It runs after the loading
			// name is removed and is skipped when sv is null.
			sv((www.error == null ? false : true), www.downloadHandler.text);
		}
	}
	
	/// <summary>
	/// Same flow as StartWWW, but url is used whole, with no ip prefix.
	/// </summary>
	public IEnumerator StartWWWURL(WWWForm form, string url, string name, ServerCallback sv, bool backcol = true) {
		DataBase.Instance.AddLoadingList(name, backcol);
		UnityWebRequest	www;

		if(form == null) {
			WWWForm _form = new WWWForm();
			_form.AddField(string.Empty, string.Empty);
			www = UnityWebRequest.Post(url, _form);
		}else {
			www = UnityWebRequest.Post(url, form);
		}

		yield return www.Send();

		DataBase.Instance.DeleteLoadingList(name);

		if(sv != null) {
			sv((www.error == null ? false : true), www.downloadHandler.text);
		}
	}

	IEnumerator GetServerTime() {
		DataBase.Instance.AddLoadingList("GetServerTime", true);
		WWW www = new WWW(CommonValue.Instance.ip + "USER/getServerTime.php");
		yield return www;
		DataBase.Instance.DeleteLoadingList("GetServerTime");
		if(www.error == null) {
			// DateTime.Parse throws if the reply is not a date, which ends this coroutine.
			DataBase.Instance.serverTime = DateTime.Parse(www.text);
		}else {
			// Exit mode makes the popup's button send the player back to Title.
			BackGround.Instance.OpenPopup(Language.Instance.GetText(716) + "E003 (2) \n\n" + Language.Instance.GetText(153), "exit");
		}
	}

	/// <summary>
	/// iserror is true when the request reported an error; wwwtext is the response body in either
	/// case.
	/// </summary>
	public delegate void ServerCallback(bool iserror, string wwwtext);

	/// <summary>
	/// Any pending local push with the same pushid is cancelled first and re-registered only when
	/// the "push" option is 1. iOS receives an absolute time string (serverTime plus viewtime
	/// seconds), while Android receives viewtime directly. Other platforms do nothing.
	/// </summary>
	public void SetClientPush(int pushid, long viewtime, string viewtext) {
		switch(Application.platform) {
		case RuntimePlatform.IPhonePlayer:
			LiveOpsPluginIOS.LiveOpsCancelLocalPush(pushid);
			if(SaveLoadManager.Instance.GetOption("push") == 1)
				LiveOpsPluginIOS.LiveOpsRegisterLocalPushNotification(pushid, DataBase.Instance.serverTime.AddSeconds(viewtime).ToString(), viewtext, "GO", null, 0, null);
			break;
		case RuntimePlatform.Android:
				IgaworksUnityPluginAOS.LiveOps.cancelClientPushEvent(pushid);
				if(SaveLoadManager.Instance.GetOption("push") == 1)
					IgaworksUnityPluginAOS.LiveOps.setNormalClientPushEvent(viewtime, viewtext, pushid, false);
			break;
		}
	}

	public IEnumerator LoadSound(string type) {
		string filename = string.Empty;
		// Any other type leaves filename empty.
		switch(type) {
		case "bgm":	filename = "sound_bgm";	break;
		case "effect":	filename = "sound_effect";	break;
		case "voice": filename = "sound_voice"; break;
		case "all": filename = "sound_all"; break;
		}

		// The version from assetVersionList lets Unity's cache serve a matching bundle. A failed
		// request leaves the audio lists unchanged.
		UnityWebRequest request = UnityWebRequest.GetAssetBundle(CommonValue.Instance.downloadip + filename + ".unity3d", (uint)DataBase.Instance.assetVersionList[filename], 0);
		yield return request.Send();

		if(request.error == null) {
			AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(request);
			CreateSoundBundle(type, bundle);
			// Unload(false) frees the bundle but keeps the instantiated objects and the assets
			// they use.
			bundle.Unload(false);
		}
	}

	/// <summary>
	/// For bgm, effect and voice, the prefab is parented under AudioManager and its AudioList is
	/// assigned. For all, only the SoundManager prefab is instantiated, without a parent.
	/// </summary>
	void CreateSoundBundle(string type, AssetBundle bundle) {
		GameObject tmp;
		switch(type) {
		case "bgm":
			tmp = Instantiate(bundle.LoadAsset("ClipList_BGM", typeof(GameObject)) as GameObject);
			tmp.transform.parent = AudioManager.Instance.transform;
			AudioManager.Instance.bgmlist = tmp.GetComponent<AudioList>();
			break;
		case "effect":
			tmp = Instantiate(bundle.LoadAsset("ClipList_EFFECTS", typeof(GameObject)) as GameObject);
			tmp.transform.parent = AudioManager.Instance.transform;
			AudioManager.Instance.effectlist = tmp.GetComponent<AudioList>();
			break;
		case "voice":
			tmp = Instantiate(bundle.LoadAsset("ClipList_VOICE", typeof(GameObject)) as GameObject);
			tmp.transform.parent = AudioManager.Instance.transform;
			AudioManager.Instance.voicelist = tmp.GetComponent<AudioList>();
			break;
		case "all":
			Instantiate(bundle.LoadAsset("SoundManager", typeof(GameObject)) as GameObject);
			break;
		}
	}

	public IEnumerator LoadTexts(string name) {
		while(!Caching.ready) yield return null;
		// Loads by name and version once the cache is ready. Only text_stage and text_mainstory
		// are kept in DataBase; other names load but are not stored.
		using (WWW www = WWW.LoadFromCacheOrDownload(CommonValue.Instance.downloadip + name + ".unity3d", DataBase.Instance.assetVersionList[name])) {
			yield return www;
			if(www.error == null) {
				if(name == "text_stage") {
					DataBase.Instance.bundle_stage = www.assetBundle;
				}
				if(name == "text_mainstory") {
					DataBase.Instance.bundle_mainstory = www.assetBundle;
				}
			}
		}
	}
}
