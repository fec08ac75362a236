// Stand-in for the Vungle ads SDK: nothing is shown; a loaded placement is playable at once, and
// playing it reports a view completed to its end through onAdFinishedEvent.
using System;

public class Vungle
{
	public static event Action<string, bool> adPlayableEvent;
	public static event Action<string, AdFinishedEventArgs> onAdFinishedEvent;

	public static void init(string appId)
	{
	}

	public static void loadAd(string placementId)
	{
		if (adPlayableEvent != null)
			adPlayableEvent(placementId, true);
	}

	public static void playAd(string placementId)
	{
		if (onAdFinishedEvent != null)
			onAdFinishedEvent(placementId, new AdFinishedEventArgs(true));
	}

	public static void onPause()
	{
	}

	public static void onResume()
	{
	}
}

public class AdFinishedEventArgs
{
	public bool IsCompletedView { get; private set; }

	public AdFinishedEventArgs(bool isCompletedView)
	{
		IsCompletedView = isCompletedView;
	}
}
