/*
 * Checks a nickname typed into an input field and, if it passes the local rules, asks the server
 * to set it. Init must run first: it stores the menu manager, resets the info label and picks a
 * length limit from the selected language. Each rejection shows a red message and schedules
 * BeforeInfo through Invoke to restore the default text after 3 seconds. On success, the menu
 * label, DataBase.nick and the client are updated before the window closes. TemaEffect separately
 * raises the theme and stage maximums, runs the menu's effect and then destroys this object.
 */
using UnityEngine;
using System.Collections;

/*
 * 닉네임 변경 클래스
 */

public class SettingNickname : MonoBehaviour {

#region Variables
	private MenuManager menuMng;    //!< 메뉴매니저 포인터
    public UIInput inputname;       //!< 이름 입력창 포인터
    public UILabel label_info;      //!< 설명 글 포인터
    /// <summary>
    /// Stays 0 for any language not in Init's switch, so every name then fails the length check.
    /// </summary>
    private int nicklength;         //!< 입력 가능한 닉네임 길이
#endregion
	
#region Flow Control
	// 초기화
    public void Init (MenuManager _mng) {
        menuMng = _mng;
		BeforeInfo();
		
        menuMng.worldCol.SetActive(true);
        
        // Limits are counted in characters: 8 for Korean and Traditional Chinese, 16 for English
        // and Indonesian, 30 for Persian.
        switch(DataBase.Instance.selectLanguage)
        {
            case TYPE_LANGUAGE.KOREAN:
            case TYPE_LANGUAGE.CHINATRADITIONAL:
                nicklength = 8;
                    break;
            case TYPE_LANGUAGE.ENGLISH:
            case TYPE_LANGUAGE.INDONESIA:
                nicklength = 16;
                    break;
            case TYPE_LANGUAGE.PERSIA:
                nicklength = 30;
                    break;
        }
	}
#endregion
	
#region Method
    // 닉네임 체크
    public IEnumerator CheckNickname()
    {
        // Only one to eight spaces are caught here; a longer all-space name is still rejected by
        // the loop below, since space lies in the '\0'–'/' range.
        if (inputname.label.text == string.Empty || inputname.label.text == null ||
            inputname.label.text == " " || inputname.label.text == "  " || inputname.label.text == "   " ||
            inputname.label.text == "    " || inputname.label.text == "     " || inputname.label.text == "      " ||
            inputname.label.text == "       " || inputname.label.text == "        ")
        {
            label_info.text = Language.Instance.GetText(427);
            label_info.color = Constants.COLOR_DEFAULTRED;
            label_info.MakePixelPerfect();
            Invoke("BeforeInfo", 3f);
            yield break;
        }

        foreach (var item in inputname.label.text)
        {
            // Rejects every ASCII character except digits and letters; characters above '\x7f',
            // such as Hangul, pass. "ab_1" fails at '_', which lies between '[' and '`'.
            if ((item >= '\0' && item <= '/') || (item >= ':' && item <= '@') ||
                (item >= '[' && item <= '`') || (item >= '{' && item <= '\x7f'))
            {
                label_info.text = Language.Instance.GetText(424);
                label_info.color = Constants.COLOR_DEFAULTRED;
                label_info.MakePixelPerfect();
                Invoke("BeforeInfo", 3f);
                yield break;
            }
        }

        // Length is the number of UTF-16 chars, so nine Korean syllables fail the limit of 8.
        if (inputname.label.text.Length > nicklength)
        {
            label_info.text = Language.Instance.GetText(425);
            label_info.color = Constants.COLOR_DEFAULTRED;
            label_info.MakePixelPerfect();
            Invoke("BeforeInfo", 3f);
            yield break;
        }

        // A name equal to text 426 is refused with the same message as invalid characters.
        if (inputname.label.text == Language.Instance.GetText(426))
        {
            label_info.text = Language.Instance.GetText(424);
            label_info.color = Constants.COLOR_DEFAULTRED;
            label_info.MakePixelPerfect();
            Invoke("BeforeInfo", 3f);
            yield break;
        }


        WWWForm form = new WWWForm();
        form.AddField("uid", DataBase.Instance.uid);
        form.AddField("nick", inputname.label.text);

        BackGround.ServerCallback sv = (bool iserror, string wwwtext) =>
        {
            if (!iserror)
            {
                // "overlap" means the name is taken; "error" and transport failures open popups 0
                // and 1. Any other reply is taken as success.
                if (wwwtext == "overlap")
                {
                    label_info.text = Language.Instance.GetText(424);
                    label_info.color = Constants.COLOR_DEFAULTRED;
                    label_info.MakePixelPerfect();
                    Invoke("BeforeInfo", 3f);
                }
                else if (wwwtext == "error")
                {
                    BackGround.Instance.OpenErrorPopup("SETNICK", 0);
                }
                else
                {
                    menuMng.label_nickname.text = inputname.label.text;
                    menuMng.label_nickname.MakePixelPerfect();
                    DataBase.Instance.nick = inputname.label.text;

                    SaveLoadManager.Instance.client.ChangeNickname();

                    if (menuMng.isTutoing)
                    {
                        // During the tutorial, the tutorial manager is also told that the nickname
                        // was set.
                        menuMng.mng_tuto.SetNickname();
                    }

                    Close();
                }
            }
            else
            {
                BackGround.Instance.OpenErrorPopup("SETNICK", 1);
            }
        };

        yield return BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "USER/checkNickname.php", "setnick", sv, true));
    }
	
	// 기본 정보로 변경
    void BeforeInfo()
    {
        label_info.color = Color.white;
        label_info.text = Language.Instance.GetText(423);
        label_info.MakePixelPerfect();
    }
	
	// 창 닫기
    void Close()
    {
        AudioManager.Instance.Play(9);
        
        // Stops coroutines started on this component before hiding the window.
        StopAllCoroutines();
        gameObject.SetActive(false);
    }
	
#endregion

#region Tema Effect
	IEnumerator TemaEffect () {

		// Raises the theme maximum by one and the stage maximum, then sets the next-open fields to
		// 1.
		SaveLoadManager.Instance.SetMaxTemaAdd(1);
		SaveLoadManager.Instance.SetMaxStageAdd();

		// 맥스조건 확인
		CommonValue.Instance.nextStarOpenTema = 1;
		CommonValue.Instance.nextInfoOpenTema = 1;

		CommonValue.Instance.nextStarOpenStage = 1;
		
		// Started on menuMng by name; this coroutine waits for it to finish, then pauses 0.5
		// seconds before destroying this object.
		yield return menuMng.StartCoroutine("TemaEffect");	// 테마 뉴 이팩트 실행
		yield return new WaitForSeconds(0.5f);

		Destroy(gameObject);
	}
#endregion
} // end class - SettingNickname
