// Stand-in for Google Mobile Ads: requests are always filled at once and shown ads are only logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>
        /// Only logs the ID; nothing is set up.
        /// </summary>
        public static void Initialize(string appId) => Debug.Log("Mobile ads initialised: " + appId);
    }

    public class AdRequest
    {
        public Dictionary<string, string> Extras = new Dictionary<string, string>();
        internal string Kind => Extras.TryGetValue("npa", out var v) && v == "1" ? "(non-personalised ads)" : "(personalised ads)";

        public class Builder
        {
            readonly AdRequest request = new AdRequest();
            public Builder AddExtra(string key, string value) { request.Extras[key] = value; return this; }
            public AdRequest Build() { var r = new AdRequest(); foreach (var e in request.Extras) r.Extras[e.Key] = e.Value; return r; }
        }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        AdRequest request;
        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request)
        {
            Debug.Log("Interstitial requested: " + adUnitId);
            this.request = request;
        }
        /// <summary>Shows the loaded ad once.</summary>
        public void Show()
        {
            if (request == null) return;
            Debug.Log("Ad shown: interstitial " + adUnitId + " " + request.Kind);
            request = null;
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs { public string Message { get; set; } }
    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

#pragma warning disable CS0067 // OnAdFailedToLoad and OnAdLeavingApplication never happen here
    public class RewardBasedVideoAd
    {
        static RewardBasedVideoAd instance = new RewardBasedVideoAd();
        public static RewardBasedVideoAd Instance => instance;
        internal static void ResetInstance() => instance = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdStarted, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;
        AdRequest request;
        string adUnitId;

        public bool IsLoaded() => request != null;
        public void LoadAd(AdRequest request, string adUnitId)
        {
            Debug.Log("Rewarded video requested: " + adUnitId);
            this.request = request;
            this.adUnitId = adUnitId;
            // OnAdLoaded is raised at once inside LoadAd, while the real SDK loads asynchronously
            // and can raise OnAdFailedToLoad instead.
            Raise(OnAdLoaded, EventArgs.Empty);
        }
        /// <summary>Plays the loaded video to its end: opening, started, rewarded, closed.</summary>
        public void Show()
        {
            if (request == null) return;
            Debug.Log("Ad shown: rewarded video " + adUnitId + " " + request.Kind);
            request = null;
            Raise(OnAdOpening, EventArgs.Empty);
            Raise(OnAdStarted, EventArgs.Empty);
            // The reward here is always type "reward" and amount 1, while the real SDK reports the
            // reward set up for the ad unit.
            Raise(OnAdRewarded, new Reward { Type = "reward", Amount = 1 });
            Raise(OnAdClosed, EventArgs.Empty);
        }
        void Raise<T>(EventHandler<T> handler, T args)
        {
            if (handler == null) return;
            foreach (EventHandler<T> h in handler.GetInvocationList()) Engine.Safe(() => h(this, args));
        }
    }
}
