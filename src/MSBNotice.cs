/*
 * Shows a notice popup for one named notice, with a checkbox that is saved as an option. StartInit
 * must be called first, because Init, Close and RealClose all use the menu manager it stores.
 */
using UnityEngine;

public class MSBNotice : MonoBehaviour {

	private MenuManager menuMng;
	public UISprite sprite;
	public GameObject checkicon;

	private string noticename;
	private bool checkview;

	public void StartInit(MenuManager _menuMng, string _noticename, int depth) {

		menuMng = _menuMng;
		checkview = false;

		noticename = _noticename;
		// The sprite is chosen by name, for example "notice_event".
		sprite.spriteName = "notice_"+_noticename;
		sprite.MakePixelPerfect ();

		checkicon.SetActive (false);
		GetComponent<UIPanel>().depth = depth;

		transform.localPosition = new Vector3 (640f, -360f, 0f);
	}

	public void Init() {
		menuMng.worldCol.SetActive (false);
	}

	private void CheckView() {
		if (checkview) {
			checkview = false;
		} else {
			checkview = true;
		}
		checkicon.SetActive (checkview);
		// A checked box saves 0 and an unchecked box saves 1.
		SaveLoadManager.Instance.SetOption (noticename, checkview ? 0: 1);
	}

	public void Close() {
		menuMng.NoticeExit (gameObject);
	}

	public void RealClose() {
		menuMng.CloseBigPanel (null);
		menuMng.ClosePopupWorldCheck (null);
		Destroy (gameObject);
	}
}
