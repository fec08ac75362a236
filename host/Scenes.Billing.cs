// The start's scene table, billing and sign-in: the options' entries that restore the store's purchases
// (VelrotixIap, in the village) and sign in with Facebook (AndroidManager, the Android bridge kept from
// Dummy). The billing stand-in has nothing to restore and the Java side signs nobody in.
using UnityEngine;

static partial class Scenes
{
	/// <summary>In the options' side menu (menu.panel_option): "btn_restore" sends restorePurchases to the
	/// store's listener, "btn_facebook" FacebookLogin to the Android bridge.</summary>
	static void Billing(MenuManager menu, GameObject iap)
	{
		Button(menu.panel_option, "btn_restore", iap, "restorePurchases");
		Button(menu.panel_option, "btn_facebook", AndroidManager.Instance != null ? AndroidManager.Instance.gameObject : null, "FacebookLogin");
	}
}
