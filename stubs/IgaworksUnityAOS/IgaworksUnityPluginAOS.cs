// Stand-in for the IGAWorks Android plugin (analytics, sessions, LiveOps pushes and popups): records
// nothing, schedules no push and shows no popup.
namespace IgaworksUnityAOS
{
	public class IgaworksUnityPluginAOS
	{
		public static void InitPlugin()
		{
		}

		public class Common
		{
			public static void startApplication()
			{
			}

			public static void startSession()
			{
			}

			public static void endSession()
			{
			}
		}

		public class LiveOps
		{
			public static void resume()
			{
			}

			public static void enableService(bool enable)
			{
			}

			public static void setNormalClientPushEvent(long seconds, string text, int pushId, bool alwaysShow)
			{
			}

			public static void cancelClientPushEvent(int pushId)
			{
			}

			public static void showPopUp(string spaceKey)
			{
			}
		}
	}
}
