// Stand-in for the IronSource SDK (global namespace): IronSource.Agent, whose ads load, show and close via IronSourceEvents on later frames.
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class IronSource
{
    /// <summary>Test switch: loads (interstitial and rewarded video) fail with a no-fill error.</summary>
    public static bool SimulateLoadFailure;

    /// <summary>Test switch: showing a ready ad fails with a show error.</summary>
    public static bool SimulateShowFailure;

    /// <summary>Test switch: a rewarded video is closed before its end, without the reward.</summary>
    public static bool SimulateNoReward;

    static readonly IronSource agent = new IronSource();

    readonly HashSet<string> adUnits = new HashSet<string>();
    bool interstitialReady;
    bool rewardedVideoAvailable;

    IronSource()
    {
    }

    public static IronSource Agent
    {
        get { return agent; }
    }

    /// <summary>
    /// appKey is ignored and no SDK session starts; only the ad units are kept. As in the SDK,
    /// listing rewarded video starts its loading without a separate call.
    /// </summary>
    public void init(string appKey, params string[] adUnits)
    {
        this.adUnits.UnionWith(adUnits);
        if (this.adUnits.Contains(IronSourceAdUnits.REWARDED_VIDEO))
        {
            LoadRewardedVideo();
        }
    }

    /// <summary>
    /// Empty body: consent reaches no ad network here, while the SDK passes it on to the networks
    /// it mediates. onApplicationPause below is likewise a no-op in this stub.
    /// </summary>
    public void setConsent(bool consent)
    {
    }

    public void onApplicationPause(bool isPaused)
    {
    }

    public void validateIntegration()
    {
        Debug.Log("IronSource stand-in: no adapters to validate.");
    }

    /// <summary>
    /// Always returns the same fixed value, whereas the SDK reports the device's advertising id.
    /// </summary>
    public string getAdvertiserId()
    {
        return "00000000-0000-0000-0000-000000000000";
    }

    public void loadInterstitial()
    {
        Engine.Post(() =>
        {
            if (!adUnits.Contains(IronSourceAdUnits.INTERSTITIAL))
            {
                IronSourceEvents.RaiseInterstitialAdLoadFailed(new IronSourceError(508, "Interstitial was not initialized"));
            }
            else if (SimulateLoadFailure)
            {
                IronSourceEvents.RaiseInterstitialAdLoadFailed(new IronSourceError(509, "No ads to show"));
            }
            else
            {
                interstitialReady = true;
                IronSourceEvents.RaiseInterstitialAdReady();
            }
        });
    }

    public bool isInterstitialReady()
    {
        return interstitialReady;
    }

    public void showInterstitial(string placementName)
    {
        if (!interstitialReady || SimulateShowFailure)
        {
            Engine.Post(() => IronSourceEvents.RaiseInterstitialAdShowFailed(new IronSourceError(520, "Show failed")));
            return;
        }
        interstitialReady = false;
        Engine.Post(() =>
        {
            IronSourceEvents.RaiseInterstitialAdOpened();
            IronSourceEvents.RaiseInterstitialAdShowSucceeded();
            Engine.Post(IronSourceEvents.RaiseInterstitialAdClosed);
        });
    }

    public bool isRewardedVideoAvailable()
    {
        return rewardedVideoAvailable;
    }

    public void showRewardedVideo(string placementName)
    {
        if (!rewardedVideoAvailable || SimulateShowFailure)
        {
            Engine.Post(() => IronSourceEvents.RaiseRewardedVideoAdShowFailed(new IronSourceError(520, "Show failed")));
            return;
        }
        rewardedVideoAvailable = false;
        bool rewarded = !SimulateNoReward;
        Engine.Post(() =>
        {
            IronSourceEvents.RaiseRewardedVideoAvailabilityChanged(false);
            IronSourceEvents.RaiseRewardedVideoAdOpened();
            IronSourceEvents.RaiseRewardedVideoAdStarted();
            Engine.Post(() =>
            {
                if (rewarded)
                {
                    IronSourceEvents.RaiseRewardedVideoAdEnded();
                    IronSourceEvents.RaiseRewardedVideoAdRewarded(new IronSourcePlacement(placementName, "Reward", 1));
                }
                IronSourceEvents.RaiseRewardedVideoAdClosed();
                // Rewarded videos load the next one by themselves.
                LoadRewardedVideo();
            });
        });
    }

    void LoadRewardedVideo()
    {
        Engine.Post(() =>
        {
            if (!SimulateLoadFailure && !rewardedVideoAvailable)
            {
                rewardedVideoAvailable = true;
                IronSourceEvents.RaiseRewardedVideoAvailabilityChanged(true);
            }
        });
    }
}

public sealed class IronSourceConfig
{
    static readonly IronSourceConfig instance = new IronSourceConfig();

    IronSourceConfig()
    {
    }

    public static IronSourceConfig Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Empty body: unlike in the SDK, the client-side callback switch changes nothing here.
    /// </summary>
    public void setClientSideCallbacks(bool status)
    {
    }
}

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
    public const string INTERSTITIAL = "interstitial";
}

public class IronSourceError
{
    readonly int code;
    readonly string description;

    public IronSourceError(int code, string description)
    {
        this.code = code;
        this.description = description;
    }

    public int getCode()
    {
        return code;
    }

    public string getDescription()
    {
        return description;
    }

    public override string ToString()
    {
        return code + " : " + description;
    }
}

public class IronSourcePlacement
{
    readonly string placementName;
    readonly string rewardName;
    readonly int rewardAmount;

    public IronSourcePlacement(string placementName, string rewardName, int rewardAmount)
    {
        this.placementName = placementName;
        this.rewardName = rewardName;
        this.rewardAmount = rewardAmount;
    }

    public string getPlacementName()
    {
        return placementName;
    }

    public string getRewardName()
    {
        return rewardName;
    }

    public int getRewardAmount()
    {
        return rewardAmount;
    }
}
