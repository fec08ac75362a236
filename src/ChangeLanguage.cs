/*
 * Builds a UILabel's text from the localized entry for code, optionally added after the label's
 * current text. A fixed string and then a second localized entry can follow, each with a leading
 * space when isNextFinishAddSpace is set. Finally every X can be replaced by strX.
 */
using UnityEngine;

public class ChangeLanguage : MonoBehaviour {
	public int		code;

	public bool		isNextAdd;

    public bool     isChange1;
    public string   X;
    public string   strX;
	
	public bool		isNextFinishAdd;
	public string	finishAddStr;
	public bool		isNextFinishCodeAdd;
	public bool		isNextFinishAddSpace;
	public int		finishAddCode;
	/// <summary>
	/// Set this false to skip Start, so that a caller runs SetLabel itself.
	/// </summary>
	public bool		isStart = true;
	string			str;

	void Start() {
		if(isStart) {
			SetLabel();
		}
	}

	public void SetLabel() {
		if(isNextAdd) {
			// Appending reads the current label text, so each extra SetLabel call with isNextAdd
			// adds the localized text again.
			str = GetComponent<UILabel>().text;
			str += Language.Instance.GetText(code);
		}else {
			str = Language.Instance.GetText(code);
		}

		if(isNextFinishAdd) {
			if(isNextFinishAddSpace) {
				str += " ";
			}
			str += finishAddStr;
		}
		if(isNextFinishCodeAdd) {
			if(isNextFinishAddSpace) {
				str += " ";
			}
			str += Language.Instance.GetText(finishAddCode);
		}
        if(isChange1) {
            str = str.Replace(X, strX);
        }

		GetComponent<UILabel>().text = str;
		GetComponent<UILabel>().MakePixelPerfect();
	}
}
