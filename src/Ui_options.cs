/*
 * Drives the options panel. Ui_optionsPress components forward button names to OnPress, which
 * opens or closes the window with optional animations and logs each click to FlurryAnalytics.
 * OnPress also toggles music and sound mute, opens external pages, shows Google Play leaderboards
 * and returns to the home screen. Start hides the window, sets both mute icons from the current
 * state and shows only the Google Play button.
 */
using UnityEngine;

public class Ui_options : MonoBehaviour
{
    public GameObject gameCircleBtn;
    public GameObject gameCenterBtn;
    public GameObject googlePlayBtn;
	
	public GameObject button;
	
	public GameObject window;
	public Animation windowAnimation;
	public AnimationClip windowAnimOpenClip;
	public AnimationClip windowAnimCloseClip;
	
	public Renderer muteMusic;
	public Renderer sfxMusic;
	
	/// <summary>
	/// Each texture pair is indexed 0 for unmuted and 1 for muted, so both arrays need at least two
	/// entries.
	/// </summary>
	public Texture[] SoundTextures;
	public Texture[] MusicTextures;
			
	// Use this for initialization
	void Start ()
	{
		window.SetActive(false);
		
		SetMuteMusic(MusicTrackManager.sInstance.IsMute());
		SetMuteSfx(So.und.IsMute());
			
        gameCircleBtn.SetActive(false);
        gameCenterBtn.SetActive(false);
        googlePlayBtn.SetActive(true);
	}
	
	//-------------------------------------------------
	public void OnPress(string inName)
	{
		switch(inName)
        {
            case "toggle":
                if (window.activeSelf)
	        	{
	        	    // With a usable close clip, the window stays active until the clip's length
	        	    // has elapsed and then OnWindowClose hides it; otherwise it hides at once.
	        	    if (windowAnimation != null &&
	        	        windowAnimCloseClip != null &&
	        	        windowAnimCloseClip.name != string.Empty)
		            {
			            windowAnimation.Play(windowAnimCloseClip.name);
                        Invoke("OnWindowClose", windowAnimCloseClip.length);
		            }
		            else
		            {
			            OnWindowClose();
		            }
	 	        }
	 	        else
			    {
                    window.SetActive(true);
	
	                if (windowAnimation && windowAnimOpenClip && windowAnimOpenClip.name != string.Empty)
		            {
			            windowAnimation.Play(windowAnimOpenClip.name);
		            }
	 	        }
                break;
            case "facebook":
                FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-Facebook");
                Application.OpenURL("https://www.facebook.com/pages/Example-Game-Page/000000000000000");
                // The achievement hook runs only when an Achievement instance exists.
                if (Achievement.sInstance)
                {
                    Achievement.sInstance.OnFacebookAdd();
                }
                break;
            case "gamecenter":
                FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-GameCenter");
                break;
            case "gamecircle":
                FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-GameCircle");
                AGSLeaderboardsClient.ShowLeaderboardsOverlay();
                break;
            case "googleplay":
                FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-GooglePlay");
                // Authentication is requested only when the user is not signed in, and the
                // leaderboards call follows straight after it either way.
                if (!PlayGameServices.isSignedIn())
                {
                    PlayGameServices.authenticate();
                }
                PlayGameServices.showLeaderboards();
                break;
			case "email":
                FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-Email");
				Application.OpenURL("mailto:support@studio.example?subject=Zombies");
				break;
			case "musicMute":
				if (MusicTrackManager.sInstance)
				{
                    // The logged value is the mute state read before Mute() is called; the icon is
                    // then set from the state read afterwards.
                    FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-MuteMusic:" + MusicTrackManager.sInstance.IsMute());
					MusicTrackManager.sInstance.Mute();	
					SetMuteMusic(MusicTrackManager.sInstance.IsMute());
				}
				break;
			case "sfxMute":
                // Unlike music, the sound manager is used here without a null check.
                FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-MuteSfx:" + So.und.IsMute());
				So.und.Mute();			
				SetMuteSfx(So.und.IsMute());
				break;
            case "home":
                FlurryAnalytics.sInstance.TrackEvent(this.name + ":Click-Home");
                // All screens are removed before the home screen is added.
                UiManager.RemoveAll();
                UiManager.AddScreen("GuiHome");
                break;
			case "dev":
				
				break;
		}
	}
	
	void SetMuteMusic(bool isMute)
	{
		muteMusic.material.SetTexture("_MainTex", MusicTextures[isMute ? 1:0]);	
	}
	
	void SetMuteSfx(bool isMute)
	{
		sfxMusic.material.SetTexture("_MainTex", SoundTextures[isMute ? 1:0]);	
	}
	
	void OnWindowClose()
	{
		// Closing also cancels any pending DevTapTimeUp invoke.
		window.SetActive(false);
		CancelInvoke("DevTapTimeUp");
	}
}
