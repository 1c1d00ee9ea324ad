// Stands in for the Supersonic ads plug-in: interstitials and rewarded videos are always ready, nothing is shown,
// and a rewarded video reports itself watched at once through SupersonicEvents.onRewardedVideoAdRewardedEvent.
using System;
using UnityEngine;

public class Supersonic
{
	static readonly SupersonicAgent agent = new SupersonicAgent();

	public static SupersonicAgent Agent {
		get { return agent; }
	}
}

public class SupersonicAgent
{
	public bool isInterstitialReady ()
	{
		return true;
	}

	public bool isRewardedVideoAvailable ()
	{
		return true;
	}

	public void showInterstitial (string placementName)
	{
		Debug.Log("Supersonic: interstitial " + placementName + " (nothing shown)");
	}

	public void showRewardedVideo (string placementName)
	{
		Debug.Log("Supersonic: rewarded video " + placementName + " watched");
		SupersonicEvents.RaiseRewarded(placementName);
	}
}

public static class SupersonicEvents
{
	public static event Action<string> onRewardedVideoAdRewardedEvent;

	internal static void RaiseRewarded (string placementName)
	{
		Action<string> handler = onRewardedVideoAdRewardedEvent;
		if (handler != null) handler(placementName);
	}
}
