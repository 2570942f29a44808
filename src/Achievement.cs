/*
 * Tracks per-level player goals, marks the finished ones in PlayerPrefs, and runs a gem-pickup
 * combo. RegisterListeners reads the current level's goals from the serialized levels array. For
 * each unfinished goal it records the goal's array position in mInfoIdx and then either schedules
 * a named check to run every second or subscribes to controller events. Shop, website, add and
 * underground goals are reported instead by public calls. Every completion writes a key made from
 * the prefix and the goal's idx, shows a quest popup and calls LevelUpCheck. After three
 * completions LevelUpCheck raises the user's level, and DisplayLevelUp later re-registers the
 * listeners for the new level.
 */
using UnityEngine;

[System.Serializable]
public class AchievementInfo
{
    /// <summary>
    /// Chooses which counter or event decides this goal, and so which check RegisterListeners
    /// schedules for it.
    /// </summary>
    public Achievement.Type type;
    /// <summary>
    /// Threshold the goal's counter, or the distance it measures, must reach; every check compares
    /// with &gt;=. RideAllCheck applies it to each ride kind on its own.
    /// </summary>
    public int amount;
    /// <summary>
    /// Persistent id of the goal; the PlayerPrefs key is kPlayerPrefName followed by this number.
    /// DisplayUiQuest also uses it as a position in the level's achievementInfos array, so it must
    /// be in range there.
    /// </summary>
    public int idx;

    public string description = "TODO DESCRIPTION";
}

[System.Serializable]
public class AchievementLevel
{
    /// <summary>
    /// Goals of one level. LevelUpCheck counts completed entries here and advances the level once
    /// exactly three have keys.
    /// </summary>
    public AchievementInfo[] achievementInfos;
    /// <summary>
    /// Passed to User.SetMultiplier when this level is completed, replacing any combo multiplier
    /// active at that moment.
    /// </summary>
    public int rewardMultiplier;
}

public class Achievement : MonoBehaviour {
    /// <summary>
    /// Prefix of every completion key. Whether a key exists is all that counts; its stored value of
    /// 1 is never read.
    /// </summary>
    public const string kPlayerPrefName = "mistrt";

    public enum Type
    {
        kDistance,
        kCrystals,
        kJumps,
        kBarrels,
        kRolls,
        kShopVisits,
        kInsects,
        kStorks,
        kWebsiteVisits,
        kRubies,
        kUndergrounds,
        kRides,
        kBullJars,
        kFacebookAdd,
        kDonkeyDistance,
        kNoGemsDistance,
        kRideAll,
        kBullDestroys,
        kRollUnders,
        kNoJumpOrRollDistance,
        kTotal
    }

    /// <summary>
    /// Set in Awake, so other scripts can reach the one persistent instance.
    /// </summary>
    public static Achievement sInstance;

    /// <summary>
    /// Indexed by user level minus one (level 1 uses element 0). Levels past the end get no goals
    /// registered.
    /// </summary>
    public AchievementLevel[] levels;

    /// <summary>
    /// Gem-combo counts at which OnGemCollected shows an effect and sets the multiplier to 2, 3 or
    /// 4. They are matched by equality, so only the exact count triggers. They are floats but are
    /// compared with a count that rises by whole steps.
    /// </summary>
    public float goodCoinsCombo = 8;
    public float superCoinsCombo = 16;
    public float awesomeCoinsCombo = 24;
    /// <summary>
    /// Seconds without a gem after which ConsecutiveGemTimeUp ends the combo.
    /// </summary>
    public float coinComboTime = 3;

    public GameObject pf_ui_questDisplay;
    public GameObject pf_ui_levelupDisplay;
    public GameObject pf_ui_torero;
    public GameObject pf_ui_super;
    public GameObject pf_ui_goodjob;
    public GameObject pf_ui_kingsCrown;
    public GameObject pf_ui_awesome;
    
    ui_quest_display ui_quest_displayScript;
    ui_levelup_display ui_levelup_displayScript;

    GameObject ui_questDisplay;
    GameObject ui_levelupDisplay;

    User mUser;
    AchievementLevel mLevel;
    /// <summary>
    /// One slot per Type, holding the position of that type's goal in mLevel.achievementInfos. If a
    /// level has two goals of the same type, the later one's position is the one kept.
    /// </summary>
    int[] mInfoIdx;
    /// <summary>
    /// Distance recorded when a light mount starts, read on dismount to get the distance ridden.
    /// </summary>
    float mMountDistanceStamp;
    /// <summary>
    /// Distance at the last gem pickup; NoGemsDistanceCheck measures from here.
    /// </summary>
    float mNoGemDistance;
    /// <summary>
    /// Distance at the last jump or roll; NoJumpsOrRollsDistanceCheck measures from here.
    /// </summary>
    float mNoJumpRollDistance;
    /// <summary>
    /// Gems picked up in the current combo; reset to 0 when coinComboTime passes with no pickup.
    /// </summary>
    float mConsecutiveGems;

    /// <summary>
    /// Only one pop-up effect exists at a time; each Display method destroys the previous one
    /// before making a new one.
    /// </summary>
    GameObject mUiVfx;
	
    void Awake()
    {
        // Keeps this object, with its scheduled checks and event subscriptions, alive across scene
        // loads.
        DontDestroyOnLoad(gameObject);
        sInstance = this;
    }

    // Use this for initialization
	void Start () {
        // Runs after Awake, so User.sInstance is assumed to be set by now.
        RegisterListeners();
	}

    public AchievementInfo GetInfo(int idx)
    {
        // Reads the goal for the user's current level by array position, without the range check
        // RegisterListeners makes.
        return levels[User.sInstance.GetLevel() - 1].achievementInfos[idx];
    }

    public void RegisterListeners()
    {
        // Cancels every pending Invoke on this component, including a pending
        // ConsecutiveGemTimeUp, so repeated calls don't stack scheduled checks. The
        // unsubscriptions that follow stop handlers being added twice.
        CancelInvoke();
        ErController.onMountE -= OnDonkeyMount;
        ErCrystal.onCollectedE -= OnGemCollected;
        ErController.onJumpE -= OnJump;
        ErController.onRollE -= OnRoll;

        // The gem handler is subscribed for every level because it also drives the combo, not only
        // the no-gem distance goal.
        ErCrystal.onCollectedE += OnGemCollected;

        mInfoIdx = new int[(int)Type.kTotal];
        mUser = User.sInstance;
        int level = User.sInstance.GetLevel() - 1;
        if (level < levels.Length)
        {
            mLevel = levels[level];

            // Advances for every goal, finished or not, so it always equals the goal's position in
            // achievementInfos.
            int loopCount = 0;
            foreach (var info in mLevel.achievementInfos)
            {
                // Goals that already have a key are skipped and get no check scheduled.
                if (PlayerPrefs.HasKey(kPlayerPrefName + info.idx))
                {
                    ++loopCount;
                    continue;
                }

                if (info.type == Type.kDistance)
                {
                    mInfoIdx[(int)Type.kDistance] = loopCount;
                    // The integer overload of Random.Range excludes its maximum, so the first call
                    // comes after 4 to 7 seconds and then repeats every second. The other checks
                    // start after 2 to 4 seconds, or after 1 second for jumps and rolls.
                    InvokeRepeating("DistanceCheck", Random.Range(4, 8), 1);
                }
                else if (info.type == Type.kCrystals)
                {
                    mInfoIdx[(int)Type.kCrystals] = loopCount;
                    InvokeRepeating("CrystalsCheck", Random.Range(2, 5), 1);
                }
                else if (info.type == Type.kJumps)
                {
                    mInfoIdx[(int)Type.kJumps] = loopCount;
                    InvokeRepeating("JumpsCheck", 1, 1);
                }
                else if (info.type == Type.kBarrels)
                {
                    mInfoIdx[(int)Type.kBarrels] = loopCount;
                    InvokeRepeating("BarrelsCheck", Random.Range(2, 5), 1);
                }
                else if (info.type == Type.kRolls)
                {
                    mInfoIdx[(int)Type.kRolls] = loopCount;
                    InvokeRepeating("RollsCheck", 1, 1);
                }
                else if (info.type == Type.kInsects)
                {
                    mInfoIdx[(int)Type.kInsects] = loopCount;
                    InvokeRepeating("InsectsCheck", Random.Range(2, 5), 1);
                }
                else if (info.type == Type.kStorks)
                {
                    mInfoIdx[(int)Type.kStorks] = loopCount;
                    InvokeRepeating("StorksCheck", Random.Range(2, 5), 1);
                }
                else if (info.type == Type.kRubies)
                {
                    mInfoIdx[(int)Type.kRubies] = loopCount;
                    InvokeRepeating("RubiesCheck", Random.Range(2, 5), 1);
                }
                else if (info.type == Type.kRides)
                {
                    mInfoIdx[(int)Type.kRides] = loopCount;
                    InvokeRepeating("RidesCheck", Random.Range(2, 5), 1);
                }
                else if (info.type == Type.kBullJars)
                {
                    mInfoIdx[(int)Type.kBullJars] = loopCount;
                    InvokeRepeating("BullJarsCheck", Random.Range(2, 5), 1);
                }
                else if (info.type == Type.kDonkeyDistance)
                {
                    mInfoIdx[(int)Type.kDonkeyDistance] = loopCount;
                    // This goal is decided on dismount in OnDonkeyMount, not by a polling check.
                    ErController.onMountE += OnDonkeyMount;
                }
                else if (info.type == Type.kNoGemsDistance)
                {
                    mInfoIdx[(int)Type.kNoGemsDistance] = loopCount;
                    InvokeRepeating("NoGemsDistanceCheck", Random.Range(2, 5), 1);
                }
                else if (info.type == Type.kRideAll)
                {
                    mInfoIdx[(int)Type.kRideAll] = loopCount;
                    InvokeRepeating("RideAllCheck", Random.Range(2, 5), 1);
                }
                else if (info.type == Type.kBullDestroys)
                {
                    mInfoIdx[(int)Type.kBullDestroys] = loopCount;
                    InvokeRepeating("BullDestroysCheck", Random.Range(2, 5), 1);
                }
                else if (info.type == Type.kRollUnders)
                {
                    mInfoIdx[(int)Type.kRollUnders] = loopCount;
                    InvokeRepeating("RollUndersCheck", Random.Range(2, 5), 1);
                }
                else if (info.type == Type.kNoJumpOrRollDistance)
                {
                    mInfoIdx[(int)Type.kNoJumpOrRollDistance] = loopCount;
                    // Each jump or roll moves the start of the measured stretch to the current
                    // distance.
                    ErController.onJumpE += OnJump;
                    ErController.onRollE += OnRoll;
                    InvokeRepeating("NoJumpsOrRollsDistanceCheck", Random.Range(2, 5), 1);
                }

                ++loopCount;
            }
        }
    }

    void OnJump()
    {
        // Restarts the no-jump-or-roll stretch at the current distance.
        mNoJumpRollDistance = mUser.GetGameStats().GetDistance();
    }

    void OnRoll()
    {
        mNoJumpRollDistance = mUser.GetGameStats().GetDistance();
    }

    void OnGemCollected()
    {
        // Cancelling first and scheduling again at the end means the combo ends only coinComboTime
        // seconds after the latest gem.
        CancelInvoke("ConsecutiveGemTimeUp");

        mNoGemDistance = mUser.GetGameStats().GetDistance();

        mConsecutiveGems++;

        // With the defaults, the 8th gem in a row shows Good and sets multiplier 2, the 16th sets
        // 3 and the 24th sets 4. Later gems change nothing until the combo resets.
        if (mConsecutiveGems == goodCoinsCombo)
        {
            DisplayGood();
            mUser.SetMultiplier(2);
        }
        else if (mConsecutiveGems == superCoinsCombo)
        {
            DisplaySuper();
            mUser.SetMultiplier(3);
        }
        else if (mConsecutiveGems == awesomeCoinsCombo)
        {
            DisplayAwesome();
            mUser.SetMultiplier(4);
        }

        Invoke("ConsecutiveGemTimeUp", coinComboTime);
    }

    void ConsecutiveGemTimeUp()
    {
        mConsecutiveGems = 0;
        // Ending a combo puts the multiplier back to 1, whatever level reward multiplier was set
        // before.
        mUser.SetMultiplier(1);
    }

    void OnDonkeyMount(ErController.MountType type, bool isMount)
    {
        // Only kLight mounts count. Example: mount at distance 120 and dismount at 370, so 250 is
        // ridden, which completes a goal with amount 200.
        if (type == ErController.MountType.kLight)
        {
            if (isMount)
            {
                mMountDistanceStamp = User.sInstance.GetGameStats().GetDistance();
            }
            else
            {
                float distance = User.sInstance.GetGameStats().GetDistance() - mMountDistanceStamp;
                if (distance >= mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kDonkeyDistance]].amount)
                {
                    int idx = mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kDonkeyDistance]].idx;
                    PlayerPrefs.SetInt(kPlayerPrefName + idx, 1);

                    DisplayUiQuest(idx);
                    LevelUpCheck();

                    // Once done, the handler is removed so later dismounts do nothing.
                    ErController.onMountE -= OnDonkeyMount;
                }
            }
        }
    }

    public void OnShopVisit()
    {
        // mUser and mLevel are refreshed here because this can be called from outside, before or
        // between registrations.
        mUser = User.sInstance;
        int level = User.sInstance.GetLevel() - 1;
        if (level < levels.Length)
        {
            mLevel = levels[level];

            foreach (var info in mLevel.achievementInfos)
            {
                if(info.type == Type.kShopVisits)
                {
                    if (!PlayerPrefs.HasKey(kPlayerPrefName + info.idx))
                    {
                        PlayerPrefs.SetInt(kPlayerPrefName + info.idx, 1);
                        DisplayUiQuest(info.idx);
                        LevelUpCheck();
                    }
                    // Only the first goal of this type is looked at, whether or not it was already
                    // done.
                    break;
                }
            }
        }
    }

    public void OnWebsiteVisit()
    {
        mUser = User.sInstance;
        int level = User.sInstance.GetLevel() - 1;
        if (level < levels.Length)
        {
            mLevel = levels[level];

            foreach (var info in mLevel.achievementInfos)
            {
                if (info.type == Type.kWebsiteVisits)
                {
                    if (!PlayerPrefs.HasKey(kPlayerPrefName + info.idx))
                    {
                        PlayerPrefs.SetInt(kPlayerPrefName + info.idx, 1);
                        DisplayUiQuest(info.idx);
                        LevelUpCheck();
                    }
                    break;
                }
            }
        }
    }

    public void OnFacebookAdd()
    {
        mUser = User.sInstance;
        int level = User.sInstance.GetLevel() - 1;
        if (level < levels.Length)
        {
            mLevel = levels[level];

            foreach (var info in mLevel.achievementInfos)
            {
                if (info.type == Type.kFacebookAdd)
                {
                    if (!PlayerPrefs.HasKey(kPlayerPrefName + info.idx))
                    {
                        PlayerPrefs.SetInt(kPlayerPrefName + info.idx, 1);
                        DisplayUiQuest(info.idx);
                        LevelUpCheck();
                    }
                    break;
                }
            }
        }
    }

    public void OnUnderground()
    {
        mUser = User.sInstance;
        int level = User.sInstance.GetLevel() - 1;
        if (level < levels.Length)
        {
            mLevel = levels[level];

            foreach (var info in mLevel.achievementInfos)
            {
                // The amount test is part of the match, so while the underground count is below
                // the threshold the loop keeps looking and nothing is marked.
                if (info.type == Type.kUndergrounds && mUser.GetGameStats().GetUndergrounds() >= info.amount)
                {
                    if (!PlayerPrefs.HasKey(kPlayerPrefName + info.idx))
                    {
                        PlayerPrefs.SetInt(kPlayerPrefName + info.idx, 1);
                        DisplayUiQuest(info.idx);
                        LevelUpCheck();
                    }
                    break;
                }
            }
        }
    }

    void DistanceCheck()
    {
        // Distance is read from the current game stats while a run is active; when the threshold
        // is reached, the key is written and this check cancels only itself before the popup and
        // level check.
        if (mUser.GetGameStats().IsRunning() && mUser.GetGameStats().GetDistance() >= mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kDistance]].amount)
        {
            int idx = mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kDistance]].idx;
            PlayerPrefs.SetInt(kPlayerPrefName + idx, 1);

            CancelInvoke("DistanceCheck");
            DisplayUiQuest(idx);
            LevelUpCheck();
        }
    }

    void CrystalsCheck()
    {
        if (mUser.GetGameStats().IsRunning() && mUser.GetGameStats().GetCrystals() >= mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kCrystals]].amount)
        {
            int idx = mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kCrystals]].idx;
            PlayerPrefs.SetInt(kPlayerPrefName + idx, 1);

            CancelInvoke("CrystalsCheck");
            DisplayUiQuest(idx);
            LevelUpCheck();
        }
    }

    void JumpsCheck()
    {
        // Unlike most checks, this one does not require IsRunning.
        if (mUser.GetGameStats().GetJumps() >= mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kJumps]].amount)
        {
            int idx = mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kJumps]].idx;
            PlayerPrefs.SetInt(kPlayerPrefName + idx, 1);

            CancelInvoke("JumpsCheck");
            DisplayUiQuest(idx);
            LevelUpCheck();
        }
    }

    void BarrelsCheck()
    {
        if (mUser.GetGameStats().IsRunning() && mUser.GetGameStats().GetBarrels() >= mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kBarrels]].amount)
        {
            int idx = mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kBarrels]].idx;
            PlayerPrefs.SetInt(kPlayerPrefName + idx, 1);
            
            CancelInvoke("BarrelsCheck");
            DisplayUiQuest(idx);
            LevelUpCheck();
        }
    }

    void RollsCheck()
    {
        if (mUser.GetGameStats().IsRunning() && mUser.GetGameStats().GetRolls() >= mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kRolls]].amount)
        {
            int idx = mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kRolls]].idx;
            PlayerPrefs.SetInt(kPlayerPrefName + idx, 1);
            
            CancelInvoke("RollsCheck");
            DisplayUiQuest(idx);
            LevelUpCheck();
        }
    }

    void InsectsCheck()
    {
        if (mUser.GetGameStats().IsRunning() && mUser.GetGameStats().GetInsects() >= mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kInsects]].amount)
        {
            int idx = mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kInsects]].idx;
            PlayerPrefs.SetInt(kPlayerPrefName + idx, 1);
            
            CancelInvoke("InsectsCheck");
            DisplayUiQuest(idx);
            LevelUpCheck();
        }
    }

    void StorksCheck()
    {
        if (mUser.GetGameStats().IsRunning() && mUser.GetGameStats().GetStorks() >= mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kStorks]].amount)
        {
            int idx = mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kStorks]].idx;
            PlayerPrefs.SetInt(kPlayerPrefName + idx, 1);
            
            CancelInvoke("StorksCheck");
            DisplayUiQuest(idx);
            LevelUpCheck();
        }
    }

    void RubiesCheck()
    {
        if (mUser.GetGameStats().IsRunning() && mUser.GetGameStats().GetRubies() >= mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kRubies]].amount)
        {
            int idx = mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kRubies]].idx;
            PlayerPrefs.SetInt(kPlayerPrefName + idx, 1);
            
            CancelInvoke("RubiesCheck");
            DisplayUiQuest(idx);
            LevelUpCheck();
        }
    }

    void RidesCheck()
    {
        // Counts every ride together. Example: 2 donkeys, 1 bull and 1 stork give 4, which meets
        // an amount of 4.
        int rideAmount = mUser.GetGameStats().GetDonkies() + mUser.GetGameStats().GetBulls() + mUser.GetGameStats().GetStorks();
        if (mUser.GetGameStats().IsRunning() && rideAmount >= mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kRides]].amount)
        {
            int idx = mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kRides]].idx;
            PlayerPrefs.SetInt(kPlayerPrefName + idx, 1);
            
            CancelInvoke("RidesCheck");
            DisplayUiQuest(idx);
            LevelUpCheck();
        }
    }

    void BullJarsCheck()
    {
        if (mUser.GetGameStats().IsRunning() && mUser.GetGameStats().GetBullJugs() >= mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kBullJars]].amount)
        {
            int idx = mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kBullJars]].idx;
            PlayerPrefs.SetInt(kPlayerPrefName + idx, 1);
            
            CancelInvoke("BullJarsCheck");
            DisplayUiQuest(idx);
            LevelUpCheck();
        }
    }

    void NoGemsDistanceCheck()
    {
        // Measures only the distance since the last gem pickup, as stored in mNoGemDistance.
        if (mUser.GetGameStats().IsRunning() && User.sInstance.GetGameStats().GetDistance() - mNoGemDistance >= mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kNoGemsDistance]].amount)
        {
            int idx = mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kNoGemsDistance]].idx;
            PlayerPrefs.SetInt(kPlayerPrefName + idx, 1);

            CancelInvoke("NoGemsDistanceCheck");
            DisplayUiQuest(idx);
            LevelUpCheck();
        }
    }

    void RideAllCheck()
    {
        // Every ride kind must reach the amount on its own. With amount 2, rides of 3, 2 and 1 do
        // not qualify.
        int rideAmount = mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kRideAll]].amount;
        if (mUser.GetGameStats().IsRunning() && mUser.GetGameStats().GetDonkies() >= rideAmount
            && mUser.GetGameStats().GetBulls() >= rideAmount && mUser.GetGameStats().GetStorks() >= rideAmount)
        {
            int idx = mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kRideAll]].idx;
            PlayerPrefs.SetInt(kPlayerPrefName + idx, 1);
            
            CancelInvoke("RideAllCheck");
            DisplayUiQuest(idx);
            LevelUpCheck();
        }
    }

    void BullDestroysCheck()
    {
        if (mUser.GetGameStats().IsRunning()
            && mUser.GetGameStats().GetBullDestroys() >= mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kBullDestroys]].amount)
        {
            int idx = mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kBullDestroys]].idx;
            PlayerPrefs.SetInt(kPlayerPrefName + idx, 1);
            
            CancelInvoke("BullDestroysCheck");
            DisplayUiQuest(idx);
            LevelUpCheck();
        }
    }

    void RollUndersCheck()
    {
        if (mUser.GetGameStats().IsRunning() 
            && mUser.GetGameStats().GetRollUnders() >= mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kRollUnders]].amount)
        {
            int idx = mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kRollUnders]].idx;
            PlayerPrefs.SetInt(kPlayerPrefName + idx, 1);

            CancelInvoke("RollUndersCheck");
            DisplayUiQuest(idx);
            LevelUpCheck();
        }
    }

    void NoJumpsOrRollsDistanceCheck()
    {
        if (mUser.GetGameStats().IsRunning()
            && mUser.GetGameStats().GetDistance() - mNoJumpRollDistance >= mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kNoJumpOrRollDistance]].amount)
        {
            int idx = mLevel.achievementInfos[mInfoIdx[(int)Achievement.Type.kNoJumpOrRollDistance]].idx;
            PlayerPrefs.SetInt(kPlayerPrefName + idx, 1);

            CancelInvoke("NoJumpsOrRollsDistanceCheck");
            // After completion the jump and roll handlers are no longer needed, so they are
            // removed.
            ErController.onJumpE -= OnJump;
            ErController.onRollE -= OnRoll;
            DisplayUiQuest(idx);
            LevelUpCheck();
        }
    }

    /// <summary>
    /// Counts keys for the goals of mLevel, the level captured at the last registration or external
    /// call.
    /// </summary>
    public void LevelUpCheck()
    {
        int achievedCount = 0;
        foreach (var info in mLevel.achievementInfos)
        {
            if (PlayerPrefs.HasKey(kPlayerPrefName + info.idx))
            {
                ++achievedCount;
            }
        }

        // The level advances only when exactly three goals are done. Their keys are then deleted
        // so the next count starts from zero.
        if (achievedCount == 3)
        {
            foreach (var info in mLevel.achievementInfos)
            {
                PlayerPrefs.DeleteKey(kPlayerPrefName + info.idx);
            }
            // The level-up popup and the call to RegisterListeners come 2 seconds later. Until
            // then, mLevel still refers to the finished level even though the user's level has
            // already been raised.
            Invoke("DisplayLevelUp", 2);

            mUser.SetLevel(mUser.GetLevel() + 1);

            // The reward multiplier is set now, so DisplayLevelUp later shows this value unless a
            // combo changes it first.
            mUser.SetMultiplier(mLevel.rewardMultiplier);
        }
    }

    /// <summary>
    /// Marks goal id done for the current level, whatever its type and progress. Does nothing when
    /// the level is past the configured levels.
    /// </summary>
    public void Achieve(int id)
    {
        mUser = User.sInstance;
        int level = User.sInstance.GetLevel() - 1;
        if (level < levels.Length)
        {
            mLevel = levels[level];

            PlayerPrefs.SetInt(kPlayerPrefName + id, 1);
            DisplayUiQuest(id);
            LevelUpCheck();
        }
    }

    void DisplayUiQuest(int inputQuest)
    {
        // Creates a new popup for each completion; this component keeps only a reference to the
        // latest one.
        ui_questDisplay = Instantiate(pf_ui_questDisplay) as GameObject;
        ui_quest_displayScript = ui_questDisplay.GetComponent("ui_quest_display") as ui_quest_display;

        // Looks up the description by treating the goal id as a position in the current level's
        // array.
        ui_quest_displayScript.DisplayQuestAchieve(inputQuest, mLevel.achievementInfos[inputQuest].description);
    }

    void DisplayLevelUp()
    {
        ui_levelupDisplay = Instantiate(pf_ui_levelupDisplay) as GameObject;
        ui_levelup_displayScript = ui_levelupDisplay.GetComponent("ui_levelup_display") as ui_levelup_display;
        ui_levelup_displayScript.DisplayLevelUp(mUser.GetMultiplier());
        
        // Re-registers now that the user's level has changed, building mInfoIdx and the checks for
        // the new level's goals.
        RegisterListeners();
    }

    public void DisplayTorero()
    {
        // A destroyed Unity object tests as false, so an effect already removed by its 3-second
        // timer is skipped here.
        if (mUiVfx)
        {
            Destroy(mUiVfx);
        }
        mUiVfx = Instantiate(pf_ui_torero) as GameObject;
        // Each effect removes itself after 3 seconds unless a newer one replaces it sooner.
        Destroy(mUiVfx, 3);
    }

    public void DisplayGood()
    {
        if (mUiVfx)
        {
            Destroy(mUiVfx);
        }
        mUiVfx = Instantiate(pf_ui_goodjob) as GameObject;
        Destroy(mUiVfx, 3);
    }

    public void DisplaySuper()
    {
        if (mUiVfx)
        {
            Destroy(mUiVfx);
        }
        mUiVfx = Instantiate(pf_ui_super) as GameObject;
        Destroy(mUiVfx, 3);
    }

    public void DisplayKingsCrown()
    {
        if (mUiVfx)
        {
            Destroy(mUiVfx);
        }
        mUiVfx = Instantiate(pf_ui_kingsCrown) as GameObject;
        Destroy(mUiVfx, 3);
    }

    public void DisplayAwesome()
    {
        if (mUiVfx)
        {
            Destroy(mUiVfx);
        }
        mUiVfx = Instantiate(pf_ui_awesome) as GameObject;
        Destroy(mUiVfx, 3);
    }
}
