// Stand-in for the IronSource ads plug-in (global namespace): "no ad available". A rewarded video is not
// available and showing one raises onRewardedVideoAdShowFailedEvent, unless a test sets
// IronSourceStandIn.NextVideoRewarded (cleared after one use): then it is available and watched to the end
// (onRewardedVideoAdRewardedEvent).
using System;
using UnityEngine;

public class IronSource
{
	static readonly IronSource agent = new IronSource();

	public static IronSource Agent { get { return agent; } }

	public void init(string appKey) { Debug.Log("IronSource stand-in: init " + appKey); }
	public void setUserId(string userId) { Debug.Log("IronSource stand-in: setUserId " + userId); }
	public void validateIntegration() { }
	public void setAdaptersDebug(bool enabled) { }
	public void loadInterstitial() { Debug.Log("IronSource stand-in: loadInterstitial -> no ad available"); }
	public bool isRewardedVideoAvailable() { return IronSourceStandIn.NextVideoRewarded; }
	public void onApplicationPause(bool isPaused) { }

	public void showRewardedVideo(string placementName)
	{
		if (IronSourceStandIn.NextVideoRewarded)
		{
			IronSourceStandIn.NextVideoRewarded = false;
			Debug.Log("IronSource stand-in: showRewardedVideo " + placementName + " -> watched, rewarded");
			IronSourceEvents.Rewarded(new IronSourcePlacement());
			return;
		}
		Debug.Log("IronSource stand-in: showRewardedVideo " + placementName + " -> no ad available");
		IronSourceEvents.ShowFailed(new IronSourceError(509, "no ad available"));
	}
}

public class IronSourceError
{
	public int Code { get; private set; }
	public string Description { get; private set; }

	public IronSourceError(int code, string description)
	{
		Code = code;
		Description = description;
	}

	public override string ToString() { return Code + " : " + Description; }
}

public class IronSourcePlacement
{
}

public static class IronSourceEvents
{
	public static event Action onRewardedVideoAdOpenedEvent;
	public static event Action onRewardedVideoAdClosedEvent;
	public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
	public static event Action onRewardedVideoAdStartedEvent;
	public static event Action onRewardedVideoAdEndedEvent;
	public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
	public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

	internal static void Rewarded(IronSourcePlacement placement)
	{
		// Handlers of destroyed objects (an earlier start in the same process) are passed over.
		if (onRewardedVideoAdRewardedEvent == null) return;
		foreach (Action<IronSourcePlacement> h in onRewardedVideoAdRewardedEvent.GetInvocationList())
			if (!(h.Target is UnityEngine.Object o) || o != null) h(placement);
	}

	internal static void ShowFailed(IronSourceError error)
	{
		if (onRewardedVideoAdShowFailedEvent != null) onRewardedVideoAdShowFailedEvent(error);
	}
}

public static class IronSourceStandIn
{
	public static bool NextVideoRewarded;
}
