/*
 * Keeps the player's persistent profile in a singleton that survives scene loads: gems, cash,
 * items, high scores, totals, level, multiplier and character. Start seeds defaults on first run
 * and caches most values in fields; getters read the cache, and setters update the cache, write
 * obscured prefs and fire change events where declared. During a run, score checkpoints are
 * written every three seconds under "error" keys; if a run ends without StopScoreCheckPoints,
 * SaveFailedScores replays them after the next sign-in attempt. Achievements and leaderboards go
 * through Play Games Services only when signed in.
 */
using UnityEngine;
using CodeStage.AntiCheat;
using CodeStage.AntiCheat.ObscuredTypes;

public class User : MonoBehaviour 
{
	
	/// <summary>
	/// Parallel to kAchievementGoogleIds: the index of a match here picks the ID there, so both
	/// arrays must keep the same order and length.
	/// </summary>
	static string[] kAchievementIds = { 
		"achievement_marksman",
		"achievement_money_bag",
		"achievement_run_n_gun",
		"achievement_joyriding",
		"achievement_gunslinger"
	};
									   
	static string[] kAchievementGoogleIds = { 
		"ACHIEVEMENT_MARKSMAN_ID", 			// achievement_marksman
		"ACHIEVEMENT_MONEY_BAG_ID",			// achievement_money_bag
		"ACHIEVEMENT_RUN_N_GUN_ID", 			// achievement_run_n_gun
		"ACHIEVEMENT_JOYRIDING_ID",			// achievement_joyriding
		"ACHIEVEMENT_GUNSLINGER_ID"			// achievement_gunslinger
	};
	
	
    public const int kMaxCharacters = 3;
    public const int kMaxLevel = 11;
    public int[] numZombiesNextMultiplier = { 100, 250, 500 };
	
	public static int sStartBagIdx = -1;
	
	public delegate void GemHandler(int gems);
	public static event GemHandler onGemsChange;
	public delegate void CashHandler(int cash);
	public static event CashHandler onCashChange;
	public delegate void CharacterIdHandler(int id);
	public static event CharacterIdHandler onCharacterId;
	public delegate void ItemCountHandler(string inName, int inAmount);
	public static event ItemCountHandler onItemCount;
	
	/// <summary>
	/// Set by the most recent Awake; other scripts use null here to detect that no profile exists.
	/// </summary>
	public static User sInstance;
	
	ObscuredInt mLevel;
	ObscuredInt mMultiplier;
	float mLongestDistance;
	ObscuredInt mMostGems;
	int mTotalGames;
	float mTotalDistance;
	int mTotalGems;
	int mCharacterId;
	GameStats mGameStats;
	/// <summary>
	/// One entry per character, indexed 0 to kMaxCharacters-1; the overall best is kept apart in
	/// mAllHighScore and stored under "highScore-1".
	/// </summary>
	ObscuredInt[] mHighScore;
	ObscuredInt mAllHighScore;
	ObscuredInt mZombieHighScore;
	
	
	void Awake()
	{
		// Keeps the profile alive across scene loads so the cached values and events stay
		// available.
		DontDestroyOnLoad(gameObject);
		sInstance = this;
		
        
		mGameStats = new GameStats();	
		mHighScore = new ObscuredInt[kMaxCharacters];
		
		// keys for encrypted player prefs
		EncryptedPlayerPrefs.keys = new string[5];
		EncryptedPlayerPrefs.keys[0] = "ENCRYPTION_KEY_0";
		EncryptedPlayerPrefs.keys[1] = "ENCRYPTION_KEY_1";
		EncryptedPlayerPrefs.keys[2] = "ENCRYPTION_KEY_2";
		EncryptedPlayerPrefs.keys[3] = "ENCRYPTION_KEY_3";
		EncryptedPlayerPrefs.keys[4] = "ENCRYPTION_KEY_4";
	}
	
	
	void Update ()
	{	
		// Pauses by setting timeScale to 0 and asks for confirmation; the handler subscribes on
		// each press and unsubscribes itself when answered.
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			Time.timeScale = 0.0f;
            AndroidBridge.onAlertButtonClicked += OnAlertButtonClicked;
            AndroidBridge.ShowAlert("Exit Game", "Do you really want to close the game?", "Yes", "No", string.Empty);
		}
	}

    void OnAlertButtonClicked(string button)
    {
        AndroidBridge.onAlertButtonClicked -= OnAlertButtonClicked;
        // Only "Yes" quits; any other button resumes at normal speed.
        if (button == "Yes")
        {
            Application.Quit();
        }
        else
        {
            Time.timeScale = 1.0f;
        }
    }
	
	public void SaveFailedScores()
	{
		
		// A leftover "errorScore" key means a run's checkpoints were never cleared. The character
		// is switched to the one that played so RecordScore credits the right per-character board,
		// then switched back.
		if(PlayerPrefsObscured.HasKey("errorScore")) {
		
			Debug.Log("ERROR SCORE SAVE");
			
			bool bShowMessage = false;
			
			// have a score then save it
			int ownCharacterId = PlayerPrefsObscured.GetInt("characterId", 0);
			SetCharacterId(PlayerPrefsObscured.GetInt("errorScoreCid", 0));
			
			if(RecordScore(PlayerPrefsObscured.GetInt("errorScore", 0))) {
				bShowMessage = true;
			}
			
			if(RecordZombieScore(PlayerPrefsObscured.GetInt("errorZScore", 0))) {
				bShowMessage = true;
			}
			
			if(RecordCoins(PlayerPrefsObscured.GetInt("errorCScore", 0))) {
				bShowMessage = true;
			}
			
			SetCharacterId(ownCharacterId);
			
			// The recovered coins are added both to the spendable balance and the lifetime total,
			// and the run counts as one game.
			SetGems(GetGems()+PlayerPrefsObscured.GetInt("errorCScore", 0));
			
			SetTotalGems(GetTotalGems()+PlayerPrefsObscured.GetInt("errorCScore", 0));
			SetTotalGames(GetTotalGames()+1);
			
			if(bShowMessage) {
				AndroidBridge.ShowAlert("Last Score Saved", "The game had an error but don't worry we saved your last score.", "Continue", string.Empty, string.Empty);
			}
			
			// delete once saved
			PlayerPrefsObscured.DeleteKey("errorScoreCid");
			// Deleting the keys makes the recovery happen at most once per interrupted run.
			PlayerPrefsObscured.DeleteKey("errorScore");
			PlayerPrefsObscured.DeleteKey("errorZScore");
			PlayerPrefsObscured.DeleteKey("errorCScore");
		}
	}
	
	public void ScoreCheckpoint()
	{
		// Example: score 1000, gems 50, insects 3 give errorScore 1080, errorZScore 30 and
		// errorCScore 50.
		PlayerPrefsObscured.SetInt("errorScore", GetGameStats().GetScore()+GetGameStats().GetGems()+(GetGameStats().GetInsects()*10));
		PlayerPrefsObscured.SetInt("errorZScore", GetGameStats().GetInsects()*10);
		PlayerPrefsObscured.SetInt("errorCScore", GetGameStats().GetGems());
		PlayerPrefsObscured.Save();
	}
	
	public void StartScoreCheckPoints()
    {
		// Saved once at run start so recovery credits the character that actually played.
		PlayerPrefsObscured.SetInt("errorScoreCid", mCharacterId);
		
		// First checkpoint after 3 s, then every 3 s until StopScoreCheckPoints cancels it.
		InvokeRepeating("ScoreCheckpoint", 3.0f, 3.0f);
	}
	
	public void StopScoreCheckPoints()
	{
		CancelInvoke("ScoreCheckpoint");
		
		// delete once saved
		PlayerPrefsObscured.DeleteKey("errorScoreCid");
		PlayerPrefsObscured.DeleteKey("errorScore");
		PlayerPrefsObscured.DeleteKey("errorZScore");
		PlayerPrefsObscured.DeleteKey("errorCScore");
	}
	
	
	public bool HasPersistentKey(string inName)
	{
		return PlayerPrefsObscured.HasKey(inName);
	}
	
	public void SetPersistentInt(string inName, int inValue)
	{
		PlayerPrefsObscured.SetInt(inName, inValue);
	}
	
    public int GetPersistentInt(string inName)
    {
		return PlayerPrefsObscured.GetInt(inName, 0);
    }
	
	/// <summary>
	/// After wiping, Start finds no "dogs" key, so InitPersistentData writes the presets again
	/// before the fields are reloaded.
	/// </summary>
	public void DeleteAllPlayerPrefs()
	{
		// delete all persistent obscured
		PlayerPrefsObscured.DeleteAll();
		
		// delete real playerprefs as well
		PlayerPrefs.DeleteAll();
		
		// restart
		Start();
	}
	
    void InitPersistentData()
    {
        // The gem balance key doubles as the first-run marker: when it is missing, all presets are
        // written and saved.
        if (!HasPersistentKey("dogs"))
        {
			// presets
            SetGems(2000);
            SetItemCount("Grenade", 200);
            SetItemCount("Donkey", 3);
			SetItemCount("Character0", 1);
			// Starting at -1 also writes the overall "highScore-1" besides one key per character.
			for(int i=-1; i<kMaxCharacters; ++i) {
            	SetPersistentInt("highScore"+i, 0);
			}
			SetPersistentInt("zombieHighScore", 0);
			
			PlayerPrefsObscured.SetFloat("longestDistance", 0.0f);
			PlayerPrefsObscured.SetInt("mostGems", 0);
			PlayerPrefsObscured.SetInt("totalGames", 0);
			PlayerPrefsObscured.SetFloat("totalDistance", 0.0f);
			PlayerPrefsObscured.SetInt("totalGems", 0);
            PlayerPrefsObscured.SetInt("level", 1);
			
			PlayerPrefsObscured.SetInt("characterId", 0);
			PlayerPrefsObscured.SetInt("multiplier", 1);
			
			// save
			PlayerPrefsObscured.Save();
        }
    }
	
	void Start()
	{
		DontDestroyOnLoad(gameObject);
		
		InitPersistentData();
		
		mCharacterId = PlayerPrefsObscured.GetInt("characterId", 0);
		mMultiplier = PlayerPrefsObscured.GetInt("multiplier", 0);
		mLevel = PlayerPrefsObscured.GetInt("level", 0);
		// Loaded here and kept in fields; later changes go through the setters, which keep field
		// and stored value in step.
		mAllHighScore = GetPersistentInt("highScore-1");
		for(int i=0; i<kMaxCharacters; ++i) {
			mHighScore[i] = GetPersistentInt("highScore"+i);
		}
		mZombieHighScore = GetPersistentInt("zombieHighScore");
		mLongestDistance = PlayerPrefsObscured.GetFloat("longestDistance", 0.0f);
		mMostGems = PlayerPrefsObscured.GetInt("mostGems", 0);
		mTotalGames = PlayerPrefsObscured.GetInt("totalGames", 0);
		mTotalDistance = PlayerPrefsObscured.GetFloat("totalDistance", 0.0f);
		mTotalGems = PlayerPrefsObscured.GetInt("totalGems", 0);
		
		PlayGameServices.enableDebugLog(true);
		PlayGameServices.setWelcomeBackToastSettings(GPGToastPlacement.BOTTOM_CENTER, -50);
		PlayGameServices.setAchievementToastSettings(GPGToastPlacement.BOTTOM_CENTER, -50);
		GPGManager.authenticationSucceededEvent += OnSignInSucceeded;
		// Success and failure go to the same handler, which unsubscribes from both, so
		// SaveFailedScores runs once per Start.
		GPGManager.authenticationFailedEvent += OnSignInSucceeded;
		PlayGameServices.authenticate();
	}
	
	/// <summary>
	/// Unlock the achievement while your inside your app
	/// </summary>
	/// <param name='inId'>
	/// In identifier.
	/// </param>
	public void UnlockAchievement(string inId)
	{
		if(PlayGameServices.isSignedIn()) {
			
			for(int i=0; i<kAchievementIds.Length; ++i)
			{
				// Unknown ids are ignored; nothing is sent when not signed in.
				if(kAchievementIds[i] == inId) 
				{
					PlayGameServices.unlockAchievement(kAchievementGoogleIds[i], true);
					break;
				}
			}
		}
	}
	
	void OnSignInSucceeded(string param)
	{
		GPGManager.authenticationSucceededEvent -= OnSignInSucceeded;
		GPGManager.authenticationFailedEvent -= OnSignInSucceeded;
		SaveFailedScores();
	}
	
	/// <returns>
	/// true if new high score
	/// </returns>
	public bool RecordScore(int inScore)
	{
		bool bRetVal = false;
		
		// Example: per-character best 500, overall best 800, score 600 updates only the
		// per-character best and returns true.
		if(inScore > GetHighScore(GetCharacterId()))
		{
			bRetVal = true;
            SetHighScore(GetCharacterId(), inScore);
		}
		
		if(inScore > GetHighScore(-1))
        {
			bRetVal = true;
            SetHighScore(-1, inScore);
        }

		if(PlayGameServices.isSignedIn()) {
			// The stored bests are submitted whenever signed in, even when this score beat
			// neither.
			PlayGameServices.submitScore(GetGooglePlayLeaderboardId(GetCharacterId()), GetHighScore(GetCharacterId()));
			PlayGameServices.submitScore(GetGooglePlayLeaderboardId(-1), GetHighScore(-1));
		}
		
		return bRetVal;
	}
	
	public bool RecordZombieScore(int inScore)
	{
		bool bRetVal = false;
		
		if(inScore > GetZombieHighScore()) {
			bRetVal = true;
			SetZombieHighScore(inScore);
		}
		
		if(PlayGameServices.isSignedIn()) {
			PlayGameServices.submitScore(GetGooglePlayZombieLeaderboardId(), GetZombieHighScore());
		}
		
		return bRetVal;
	}
	
	public bool RecordCoins(int inScore)
	{
		bool bRetVal = false;
		
		if(inScore > GetMostGems()) {
			bRetVal = true;
			SetMostGems(inScore);
		}
		
		if(PlayGameServices.isSignedIn()) {
			PlayGameServices.submitScore(GetGooglePlayCoinsLeaderboardId(), GetMostGems());
		}
		
		return bRetVal;
	}
	
	
	public static string GetGooglePlayLeaderboardId(int id)
	{
		string[] kLeaderboards = {
			"LEADERBOARD_ALL_ID",	// hes
			"LEADERBOARD_CHARACTER0_ID",	// sandy
			"LEADERBOARD_CHARACTER1_ID",	// chyna
			"LEADERBOARD_CHARACTER2_ID"	// lance
		};
		
		// id -1 maps to index 0 (overall) and 0..2 to 1..3; any other id throws
		// IndexOutOfRangeException.
		return kLeaderboards[(id+1)];
	}
	
	public static string GetGooglePlayZombieLeaderboardId()
	{
		return "LEADERBOARD_ZOMBIE_ID";
	}
	
	public static string GetGooglePlayCoinsLeaderboardId()
	{
		return "LEADERBOARD_COINS_ID";
	}
	
	
	public int GetItemUpgrade(string inName)
	{
		return GetPersistentInt("itemUpgrade_"+inName);
	}
	
	public int GetItemCount(string inName)
	{
		return GetPersistentInt("itemCount_"+inName);
	}
	
	public int GetCharacterId()
	{
		return mCharacterId;
	}
	
	public int GetLevel()
	{
		return mLevel;
	}
	
	public int GetMultiplier()
	{
		return mMultiplier;
	}
	
	public int GetGems()
	{
		// The gem balance lives under the "dogs" key and is read from storage each call,
		// defaulting to 0.
		return GetPersistentInt("dogs");
	}
	
	public int GetCash()
	{
		return GetPersistentInt("cash");
	}
	
	public int GetHighScore(int inCharacterId)
    {
		// total high score
		if(inCharacterId == -1) {
        	return mAllHighScore;
		}
		
		// -1 selects the overall best; any other id must be 0 to kMaxCharacters-1.
		return mHighScore[inCharacterId];
    }
	
	public int GetZombieHighScore()
	{
		return mZombieHighScore;
	}
	
	public float GetLongestDistance()
	{
		return mLongestDistance;
	}
	
	public int GetMostGems()
	{
		return mMostGems;
	}
	
	public int GetTotalGames()
	{
		return mTotalGames;
	}
	
	public float GetTotalDistance()
	{
		return mTotalDistance;
	}
	
	public int GetTotalGems()
	{
		return mTotalGems;
	}
	
	public GameStats GetGameStats()
	{
		return mGameStats;
	}
	
	public void ResetGameStats()
	{
		mGameStats.Reset();
	}
	
	public void SetCharacterId(int id)
	{
		mCharacterId = id;
		PlayerPrefsObscured.SetInt("characterId", id);
		
		// Listeners receive the new id after it is stored; with no subscribers the event is
		// skipped.
		if(onCharacterId != null) {
			onCharacterId(id);
		}
	}
	
	public void SetLevel(int level)
	{
		mLevel = level;
		
		PlayerPrefsObscured.SetInt("level", level);
		// Saves immediately, which the other setters here don't do.
		PlayerPrefsObscured.Save();
	}
	
	public void SetMultiplier(int multiplier)
	{
		mMultiplier = multiplier;
		
		PlayerPrefsObscured.SetInt("multiplier", multiplier);
	}
	
	public void SetGems(int gems)
	{
		SetPersistentInt("dogs", gems);
		
		if(onGemsChange != null) {
			// Fired after storing, with the new balance.
			onGemsChange(gems);
		}
	}
	
	public void SetCash(int cash)
	{
		SetPersistentInt("cash", cash);
		
		if(onCashChange != null) {
			onCashChange(cash);
		}
	}
	
	public void SetHighScore(int inCharacterId, int score)
    {
		// total high score
		if(inCharacterId == -1) {
        	mAllHighScore = score;
			// Both branches build the key as "highScore"+id, so -1 yields "highScore-1", the key
			// Start reads.
			SetPersistentInt("highScore"+inCharacterId, score);
		} else {
			mHighScore[inCharacterId] = score;
			SetPersistentInt("highScore"+inCharacterId, score);
		}
    }
	
	public void SetZombieHighScore(int score)
	{
		mZombieHighScore = score;
		SetPersistentInt("zombieHighScore", score);
	}
	
	public void SetTotalDistance(float val)
	{
		mTotalDistance = val;
		PlayerPrefsObscured.SetFloat("totalDistance", val);
	}
	
	public void SetTotalGames(int val)
	{
		mTotalGames = val;
		PlayerPrefsObscured.SetInt("totalGames", val);
	}
	
	public void SetMostGems(int val)
	{
		mMostGems = val;
		PlayerPrefsObscured.SetInt("mostGems", val);
	}
	
	public void SetLongestDistance(float val)
	{
		mLongestDistance = val;
		PlayerPrefsObscured.SetFloat("longestDistance", val);
	}
	
	public void SetTotalGems(int val)
	{
		mTotalGems = val;
		PlayerPrefsObscured.SetInt("totalGems", val);
	}
	
	public void SetItemUpgrade(string name, int upgrade)
	{
		SetPersistentInt("itemUpgrade_"+name, upgrade);
	}
	
	public void SetItemCount(string name, int val)
	{
		// The key is the name with a prefix, e.g. "Grenade" is stored as "itemCount_Grenade".
		SetPersistentInt("itemCount_"+name, val);
		
		if(onItemCount != null) {
			onItemCount(name, val);
		}
	}
}
