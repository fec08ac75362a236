/*
 * Runs the startup loading scene. For Korean or Taiwanese players it first shows a two-checkbox
 * agreement panel, once per device. It then fetches a remote version list, and the row for this
 * build either starts the asset check, opens a market popup or shows a notice. The asset check
 * queues every bundle not already cached and, after the player confirms the size popup, downloads
 * them in order while a walking sprite crosses the screen. Download progress is written to
 * harkmoveper, which HarkMove reads to set the walking speed. Once allroad is set and the sprite
 * reaches the right edge, sounds and texts load and the Title scene opens.
 */
using UnityEngine;
using IgaworksUnityAOS;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.IO;

public class DummyManager : MonoBehaviour
{
	//리소스 다운관련
	private float value;
	private float maxvalue;
	public GameObject popupObj;
	public UILabel popupLabel;
	public UIButtonMessage popupBtn;
	public UISprite guage;
	public UILabel guagelabel;
	public GameObject[] treeList;
	public UISprite harkImg;
	public UISprite[] soupImg;
	/// <summary>
	/// One bundle to fetch: url is the bundle name without its .unity3d extension, mount is its
	/// listed size, and version is the cache version given to LoadFromCacheOrDownload. The
	/// constructor takes size before version.
	/// </summary>
	public struct _tagDownload
	{
		public string url;
		public int version;
		public int mount;
		
		public _tagDownload (string _url, int _mount, int _ver)		//생성자
		{
			url = _url;
			mount = _mount;
			version = _ver;
		}
	}
	/// <summary>
	/// StartChcek fills this with only the uncached bundles, and RealStartDownload walks it in
	/// order, using each entry's index for progress.
	/// </summary>
	private List<_tagDownload> downloadList = new List<_tagDownload>();

	public AudioSource bgm;

	public GameObject panel_promiss;
	public GameObject icon_promisscheck1;
	public GameObject icon_promisscheck2;
	public UILabel label_promiss1;
	public UILabel label_promiss2;
	/// <summary>
	/// Each flag is flipped together with its check icon in PromissCheck; Click_Promiss goes on
	/// only when both are true.
	/// </summary>
	private bool promiss1;
	private bool promiss2;

	public UILabel label_platform;

	private float allmount;
	private float mymount;
	/// <summary>
	/// When true, StartChcek still reads the list but shows no popup and starts no walk, so the
	/// scene goes no further from there.
	/// </summary>
	private bool noNext;
	/// <summary>
	/// Lines of the asset list are skipped until one whose first field is "start"; every later line
	/// is read as name, size, version.
	/// </summary>
	private bool readstart;

	void Awake () 
	{
		switch(DataBase.Instance.selectPlatform)
		{
			case TYPE_PLATFORM.GOOGLE:
			{
				label_platform.text = "GOOGLE";
			}
			break;
			case TYPE_PLATFORM.ONESTORE:
			{
				label_platform.text = "ONESTORE";
			}
			break;
			case TYPE_PLATFORM.APPLE:
			{
				label_platform.text = "APPLE";
			}
			break;
			default:
			{
				label_platform.text = "";
			}
			break;
		}

		promiss1 = false;
		promiss2 = false;
				
		// The panel appears only while the stored "promiss" value is 0 and the country is Korea or
		// Taiwan; in every other case it is hidden and VersionCheck starts at the end of Awake.
		if(PlayerPrefs.GetInt("promiss",0)==0)
		{
			if(DataBase.Instance.selectCountry==TYPE_COUNTRY.KOREA || DataBase.Instance.selectCountry==TYPE_COUNTRY.TAIWAN)
			{
				panel_promiss.SetActive(true);
				TextAsset ta = Resources.Load("Stage/promiss_1") as TextAsset;
				label_promiss1.text = ta.text;
				label_promiss1.MakePixelPerfect();
				// The collider's center is half of the label's drawn z and y values and its size
				// is those values in full. For example, z = 400 and y = -900 give center
				// (200,-450,0) and size (400,-900,0).
				label_promiss1.GetComponent<BoxCollider>().center = new Vector3(label_promiss1.drawingDimensions.z / 2, label_promiss1.drawingDimensions.y / 2, 0);
				label_promiss1.GetComponent<BoxCollider>().size = new Vector3(label_promiss1.drawingDimensions.z, label_promiss1.drawingDimensions.y, 0);
				ta = Resources.Load("Stage/promiss_2") as TextAsset;
				label_promiss2.text = ta.text;
				label_promiss2.MakePixelPerfect();
				label_promiss2.GetComponent<BoxCollider>().center = new Vector3(label_promiss2.drawingDimensions.z / 2, label_promiss2.drawingDimensions.y / 2, 0);
				label_promiss2.GetComponent<BoxCollider>().size = new Vector3(label_promiss2.drawingDimensions.z, label_promiss2.drawingDimensions.y, 0);

				// Both labels sit directly under a UIScrollView, which is reset after the text and
				// size change.
				label_promiss1.transform.parent.GetComponent<UIScrollView>().InvokeReset();
				label_promiss2.transform.parent.GetComponent<UIScrollView>().InvokeReset();

			}else
			{
				panel_promiss.SetActive(false);
			}
		}else
		{
			panel_promiss.SetActive(false);
		
		}	

		guage.fillAmount = 0;
		guagelabel.text = Language.Instance.GetText(262);
		AppsFlyer.setAppsFlyerKey ("YOUR_APPSFLYER_DEV_KEY");
		AppsFlyer.setAppID ("YOUR_APP_ID");
		AppsFlyer.init ("YOUR_APPSFLYER_DEV_KEY","AppsFlyerTrackerCallbacks");

		IgaworksUnityPluginAOS.InitPlugin ();
		IgaworksUnityPluginAOS.Common.startApplication ();

		BackGround.Instance.DestroyInit ();
		// The walker starts at x = -750, the left end of the 1500-wide track that HarkMove
		// measures progress on.
		harkImg.transform.localPosition=new Vector3 (-750,-160);

		// Time scale is forced to 1 here and in every Update, so the WaitForSeconds delays below
		// run at normal speed.
		Time.timeScale = 1;

		// While the panel is shown, the version check waits for Click_Promiss.
		if(panel_promiss.activeSelf==false)
		{
			StartCoroutine ("VersionCheck");
		}
	}

	/// <summary>
	/// With either box unchecked it shows a popup and keeps the panel. Otherwise it stores promiss
	/// = 1, so Awake skips the panel from then on, and starts the version check.
	/// </summary>
	void Click_Promiss()
	{
		if(promiss1==false || promiss2==false)
		{
			BackGround.Instance.OpenPopup(Language.Instance.GetText(902),"");
			return;
		}

		PlayerPrefs.SetInt("promiss",1);
		panel_promiss.SetActive(false);
		StartCoroutine ("VersionCheck");
	}

	/// <summary>
	/// The tapped button's name picks which flag and icon to flip; any other name is ignored.
	/// </summary>
	void PromissCheck(GameObject g)
	{
		if(g.name == "btn_promiss1")
		{
			if(promiss1)
			{
				icon_promisscheck1.SetActive(false);
				promiss1 = false;
			}else
			{
				icon_promisscheck1.SetActive(true);
				promiss1 = true;
			}
		}else if(g.name == "btn_promiss2")
		{
			if(promiss2)
			{
				icon_promisscheck2.SetActive(false);
				promiss2 = false;
			}else
			{
				icon_promisscheck2.SetActive(true);
				promiss2 = true;
			}
		}
	}

	/// <summary>
	/// Counts one finished bundle against maxvalue, the queue length, so 3 of 4 done gives a 0.75
	/// fill.
	/// </summary>
	void SetGuage()
	{
		value++;
		guage.fillAmount = value / maxvalue;
	}

	IEnumerator VersionCheck()
	{
		// Each line of version.txt is tab-separated as build and state, and only the row whose
		// first field is "1.2.8" is acted on.
		WWW versionwww = new WWW (CommonValue.Instance.downloadrootip + "version.txt");
		yield return versionwww;
		if (versionwww.error == null)
		{
			string text = versionwww.text;
			StringReader strReader = new StringReader(text);
 
			bool check = true;
			while(true)
			{
				string line = strReader.ReadLine();
				if(line == null)
				{
					break;
				}else
				{
					string[] sp = line.Split('\t');
					if(sp[0] == "1.2.8")
					{
						// "live" and "test" both start the asset check, "finish" opens a popup
						// with the GoMarket action, and "refac" or any unknown state fetches the
						// notice.
						switch(sp[1])
						{
						case "live": 
							StartCoroutine ("StartChcek");
							break;
						case "test": 
							StartCoroutine ("StartChcek");
							break;
						case "finish": 
							BackGround.Instance.OpenPopup(Language.Instance.GetText(712),"GoMarket");
							break;
						case "refac": 
						default:
							StartCoroutine ("NoticeView");
							break;
						}

						check = false;
						break;
					}
				}
			}	

			// No matching row leads to a GoMarket popup; a failed request shows an error popup
			// with no action.
			if(check)
			{
				BackGround.Instance.OpenPopup(Language.Instance.GetText(908),"GoMarket");
			}


		}else
		{
			BackGround.Instance.OpenPopup(Language.Instance.GetText(907),"");
		}
	}

	IEnumerator NoticeView()
	{
		WWW noticewww = new WWW (CommonValue.Instance.downloadrootip + "notice.txt");
		yield return noticewww;
		if (noticewww.error == null)
		{
			BackGround.Instance.OpenPopup(noticewww.text,"appexit");
		}else
		{
			BackGround.Instance.OpenPopup(Language.Instance.GetText(907),"");
		}
	}

	IEnumerator StartChcek()
	{
		Time.timeScale = 1;

		WWW www = new WWW (CommonValue.Instance.downloadip + "downloadAssetList.txt");
		yield return www;
		// Totals and queue are reset before parsing, so a second run does not count entries twice.
		allmount = 0;
		this.downloadList.Clear ();
		if (www.error == null)
		{
			string text = www.text;
			StringReader strReader = new StringReader(text);
			
			while(true)
			{
				string line = strReader.ReadLine();
				if(line == null)
				{
					break;
				}else
				{
					string[] sp = line.Split(',');
					if(readstart)
					{
						// Every listed bundle's version is recorded, cached or not; a bundle is
						// queued only when that exact name and version are missing from the cache.
						DataBase.Instance.assetVersionList.Add(sp[0],System.Int32.Parse(sp[2]));
						if (Caching.IsVersionCached (sp [0] + ".unity3d", int.Parse (sp [2])))
						{

						}else
						{
							allmount += float.Parse(sp[1]);
							this.downloadList.Add (new _tagDownload (sp[0],int.Parse (sp[1]),int.Parse (sp[2])));
						}
					}else
					{
						if(sp[0]=="start")
						{
							readstart = true;
						}
					}

				}
			}	

			if (noNext == false)		//스테이지 리스트에서 넘어왓을 경우는 버전시작하면 안댐
			{
				// With pending bundles, the popup puts the total in MB in place of X, so allmount
				// 5120 shows "5.00MB", and its button calls StartDownload.
				if (this.downloadList.Count > 0) {
					popupObj.SetActive (true);
					maxvalue = this.downloadList.Count;
					float flMountMB = allmount / 1024;	//KB를 MB로
					popupLabel.text = Language.Instance.GetText (663).Replace ("X", string.Format ("{0:F2}", flMountMB) + "MB");
					popupBtn.functionName = "StartDownload";

				} else {
					// With nothing to download, everything is marked loaded and harkmoveper is set
					// to 3, the fixed fast mode, so the walker runs straight to the end and the
					// scene moves on.
					allroad = true;
					harkmoveper = 3;
					guagelabel.text = Language.Instance.GetText(263);
					StartCoroutine ("HarkMove");
					StartCoroutine ("HarkAnimation");
				}
			}
		}else
		{
			BackGround.Instance.OpenPopup(Language.Instance.GetText(713),"");
		}
	}

	/// <summary>
	/// The label animation, download, movement and sprite cycling run side by side and share
	/// harkmoveper and allroad.
	/// </summary>
	void StartDownload()
	{
		popupObj.SetActive(false);
		bgm.Play ();
		StartCoroutine ("StartLabelAni");
		StartCoroutine ("RealStartDownload");
		StartCoroutine ("HarkMove");
		StartCoroutine ("HarkAnimation");
	}

	/// <summary>
	/// The loading text shows 0, 1, 2, 3, 2, then 1 dots, each for 0.2 s, and repeats this for as
	/// long as the scene lasts.
	/// </summary>
	IEnumerator StartLabelAni()
	{
		while(true)
		{
			guagelabel.text = Language.Instance.GetText(226);
			guagelabel.MakePixelPerfect();
			yield return new WaitForSeconds(0.2f);
			guagelabel.text = Language.Instance.GetText(226)+".";
			guagelabel.MakePixelPerfect();
			yield return new WaitForSeconds(0.2f);
			guagelabel.text = Language.Instance.GetText(226)+"..";
			guagelabel.MakePixelPerfect();
			yield return new WaitForSeconds(0.2f);
			guagelabel.text = Language.Instance.GetText(226)+"...";
			guagelabel.MakePixelPerfect();
			yield return new WaitForSeconds(0.2f);
			guagelabel.text = Language.Instance.GetText(226)+"..";
			guagelabel.MakePixelPerfect();
			yield return new WaitForSeconds(0.2f);
			guagelabel.text = Language.Instance.GetText(226)+".";
			guagelabel.MakePixelPerfect();
			yield return new WaitForSeconds(0.2f);
		}
	}

	float harkspeed;
	float harkanispeed;
	float harkmoveper;
	bool allroad;

	/// <summary>
	/// Steps through walk_0 to walk_10 and back to 0, waiting harkanispeed between frames, so
	/// HarkMove's band also sets the step rate.
	/// </summary>
	IEnumerator HarkAnimation()
	{
		int walknum = 0;
		
		while (true) {

			harkImg.spriteName = "walk_"+walknum;
			walknum++;
			if(walknum>10)
			{
				walknum=0;
			}
			
			yield return new WaitForSeconds (harkanispeed);				
		}
	}

	IEnumerator HarkMove()
	{
		while (true) {
			Vector3 harkpos = harkImg.transform.localPosition;
			// Position as a fraction of the track: x = -750 gives 0 and x = 750 gives 1.
			float harkwhere = (harkpos.x+750) / 1500;

			// The band is the gap between target and position in tenths. Target 0.5 at position
			// 0.1 gives (50-10)/10 = 4, the fastest band, while a gap of 0.15 truncates to 1 and
			// takes the slowest default.
			switch((int)((harkmoveper*100-harkwhere*100)/10))
			{
			case 4:
			case 5:
			case 6:
			case 7:
			case 8:
			case 9:
			case 10:
				harkanispeed = 0.05f; harkspeed = 7; break;
			case 3:
				harkanispeed = 0.06f; harkspeed = 3; break;
			case 2:
				harkanispeed = 0.07f; harkspeed = 2; break;
			default:
				harkanispeed = 0.08f; harkspeed = 1; break;
			}

			// Targets 2 and 3 are markers rather than fractions and override the band: 2 (last
			// bundle done) uses a middle speed and 3 (nothing to download) the fastest.
			if(harkmoveper==2)
			{
				harkanispeed = 0.06f; harkspeed = 3;
			}

			if(harkmoveper==3)
			{
				harkanispeed = 0.02f; harkspeed = 20;
			}

			// The check runs before the move, so the walker can pass the target by up to one step.
			if(harkwhere <= harkmoveper)
			{
				harkpos.x+=harkspeed;
				harkImg.transform.localPosition = harkpos;
				// Trees move left by the same step and jump 1600 right once past -800, while the
				// soup sprites drift right at a third of the speed and jump 2560 left past 1280,
				// so the background loops.
				for(var i=0;i<treeList.Length;i++)
				{
					treeList[i].transform.localPosition += new Vector3(-harkspeed,0,0);
					if(treeList[i].transform.localPosition.x<-800)
					{
						treeList[i].transform.localPosition += new Vector3(1600,0,0);
					}
				}
				for(var i=0;i<soupImg.Length;i++)
				{
					soupImg[i].transform.localPosition += new Vector3(harkspeed/3,0,0);
					if(soupImg[i].transform.localPosition.x>1280)
					{
						soupImg[i].transform.localPosition -= new Vector3(1280*2,0,0);
					}
				}
			}

			// Only when every bundle is loaded and the walker has reached x = 750 are the sound
			// and text sets loaded, one after another.
			if (harkpos.x >= 750 && allroad) 
			{
				yield return BackGround.Instance.StartCoroutine (BackGround.Instance.LoadSound ("all"));
				yield return BackGround.Instance.StartCoroutine (BackGround.Instance.LoadSound ("bgm"));
				yield return BackGround.Instance.StartCoroutine (BackGround.Instance.LoadSound ("voice"));
				yield return BackGround.Instance.StartCoroutine (BackGround.Instance.LoadSound ("effect"));

				yield return BackGround.Instance.StartCoroutine (BackGround.Instance.LoadTexts ("text_stage"));
				yield return BackGround.Instance.StartCoroutine (BackGround.Instance.LoadTexts ("text_mainstory"));
				break;
			}

			yield return new WaitForSeconds (0.005f);
		}

		// Tries to open Title every 0.005 s until the agreement panel is hidden.
		while (true) {
			if(panel_promiss.activeSelf==false)
			{
				UnityEngine.SceneManagement.SceneManager.LoadScene("Title");
			}

			yield return new WaitForSeconds (0.005f);
		}	

	}


	IEnumerator RealStartDownload()
	{
		// Wait for the Caching system to be ready
		while (!Caching.ready)
			yield return null;
		
		// Load the AssetBundle file from cache or download it
		foreach (_tagDownload _down in downloadList)
		{
			// Each bundle comes from the cache when that version is present and is otherwise
			// downloaded. It is then unloaded at once along with its objects.
			using(WWW uwww = WWW.LoadFromCacheOrDownload (CommonValue.Instance.downloadip + _down.url+ ".unity3d", _down.version))
			{
				yield return uwww;
				if (uwww.error == null)
				{
					// The target is bundles done over the total, so 2 of 4 gives 0.5; the last
					// bundle instead sets the target to 2 and sets allroad so the walk can finish.
					this.harkmoveper = (float)(downloadList.IndexOf(_down)+1)/(float)downloadList.Count;
					if(downloadList.IndexOf(_down)+1==downloadList.Count)
					{
						allroad = true;
						this.harkmoveper = 2;
					}

					this.mymount += _down.mount;
					SetGuage();
					uwww.assetBundle.Unload(true);
				}else
				{
					// A failed bundle ends the loop with an error popup and allroad stays false,
					// so the walk does not lead to a scene change.
					BackGround.Instance.OpenPopup(Language.Instance.GetText(713),"");
					yield break;
				}

			}
		}
	}

	/// <summary>
	/// Keeps time at normal speed every frame so the WaitForSeconds loops here keep their timing.
	/// </summary>
	private void Update () 
	{
		Time.timeScale = 1;
	}

}
