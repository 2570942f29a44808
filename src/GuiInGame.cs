/*
 * Drives the in-game HUD screen. Start loads the HUD prefab and three countdown prefabs. Activate
 * shows the HUD and runs a three-step countdown that starts and unpauses the runner controller
 * when it ends. Update copies the user's live counts into the HUD each frame. The countdown steps
 * chain through Invoke and share mId as the index of the visible prefab, and Activate relies on
 * Start having already created mInGameUiScript and mCountDown.
 */
using UnityEngine;

public class GuiInGame : UiScreen
{
	private GameObject mInGameUi;

    private Ui_in_game mInGameUiScript;

    private User mUser;

	/// <summary>
	/// Seconds between countdown steps: 120 / 240 = 0.5, so the three prefabs take 1.5 s in all
	/// before play resumes.
	/// </summary>
	private	const	float	kCountFrequency	=	(120.0f / 240.0f);

	GameObject[]	mCountDown;
    int mGems;
    int mGrenades;
    int mMultiplier;
    int mDonkies;
	
	// mID is incremented each time a countdown handler is executed.
	int		mId;
    int mZombies;

    void CountdownTimer()
    {
        // Each call hides prefab mId-1. At mId 1 and 2 it shows that index and schedules itself
        // again; at 3 it starts the controller. Trace: Activate shows index 0, then calls at 0.5,
        // 1.0 and 1.5 s give mId 1, 2 and 3.
        mId++;
        if (mId >= 3)
        {
            mCountDown[mId-1].SetActive(false);
            // The scene search result is used without a null check, so an ErController must exist
            // by the time the countdown ends.
            ErController control = FindObjectOfType(typeof(ErController)) as ErController;
            control.Go();
            control.Pause(false);
        }
        else
        {
            mCountDown[mId-1].SetActive(false);
            mCountDown[mId].SetActive(true);
            mCountDown[mId].animation.Play("anim_ui_growFast");
            Invoke("CountdownTimer", kCountFrequency);
        }
    }

    public override void Activate()
    {
        mInGameUiScript.ShowHud(true);
        mInGameUiScript.ShowPauseBtn(true);
        mInGameUiScript.ShowDonkeyBtn(true);
        
        // prepare countdown timer
        mId=0;
        mCountDown[0].SetActive(true);
        mCountDown[0].animation.Play("anim_ui_growFast");
        Invoke("CountdownTimer", kCountFrequency);
    }

    public override void Deactivate()
    {
        // Cancelling the pending step stops a countdown begun in Activate from reaching Go after
        // the screen is hidden.
        CancelInvoke ("CountdownTimer");
        mInGameUiScript.ShowPauseBtn(false);
        mInGameUiScript.ShowDonkeyBtn(false);
        mInGameUiScript.ShowHud(false);
    }
	
    void OnDestroy()
    {
        // Start does the same check, so the grenade count is at least 50 both when the screen
        // starts and when it is destroyed.
        if (User.sInstance.GetItemCount ("Grenade") < 50) 
        {
            User.sInstance.SetItemCount ("Grenade", 50);
		}
        
        Destroy(mInGameUi);
        mInGameUi = null;
        foreach (GameObject countDown in mCountDown)
        {
            Destroy(countDown);
        }
    }

    void Start()
    {
        if (User.sInstance.GetItemCount ("Grenade") < 50) 
        {
            User.sInstance.SetItemCount ("Grenade", 50);
		}
        mInGameUi = Instantiate(Resources.Load("UI/uiGame")) as GameObject;
        mInGameUiScript = mInGameUi.GetComponent<Ui_in_game>();

        mUser = User.sInstance;
	
		// prepare count down
		mId	=0;
		mCountDown    		= 	new GameObject[ 3];
		mCountDown[ 0]		=	Instantiate( Resources.Load( "UI/P_3Fingers")) as GameObject;		
		mCountDown[ 0].SetActive( false);
		mCountDown[ 1]		=	Instantiate( Resources.Load( "UI/P_2Fingers")) as GameObject;		
		mCountDown[ 1].SetActive( false);
		mCountDown[ 2]		=	Instantiate( Resources.Load( "UI/P_1Finger")) as GameObject;		
		mCountDown[ 2].SetActive( false);
        mGrenades = 0;
        // -1 never equals a real item count, so the first Update always pushes the donkey count to
        // the HUD.
        mDonkies = -1;
        mZombies = 0;

        if (MusicTrackManager.sInstance)
        {
            MusicTrackManager.sInstance.FadeIn("Game");
        }

        // start our score checkpoints
        User.sInstance.StartScoreCheckPoints();
    }
	
    void Update()
    {
        int gems = mUser.GetGameStats().GetGems();
        int grenades = mUser.GetItemCount("Grenade");
        int multipler = mUser.GetMultiplier();
        int donkies = mUser.GetItemCount("Donkey");
        int zombies = mUser.GetGameStats().GetInsects();

        if (donkies != mDonkies)
        {
            mDonkies = donkies;
            mInGameUiScript.UpdateDonkeys(mDonkies);
        }

        // Gems, grenades and zombies are cached only when the HUD's update method returns true, so
        // a refused update is tried again every frame until it succeeds.
        if (gems != mGems && mInGameUiScript.UpdateGems(gems))
        {
            mGems = gems;
        }

        if (grenades != mGrenades && mInGameUiScript.UpdateBombs(grenades))
        {
            mGrenades = grenades;
        }

        if (zombies != mZombies && mInGameUiScript.UpdateZombies(zombies))
        {
            mZombies = zombies;
        }

        if (multipler != mMultiplier)
        {
            mMultiplier = multipler;
        }

        // Score is pushed every frame with no change check.
        mInGameUiScript.UpdateScore(mUser.GetGameStats().GetScore());
    }
}
