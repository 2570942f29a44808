/*
 * Tracks the counters of one run: distance, score, gems, crystals and rubies, kills and other
 * actions, plus a kill-driven score multiplier and a coin multiplier. Reset starts a fresh run and
 * sets it running. Stop clears the running flag and drops the kill multiplier back to 1; Resume
 * only sets the flag again. The increment methods never check the running flag, so callers decide
 * when counting happens. Distance feeds score through IncrementDistance, and insect kills raise
 * the multiplier that scales that score. Several increments unlock an achievement through
 * User.sInstance the first time a threshold is crossed; score, gems, distance, medpacks,
 * multipliers and the submitted flag use the anti-cheat library's obscured types through implicit
 * conversions.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class GameStats
{
    //---------------------------------------------------------------------------
    private int mShotsFired;
    /// <summary>
    /// Total distance including its fractional part; IncrementDistance scores only the whole units
    /// gained since mLastDistance.
    /// </summary>
    private ObscuredFloat mDistance;
    private ObscuredInt mScore;
    private ObscuredInt mGems;
    private int mCrystals;
    private int mRubies;
    private int mJumps;
    private int mRolls;
    private int mBullJugs;
    private int mBarrels;
    private int mDonkies;
    private int mBulls;
    private int mStorks;
    private int mUndergrounds;
    private int mInsects;
    private int mBullDestroys;
    private int mRollUnders;
    private bool mIsRunning;
    /// <summary>
    /// Whole-unit distance already turned into score, so each unit is scored exactly once.
    /// </summary>
    private int mLastDistance;
    private ObscuredInt mMedpacks;
    /// <summary>
    /// Insects killed since the multiplier last rose; set back to 0 on each rise and by Stop.
    /// </summary>
    private int mMultInsects;
    /// <summary>
    /// Score multiplier starting at 1; its value minus 1 indexes
    /// User.sInstance.numZombiesNextMultiplier to find the kills needed for the next step.
    /// </summary>
    private ObscuredInt mMultiplier;
    private ObscuredInt mCoinMultiplier;
    /// <summary>
    /// Submitted state kept as 1 or 0 rather than a bool; IsSubmitted treats only 1 as true.
    /// </summary>
    private ObscuredInt mIsSubmitted;
    private bool mIsHighScore;
    /// <summary>
    /// Shared count of donkey, bull and stork mounts; the second mount of any mix unlocks the
    /// joyriding achievement.
    /// </summary>
    private int mTotalMounts;

    /// <summary>
    /// One-shot achievement guards. Reset does not clear them, so each unlock call is made at most
    /// once per GameStats instance, even across runs.
    /// </summary>
    private bool achvShots, achvScore, achvCoins, achvMounts, achvZombies;

    //---------------------------------------------------------------------------
    public void Reset()
    {
        // Restores a fresh run: every counter to 0, both multipliers to 1 and running on, while
        // the achievement flags keep their values.
        mTotalMounts = 0;
        mIsSubmitted = 0;
        mIsHighScore = false;
        mShotsFired = 0;
        mLastDistance = 0;
        mScore = 0;
        mDistance = 0.0f;
        mRolls = 0;
        mBarrels = 0;
        mBulls = 0;
        mCrystals = 0;
        mDonkies = 0;
        mGems = 0;
        mInsects = 0;
        mMedpacks = 0;
        mBullJugs = 0;
        mJumps = 0;
        mRubies = 0;
        mStorks = 0;
        mUndergrounds = 0;
        mBullDestroys = 0;
        mRollUnders = 0;
        mMultInsects = 0;
        mMultiplier = 1;
        mCoinMultiplier = 1;
        mIsRunning = true;
    }

    //---------------------------------------------------------------------------
    public bool IsHighScore()
    {
        return mIsHighScore;
    }

    //---------------------------------------------------------------------------
    public void SetIsHighScore(bool val)
    {
        mIsHighScore = val;
    }

    //---------------------------------------------------------------------------
    public bool IsSubmitted()
    {
        return (mIsSubmitted == 1);
    }

    //---------------------------------------------------------------------------
    public void SetIsSubmitted(bool val)
    {
        mIsSubmitted = val ? 1 : 0;
    }

    //---------------------------------------------------------------------------
    public void Resume()
    {
        mIsRunning = true;
    }

    //---------------------------------------------------------------------------
    public void Stop()
    {
        // Stopping discards the kill multiplier and partial kill progress; Resume does not restore
        // them, so kills must build the multiplier up again.
        mIsRunning = false;
        mMultiplier = 1;
        mMultInsects = 0;
    }

    //---------------------------------------------------------------------------
    public bool IsRunning()
    {
        return mIsRunning;
    }

    //---------------------------------------------------------------------------
    public int GetShotsFired()
    {
        return mShotsFired;
    }

    //---------------------------------------------------------------------------
    public int GetScore()
    {
        return mScore;
    }

    //---------------------------------------------------------------------------
    public float GetDistance()
    {
        return mDistance;
    }

    //---------------------------------------------------------------------------
    public int GetGems()
    {
        return mGems;
    }

    //---------------------------------------------------------------------------
    public int GetCrystals()
    {
        return mCrystals;
    }

    //------------------------------------
    public int GetRubies()
    {
        return mRubies;
    }

    //------------------------------------
    public int GetJumps()
    {
        return mJumps;
    }

    //------------------------------------
    public int GetRolls()
    {
        return mRolls;
    }

    //------------------------------------
    public int GetBullJugs()
    {
        return mBullJugs;
    }

    //------------------------------------
    public int GetBarrels()
    {
        return mBarrels;
    }

    //------------------------------------
    public int GetDonkies()
    {
        return mDonkies;
    }

    //------------------------------------
    public int GetBulls()
    {
        return mBulls;
    }

    //------------------------------------
    public int GetBullDestroys()
    {
        return mBullDestroys;
    }

    //------------------------------------
    public int GetStorks()
    {
        return mStorks;
    }

    //------------------------------------
    public int GetUndergrounds()
    {
        return mUndergrounds;
    }

    //------------------------------------
    public int GetInsects()
    {
        return mInsects;
    }

    //------------------------------------
    public int GetMultInsects()
    {
        return mMultInsects;
    }

    //------------------------------------
    public int GetMultiplier()
    {
        return mMultiplier;
    }

    //------------------------------------
    public int GetCoinMultiplier()
    {
        return mCoinMultiplier;
    }

    //------------------------------------
    public int GetMedpacks()
    {
        return mMedpacks;
    }

    //------------------------------------
    public int GetRollUnders()
    {
        return mRollUnders;
    }

    //---------------------------------------------------------------------------
    public void IncrementShotsFired()
    {
        mShotsFired++;
        
        // Fires once, on the shot that brings the count to 50.
        if (!achvShots && mShotsFired >= 50)
        {
            achvShots = true;
            User.sInstance.UnlockAchievement("achievement_gunslinger");
        }
    }

    //---------------------------------------------------------------------------
    public void IncrementScore(int inScore)
    {
        // Callers pass points that are already multiplied; IncrementDistance is one such caller,
        // so the 5000 check sees multiplied score.
        mScore += inScore;
        
        if (!achvScore && mScore >= 5000)
        {
            achvScore = true;
            User.sInstance.UnlockAchievement("achievement_run_n_gun");
        }
    }

    //---------------------------------------------------------------------------
    public void IncrementDistance(float inDistance)
    {
        // Fractions accumulate here and only whole units are scored. Example: with mLastDistance
        // 10 and multiplier 2, moving from 10.4 to 11.2 scores (11 - 10) * 2 = 2 points and sets
        // mLastDistance to 11, leaving 0.2 toward the next unit.
        mDistance += inDistance;
        
        if ((int)mDistance >= mLastDistance)
        {
            IncrementScore(((int)mDistance - mLastDistance) * mMultiplier);
            mLastDistance = (int)mDistance;
        }
    }

    //---------------------------------------------------------------------------
    public void IncrementGems(int inGems)
    {
        // The coin multiplier is applied before the total and the 500 threshold are checked: 3
        // gems at a coin multiplier of 2 add 6.
        mGems += (inGems * mCoinMultiplier);
        
        if (!achvCoins && mGems >= 500)
        {
            achvCoins = true;
            User.sInstance.UnlockAchievement("achievement_money_bag");
        }
    }

    //---------------------------------------------------------------------------
    public void IncrementCrystals(int inCrystals)
    {
        mCrystals += inCrystals;
    }

    //---------------------------------------------------------------------------
    public void IncrementRubies(int inRubies)
    {
        mRubies += inRubies;
    }

    //---------------------------------------------------------------------------
    public void IncrementRolls()
    {
        mRolls++;
    }

    //---------------------------------------------------------------------------
    public void IncrementJumps()
    {
        mJumps++;
    }

    //---------------------------------------------------------------------------
    public void IncrementBullJugs()
    {
        mBullJugs++;
    }

    //---------------------------------------------------------------------------
    public void IncrementBullDestroyed()
    {
        mBullDestroys++;
    }

    //---------------------------------------------------------------------------
    public void IncrementBarrels()
    {
        mBarrels++;
    }

    //---------------------------------------------------------------------------
    public void IncrementDonkies()
    {
        mDonkies++;
        mTotalMounts++;
        
        // The same check appears in IncrementBulls and IncrementStorks, so any two mounts, of one
        // kind or of different kinds, unlock it.
        if (!achvMounts && mTotalMounts >= 2)
        {
            achvMounts = true;
            User.sInstance.UnlockAchievement("achievement_joyriding");
        }
    }

    //---------------------------------------------------------------------------
    public void IncrementBulls()
    {
        mBulls++;
        mTotalMounts++;
        
        if (!achvMounts && mTotalMounts >= 2)
        {
            achvMounts = true;
            User.sInstance.UnlockAchievement("achievement_joyriding");
        }
    }

    //---------------------------------------------------------------------------
    public void IncrementStorks()
    {
        mStorks++;
        mTotalMounts++;
        
        if (!achvMounts && mTotalMounts >= 2)
        {
            achvMounts = true;
            User.sInstance.UnlockAchievement("achievement_joyriding");
        }
    }

    //---------------------------------------------------------------------------
    public void IncrementUndergrounds()
    {
        mUndergrounds++;
        // Forwards to the Achievement singleton only when it evaluates true; the underground is
        // counted either way.
        if (Achievement.sInstance)
        {
            Achievement.sInstance.OnUnderground();
        }
    }

    //------------------------------------
    public void IncrementInsects()
    {
        mInsects++;
        // mInsects is the run total used for the marksman achievement; mMultInsects is the
        // progress toward the next multiplier step.
        mMultInsects++;

        if (!achvZombies && mInsects >= 25)
        {
            achvZombies = true;
            User.sInstance.UnlockAchievement("achievement_marksman");
        }

        // Once mMultiplier - 1 reaches the array length the multiplier stops growing. Example:
        // with thresholds {5, 10}, five kills raise it from 1 to 2, ten more raise it to 3, and it
        // then stays at 3 until Stop or Reset.
        if ((mMultiplier - 1) < (User.sInstance).numZombiesNextMultiplier.Length)
        {
            if (mMultInsects >= (User.sInstance).numZombiesNextMultiplier[mMultiplier - 1])
            {
                mMultInsects = 0;
                mMultiplier++;
            }
        }                
    }

    //------------------------------------
    public void IncrementMedpacks()
    {
        mMedpacks++;
    }

    //------------------------------------
    public void IncrementRollUnders()
    {
        mRollUnders++;
    }

    //------------------------------------
    public void SetCoinMultiplier(int val)
    {
        // IncrementGems multiplies each pickup by this value; Reset returns it to 1.
        mCoinMultiplier = val;
    }
}
