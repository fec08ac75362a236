// Stand-in for NGUI: a click on its object (the "OnClick" message a touch sends) sets its target object
// active (state true) or inactive.
using UnityEngine;

public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;

	void OnClick()
	{
		if (target != null) target.SetActive(state);
	}
}
