// Stand-in for the Heyzap ad service: a plain one with no network. fetch makes an ad of a tag
// available and reports "available"; show of an available ad reports "show" (a video then
// "incentivized_result_complete") and "hide", show of none reports "failed". Reports reach the
// listener on a later frame, as from a network.
using System.Collections.Generic;
using UnityEngine;

public static class HeyzapAds
{
	public const int FLAG_NO_OPTIONS = 0;

	public static void start(string publisherId, int options)
	{
		Debug.Log("[heyzap] started");
	}
}

/// <summary>One kind of ad: its listener and the tags with an ad ready.</summary>
internal class HeyzapAdKind
{
	private readonly string kind;
	private readonly bool isVideo;
	private readonly HashSet<string> available = new HashSet<string>();
	public System.Action<string, string> listener;

	public HeyzapAdKind(string kind, bool isVideo)
	{
		this.kind = kind;
		this.isVideo = isVideo;
	}

	public void Fetch(string tag)
	{
		available.Add(tag);
		Report("available", tag);
	}

	public void Show(string tag)
	{
		if (!available.Remove(tag))
		{
			Report("failed", tag);
			return;
		}
		Debug.Log("[heyzap] " + kind + " shown");
		Report("show", tag);
		if (isVideo)
			Report("incentivized_result_complete", tag);
		Report("hide", tag);
	}

	public bool IsAvailable(string tag)
	{
		return available.Contains(tag);
	}

	private void Report(string state, string tag)
	{
		Engine.Post(() => { if (listener != null) listener(state, tag); });
	}
}

public static class HZInterstitialAd
{
	public delegate void AdDisplayListener(string adState, string adTag);

	private static readonly HeyzapAdKind ads = new HeyzapAdKind("interstitial", false);

	public static void setDisplayListener(AdDisplayListener listener) { ads.listener = (s, t) => listener(s, t); }
	public static void fetch(string tag) { ads.Fetch(tag); }
	public static void show(string tag) { ads.Show(tag); }
	public static bool isAvailable(string tag) { return ads.IsAvailable(tag); }
}

public static class HZIncentivizedAd
{
	public delegate void AdDisplayListener(string adState, string adTag);

	private static readonly HeyzapAdKind ads = new HeyzapAdKind("rewarded video", true);

	public static void setDisplayListener(AdDisplayListener listener) { ads.listener = (s, t) => listener(s, t); }
	public static void fetch(string tag) { ads.Fetch(tag); }
	public static void show(string tag) { ads.Show(tag); }
	public static bool isAvailable(string tag) { return ads.IsAvailable(tag); }
}
