// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): no ad network is reached. A load
// succeeds; Show prints the ad unit, then the ad is closed as a player would close it.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { Console.WriteLine("[ad] initialized " + appId); }
    }

    public class AdRequest
    {
        public List<string> TestDevices { get; private set; } = new List<string>();

        public class Builder
        {
            readonly AdRequest request = new AdRequest();

            public Builder AddTestDevice(string deviceId) { request.TestDevices.Add(deviceId); return this; }
            public AdRequest Build() { return request; }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class BannerView { }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded, destroyed;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            if (destroyed) OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "destroyed" });
            else loaded = true;
        }

        public bool IsLoaded() { return loaded && !destroyed; }

        public void Show()
        {
            if (!IsLoaded()) return;
            Console.WriteLine("[ad] interstitial " + adUnitId);
            loaded = false;
            // Show fires OnAdClosed at once, inside the same call, unlike the SDK, where it comes
            // when the player closes the ad.
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy() { destroyed = true; }
    }
}
