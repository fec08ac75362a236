/*
 * Runs the rewarded-ad popup, which offers three ad slots: a Unity Ads video, an AdColony
 * interstitial and a Vungle video. Each slot has its own cooldown. Start registers the three
 * networks and then hides the object. Init fetches each slot's last view time from the server,
 * starts once-per-second countdowns that enable a slot's button when its cooldown ends, and
 * requests an AdColony ad. A completed view on any network calls the matching Finish method, which
 * hands the reward to SaveLoadManager and then calls RefreshTime to reload the saved view times.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System;
using System.Collections;
using System.Collections.Generic;

public class Movie : MonoBehaviour
{
    /// <summary>
    /// Inspector references: one countdown label, fill gauge and button sprite per slot, plus the
    /// label showing the saved ad-view count.
    /// </summary>
    public MenuManager menuMng;
    public UILabel label_time_movie;
    public UILabel label_time_popup;
    public UILabel label_time_movie3;
    public UILabel label_mycashcount;
    public UISprite guage_time_movie;
    public UISprite guage_time_popup;
    public UISprite guage_time_movie3;
    public UISprite btn_movie;
    public UISprite btn_popup;
    public UISprite btn_movie3;

    /// <summary>
    /// Server response split on '|': movie time, popup time, movie3 time, then a count.
    /// </summary>
    private string[] arr;

    /// <summary>
    /// Last view time of each slot; a slot becomes available once its cooldown in minutes
    /// (gamedataList "movietime" or "popuptime") has passed since this time.
    /// </summary>
    private DateTime movieTime;
    private DateTime popupTime;
    private DateTime movie3Time;
    /// <summary>
    /// Working values that each Check method overwrites on every tick, so they only hold meaning
    /// inside a single call.
    /// </summary>
    private DateTime tempNextTime;

    /// <summary>
    /// Parsed from the fourth response field and reset to 0 by Init.
    /// </summary>
    private int myCashCount;

    /// <summary>
    /// Interstitial handed over by AdColony's OnRequestInterstitial event; ViewPopup shows an ad
    /// only while this is set.
    /// </summary>
    private AdColony.InterstitialAd _ad;

    // vungle
    private bool vungleload;
    private string[] vungle_placements;
    private List<string> vungle_placementIdList;
    // vungle_id
    private string vungle_id = string.Empty;
    private string vungle_id_ios = "YOUR_VUNGLE_APP_ID_IOS";
    private string vungle_id_android = "YOUR_VUNGLE_APP_ID_ANDROID";

    // 애드콜로니
    string adcol_android_appid = string.Empty;
    string adcol_android_zoneid = string.Empty;

    /// <summary>
    /// Countdown parts and remaining seconds, shared by the three Check methods.
    /// </summary>
    private int hour;
    private int min;
    private int sec;
    private int nowTimeSec;
    private int nextTimeSec;
    private int totalSec;

    private int rand;


    #region Awake, onDestroy, anything

    void Start()
    {
        // The Android Vungle id is assigned here on every platform.
        vungle_id = vungle_id_android;

        Dictionary<string, bool> placementsToInfo = new Dictionary<string, bool>();
        placementsToInfo.Add("YOUR_VUNGLE_PLACEMENT_ID", false);

        // Only the first key of the dictionary is used, as the single Vungle placement.
        vungle_placementIdList = new List<string>(placementsToInfo.Keys);

        Vungle.init(vungle_id);

        // Handlers are attached before loadAd so the playable notification for the first load is
        // not missed.
        Vungle.adPlayableEvent += (placementID, adPlayable) =>
        {
            if (placementID == vungle_placementIdList[0])
            {
                vungleload = true;
            }
        };

        // Only a fully watched Vungle ad grants the reward; closing early does nothing.
        Vungle.onAdFinishedEvent += (placementID, args) =>
        {
            if (args.IsCompletedView)
            {
                FinishMovie3();
            }
        };

        Vungle.loadAd(vungle_placementIdList[0]);

        string movieKey = string.Empty;

        // Only the Taiwan branch assigns ids, with the platform choosing the iOS or Android set;
        // AdColonyInit and Advertisement.Initialize read these values, so this switch must run
        // before them.
        switch (DataBase.Instance.selectCountry)
        {
            case TYPE_COUNTRY.TAIWAN:
                switch (DataBase.Instance.selectPlatform)
                {
                    case TYPE_PLATFORM.APPLE:
                        adcol_android_appid = "YOUR_ADCOLONY_APP_ID_IOS";
                        adcol_android_zoneid = "YOUR_ADCOLONY_ZONE_ID_IOS";
                        movieKey = "YOUR_UNITY_ADS_GAME_ID_IOS";
                        break;

                    case TYPE_PLATFORM.GOOGLE:
                        adcol_android_appid = "YOUR_ADCOLONY_APP_ID_ANDROID";
                        adcol_android_zoneid = "YOUR_ADCOLONY_ZONE_ID_ANDROID";
                        movieKey = "YOUR_UNITY_ADS_GAME_ID_ANDROID";
                        break;
                }
                break;
        }

        AdColonyInit();

        Advertisement.Initialize(movieKey);

        // Setup runs while the object is active, then the popup hides itself until menu code shows
        // it and calls Init.
        transform.localPosition = Vector3.zero;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Configures AdColony with the single zone and wires its events: a delivered interstitial is
    /// stored in _ad, and a successful reward calls FinishPopup.
    /// </summary>
    void AdColonyInit()
    {
        // 애드콜로니
        AdColony.Ads.Configure(adcol_android_appid, null, new string[] { adcol_android_zoneid });

        AdColony.Ads.OnRequestInterstitial += (AdColony.InterstitialAd ad) =>
        {
            _ad = ad;
        };

        AdColony.Ads.OnRewardGranted += (string zoneid, bool success, string name, int amount) =>
        {
            if (success)
            {
                FinishPopup();
            }
        };
    }

    /// <summary>
    /// Resets every button to disabled and shows zeros, then waits for GetMovieTime so the
    /// countdowns start from the server's times. Each Check call reschedules itself every second
    /// through Invoke. An AdColony ad is requested only when none is already held.
    /// </summary>
    public IEnumerator Init()
    {
        menuMng.worldCol.SetActive(true);

        myCashCount = 0;

        label_time_movie.text = "00:00:00";
        label_time_movie3.text = "00:00:00";
        label_time_popup.text = "00:00:00";
        // The count shown comes from the saved "adviewcount" plus localized text 163, not from
        // myCashCount.
        label_mycashcount.text = SaveLoadManager.Instance.GetSaveData("adviewcount") + Language.Instance.GetText(163);

        btn_movie.spriteName = "movie_view_off";
        btn_movie3.spriteName = "movie_view_off";
        btn_popup.spriteName = "movie_view_off";

        btn_movie.GetComponent<BoxCollider>().enabled = false;
        btn_movie3.GetComponent<BoxCollider>().enabled = false;
        btn_popup.GetComponent<BoxCollider>().enabled = false;

        yield return StartCoroutine("GetMovieTime");

        CheckMovieTime();
        CheckMovie3Time();
        CheckPopupTime();

        if (_ad == null)
        {
            AdColony.AdOptions _adOptions = new AdColony.AdOptions();
            _adOptions.ShowPrePopup = false;
            _adOptions.ShowPostPopup = false;
            AdColony.Ads.RequestInterstitialAd(adcol_android_zoneid, _adOptions);
        }
    }
    #endregion


    #region CheckTime
    /// <summary>
    /// Remaining time = movieTime + cooldown − serverTime, clamped at 0, which enables the button.
    /// Example: a 30-minute cooldown and a view 20 minutes ago give totalSec 600, fill
    /// (1800−600)/1800 ≈ 0.67 and label "00:10:00".
    /// </summary>
    void CheckMovieTime()
    {
        tempNextTime = movieTime.AddMinutes(int.Parse(DataBase.Instance.gamedataList["movietime"]));

        totalSec = (int)(tempNextTime - DataBase.Instance.serverTime).TotalSeconds;

        if (totalSec <= 0)
        {
            totalSec = 0;
            btn_movie.spriteName = "movie_view";
            btn_movie.GetComponent<BoxCollider>().enabled = true;
        }
        else
        {
            btn_movie.spriteName = "movie_view_off";
            btn_movie.GetComponent<BoxCollider>().enabled = false;
        }

        // Fill runs from 0 right after a view to 1 when the slot is ready; the cooldown is read in
        // minutes and multiplied by 60 to get seconds.
        guage_time_movie.fillAmount = (float)((int.Parse(DataBase.Instance.gamedataList["movietime"]) * 60) - totalSec) / (int.Parse(DataBase.Instance.gamedataList["movietime"]) * 60);

        // Splits the seconds into h:m:s, e.g. 3725 → 1, 2, 5 → "01:02:05".
        hour = Mathf.FloorToInt(totalSec / 3600f);
        min = Mathf.FloorToInt((totalSec % 3600) / 60f);
        sec = Mathf.FloorToInt((totalSec % 60));

        label_time_movie.text = string.Format("{0:00}:{1:00}:{2:00}", hour, min, sec);

        // Re-arms itself so the label and button track serverTime once a second.
        Invoke("CheckMovieTime", 1);
    }

    /// <summary>
    /// Same countdown as CheckMovieTime for the Vungle slot; it also uses the "movietime" cooldown.
    /// </summary>
    void CheckMovie3Time()
    {
        tempNextTime = movie3Time.AddMinutes(int.Parse(DataBase.Instance.gamedataList["movietime"]));

        totalSec = (int)(tempNextTime - DataBase.Instance.serverTime).TotalSeconds;

        if (totalSec <= 0)
        {
            totalSec = 0;
            btn_movie3.spriteName = "movie_view";
            btn_movie3.GetComponent<BoxCollider>().enabled = true;
        }
        else
        {
            btn_movie3.spriteName = "movie_view_off";
            btn_movie3.GetComponent<BoxCollider>().enabled = false;
        }

        guage_time_movie3.fillAmount = (float)((int.Parse(DataBase.Instance.gamedataList["movietime"]) * 60) - totalSec) / (int.Parse(DataBase.Instance.gamedataList["movietime"]) * 60);

        hour = Mathf.FloorToInt(totalSec / 3600f);
        min = Mathf.FloorToInt((totalSec % 3600) / 60f);
        sec = Mathf.FloorToInt((totalSec % 60));

        label_time_movie3.text = string.Format("{0:00}:{1:00}:{2:00}", hour, min, sec);

        Invoke("CheckMovie3Time", 1);
    }

    /// <summary>
    /// Same countdown for the AdColony slot, using the "popuptime" cooldown.
    /// </summary>
    void CheckPopupTime()
    {
        tempNextTime = popupTime.AddMinutes(int.Parse(DataBase.Instance.gamedataList["popuptime"]));

        totalSec = (int)(tempNextTime - DataBase.Instance.serverTime).TotalSeconds;

        if (totalSec <= 0)
        {
            totalSec = 0;
            btn_popup.spriteName = "movie_view";
            btn_popup.GetComponent<BoxCollider>().enabled = true;
        }
        else
        {
            btn_popup.spriteName = "movie_view_off";
            btn_popup.GetComponent<BoxCollider>().enabled = false;
        }

        guage_time_popup.fillAmount = (float)((int.Parse(DataBase.Instance.gamedataList["popuptime"]) * 60) - totalSec) / (int.Parse(DataBase.Instance.gamedataList["popuptime"]) * 60);

        hour = Mathf.FloorToInt(totalSec / 3600f);
        min = Mathf.FloorToInt((totalSec % 3600) / 60f);
        sec = Mathf.FloorToInt((totalSec % 60));

        label_time_popup.text = string.Format("{0:00}:{1:00}:{2:00}", hour, min, sec);

        Invoke("CheckPopupTime", 1);
    }
    #endregion


    #region NetWork
    /// <summary>
    /// Posts the uid to the server. The server replies with "error" or a '|'-separated record of
    /// three view times and a count. The parsed times are stored in the fields and also saved under
    /// the keys that RefreshTime reads back. Server or network errors open an error popup with code
    /// 0 or 1.
    /// </summary>
    IEnumerator GetMovieTime()
    {
        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);

        BackGround.ServerCallback sv = delegate (bool iserror, string wwwtext)
        {
            if (!iserror)
            {
                if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("MOVIETIME", 0);
                }
                else
                {
                    arr = wwwtext.Split('|');

                    // A "null" time means the slot has no recorded view. Substituting serverTime
                    // minus the cooldown makes totalSec come out as 0, so the slot is available at
                    // once.
                    if (arr[0] == "null")
                        arr[0] = DataBase.Instance.serverTime.AddMinutes(-int.Parse(DataBase.Instance.gamedataList["movietime"])).ToString();
                    if (arr[1] == "null")
                        arr[1] = DataBase.Instance.serverTime.AddMinutes(-int.Parse(DataBase.Instance.gamedataList["popuptime"])).ToString();
                    if (arr[2] == "null")
                        arr[2] = DataBase.Instance.serverTime.AddMinutes(-int.Parse(DataBase.Instance.gamedataList["movietime"])).ToString();


                    movieTime = DateTime.Parse(arr[0]);
                    popupTime = DateTime.Parse(arr[1]);
                    movie3Time = DateTime.Parse(arr[2]);

                    SaveLoadManager.Instance.SetSaveData("movietime", arr[0]);
                    SaveLoadManager.Instance.SetSaveData("popuptime", arr[1]);
                    SaveLoadManager.Instance.SetSaveData("movie3time", arr[2]);
                    // The fourth field must be an integer; int.Parse throws otherwise.
                    myCashCount = int.Parse(arr[3]);
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("MOVIETIME", 1);
            }
        };

        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "MYZIP/getMovieTime.php", "getmovietime", sv));
    }

    /// <summary>
    /// Reloads the three view times and the count label from saved data; the Finish methods pass it
    /// as the callback after a reward.
    /// </summary>
    public void RefreshTime()
    {
        movieTime = DateTime.Parse(SaveLoadManager.Instance.GetSaveData("movietime"));
        popupTime = DateTime.Parse(SaveLoadManager.Instance.GetSaveData("popuptime"));
        movie3Time = DateTime.Parse(SaveLoadManager.Instance.GetSaveData("movie3time"));
        label_mycashcount.text = SaveLoadManager.Instance.GetSaveData("adviewcount") + Language.Instance.GetText(163);
    }
    #endregion


    #region ViewAds
    /// <summary>
    /// The button is disabled and the cooldown restarted before readiness is checked, so the slot
    /// goes back into its countdown whether or not the video starts.
    /// </summary>
    void ViewMovie()
    {
        btn_movie.spriteName = "movie_view_off";
        btn_movie.GetComponent<BoxCollider>().enabled = false;

        movieTime = DataBase.Instance.serverTime;

        if (Advertisement.IsReady("rewardedVideo"))
        {
            // Set before leaving for the full-screen ad; BackGround reads this flag.
            BackGround.Instance.isNoExit = true;

            ShowOptions options = new ShowOptions();
            options.resultCallback = HandleShowResult;
            Advertisement.Show("rewardedVideo", options);
        }
    }

    /// <summary>
    /// Only ShowResult.Finished grants the reward. Skipped and Failed results fall through, but
    /// every result still closes the popup's world collider through ClosePopupWorldCheck.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                FinishMovie();
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                break;
        }

        menuMng.ClosePopupWorldCheck(this.gameObject);
    }

    // 애드콜로니
    #region AdColony
    void ViewPopup()
    {
        // Without a delivered interstitial, the player gets localized message 851 and the cooldown
        // is left unchanged.
        if (_ad != null)
        {
            btn_popup.spriteName = "movie_view_off";
            btn_popup.GetComponent<BoxCollider>().enabled = false;

            popupTime = DataBase.Instance.serverTime;

            BackGround.Instance.isNoExit = true;

            AdColony.Ads.ShowAd(_ad);
        }
        else
        {
            menuMng.OpenPopupWindow(Language.Instance.GetText(851));
        }
    }
    #endregion
    #region Vungle
    /// <summary>
    /// Plays the Vungle placement only after it was reported playable. The reward comes later
    /// through onAdFinishedEvent, not from this call.
    /// </summary>
    void ViewMovie3()
    {
        if (vungleload)
        {
            btn_movie3.spriteName = "movie_view_off";
            btn_movie3.GetComponent<BoxCollider>().enabled = false;

            movie3Time = DataBase.Instance.serverTime;
            Vungle.playAd(vungle_placementIdList[0]);
        }
        else
        {
            menuMng.OpenPopupWindow(Language.Instance.GetText(851));
        }
    }
    #endregion

    #endregion

    #region FinishAds
    /// <summary>
    /// Each Finish method runs ViewFinishMovie on SaveLoadManager with a slot tag and RefreshTime
    /// as callback. Because the coroutine is owned by that object, StopAllCoroutines here and
    /// deactivating this popup do not stop it.
    /// </summary>
    void FinishMovie()
    {
        SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.ViewFinishMovie("movie", RefreshTime));
    }

    void FinishPopup()
    {
        SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.ViewFinishMovie("popup", RefreshTime));
    }

    void FinishMovie3()
    {
        SaveLoadManager.Instance.StartCoroutine(SaveLoadManager.Instance.ViewFinishMovie("vungle", RefreshTime));
    }

    #endregion

    #region onPause, onResume
    /// <summary>
    /// Forwards app pause and resume to Vungle.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
            Vungle.onPause();
        else
            Vungle.onResume();

    }
    #endregion

    #region Close
    /// <summary>
    /// StopAllCoroutines stops only this component's coroutines, such as a pending Init or
    /// GetMovieTime, before the collider is released and the popup hidden.
    /// </summary>
    public void Close()
    {
        AudioManager.Instance.Play(72, false, "effect", 1);
        StopAllCoroutines();
        // 월드충돌 제켜
        menuMng.ClosePopupWorldCheck(this.gameObject);
        this.gameObject.SetActive(false);
    }
    #endregion

}
