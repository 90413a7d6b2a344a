// Stand-in for the Vungle SDK (global namespace): placements load on the next frame, then play, start and finish as completed views.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Vungle
{
    /// <summary>Test switch: loads report the placement as not playable.</summary>
    public static bool SimulateLoadFailure;

    /// <summary>Test switch: playing an ad finishes at once, not started and not completed.</summary>
    public static bool SimulateShowFailure;

    /// <summary>Test switch: the ad is closed before its end (no completed view, so no reward).</summary>
    public static bool SimulateNoReward;

    static readonly HashSet<string> playable = new HashSet<string>();

    public enum Consent
    {
        Accepted,
        Denied,
    }

    public static event Action<string> onLogEvent;
    public static event Action<string, string> onPlacementPreparedEvent;
    public static event Action<string, bool> adPlayableEvent;
    public static event Action<string> onAdStartedEvent;
    public static event Action<string, AdFinishedEventArgs> onAdFinishedEvent;

    public static void updateConsentStatus(Consent consent, string version)
    {
    }

    public static void init(string appId)
    {
    }

    public static void setLogEnable(bool enable)
    {
    }

    public static void onPause()
    {
    }

    public static void onResume()
    {
    }

    public static void loadAd(string placementId)
    {
        bool fail = SimulateLoadFailure;
        Engine.Post(() =>
        {
            if (!fail)
            {
                playable.Add(placementId);
            }
            adPlayableEvent?.Invoke(placementId, !fail);
        });
    }

    public static bool isAdvertAvailable(string placementId)
    {
        return playable.Contains(placementId);
    }

    public static void playAd(string placementId)
    {
        if (!playable.Remove(placementId) || SimulateShowFailure)
        {
            Engine.Post(() => onAdFinishedEvent?.Invoke(placementId, new AdFinishedEventArgs()));
            return;
        }
        bool completed = !SimulateNoReward;
        Engine.Post(() =>
        {
            onAdStartedEvent?.Invoke(placementId);
            Engine.Post(() =>
            {
                onAdFinishedEvent?.Invoke(placementId, new AdFinishedEventArgs { IsCompletedView = completed });
            });
        });
    }
}

public class AdFinishedEventArgs : EventArgs
{
    public bool WasCallToActionClicked { get; set; }
    public bool IsCompletedView { get; set; }
}
