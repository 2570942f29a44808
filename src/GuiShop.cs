/*
 * Shop screen. Start loads the store prefab, shows the user's cash and coins, opens the coins or
 * items page according to the UiManager string parameter, and hides the 3D character cameras while
 * the shop is open. OnEnable and OnDisable subscribe to the user's gem and cash change events so
 * the labels follow purchases. On exit, OnPress adds back the results or paused screen if it
 * recorded itself in mLastScreenName. sIsInput gates presses and is cleared on exit.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiShop : UiScreen 
{
    private User            mUser;
    private GameObject      mUi;
    private UIStoreDisplay  mUiScript;
    
    private string          mGameMusicTrack;
    
    private string          mParam;

    private GameObject      mCharacterCamera;
    
    public static bool          sIsInput;
    
    private static Dictionary<string, int> flurryParams;
    
	public override void Activate()
	{
        sIsInput    = true;	
    }
	
	public override void Deactivate()
	{
        sIsInput    = false;	
    }
    
  	protected virtual void Start()
  	{
        FlurryAnalytics.sInstance.TrackEvent(this.name + ":Start", false);

        GemProductManager.sInstance.GetProducts();
        
        if (Achievement.sInstance)
        {
            Achievement.sInstance.OnShopVisit();
        }

        // Param should be used to indicate which page to start on: coins or items.
        mParam = UiManager.GetStrParam();

        // We're assuming that the camera settings have been configured properly.
        mUser = User.sInstance;
        
        mUi = Instantiate( Resources.Load("UI/ui_store")) as GameObject;
        mUiScript = mUi.GetComponent<UIStoreDisplay>();
        
        mUiScript.SetCash(mUser.GetCash());
        mUiScript.SetCoins(mUser.GetGems());
        mUiScript.SetupItems();
        mUiScript.SetupProducts();
        
        // Only the coins page switches to the menu music, saving the previous track so exit can
        // restore it.
        if (mParam == "coins")
        {
            if (MusicTrackManager.sInstance && !MusicTrackManager.sInstance.IsPlaying("Menu"))
            {
                mGameMusicTrack = MusicTrackManager.sInstance.GetCurrentTrackName();
                MusicTrackManager.sInstance.FadeIn("Menu");    
            }
            
            mUiScript.ShowProducts();
        }
        else
        {
            mUiScript.ShowItems();
        }

        GameObject[] characterCameras = GameObject.FindGameObjectsWithTag("3DCharacterCamera");
        
        // Every tagged camera is turned off. If several are active, only the last active one found
        // is remembered and turned back on in OnDestroy.
        foreach (GameObject cam in characterCameras)
        {
            if (cam.activeSelf)
            {
                mCharacterCamera = cam;    
            }

            cam.SetActive(false);
        }
        
        sIsInput = true;
	}
	
	void OnDestroy()
	{
        Destroy(mUi);
        mUi = null;
        mUiScript = null;
        
        if (mCharacterCamera)
        {
            mCharacterCamera.SetActive(true);
            mCharacterCamera = null;
        }
	}
    
    private void OnDisable()
    {
        // Removal matters because OnDestroy clears mUiScript, which both handlers use.
        User.onGemsChange -= OnGemsChanged;
        User.onCashChange -= OnCashChange;
    }

    private void OnEnable()
    {
        User.onGemsChange += OnGemsChanged;
        User.onCashChange += OnCashChange;
    }

    public void OnPress(string inName)
    {
        if (!sIsInput)
        {
            return;
        }
        
        switch(inName)
        {
        case "items":
            FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-Items0 Page", false);
            mUiScript.ShowItems();
            break;
        case "help":
            FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-Help Page", false);
            mUiScript.ShowHelp();
            break;
        case "coins":
            FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-Bones Page", false);
            mUiScript.ShowProducts();
            break;
        case "exit":
            FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-Exit", false);
            
            sIsInput = false;
            // The game track is restored only if Start saved one on the coins page; the screen is
            // removed in both branches.
            if (MusicTrackManager.sInstance && !string.IsNullOrEmpty(mGameMusicTrack))
            {
                MusicTrackManager.sInstance.FadeIn(mGameMusicTrack);
				UiManager.RemoveScreen(this.name);
            }
			else
			{
				UiManager.RemoveScreen(this.name);
			}

            // GuiResults and GuiPaused set this name before removing themselves to open the shop.
            // It is added back and then cleared so a later exit does not add it again.
            if (UiManager.sInstance.mLastScreenName == "GuiResults" ||
                UiManager.sInstance.mLastScreenName == "GuiPaused")
            {
                UiManager.AddScreen(UiManager.sInstance.mLastScreenName, string.Empty, true, false);
                UiManager.sInstance.mLastScreenName = string.Empty;
            }

            break;
        }
    }
    
    void OnGemsChanged(int gems)
    {
        mUiScript.SetCoins(gems); 
    }
    
    void OnCashChange(int cash)
    {
        mUiScript.SetCash(cash);    
    }
}
