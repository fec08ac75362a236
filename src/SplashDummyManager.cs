/*
 * First splash scene. It copies the language, country, platform, OS and live/test choices set in
 * the inspector into DataBase.Instance. It then fills CommonValue.Instance with the server,
 * notice, download and chat endpoints and the tutorial ids for the chosen country. Update starts
 * NextScene once; after half a second it loads the second splash or Dummy depending on the
 * platform. Splash2DummyManager reads the platform value set here.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class SplashDummyManager : MonoBehaviour
{
    /// <summary>
    /// Keeps Update from starting NextScene more than once.
    /// </summary>
    private bool isNext = false;
    private bool isPlayMovie = false;

    //--------------------------------------
    //인스펙터 설정

    [SerializeField]
    private TYPE_LANGUAGE selectLanguage;

    [SerializeField]
    private TYPE_COUNTRY selectCountry;

    [SerializeField]
    private TYPE_PLATFORM selectPlatform;

    [SerializeField]
    private TYPE_OS selectOS;

    [SerializeField]
    private TYPE_LIVE selectLiveType;
    //--------------------------------------


    //--------------------------------------
    //check
    void Awake()
    {
        isPlayMovie = false;
    }

    // Use this for initialization
    void Start() 
    {
        isNext = false;
        Time.timeScale = 1.0f;

        //튜토리얼을 봤을 경우를 확인하기위해 체크
        CommonValue.Instance.firstview = true;
        // From here on the global selections are read from DataBase, both by the switch below and
        // by NextScene, not from these fields.
        DataBase.Instance.selectLanguage = selectLanguage;
        DataBase.Instance.selectCountry = selectCountry;
        DataBase.Instance.selectPlatform = selectPlatform;
        DataBase.Instance.selectOS = selectOS;
        DataBase.Instance.selectLiveType = selectLiveType;

        // Only two countries are handled; any other value leaves every CommonValue endpoint as it
        // was.
        switch (DataBase.Instance.selectCountry)
        {
            case TYPE_COUNTRY.KOREA:
                CommonValue.Instance.rootip = "http://203.0.113.10/";
                CommonValue.Instance.ip = CommonValue.Instance.rootip + "MASAMBANG_1.2.6/";
                CommonValue.Instance.noticeip = CommonValue.Instance.rootip + "MASAMBANG_NOTICE/";
                // downloadip is set only for Android and iPhone; other OS values leave it
                // unchanged.
                if (DataBase.Instance.selectOS == TYPE_OS.ANDROID)
                {
                    CommonValue.Instance.downloadip = "http://download.example/DOWNLOAD/DOWNLOADASSET_1.2.7/";
                }
                if (DataBase.Instance.selectOS == TYPE_OS.IPHONE)
                {
                    CommonValue.Instance.downloadip = "http://download.example/DOWNLOAD/IOS_1.2.7/";
                }
                CommonValue.Instance.chatip = "203.0.113.11";
                CommonValue.Instance.chatport = 2005;
                CommonValue.Instance.id_haetnim = "34";
                CommonValue.Instance.id_battletuto = "92";
                CommonValue.Instance.id_dreamtuto = "190";
                break;
            case TYPE_COUNTRY.TAIWAN:
                // Here endpoints also depend on live or test. Both share the script path, chat
                // host and version folder, and differ only in server root and patch folder.
                switch (selectLiveType)
                {
                    case TYPE_LIVE.LIVE:
                        CommonValue.Instance.rootip = "https://live-server.example/";
                        CommonValue.Instance.ip = CommonValue.Instance.rootip + "SCRIPTS/MASAMBANG_1.2.8/";
                        CommonValue.Instance.noticeip = CommonValue.Instance.rootip + "MASAMBANG_NOTICE/";
                        CommonValue.Instance.chatip = "chat-server.example";
                        if (DataBase.Instance.selectOS == TYPE_OS.ANDROID)
                        {
                            CommonValue.Instance.downloadrootip = "https://cdn.example/msf/TW/patch/live/ANDROID/";
                        }
                        if (DataBase.Instance.selectOS == TYPE_OS.IPHONE)
                        {
                            // On iPhone the download root is empty, so downloadip becomes just the
                            // version folder.
                            CommonValue.Instance.downloadrootip = string.Empty;
                        }
                        CommonValue.Instance.downloadip = CommonValue.Instance.downloadrootip + "1.2.8/";
                        break;
                    case TYPE_LIVE.TEST:
                        CommonValue.Instance.rootip = "https://test-server.example/";
                        CommonValue.Instance.ip = CommonValue.Instance.rootip + "SCRIPTS/MASAMBANG_1.2.8/";
                        CommonValue.Instance.noticeip = CommonValue.Instance.rootip + "MASAMBANG_NOTICE/";
                        CommonValue.Instance.chatip = "chat-server.example";
                        if (DataBase.Instance.selectOS == TYPE_OS.ANDROID)
                        {
                            CommonValue.Instance.downloadrootip = "https://cdn.example/msf/TW/patch/qa/ANDROID/";
                        }
                        if (DataBase.Instance.selectOS == TYPE_OS.IPHONE)
                        {
                            CommonValue.Instance.downloadrootip = string.Empty;
                        }
                        CommonValue.Instance.downloadip = CommonValue.Instance.downloadrootip + "1.2.8/";
                        break;
                }
                CommonValue.Instance.chatport = 2005;
                CommonValue.Instance.id_haetnim = "1"; //해태님 tw
                CommonValue.Instance.id_battletuto = "3";
                CommonValue.Instance.id_dreamtuto = "2";
                break;
        }

        //tutorial false
        CommonValue.Instance.isTutoring = false;
    }
	
	// Update is called once per frame
	void Update (){ 

		// Forced back to 1 every frame because WaitForSeconds in NextScene runs on scaled time and
		// would never finish at a time scale of 0.
		Time.timeScale = 1.0f;

		if(!isNext)
        {
            isNext = true;
            StartCoroutine(NextScene());
		}
	}

	IEnumerator NextScene()
    {
		// The half-second wait gives Start's settings a frame or more before the next scene loads.
		yield return new WaitForSeconds(0.5f);

		//LoadScene
		if(DataBase.Instance.selectPlatform == TYPE_PLATFORM.BAZZAR)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("SplashDummy2");
		}else{
            UnityEngine.SceneManagement.SceneManager.LoadScene("Dummy");
		}
	}
}
