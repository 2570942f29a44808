/*
 * Wraps the Flurry Android agent through JNI as a singleton that survives scene loads. Awake
 * stores the instance and starts a session by calling the resume path. Pause and quit end the
 * session, and resume looks up the current activity again and starts a new one. TrackEvent and
 * EndEvent rely on mFlurryClass, which is set only once that resume path has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlurryAnalytics : MonoBehaviour
{
	public static FlurryAnalytics sInstance;

	private AndroidJavaObject mCurrentActivity;
	private AndroidJavaClass mFlurryClass;

	public FlurryAnalytics()
	{
	}

	public void TrackEvent(string inName, bool isTimed = false, Dictionary<string, string> inParams = null)
	{
		// Without parameters the event is logged by name alone; isTimed adds a true argument that
		// marks it as timed.
		if (inParams == null)
		{
			if (!isTimed)
				mFlurryClass.CallStatic("logEvent", inName);
			else
				mFlurryClass.CallStatic("logEvent", inName, true);
		}
		else
		{
			// Parameters are copied into a java.util.HashMap through raw JNI calls to put. Each
			// key and value is wrapped as a java.lang.String and disposed right after its put.
			using (AndroidJavaObject hashtable = new AndroidJavaObject("java.util.HashMap"))
			{
				var put = AndroidJNIHelper.GetMethodID(hashtable.GetRawClass(), "put", "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");
				var args = new object[2];
				foreach (var kvp in inParams)
				{
					using(var key = new AndroidJavaObject("java.lang.String", kvp.Key))
					{
						using (var value = new AndroidJavaObject("java.lang.String", kvp.Value))
						{
							args[0] = key;
							args[1] = value;
							AndroidJNI.CallObjectMethod(hashtable.GetRawObject(), put, AndroidJNIHelper.CreateJNIArgArray(args));
						}
					}
				}
				
				if (!isTimed)
					mFlurryClass.CallStatic("logEvent", inName, hashtable);
				else
					mFlurryClass.CallStatic("logEvent", inName, hashtable, true);
			}
		}
	}

	public void EndEvent(string inName, Dictionary<string, string> inParams = null)
	{
		// inParams is not used; only the name is passed to endTimedEvent.
		mFlurryClass.CallStatic("endTimedEvent", inName);
	}
	void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
		sInstance = this;
		OnApplicationPause(false);
	}
	void OnApplicationPause(bool inIsPaused)
	{
		if (inIsPaused)
		{
			mFlurryClass.CallStatic("onEndSession", mCurrentActivity);
		}
		else
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			mCurrentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
			mFlurryClass = new AndroidJavaClass("com.flurry.android.FlurryAgent");
			mFlurryClass.CallStatic("setLogLevel", 2);
			mFlurryClass.CallStatic("setLogEnabled", true);
			mFlurryClass.CallStatic("setLogEvents", true);
			mFlurryClass.CallStatic("setCaptureUncaughtExceptions", true);
			mFlurryClass.CallStatic("onStartSession", mCurrentActivity, "YOUR_FLURRY_API_KEY");
		}
	}
	
	void OnApplicationQuit()
	{
		mFlurryClass.CallStatic("onEndSession", mCurrentActivity);
	}
}
