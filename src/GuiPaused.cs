/*
 * Pause and stats menu screen. Start loads the stats prefab, fills it with gems, score and
 * zombies, and switches to the menu music while remembering the game track. OnPress, reached
 * through GuiPausePress, maps button names to analytics, links, audio toggles, the shop, going
 * home, resuming or restarting the run. mIsInGame picks between the in-run pause menu and the
 * out-of-game stats view that GuiStats sets up. Where UiManager flags an iPod touch 4, the screen
 * adds garbage collection and routes some exits through the Transition scene instead of stacking
 * screens.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GuiPaused : UiScreen 
{
    private User            mUser;
    private GameObject      mUi;
    private Ui_stats        mUiScript;
    
    private string          mGameMusicTrack;
    
    private static Dictionary<string, int> flurryParams;
    
    /// <summary>
    /// True by default. It must be final before Start runs, because Start copies it into the stats
    /// UI and uses it to decide whether the music switches.
    /// </summary>
    protected bool          mIsInGame   = true;
  
  	protected virtual void Start()
  	{
        FlurryAnalytics.sInstance.TrackEvent(this.name + ":Start", false);

        // We're assuming that the camera settings have been configured properly.
        mUser = User.sInstance;
        
        mUi = Instantiate( Resources.Load("UI/uiStats")) as GameObject;
        mUiScript = mUi.GetComponent<Ui_stats>();
        mUiScript.isInGame = mIsInGame;
        
        if (UiManager.GetStrParam() == "skipAnim")
        {
            // With the skipAnim parameter, the intro clip jumps to 1 second in.
            mUiScript.introAnim[mUiScript.introAnimClip.name].time = 1;    
        }
      
        if (mIsInGame && MusicTrackManager.sInstance && !MusicTrackManager.sInstance.IsPlaying("Menu"))
        {
            // Saved so the exit case can fade back to the track that was playing during the run.
            mGameMusicTrack = MusicTrackManager.sInstance.GetCurrentTrackName();
            MusicTrackManager.sInstance.FadeIn("Menu");    
        }

        UpdateStats();

        if (UiManager.sInstance.bIsIpodTouch4)
        {
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
        }
	}

    private void UpdateStats()
    {
        // Gems show the user's best gem count, while score and zombies come from the current run's
        // stats.
        mUiScript.UpdateGems(mUser.GetMostGems());
        mUiScript.UpdateScore(mUser.GetGameStats().GetScore());
        mUiScript.UpdateZombies(mUser.GetGameStats().GetInsects());
    }
	
	void OnDestroy()
	{
        Destroy(mUi);
        mUi = null;
        mUiScript = null;
	}
   
    public void OnPress(string inName)
    {
        switch(inName)
        {
        case "facebook":
            FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-Facebook", false);
            Application.OpenURL("https://www.facebook.com/example-game-page");

            if (Achievement.sInstance)
            {
               Achievement.sInstance.OnFacebookAdd();
            }
            break;
		case "shop":
            if (UiManager.sInstance.bIsIpodTouch4)
            {
                System.GC.Collect();
            }

            FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-Shop", false);

            if (mIsInGame)
            {
                if (UiManager.sInstance.bIsIpodTouch4)
                {
    			    // On the flagged device, the pause screen is removed instead of staying under
    			    // the shop. mLastScreenName lets GuiShop's exit case add GuiPaused back.
    			    UiManager.RemoveScreen("GuiPaused");
                    UiManager.sInstance.mLastScreenName = "GuiPaused";
    			    UiManager.AddScreen( "GuiShop", string.Empty, true, false);
                }
                else
                {
                    UiManager.AddScreen( "GuiShop", string.Empty, true, false );
                }
            }
            else
            {
                // Outside a run, the stats screen is always removed before the shop opens.
                UiManager.RemoveScreen(this.name);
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
        case "email":
            FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-Email", false);
            Application.OpenURL("mailto:support@studio.example?subject=Zombie Killer Squad");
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
            
        case "home":
            if (mIsInGame)
            {
                FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-Home-EndGame", false);
                // Leaving from inside a run stops the score checkpoints that GuiInGame.Start
                // began.
                User.sInstance.StopScoreCheckPoints();
                
                // We have to remove game UI, since GuiHome handles the title button logic.
				UiManager.RemoveScreen("GuiInGame");
				UiManager.RemoveScreen(this.name);
				
                if (UiManager.sInstance.bIsIpodTouch4)
                {
                    // The two chunks found by name are passed to the chunk manager for destruction
                    // before the Transition scene loads.
                    ErChunkManager.sInstance.DestroyChunk(GameObject.Find("Chunk_A"));
                    ErChunkManager.sInstance.DestroyChunk( GameObject.Find("Chunk_B"));

                    System.GC.Collect();
                    Application.LoadLevel("Transition");
                }
                else
                {    
					UiManager.AddScreen("GuiHome", string.Empty, true, false);
                }
            }
            else
            {
                FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-Home", false);
			    UiManager.RemoveScreen(this.name);
            }
            break;
        
        case "exit":
            FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-Exit", false);
           
            // Music is restored only if Start saved a track, which happens only in a run when the
            // menu track was not already playing.
            if (MusicTrackManager.sInstance && !string.IsNullOrEmpty(mGameMusicTrack))
            {
                MusicTrackManager.sInstance.FadeIn(mGameMusicTrack);
            }

            System.GC.Collect();
			UiManager.RemoveScreen( this.name);
            break;
        case "gamecenter":
            FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-GameCenter", false);
            break;
        case "gamecircle":
            FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-GameCircle", false);
            break;
        case "googleplay":
            FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-GooglePlay", false);
            // Authenticates first when not signed in, then asks for the leaderboards.
            if (!PlayGameServices.isSignedIn())
            {
                PlayGameServices.authenticate();
            }
            PlayGameServices.showLeaderboards();
            break;
        case "restart":
            // Ends the Run analytics event with this run's shots, gems, zombies, character and
            // medpacks, marked as a restart.
            Dictionary<string, string> runParams = new Dictionary<string, string>();
            runParams["ammoUsed"] = User.sInstance.GetGameStats().GetShotsFired().ToString();
            runParams["coinsEarned"] = User.sInstance.GetGameStats().GetGems().ToString();
            runParams["zombiesKilled"] = User.sInstance.GetGameStats().GetInsects().ToString();
            runParams["characterId"] = User.sInstance.GetCharacterId().ToString();
            runParams["continues"] = User.sInstance.GetGameStats().GetMedpacks().ToString();
            runParams["isRestart"] = "true";
            FlurryAnalytics.sInstance.EndEvent ("Run", runParams);
			
			
            FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-Play", false);
			// Restart removes the HUD and this menu, stops all music, sets cameras tagged
			// 3DUICamera to clear with a solid colour, destroys both chunks, shows a loading
			// indicator and reloads the current scene index.
			UiManager.RemoveScreen("GuiInGame");
            UiManager.RemoveScreen(this.name);
           
        
            System.GC.Collect();
            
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
        }
    }
}
