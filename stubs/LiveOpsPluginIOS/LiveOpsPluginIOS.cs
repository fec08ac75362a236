// Stand-in for the IGAWorks LiveOps iOS plugin (local pushes and popups): schedules no push and shows
// no popup.
public class LiveOpsPluginIOS
{
	public static void LiveOpsRegisterLocalPushNotification(int pushId, string date, string body, string button, string soundName, int badgeNumber, string customPayload)
	{
	}

	public static void LiveOpsCancelLocalPush(int pushId)
	{
	}

	public static void LiveOpsPopupShowPopups(string spaceKey)
	{
	}
}
