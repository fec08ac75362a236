using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The tutorial panel (panel_tuto) of the battle, the village, the friend's village, the world battle
/// and the pig race. SelectTutorial opens one tutorial and shows its text; the player reads it and
/// closes it with the panel's button (FinishTutorial), which records it as done:
/// tutorials "0" to "8" are the first play, kept in the "tutorial" save value, which goes to the
/// next one (after "8", "100": all done): "0" in the first battle, "1" in the world battle, "2" to
/// "8" one after another in the village, which after the last loads again past the tutorial, its
/// stage line from theme 1, stage 1. The others each mark their trigger in "tutorialtrigger"
/// ("|n|"), the string that the buildings and panels test before they open a tutorial. Both values
/// are sent to the server (USER/setTutorial.php: uid, tutorial, tutorialtrigger).
/// </summary>
public class TutorialManager : MonoBehaviour
{
	// The last tutorial of the first play.
	const int MAINLAST = 8;
	// The text of tutorial n of the first play is Language text TEXT + n.
	const int TEXT = 1700;

	// Tutorial id to the trigger it marks, as the callers pair them.
	static readonly Dictionary<string, string> triggerList = new Dictionary<string, string>()
	{
		{ "9", "1" }, { "10", "2" }, { "11", "3" }, { "12", "4" }, { "13", "5" }, { "14", "6" }, { "15", "7" },
		{ "16", "16" }, { "17", "20" }, { "19", "10" }, { "20", "12" }, { "24", "13" }, { "25", "14" },
		{ "28", "17" }, { "31", "21" }, { "32", "22" }, { "34", "24" }, { "35", "25" }, { "38", "27" }, { "39", "28" },
	};

	/// <summary>
	/// While false, the scroll tutorial still points at the meteo scroll in the blacksmith.
	/// </summary>
	[HideInInspector] public bool isCloseScroll;
	/// <summary>
	/// True while the panel covers the world, so that it counts as an open popup.
	/// </summary>
	[HideInInspector] public bool worldcol;
	/// <summary>
	/// The gacha index the shop sends while a tutorial is open: 1 gives the tutorial's rune.
	/// </summary>
	[HideInInspector] public int runegachaindex;

	/// <summary>
	/// The tutorial's text.
	/// </summary>
	public UILabel label_tuto;

	private string nowStep = string.Empty;

	public void SelectTutorial(string step)
	{
		nowStep = step;
		gameObject.SetActive(true);
		worldcol = true;
		isCloseScroll = false;
		runegachaindex = 1;
		CommonValue.Instance.isTutoring = true;
		int main;
		label_tuto.text = int.TryParse(step, out main) && main <= MAINLAST ? Language.Instance.GetText(TEXT + main) : string.Empty;
	}

	/// <summary>
	/// The nickname tutorial ends when the new nickname is accepted.
	/// </summary>
	public void SetNickname()
	{
		FinishTutorial();
	}

	/// <summary>
	/// The tutorial's gacha gave its rune (already in the inventory): later gachas are plain.
	/// </summary>
	public void SetFindRune(string uid)
	{
		runegachaindex = 0;
	}

	/// <summary>
	/// The panel's close button: the tutorial is done.
	/// </summary>
	void FinishTutorial()
	{
		if (nowStep == string.Empty)
			return;

		string tutorial = SaveLoadManager.Instance.GetSaveData("tutorial");
		string trigger = SaveLoadManager.Instance.GetSaveData("tutorialtrigger");
		if (trigger == null || trigger == string.Empty)
			trigger = "|";

		int main;
		bool first = int.TryParse(nowStep, out main) && main <= MAINLAST;
		if (first)
		{
			tutorial = main == MAINLAST ? "100" : (main + 1).ToString();
			SaveLoadManager.Instance.SetSaveData("tutorial", tutorial);
		}
		else
		{
			string mark = triggerList.ContainsKey(nowStep) ? triggerList[nowStep] : nowStep;
			if (!trigger.Contains("|" + mark + "|"))
				trigger += mark + "|";
			SaveLoadManager.Instance.SetSaveData("tutorialtrigger", trigger);
			// The building whose tutorial this was drops its mark, so that its next tap opens its menu alone.
			if (SaveLoadManager.Instance.menuMng != null && SaveLoadManager.Instance.menuMng.GetSelectBuilding() != null)
				SaveLoadManager.Instance.menuMng.GetSelectBuilding().TriggerCheck();
		}

		nowStep = string.Empty;
		worldcol = false;
		isCloseScroll = true;
		runegachaindex = 0;
		CommonValue.Instance.isTutoring = false;
		if (SaveLoadManager.Instance.menuMng != null)
			SaveLoadManager.Instance.menuMng.isTutoing = false;
		gameObject.SetActive(false);

		WWWForm form = new WWWForm();
		form.AddField("uid", DataBase.Instance.uid);
		form.AddField("tutorial", tutorial == null ? string.Empty : tutorial);
		form.AddField("tutorialtrigger", trigger);
		BackGround.ServerCallback sv = delegate(bool iserror, string wwwtext)
		{
			if (iserror || wwwtext == Constants.SERVER_ERROR)
				BackGround.Instance.OpenErrorPopup("TUTORIAL", iserror ? 1 : 0);
			// Once recorded, the village's steps follow one another; after the last, the village
			// past the tutorial.
			else if (first && SaveLoadManager.Instance.menuMng != null && tutorial != "100")
				SaveLoadManager.Instance.menuMng.StartTuto(tutorial);
			else if (first && SaveLoadManager.Instance.menuMng != null)
			{
				SaveLoadManager.Instance.SelectTutoStage();
				SceneManager.Instance.LoadScene("Menu");
			}
		};
		BackGround.Instance.StartCoroutine(BackGround.Instance.StartWWW(form, "USER/setTutorial.php", "tuto_set", sv, false));
	}
}
