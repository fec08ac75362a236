// Stand-in for the AdColony ads SDK: nothing is shown; a requested interstitial is ready at once, and
// showing it grants its reward (the ad watched to its end) through OnRewardGranted.
using System;

namespace AdColony
{
	public class AppOptions
	{
	}

	public class AdOptions
	{
		public bool ShowPrePopup;
		public bool ShowPostPopup;
	}

	public class InterstitialAd
	{
		public readonly string ZoneId;

		internal InterstitialAd(string zoneId)
		{
			ZoneId = zoneId;
		}
	}

	public static class Ads
	{
		public static event Action<InterstitialAd> OnRequestInterstitial;
		public static event Action<string, bool, string, int> OnRewardGranted;

		public static void Configure(string appId, AppOptions appOptions, string[] zoneIds)
		{
		}

		public static void RequestInterstitialAd(string zoneId, AdOptions adOptions)
		{
			if (OnRequestInterstitial != null)
				OnRequestInterstitial(new InterstitialAd(zoneId));
		}

		// The reward's name and amount are set on the ad service, which is not reached: none and one.
		public static void ShowAd(InterstitialAd ad)
		{
			if (OnRewardGranted != null)
				OnRewardGranted(ad.ZoneId, true, string.Empty, 1);
		}
	}
}
