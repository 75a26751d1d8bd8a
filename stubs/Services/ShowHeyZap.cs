// Stand-in for the HeyZap ads wrapper (outside service that cannot be had here): no ad is ever available.
using System;
using UnityEngine;

public static class ShowHeyZap
{
    public static bool IsIncentivizedAvailable()
    {
        return false;
    }

    public static void ShowIncentivizedVideo(Action<bool> onFinished)
    {
        NoAd("incentivized video", onFinished);
    }

    public static void ShowInterstitial(Action<bool> onClosed)
    {
        NoAd("interstitial", onClosed);
    }

    static void NoAd(string kind, Action<bool> callback)
    {
        Debug.Log("Ads: no " + kind + " ad available");
        if (callback != null)
        {
            callback(false);
        }
    }
}
