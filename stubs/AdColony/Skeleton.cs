// Stand-in for the AdColony ads SDK: declaration skeleton (issue 6).
namespace AdColony { public class InterstitialAd { } }
