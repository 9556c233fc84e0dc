// Stand-in for the ad network's SDK, a service that can't be had here: an ad is printed, and a
// shown ad is reported watched.
using System;
using UnityEngine;

public static class AdNetwork
{
    public static bool LoadInterstitial()
    {
        Debug.Log("Ad: interstitial loaded");
        return true;
    }

    public static void Show(string kind, Action onWatched)
    {
        Debug.Log("Ad: " + kind + " shown and watched");
        onWatched?.Invoke();
    }
}
