// Stand-in for the Chartboost ads plug-in for Android (ChartboostAndroid /
// ChartboostAndroidManager) and the Hashtable helper the game imports from namespace Prime31.
// This is a plain stand-in written from the game's calls, not that product's code.
// No ad is ever cached or shown: caching reports a failure, showing does nothing.

using System;
using System.Collections;
using System.Collections.Generic;

public static class ChartboostAndroid
{
    public static void init(string appId, string appSignature, bool shouldRequestInterstitialsInFirstSession)
    {
    }

    public static void cacheInterstitial(string location)
    {
        ChartboostAndroidManager.raiseDidFailToCacheInterstitial(location);
    }

    public static void showInterstitial(string location)
    {
    }

    public static void trackEvent(string eventName, double value, Dictionary<string, object> metaData)
    {
    }
}

public static class ChartboostAndroidManager
{
    public static event Action<string> didFailToCacheInterstitialEvent;
    public static event Action<string> didShowInterstitialEvent;
    public static event Action<string> didFinishInterstitialEvent;

    internal static void raiseDidFailToCacheInterstitial(string location)
    {
        Action<string> handler = didFailToCacheInterstitialEvent;
        if (handler != null)
        {
            handler(location);
        }
    }
}

namespace Prime31
{
    public static class HashtableExtensions
    {
        // Copies every entry; keys become their ToString(). Two keys with the same text keep the
        // value met last. A null table gives null.
        public static Dictionary<string, object> toDictionary(this Hashtable source)
        {
            if (source == null)
            {
                return null;
            }

            Dictionary<string, object> result = new Dictionary<string, object>(source.Count);
            foreach (DictionaryEntry entry in source)
            {
                result[entry.Key.ToString()] = entry.Value;
            }
            return result;
        }
    }
}
