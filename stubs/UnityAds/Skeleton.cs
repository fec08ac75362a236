// Stand-in for Unity Ads (shows nothing, reports the ad watched): declaration skeleton (issue 6).
namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }
}
