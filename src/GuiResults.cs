/*
 * End-of-run results screen. Start loads the results prefab and shows the run's gems, zombies and
 * score. Once per run it also adds the run to the user's totals and records, then starts a
 * count-up that turns the gems and zombies into score on screen. GemScore keeps rescheduling
 * itself through Invoke until both of its counters reach zero. The static sIsInput flag gates
 * presses for this screen and for GuiResultsPress; actions that leave the screen clear it so a
 * second tap is ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiResults : UiScreen 
{
    /// <summary>
    /// Read by GuiResultsPress before it forwards a click, and by OnPress together with the ad
    /// check.
    /// </summary>
    public static bool sIsInput;

    GameObject mUi;
	Ui_results mUiScript;
	
	/// <summary>
	/// Local copies of the run's gem and zombie counts that GemScore drains; the run stats
	/// themselves are not reduced.
	/// </summary>
	int mGems;
    int mZombies;
    /// <summary>
    /// Multiplier applied to the 0.001 s delay between GemScore steps.
    /// </summary>
    float mGemUptime;
    User mUser;
    
    public delegate void CleanupHandler();
	public static event CleanupHandler OnCleanup;
    
	public override void Activate()
	{
        sIsInput    = true;		
    }
	
	public override void Deactivate()
	{
        sIsInput    = false;	
    }
	
    private static Dictionary<string, int> flurryParams;
	
	void Start()
	{
        FlurryAnalytics.sInstance.TrackEvent(this.name + ":Start", false);
        
        // We're assuming that the camera settings have been configured properly.
        mUi			= Instantiate( Resources.Load("UI/uiEndGame")) as GameObject;
		mUiScript	= mUi.GetComponent<Ui_results>();

        mUser       = User.sInstance;
        GameStats stats    = mUser.GetGameStats();
        
        mGems = mUser.GetGameStats().GetGems();
        mUiScript.UpdateGems( mGems);
        
        mZombies = mUser.GetGameStats().GetInsects();
        mUiScript.UpdateZombies( mZombies);
		
         
        // IsSubmitted keeps totals, records and the count-up from being applied twice if the
        // results screen is shown again for the same run. It is set only after every record call
        // below.
        if( ! stats.IsSubmitted() )
        {
            mUser.SetGems(mUser.GetGems() + stats.GetGems());
            mUser.SetTotalGems( mUser.GetTotalGems() + stats.GetGems());
            mUser.SetTotalGames( mUser.GetTotalGames() + 1);
            mUser.SetTotalDistance( mUser.GetTotalDistance() + stats.GetDistance());

            // A true return from RecordScore marks the run as a high score. Zombies count 10
            // points each; for example 1000 score, 30 gems and 4 zombies record 1070.
            if (mUser.RecordScore(mUser.GetGameStats().GetScore() +
                mUser.GetGameStats().GetGems() +
                mUser.GetGameStats().GetInsects() * 10))
            {
                stats.SetIsHighScore(true);
            }

            mUser.RecordCoins( mUser.GetGameStats().GetGems() );
            mUser.RecordZombieScore( mUser.GetGameStats().GetInsects() * 10);

            if (stats.GetDistance() > mUser.GetLongestDistance())
            {
                mUser.SetLongestDistance(stats.GetDistance());
            }

            if (mGems > 0 || mZombies > 0)
            {
                // (mGems + mZombies) / 200 is integer division, so Mathf.Min gives 0 below 200 and
                // 1 from 200 up. For example, 150 items give 1.01 and 250 give 0.01.
                mGemUptime = 1.01f - Mathf.Min(1, (mGems + mZombies) / 200);
                // The count-up starts one second after the screen opens.
                Invoke("GemScore", 1.0f);
            }

            stats.SetIsSubmitted(true);
            Chartbooster.ShowAd();
        }

        User.sInstance.StopScoreCheckPoints();

        if (stats.IsHighScore())
        {
            mUiScript.UpdateIsHighScore(true);
        }

        // Both labels start at the run score; GemScore then raises only the total.
        mUiScript.UpdateScore( mUser.GetGameStats().GetScore());
		mUiScript.UpdateTotalScore( mUser.GetGameStats().GetScore());

        if (MusicTrackManager.sInstance && !MusicTrackManager.sInstance.IsPlaying("Menu"))
        {
            MusicTrackManager.sInstance.FadeIn("Menu");    
        }
        sIsInput = true;
	}
	
	void OnDestroy()
	{
        Destroy(mUi);
        mUi = null;
        mUiScript = null;
	}

    void GemScore()
    {
        // Gems drain first, then zombies. Each gem adds 1 point and each zombie 10, so the total
        // ends at score + gems + 10 × zombies, the same value passed to RecordScore. Step size
        // shrinks as a counter falls: 120 gems take 4 steps of 5 to reach 100, 25 steps of 2 to
        // reach 50, then 50 steps of 1.
        if (mGems > 0)
        {   
            if (mGems > 100)
            {
                mGems -= 5;
                mUser.GetGameStats().IncrementScore(5);
            }
            else if (mGems > 50)
            {
                mGems -= 2;
                mUser.GetGameStats().IncrementScore( 2 );
            }
            else
            {
                mGems--;
                mUser.GetGameStats().IncrementScore(1);
            }
        }
        else
        {
            // Zombie steps of 5, 2 and 1 add 50, 20 and 10 points, which keeps 10 per zombie.
            // Because the larger steps apply only above 100 or 50, a counter never drops below
            // zero.
            if (mZombies > 100)
            {
                mZombies -= 5;
                mUser.GetGameStats().IncrementScore(50);
            }
            else if (mZombies > 50)
            {
                mZombies -= 2;
                mUser.GetGameStats().IncrementScore(20);
            }
            else
            {
                mZombies--;
                mUser.GetGameStats().IncrementScore( 10 );
            }
        }

        mUiScript.UpdateTotalScore( mUser.GetGameStats().GetScore());

        // Rescheduling stops once both counters reach zero.
        if (mGems > 0)
        {
            Invoke("GemScore", 0.001f * mGemUptime);
        }
        else if (mZombies > 0)
        {
            Invoke("GemScore", 0.001f * mGemUptime);
        }
    }
	
    public void OnPress( string inName)
    {
        // Presses are ignored while input is off or an ad is showing.
        if( !sIsInput || Chartbooster.IsAd())
        {
            return;
        }

        switch( inName)
        {
        case "facebook":
            FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-Facebook", false);
            Application.OpenURL("https://www.facebook.com/example-game-page");

            if (Achievement.sInstance)
            {
                Achievement.sInstance.OnFacebookAdd();
            }

	        break;
        case "play":
            // Cleared at once so repeated taps during the scene reload do nothing.
            sIsInput = false;
            FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-Play", false);
	        UiManager.RemoveScreen(this.name);
        
            if (MusicTrackManager.sInstance)
            {
                MusicTrackManager.sInstance.StopAll();
            }
         
            foreach (Camera cam in Camera.allCameras)
            {
                if (cam.tag == "3DUICamera")
                {
                    cam.clearFlags = CameraClearFlags.SolidColor;
                }
            }

            ErChunkManager.sInstance.DestroyChunk(GameObject.Find("Chunk_A"));
            ErChunkManager.sInstance.DestroyChunk( GameObject.Find("Chunk_B"));

            AndroidBridge.ShowLoading("Loading...", string.Empty);
            MountManager.sInstance.OnGameLevelExit();
	        Application.LoadLevel(Application.loadedLevel);
	        break;
        case "gamecenter":
            FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-GameCenter", false);
            break;
        case "gamecircle":
            FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-GameCircle", false);
            break;
        case "googleplay":
            FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-GooglePlay", false);
            if (!PlayGameServices.isSignedIn())
            {
                PlayGameServices.authenticate();
            }
            PlayGameServices.showLeaderboards();
            break;
        case "home":
            sIsInput = false;

            FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-Home", false);
	        
            UiManager.RemoveScreen(this.name);
            
            // On the flagged device, the chunks are destroyed and the Transition scene is loaded
            // instead of GuiHome being added.
            if (UiManager.sInstance.bIsIpodTouch4)
            {
                ErChunkManager.sInstance.DestroyChunk(GameObject.Find("Chunk_A"));
                ErChunkManager.sInstance.DestroyChunk( GameObject.Find("Chunk_B"));

                System.GC.Collect();
                Application.LoadLevel("Transition");
            }
            else
            {    
            	UiManager.AddScreen(	"GuiHome", string.Empty, true, false);
            }
	        break;
        case "email":
            FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-Email", false);
            Application.OpenURL( "mailto:support@studio.example?subject=Zombie Killer Squad");
            break;
        case "musicMute":
            if (MusicTrackManager.sInstance)
            {
                FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-MuteMusic:" + 
                                                     MusicTrackManager.sInstance.IsMute(), false);
                
                MusicTrackManager.sInstance.Mute();
            }
            break;
        case "sfxMute":
            FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-MuteSfx:" + 
                                                 So.und.IsMute(), false);
           
            So.und.Mute();
            break;
        case "shop":
            sIsInput = false;

            FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-Shop", false);

            if (UiManager.sInstance.bIsIpodTouch4)
            {
                // On the flagged device, the results screen is removed and recorded so that
                // GuiShop's exit case can add it back. Otherwise the shop is stacked above it.
                UiManager.RemoveScreen("GuiResults");
                UiManager.sInstance.mLastScreenName = "GuiResults";
                UiManager.AddScreen( "GuiShop", string.Empty, true, false);
            }
            else
            {
                UiManager.AddScreen( "GuiShop", string.Empty, true, false );
            }
            break;
        case "website":
            FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-Visitwebsite", false);
            Application.OpenURL("http://game.example");
            
            if (Achievement.sInstance)
            {
                Achievement.sInstance.OnWebsiteVisit();
            }
            break;
        }
    }
}
