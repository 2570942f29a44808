/*
 * Keeps a persistent stack of UI screens, each created as a new child object carrying a component
 * whose type name equals the screen name. Adding a focused screen deactivates the top one, and
 * removing screens reactivates the new top. The last parameter given to AddScreen is held for the
 * new screen to read via GetStrParam.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UiManager : MonoBehaviour
{	
	public static UiManager sInstance;
	
	private List<UiScreen>	mScreens;
	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		
		sInstance = this;
		mScreens = new List<UiScreen>();
	}

	private string mStrParam;
    public static string GetStrParam()
    {
        return sInstance.mStrParam;
    }

	private AudioListener mListener;

	public string mLastScreenName;

	public bool bIsIpodTouch4;

	public static void AddScreen(string inName, string inParam = "", bool isFocus = true, bool waitForAdd = false)
	{
		if (waitForAdd)
		{
			sInstance.StartCoroutine(WaitForAddScreen(inName, inParam, isFocus));
		}
		else
		{
			if (sInstance.mListener == null)
			{
				sInstance.mListener = sInstance.gameObject.AddComponent<AudioListener>();
			}
			sInstance.mStrParam = inParam;
			if (sInstance.mScreens.Count > 0 && isFocus)
			{
				sInstance.mScreens[sInstance.mScreens.Count -1].Deactivate();
			}
			
			GameObject go = new GameObject(inName);
			go.transform.parent = sInstance.transform;
			go.layer = LayerMask.NameToLayer("UI");
			// The component type named inName must derive from UiScreen, or the cast yields null
			// and the next line throws.
			go.AddComponent(inName);
			UiScreen uiScreen = go.GetComponent(inName) as UiScreen;
			uiScreen.name = inName;
			sInstance.mScreens.Add(uiScreen);
		}
	}
	public static bool HasScreen(string inName)
	{
		for (int i = sInstance.mScreens.Count -1; i >= 0; --i)
		{
			if (sInstance.mScreens[i].name == inName)
			{
				return true;
			}
		}

		return false;
	}

	public static void RemoveScreen(string inName)
	{
		for (int i = sInstance.mScreens.Count -1; i >= 0; --i)
		{
			// Every screen with this name is removed, and the new top is activated after each
			// removal.
			if (sInstance.mScreens[i].name == inName)
			{
				Destroy(sInstance.mScreens[i].gameObject);
				sInstance.mScreens.RemoveAt(i);
				
				if (sInstance.mScreens.Count > 0)
				{
					sInstance.mScreens[sInstance.mScreens.Count -1].Activate();
				}
			}
		}
		
		if (sInstance.bIsIpodTouch4)
		{
			Resources.UnloadUnusedAssets();
		}
	}

	public static void RemoveAll()
	{
		// Screens are destroyed without calling Activate or Deactivate.
		for (int i = 0; i < sInstance.mScreens.Count; i++)
		{
			Destroy(sInstance.mScreens[i].gameObject);
		}
		sInstance.mScreens.Clear();
		
		if (sInstance.bIsIpodTouch4)
		{
			Resources.UnloadUnusedAssets();
		}
	}
	
	public static IEnumerator WaitForAddScreen(string inName, string inParam, bool isFocus)
	{
		// Defers the add to the end of the current frame.
		yield return new WaitForEndOfFrame();
		AddScreen(inName, inParam, isFocus);
	}
}
