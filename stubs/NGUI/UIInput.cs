// Stand-in for NGUI: a text input. Its value shows in its label; Submit (what the Return key does,
// and the start's `input` command) runs the onSubmit callbacks.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	string mValue = "";
	UILabel mLabel;

	// The label under the input; without one (no scene holds it), a child "Label" is made.
	public UILabel label
	{
		get
		{
			if (mLabel == null) mLabel = GetComponentInChildren<UILabel>();
			if (mLabel == null)
			{
				GameObject go = new GameObject("Label");
				go.transform.SetParent(transform, false);
				mLabel = go.AddComponent<UILabel>();
			}
			return mLabel;
		}
	}

	public string value
	{
		get { return mValue; }
		set
		{
			mValue = value ?? "";
			label.text = mValue;
		}
	}

	public void Submit()
	{
		EventDelegate.Execute(onSubmit);
	}
}
