/*
 * Manages Chartboost interstitials on Android. It initializes the SDK on start and on every
 * resume, pre-caches four named locations, and shows one of them after a game based on how many
 * games the user has played. Show and finish handlers are attached just before a show, and each
 * removes itself when it fires. The finish handler re-caches the location that was shown. The
 * static isAd flag is true from the show event until the finish event or the next ShowAd call, and
 * IsAd exposes it.
 */
using UnityEngine;
using System.Collections;
using Prime31;

public class Chartbooster : MonoBehaviour
{
	public Chartbooster()
	{
	}
	
	static bool isAd = false;
    void Start()
    {
        Debug.Log("Start");
        ChartboostAndroid.init("YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE", true);
        CacheAds();
    }

    void OnApplicationPause(bool inIsPaused)
    {
        // Only the resume case re-initializes and re-caches; pausing does nothing here.
        if (!inIsPaused)
        {
            Debug.Log("OnApplicationPause");
            ChartboostAndroid.init("YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE", false);
            CacheAds();
        }
    }

    public static void CacheAds()
    {
        Debug.Log("CacheAds");
        // Removing before adding keeps the failure handler attached at most once, however often
        // CacheAds runs.
        ChartboostAndroidManager.didFailToCacheInterstitialEvent -= didFailToCacheInterstitialEvent;
        ChartboostAndroidManager.didFailToCacheInterstitialEvent += didFailToCacheInterstitialEvent;
        ChartboostAndroid.cacheInterstitial("Results3");
		ChartboostAndroid.cacheInterstitial("Results5");
		ChartboostAndroid.cacheInterstitial("Results8");
		ChartboostAndroid.cacheInterstitial("Results12");
    }
	
	static void didFailToCacheInterstitialEvent( string location )
	{
		// The handler detaches itself, so only the first cache failure after each CacheAds call is
		// seen, and only a Results5 failure raises an alert.
		ChartboostAndroidManager.didFailToCacheInterstitialEvent -= didFailToCacheInterstitialEvent;
		if (location == "Results5")
		{
			AndroidBridge.ShowAlert("Chartboost", "didFailToCacheInterstitialEvent: " + location, "OK", "", "");
		}
		Debug.Log( "didFailToCacheInterstitialEvent" );
	}

    static void didFinishInterstitialEvent(string location)
    {
        Debug.Log( "didFinishInterstitialEvent" );
		isAd = false;
        ChartboostAndroidManager.didFinishInterstitialEvent -= didFinishInterstitialEvent;
        ChartboostAndroid.cacheInterstitial(location);
    }

    static void didShowInterstitialEvent(string location)
    {
        isAd = true;
        ChartboostAndroidManager.didShowInterstitialEvent -= didShowInterstitialEvent;
        Debug.Log( "didShowInterstitialEvent" );
    }

    public static void TrackEvent(string e, Hashtable ht)
    {
        ChartboostAndroid.trackEvent(e, 0, ht.toDictionary());
    }

    public static void ShowAd()
    {
		isAd = false;
		Debug.Log("ShowAd");
		
		// Divisors are tried in the order 3, 5, 8, 12 and the first match wins: 15 games gives
		// Results3, 10 gives Results5, 16 gives Results8, and 0 games matches 3. If none match, no
		// ad is shown.
		int check = User.sInstance.GetTotalGames()%3;
        if (check == 0)
        {
            ChartboostAndroidManager.didShowInterstitialEvent += didShowInterstitialEvent;
            ChartboostAndroidManager.didFinishInterstitialEvent += didFinishInterstitialEvent;
            ChartboostAndroid.showInterstitial("Results3");
        }
		else
		{
			check = User.sInstance.GetTotalGames()%5;
			if (check == 0)
			{
            	ChartboostAndroidManager.didShowInterstitialEvent += didShowInterstitialEvent;
	            ChartboostAndroidManager.didFinishInterstitialEvent += didFinishInterstitialEvent;
	            ChartboostAndroid.showInterstitial("Results5"); 
			}
			else
			{
				check = User.sInstance.GetTotalGames()%8;
				if (check == 0)
				{
            		ChartboostAndroidManager.didShowInterstitialEvent += didShowInterstitialEvent;
		            ChartboostAndroidManager.didFinishInterstitialEvent += didFinishInterstitialEvent;
		            ChartboostAndroid.showInterstitial("Results8");
				}
				else
				{
					check = User.sInstance.GetTotalGames()%12;
					if (check == 0)
					{
	            		ChartboostAndroidManager.didShowInterstitialEvent += didShowInterstitialEvent;
			            ChartboostAndroidManager.didFinishInterstitialEvent += didFinishInterstitialEvent;
			            ChartboostAndroid.showInterstitial("Results12");
					}
				}
			}
		}
        // Caching runs after every ShowAd call, whether or not an ad was requested.
        CacheAds();	
    }
	
	public static bool IsAd()
	{
		return isAd;
	}
}
