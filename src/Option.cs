/*
 * Handles the options popup. OpenMenu sends each clicked button, chosen by its GameObject name, to
 * a sub-panel, an external page, help, logout or the platform leaderboards. Seven switches are
 * stored through SaveLoadManager as integers where 1 means on. SoundInit and the Click handlers
 * mirror them into knob positions and sprites, CommonValue auto flags, audio muting and the
 * LiveOps push service. BringCoupon sends the typed code to the server. Close hides every
 * sub-panel at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using IgaworksUnityAOS;

public class Option : MonoBehaviour
{

    #region Instance Data

    /// <summary>
    /// Shared backdrop plus the three sub-panels that OpenMenu shows and Close hides.
    /// </summary>
    public GameObject panel_back;
    public GameObject panel_sound, panel_coupon, panel_personal;

    public MenuManager menuMng;
    public UILabel optionTitle;
    public GameObject sound_bgm, sound_effect, sound_push, sound_vibe, check_barracks, check_charauto, check_solauto;
    public UILabel label_personal_ver, label_personal_number, label_coupon_result;
    public UIInput input_coupon_code;

    /// <summary>
    /// Cached option values; each Click handler reads the stored value again before toggling, so
    /// these only mirror the saved state.
    /// </summary>
    int bgm, effect, push, vibe, barracks, charauto, solauto;

    private static Dictionary<string, int> atx;

    #endregion Instance Data

    #region Unity Method

    /// <summary>
    /// Applies the saved options when the object starts, so the auto flags and push service are set
    /// before the panel is first opened.
    /// </summary>
    void Start()
    {
        SoundInit();
    }

    void Update()
    {
    }

    #endregion Unity Method

    #region Init

    public void Init()
    {
        menuMng.worldCol.SetActive(true);
    }

    #endregion Init

    #region Option Menu

    /// <summary>
    /// Branches on g.name; names that match no case do nothing beyond the click sound. The panel
    /// cases activate worldCol and panel_back before the panel, matching what Close later releases.
    /// </summary>
    void OpenMenu(GameObject g)
    {
        AudioManager.Instance.Play(9, false, "effect", 1);

        switch (g.name)
        {
            case "sound": // 셋팅
                menuMng.worldCol.SetActive(true);
                panel_back.SetActive(true);
                optionTitle.text = Language.Instance.GetText(51);
                panel_sound.SetActive(true);
                SoundInit();
                break;

            case "code": // 쿠폰 발행
                menuMng.worldCol.SetActive(true);
                panel_back.SetActive(true);
                label_coupon_result.text = string.Empty;
                optionTitle.text = Language.Instance.GetText(52);
                input_coupon_code.value = string.Empty;
                panel_coupon.SetActive(true);

                break;

            case "review": // 평가
                // Set before opening an external app so BackGround can read it on the way out.
                BackGround.Instance.isNoExit = true;
                optionTitle.text = Language.Instance.GetText(53);
                switch (DataBase.Instance.selectCountry)
                {
                    case TYPE_COUNTRY.KOREA:
                        if (DataBase.Instance.selectPlatform == TYPE_PLATFORM.ONESTORE)
                            Application.OpenURL("onestore://common/product/0000717804");
                        else if (DataBase.Instance.selectPlatform == TYPE_PLATFORM.GOOGLE)
                            Application.OpenURL("market://details?id=com.lorvivel.onestore.masambang");
                        else if (DataBase.Instance.selectPlatform == TYPE_PLATFORM.BAZZAR)
                            Application.OpenURL("bazaar://details?id=com.lorvivel.masambang.iran");
                        else if (DataBase.Instance.selectPlatform == TYPE_PLATFORM.APPLE)
                            Application.OpenURL("bazaar://details?id=com.lorvivel.masambang.iran");
                        break;

                    case TYPE_COUNTRY.TAIWAN:
                        if (DataBase.Instance.selectPlatform == TYPE_PLATFORM.GOOGLE)
                            Application.OpenURL("market://details?id=com.jalnebex.tundradevilking");
                        else if (DataBase.Instance.selectPlatform == TYPE_PLATFORM.APPLE)
                            Application.OpenURL("itms-apps://itunes.apple.com/app/id1457175900");
                        break;
                }
                break;

            case "help": // 무룡 도움말
                // The dog help is initialized only when it is inactive, so reopening it does not
                // restart a running animation.
                SaveLoadManager.Instance.SetMoryungHelp(1);
                menuMng.worldCol.SetActive(true);
                if (!menuMng.obj_doghelp.activeSelf)
                {
                    menuMng.obj_doghelp.SetActive(true);
                    menuMng.obj_doghelp.GetComponent<DogHelpAnimation>().Init();
                }
                menuMng.OpenDogHelp();
                break;

            case "cafe": // 카페
                BackGround.Instance.isNoExit = true;
                optionTitle.text = Language.Instance.GetText(611);
                switch (DataBase.Instance.selectCountry)
                {
                    case TYPE_COUNTRY.KOREA:
                        Application.OpenURL("");
                        break;

                    case TYPE_COUNTRY.TAIWAN:
                        string result = WWW.UnEscapeURL(DataBase.Instance.cafeurl);
                        Application.OpenURL(result);
                        break;
                }
                break;
            case "personal":
                // On the BAZZAR platform this shows the device ID; every other platform logs out
                // to the Title scene.
                if (DataBase.Instance.selectPlatform == TYPE_PLATFORM.BAZZAR)
                {
                    menuMng.worldCol.SetActive(true);
                    panel_back.SetActive(true);
                    optionTitle.text = Language.Instance.GetText(612);
                    label_personal_number.text = CommonValue.Instance.deviceID;
                    label_personal_number.MakePixelPerfect();
                    panel_personal.SetActive(true);
                }
                else
                {
                    Logout();
                }

                break;

            case "google_reader":// 퀘스트, 업적, 구글랭킹 클릭
                // Leaderboard and achievement UIs open only for an authenticated Social user;
                // otherwise the click is ignored.
                if (Social.localUser.authenticated) Social.ShowLeaderboardUI ();
                break;

            case "google_achieve":
                if (Social.localUser.authenticated)
                    Social.ShowAchievementsUI();
                break;
        }
    }

    /// <summary>
    /// Sends the uid and the upper-cased coupon code. "nocoupon" and "error" show the same text
    /// 489, and "nodate" shows 491. Any other reply counts as success, showing popup 442 and
    /// closing the panels. A network failure opens the exit popup.
    /// </summary>
    IEnumerator BringCoupon()
    {
        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);
        form.AddField("code", input_coupon_code.value.ToUpper());

        BackGround.ServerCallback sv = delegate (bool iserror, string wwwtext)
        {
            if (!iserror)
            {
                if (wwwtext == "nocoupon")
                {
                    label_coupon_result.text = Language.Instance.GetText(489);
                }
                else if (wwwtext == "nodate") // 유효날짜가 만료된 쿠폰입니다.
                {
                    label_coupon_result.text = Language.Instance.GetText(491);
                }
                else if (wwwtext == "error")
                {
                    label_coupon_result.text = Language.Instance.GetText(489);
                }
                else
                {
                    menuMng.OpenPopupInvoke(Language.Instance.GetText(442), false);

                    Close();
                }
            }
            else
            {
                BackGround.Instance.OpenPopup(Language.Instance.GetText(716) + "I004 (2) \n\n" + Language.Instance.GetText(153), "exit");
            }
        };

        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "MYZIP/bringCoupon.php", "optioncoupone", sv));
    }

    void Logout()
    {
        SceneManager.Instance.LoadScene("Title");
    }

    #endregion Option Menu

    #region sound
    /// <summary>
    /// Loads all seven options and applies them. Any value other than 1 is treated as off. A switch
    /// knob sits at x = −35 when on and +35 when off, because Vector3.left is (−1,0,0); for
    /// example, bgm = 1 gives (−35,0,0).
    /// </summary>
    void SoundInit()
    {
        bgm = SaveLoadManager.Instance.GetOption("bgm");
        effect = SaveLoadManager.Instance.GetOption("effect");
        push = SaveLoadManager.Instance.GetOption("push");
        vibe = SaveLoadManager.Instance.GetOption("viberate");
        barracks = SaveLoadManager.Instance.GetOption("barracks");
        charauto = SaveLoadManager.Instance.GetOption("charauto");
        solauto = SaveLoadManager.Instance.GetOption("solauto");

        // The push option is applied to the LiveOps service every time the options are loaded, not
        // only when toggled.
        if (push == 1)
        {
            IgaworksUnityPluginAOS.LiveOps.enableService(true);
        }
        else
        {
            IgaworksUnityPluginAOS.LiveOps.enableService(false);
        }

        sound_bgm.transform.localPosition = Vector3.left * (bgm == 1 ? 35 : -35);
        sound_effect.transform.localPosition = Vector3.left * (effect == 1 ? 35 : -35);
        sound_push.transform.localPosition = Vector3.left * (push == 1 ? 35 : -35);
        sound_vibe.transform.localPosition = Vector3.left * (vibe == 1 ? 35 : -35);

        check_barracks.SetActive(barracks == 1 ? true : false);
        check_charauto.SetActive(charauto == 1 ? true : false);
        check_solauto.SetActive(solauto == 1 ? true : false);

        // Copies the auto switches into CommonValue, which game code reads.
        if (charauto == 1)
            CommonValue.Instance.ingame_auto_char = true;
        else
            CommonValue.Instance.ingame_auto_char = false;

        if (solauto == 1)
            CommonValue.Instance.ingame_auto_solidier = true;
        else
            CommonValue.Instance.ingame_auto_solidier = false;

        if (bgm == 1)
            sound_bgm.GetComponent<UISprite>().spriteName = "option_sound_on";
        else
            sound_bgm.GetComponent<UISprite>().spriteName = "option_sound_off";

        if (effect == 1)
            sound_effect.GetComponent<UISprite>().spriteName = "option_sound_on";
        else
            sound_effect.GetComponent<UISprite>().spriteName = "option_sound_off";

        if (push == 1)
            sound_push.GetComponent<UISprite>().spriteName = "option_sound_on";
        else
            sound_push.GetComponent<UISprite>().spriteName = "option_sound_off";

        if (vibe == 1)
            sound_vibe.GetComponent<UISprite>().spriteName = "option_sound_on";
        else
            sound_vibe.GetComponent<UISprite>().spriteName = "option_sound_off";
    }

    /// <summary>
    /// Flips the stored bgm option between 0 and 1; a stored value other than 0 or 1 is left as it
    /// is. The music channel is then muted unless the saved value is 1.
    /// </summary>
    void ClickBGM()
    {
        AudioManager.Instance.Play(9, false, "effect", 1);

        bgm = SaveLoadManager.Instance.GetOption("bgm");

        if (bgm == 0)
        {
            SaveLoadManager.Instance.SetOption("bgm", 1);
            bgm = 1;
            sound_bgm.transform.localPosition = Vector3.left * 35;
            sound_bgm.GetComponent<UISprite>().spriteName = "option_sound_on";
        }
        else if (bgm == 1)
        {
            SaveLoadManager.Instance.SetOption("bgm", 0);
            bgm = 0;
            sound_bgm.transform.localPosition = Vector3.left * -35;
            sound_bgm.GetComponent<UISprite>().spriteName = "option_sound_off";
        }

        // Reads the saved value again, so muting follows what was stored rather than the local
        // field.
        AudioManager.Instance.ZeroVolume("bgm", SaveLoadManager.Instance.GetOption("bgm") == 1 ? false : true);
    }

    void ClickEffect()
    {
        AudioManager.Instance.Play(9, false, "effect", 1);

        effect = SaveLoadManager.Instance.GetOption("effect");

        if (effect == 0)
        {
            SaveLoadManager.Instance.SetOption("effect", 1);
            effect = 1;
            sound_effect.transform.localPosition = Vector3.left * 35;
            sound_effect.GetComponent<UISprite>().spriteName = "option_sound_on";
        }
        else if (effect == 1)
        {
            SaveLoadManager.Instance.SetOption("effect", 0);
            effect = 0;
            sound_effect.transform.localPosition = Vector3.left * -35;
            sound_effect.GetComponent<UISprite>().spriteName = "option_sound_off";
        }

        AudioManager.Instance.ZeroVolume("effect", SaveLoadManager.Instance.GetOption("effect") == 1 ? false : true);
    }

    /// <summary>
    /// Toggles push, then calls enableService again from the final value, so the service matches
    /// the option even when the stored value was neither 0 nor 1.
    /// </summary>
    void ClickPush()
    {
        AudioManager.Instance.Play(9, false, "effect", 1);

        push = SaveLoadManager.Instance.GetOption("push");

        if (push == 0)
        {
            SaveLoadManager.Instance.SetOption("push", 1);
            IgaworksUnityPluginAOS.LiveOps.enableService(true);
            push = 1;
            sound_push.GetComponent<UISprite>().spriteName = "option_sound_on";
            sound_push.transform.localPosition = Vector3.left * 35;
        }
        else if (push == 1)
        {
            SaveLoadManager.Instance.SetOption("push", 0);
            IgaworksUnityPluginAOS.LiveOps.enableService(false);
            push = 0;
            sound_push.GetComponent<UISprite>().spriteName = "option_sound_off";
            sound_push.transform.localPosition = Vector3.left * -35;
        }
        if (push == 1)
        {
            IgaworksUnityPluginAOS.LiveOps.enableService(true);
        }
        else
        {
            IgaworksUnityPluginAOS.LiveOps.enableService(false);
        }
    }

    /// <summary>
    /// Only stores the vibration setting and updates its switch; nothing else here reads it.
    /// </summary>
    void ClickViberate()
    {
        AudioManager.Instance.Play(9, false, "effect", 1);

        vibe = SaveLoadManager.Instance.GetOption("viberate");

        if (vibe == 0)
        {
            SaveLoadManager.Instance.SetOption("viberate", 1);
            vibe = 1;
            sound_vibe.GetComponent<UISprite>().spriteName = "option_sound_on";
            sound_vibe.transform.localPosition = Vector3.left * 35;
        }
        else if (vibe == 1)
        {
            SaveLoadManager.Instance.SetOption("viberate", 0);
            vibe = 0;
            sound_vibe.GetComponent<UISprite>().spriteName = "option_sound_off";
            sound_vibe.transform.localPosition = Vector3.left * -35;
        }
    }

    /// <summary>
    /// The barracks option is saved and shown as a check mark only.
    /// </summary>
    void ClickBarracks()
    {
        AudioManager.Instance.Play(9, false, "effect", 1);

        barracks = SaveLoadManager.Instance.GetOption("barracks");

        if (barracks == 0)
        {
            SaveLoadManager.Instance.SetOption("barracks", 1);
            barracks = 1;
        }
        else if (barracks == 1)
        {
            SaveLoadManager.Instance.SetOption("barracks", 0);
            barracks = 0;
        }

        check_barracks.SetActive(barracks == 1 ? true : false);
    }

    /// <summary>
    /// Saves the character auto option and sets CommonValue.ingame_auto_char at once, with the same
    /// 0/1 rule as the other toggles.
    /// </summary>
    void ClickCharAuto()
    {
        AudioManager.Instance.Play(9, false, "effect", 1);

        charauto = SaveLoadManager.Instance.GetOption("charauto");

        if (charauto == 0)
        {
            SaveLoadManager.Instance.SetOption("charauto", 1);
            charauto = 1;
            CommonValue.Instance.ingame_auto_char = true;
        }
        else if (charauto == 1)
        {
            SaveLoadManager.Instance.SetOption("charauto", 0);
            charauto = 0;
            CommonValue.Instance.ingame_auto_char = false;
        }

        check_charauto.SetActive(charauto == 1 ? true : false);
    }

    /// <summary>
    /// Saves the soldier auto option and updates CommonValue.ingame_auto_solidier to match.
    /// </summary>
    void ClickSolAuto()
    {
        AudioManager.Instance.Play(9, false, "effect", 1);

        solauto = SaveLoadManager.Instance.GetOption("solauto");

        if (solauto == 0)
        {
            SaveLoadManager.Instance.SetOption("solauto", 1);
            solauto = 1;
            CommonValue.Instance.ingame_auto_solidier = true;
        }
        else if (solauto == 1)
        {
            SaveLoadManager.Instance.SetOption("solauto", 0);
            solauto = 0;
            CommonValue.Instance.ingame_auto_solidier = false;
        }

        check_solauto.SetActive(solauto == 1 ? true : false);
    }
    #endregion

    #region Close

    /// <summary>
    /// Releases the world collider through panel_back, then hides every sub-panel whichever one was
    /// open, so a single handler can serve all of them.
    /// </summary>
    public void Close()
    {
        AudioManager.Instance.Play(72, false, "effect", 1);

        // 월드충돌 제켜
        menuMng.ClosePopupWorldCheck(panel_back);
        panel_back.SetActive(false);
        panel_sound.SetActive(false);
        panel_coupon.SetActive(false);
        panel_personal.SetActive(false);
    }

    #endregion

}
