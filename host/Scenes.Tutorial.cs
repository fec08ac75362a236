// The start's scene table, the tutorial's part: the tutorial panel of the battle, the world battle
// and the village, with its text and its button that goes on.
using UnityEngine;

static partial class Scenes
{
	/// <summary>The panel, hidden until a tutorial opens it: "label_tuto", the step's text, and
	/// "btn_tutonext", which ends the step.</summary>
	static GameObject TutorialPanel()
	{
		GameObject panel = Root("panel_tuto", typeof(TutorialManager));
		TutorialManager tuto = panel.GetComponent<TutorialManager>();
		tuto.label_tuto = Child(panel, "label_tuto", typeof(UILabel)).GetComponent<UILabel>();
		Button(panel, "btn_tutonext", panel, "FinishTutorial");
		panel.SetActive(false);
		return panel;
	}
}
