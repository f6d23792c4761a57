/*
 * Wraps Heyzap interstitial and incentivized ads behind static calls for Unity, and does SDK work
 * only on Android and iPhone players. Init starts the SDK, attaches both display listeners, then
 * prefetches one ad of each kind; each show requests the next fetch straight away. The
 * interstitial listener shows the first fetched interstitial while Controller.canPlayStartingAd is
 * set. Reward handlers are held in RewardedVideoSeenComplete, which both the incentivized listener
 * and GiveAward invoke. Interstitials are neither fetched nor shown when Controller.isProVersion
 * is true.
 */
using UnityEngine;
public static class AdManager
{
    private static string heyzapPublisherId = "YOUR_HEYZAP_PUBLISHER_ID";

    /// <summary>
    /// Only the "failed", "available" and "fetched_failed" states do anything here; the others have
    /// empty branches.
    /// </summary>
    private static HZInterstitialAd.AdDisplayListener interstitialListener = delegate(string adState, string adTag)
    {
        if (adState.Equals("show"))
        {
        }
        if (adState.Equals("hide"))
        {
        }
        if (adState.Equals("click"))
        {

        }
        if (adState.Equals("failed"))
        {
            Debug.Log("ad failed state= " + adState);
        }
        if (adState.Equals("available"))
        {
            Debug.Log("ad fetched= " + adState);
            if(Controller.canPlayStartingAd)
            {
                AdManager.ShowInterstitial();
                // Clearing the flag matters because ShowInterstitial refetches, and the next
                // "available" event would otherwise show another ad automatically.
                Controller.canPlayStartingAd = false;
            }
        }
        if (adState.Equals("fetched_failed"))
        {
            Debug.Log("ad fetch failed state= " + adState);
        }
        if (adState.Equals("audio_starting"))
        {
        }
        if (adState.Equals("audio_finished"))
        {
        }
    };

    
    private static HZIncentivizedAd.AdDisplayListener incentivizedListener = delegate(string adState, string adTag) {
        if (adState.Equals("show"))
        {
        }
        if (adState.Equals("hide"))
        {
        }
        if (adState.Equals("click"))
        {

        }
        if (adState.Equals("failed"))
        {
            Debug.Log("heyzap failed to load");
        }
        if (adState.Equals("available"))
        {
        }
        if (adState.Equals("fetched_failed"))
        {
            Debug.Log("heyzap fetching failed");
        }
        // Only a complete view runs the reward handler; an incomplete result grants nothing.
        if (adState.Equals("incentivized_result_complete"))
        {
            if (RewardedVideoSeenComplete != null)
            {
                RewardedVideoSeenComplete();
            }
        }
        if (adState.Equals("incentivized_result_incomplete"))
        {

        }
    };

	public static void Init () {
        if ((Application.platform == RuntimePlatform.Android) || (Application.platform == RuntimePlatform.IPhonePlayer))
        {
            HeyzapAds.start(heyzapPublisherId, HeyzapAds.FLAG_NO_OPTIONS);
            // Listeners are attached before the fetches below, so the "available" event from the
            // first interstitial fetch reaches interstitialListener.
            HZIncentivizedAd.setDisplayListener(incentivizedListener);
            HZInterstitialAd.setDisplayListener(interstitialListener);
        }
        
        // On other platforms both cache methods skip their SDK calls, so Init does nothing there.
        CacheInterstitial();
        CacheRewardedVideo();
	}
	
	#region Chartboost Callback Registration

	public static void RegisterCallbacks (string name){
		if(Application.platform == RuntimePlatform.IPhonePlayer){
		}
	}
	
	public static void UnRegisterCallbacks () {
		if(Application.platform == RuntimePlatform.IPhonePlayer){
		}
	}
	#endregion
	
	#region Controller Registration

    public delegate void AdManagerDelegate();
    public static event AdManagerDelegate RewardedVideoSeenComplete;

    /// <summary>
    /// Plain assignment replaces any earlier handler, so at most one reward handler is registered
    /// at a time.
    /// </summary>
    public static void RegisterRewardVideoCompletion(AdManagerDelegate del)
    {
        UnRegisterRewardVideoCompletion();

        RewardedVideoSeenComplete = del;
    }

    public static void UnRegisterRewardVideoCompletion()
    {
        if( RewardedVideoSeenComplete != null)
        {
            RewardedVideoSeenComplete = null;
        }
    }
	
	#endregion
	
	#region Interface
	public static void ShowMoreApps () {
        if ((Application.platform == RuntimePlatform.Android) || (Application.platform == RuntimePlatform.IPhonePlayer))
        {
            Debug.Log("Chartboost Show More Apps");
        }
	}

    /// <summary>
    /// Always true, so on mobile ShowRewardedVideo always shows and never returns false.
    /// </summary>
    public static bool IsRewardedVideoAvailable()
    {
        return true;
    }
	
    public static bool ShowRewardedVideo()
    {
        Debug.Log("展示激励视频");

        // Off mobile this reports success without showing anything or running the reward handler.
        if ( (Application.platform != RuntimePlatform.Android) && (Application.platform != RuntimePlatform.IPhonePlayer) ) {
            return true;
        }

        if (IsRewardedVideoAvailable())
        {
            HZIncentivizedAd.show("default");

            // The refetch is skipped if a "default" incentivized ad is still reported as
            // available.
            CacheRewardedVideo();

            return true;
        }
        return false;
	}

    public static void CacheRewardedVideo () {
        if ((Application.platform == RuntimePlatform.Android) || (Application.platform == RuntimePlatform.IPhonePlayer)) {
            if(!HZIncentivizedAd.isAvailable("default"))
                HZIncentivizedAd.fetch("default");
        }
    }

	private static void CacheInterstitial () {
        if ((Application.platform == RuntimePlatform.Android) || (Application.platform == RuntimePlatform.IPhonePlayer)) {
            if(!Controller.isProVersion )
                HZInterstitialAd.fetch("default");
        }
	}
	
	public static void ShowInterstitial () {
        Debug.Log("Ad Show Interstial");
        if ((Application.platform == RuntimePlatform.Android) || (Application.platform == RuntimePlatform.IPhonePlayer) ) {
            if(!Controller.isProVersion )
            {
                HZInterstitialAd.show("default");
                CacheInterstitial();
            }
        }
    }

    /// <summary>
    /// Runs the same handler as a completed rewarded video, so a caller can grant the reward
    /// without any ad being watched.
    /// </summary>
    public static void GiveAward () {

        if (RewardedVideoSeenComplete != null)
        {
            RewardedVideoSeenComplete();
        }
    }

    #region Vungle Callback Listeners
    private static void OnCachedVungle () {
		Debug.Log("Vungle Cached");
	}
	
	private static void OnViewedVungle (double timeWatched, double totalDuration) {
		Debug.Log("On Viewed Vungle timeWatched= " + timeWatched + " duration= " + totalDuration);
   }
    #endregion
	#endregion
}
