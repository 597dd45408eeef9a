/*
 * Shows an AdMob interstitial between levels. Awake copies the Android trigger values and primes
 * the counters, and Start initializes the SDK and loads the first ad. Each finished level calls
 * AdLevelCheck, which sets a pending flag once enough levels or enough time have passed.
 * AdLevelShow clears that flag, resets the counters and the requested flag, and shows the ad if it
 * has loaded. AdLevelShow reads adLevel, so AdLevelRequest must run first. The banner methods do
 * nothing, and IsBannerEnabled only reports the constant.
 */
using UnityEngine;
using UnityEngine.UI;

using GoogleMobileAds.Api;

public class AdsController : MonoBehaviour {

    //Test ads
    public enum TestId { off, simple, full };
    public TestId testAds = TestId.off;

    //BANNER

    public const bool enableAdBanner = false;
    public const bool enableAdLevel = true;

    //DeviceID
    const string testDeviceId1 = "TEST_DEVICE_ID_1"; //samsung S5
    const string testDeviceId2 = "TEST_DEVICE_ID_2"; //samsung S8
    const string testDeviceId3 = "TEST_DEVICE_ID_3"; //sony z5 mini

    //Unit ID - get on https://apps.admob.com/
    const string adBannerUnitId = "ADMOB_BANNER_UNIT_ID";
    const string adLevelUnitId = "ADMOB_INTERSTITIAL_UNIT_ID";

    //Test ID
    const string adBannerTestId = "ca-app-pub-3940256099942544/6300978111";
    const string adLevelTestId = "ca-app-pub-3940256099942544/1033173712";

    //var
    private BannerView adBanner;
    private bool adBannerRequested;

    //INTERSTITIAL
    public int adLevelTriggerLevelsAndroid = 3;
    public float adLevelTriggerTimeAndroid = 300; // in seconds
    public int adLevelTriggerLevelsIOS = 5;
    public float adLevelTriggerTimeIOS = 480; // in seconds

    //var
    private int adLevelTriggerLevels;
    private float adLevelTriggerTime;
    private int adLevelPlayedLevels;
    private float adLevelTargetTime;

    private InterstitialAd adLevel;
    private bool adLevelShow;
    private int adLevelShowCount;
    private bool adLevelAdmobRequested;

    //
    void Awake () {

        adLevelTriggerLevels = adLevelTriggerLevelsAndroid;
        adLevelTriggerTime = adLevelTriggerTimeAndroid;
        // Starting the count at the trigger value means the very first AdLevelCheck reaches the
        // threshold and sets adLevelShow.
        adLevelPlayedLevels = adLevelTriggerLevels;
        // Time.time counts seconds from game start, so the first time trigger falls
        // adLevelTriggerTime seconds into play.
        adLevelTargetTime = adLevelTriggerTime;

    }

    // Use this for initialization
    void Start () {

        MobileAds.Initialize("ADMOB_APP_ID");
        AdLevelRequest();

    }

    private void OnApplicationPause(bool pauseStatus)
    {

    }

    private void OnDestroy()
    {
        if (adLevel != null)
        {
            adLevel.Destroy();
        }
    }

    //
    public bool IsBannerEnabled()
    {
        return enableAdBanner;
    }
    //
    public void AdBannerRequest()
    {
    }

    //
    public void AdBannerShow()
    {
    }

    //
    public void AdBannerHide()
    {
    }

    //
    public void AdBannerDestroy()
    {
    }

    //
    public void AdLevelCheck()
    {
        adLevelPlayedLevels++;
        // Either condition is enough. With a trigger of 3 after a reset to 0, the third check sets
        // the flag unless the target time came first.
        if (adLevelPlayedLevels >= adLevelTriggerLevels || Time.time >= adLevelTargetTime)
        {
            adLevelShow = true;
        }
    }

    //
    public void AdLevelRequest()
    {

        // This guard stops a second load while one ad object exists. Only AdLevelShow clears it,
        // so the next request after a show builds a new ad.
        if (!adLevelAdmobRequested)
        {

            adLevelAdmobRequested = true;

            string adUnitId;
            AdRequest request;
            // Simple mode uses the test unit id with a plain request. Full mode uses the real unit
            // id but marks the three listed devices as test devices. Off uses the real id with no
            // test devices.
            switch (testAds)
            {
                case TestId.simple:
                    adUnitId = adLevelTestId;
                    request = new AdRequest.Builder().Build();
                    break;
                case TestId.full:
                    adUnitId = adLevelUnitId;
                    request = new AdRequest.Builder().AddTestDevice(testDeviceId1).AddTestDevice(testDeviceId2).AddTestDevice(testDeviceId3).Build();
                    break;
                default:
                    adUnitId = adLevelUnitId;
                    request = new AdRequest.Builder().Build();
                    break;
            }

            adLevel = new InterstitialAd(adUnitId);
            // Both handlers destroy the ad object once a load fails or the ad is closed.
            adLevel.OnAdFailedToLoad += HandleOnAdFailedToLoad;
            adLevel.OnAdClosed += HandleOnAdClosed;
            adLevel.LoadAd(request);
        }


    }

    //
    public void AdLevelShow()
    {

        if (adLevelShow)
        {

            adLevelShow = false;
            adLevelShowCount++;
            adLevelPlayedLevels = 0; //reset
            // A show at Time.time 100 with a 300 second trigger moves the next time trigger to
            // 400.
            adLevelTargetTime = Time.time + adLevelTriggerTime; //reset
            adLevelAdmobRequested = false; //reset

            // The counters reset even if the ad has not loaded, so that chance is skipped until
            // the next threshold.
            if (adLevel.IsLoaded())
            {
                adLevel.Show();
            }
        }

    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args) { adLevel.Destroy(); }
    public void HandleOnAdClosed(object sender, System.EventArgs args) { adLevel.Destroy(); }
}
