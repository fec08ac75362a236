// Stand-in for 2D Toolkit: a touchable item. A finger going down on it ("OnPress" true) sends the down
// message; a tap (the "OnClick" message a touch sends, and the start's `click` command) sends the
// release message and then the click message; a finger lifted after a drag ("OnPress" false) sends
// the release message alone. Each goes with the item as the argument to sendMessageTarget; with no
// target set (no prefab wires one here), to the item's object and each object above it.
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public string SendMessageOnDownMethodName = "";
	public string SendMessageOnClickMethodName = "";
	public string SendMessageOnUpMethodName = "";
	public bool registerPressFromChildren;
	public bool isHoverEnabled;
	public GameObject sendMessageTarget;

	void OnPress(bool pressed)
	{
		Send(pressed ? SendMessageOnDownMethodName : SendMessageOnUpMethodName);
	}

	void OnClick()
	{
		Send(SendMessageOnUpMethodName);
		Send(SendMessageOnClickMethodName);
	}

	void Send(string method)
	{
		if (string.IsNullOrEmpty(method)) return;
		if (sendMessageTarget != null) sendMessageTarget.SendMessage(method, this, SendMessageOptions.DontRequireReceiver);
		else gameObject.SendMessageUpwards(method, this, SendMessageOptions.DontRequireReceiver);
	}
}
