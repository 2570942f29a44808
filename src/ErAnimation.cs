/*
 * Drives a character's legacy Animation component from outside calls. Each action method
 * cross-fades to its clip, and multi-part actions (rolls, strafes, bumps, mounts) queue a
 * follow-up clip so the character settles into a loop with no further calls. mCurrentRun holds the
 * run loop that landings go back to; side bumps switch it to the dazed loop and NormalRun switches
 * it back. Update plays a random head turn at intervals during the plain run. Crash sets a flag
 * that blocks running, landing, strafing and head turns until Restart.
 */
using UnityEngine;

[AddComponentMenu("EndlessRunner/Private/ErAnimation")]
public class ErAnimation : MonoBehaviour
{
  /// <summary>
  /// Update picks one clip at random each time a head turn starts; a null or empty array means the
  /// head turn plays silently.
  /// </summary>
  public AudioClip[] voxLookback;

  public AnimationClip run;
  public AnimationClip runHeadTurnL;
  public AnimationClip runHeadTurnR;
  public AnimationClip runDazed;
  public AnimationClip runDazedRecovery;
  public AnimationClip jumpPose;
  public AnimationClip jump2Pose;
  public AnimationClip falling;
  public AnimationClip rollStart;
  public AnimationClip rolling;
  public AnimationClip rollEnd;
  public AnimationClip strafeLeft;
  public AnimationClip strafeRight;
  public AnimationClip crashStart;
  public AnimationClip crashEnd;
  public AnimationClip bumpL;
  public AnimationClip bumpR;
  public AnimationClip mountLight;
  public AnimationClip mountLightStart;
  public AnimationClip mountHeavy;
  public AnimationClip mountHeavyStart;
  public AnimationClip mountLightJump;
  public AnimationClip mountLightStrafeLeft;
  public AnimationClip mountLightStrafeRight;
  public AnimationClip mountLightCrash;
  public AnimationClip fly;
  public AnimationClip bumpCrash;
  public AnimationClip rollMountStart;
  public AnimationClip rollingMount;
  public AnimationClip rollMountEnd;

  // Animation blend factors
  public float jumpPoseBlend;
  public float fallBlend;
  public float landToRunBlend;
  public float rollStartBlend;
  public float rollingBlend;
  public float rollEndBlend;
  public float rollToRunBlend;
  public float strafeLeftBlend;
  public float strafeRightBlend;
  public float strafeToRunBlend;
  public float bumpBlend;
  public float bumpToRunBlend;
  public float crashStartBlend;
  public float crashEndBlend;
  public float mountStartBlend;
  public float flyBlend;
  

    /// <summary>
    /// Each clip plays additively on layer 10, limited to its mixing transform, on top of whatever
    /// base clip is running.
    /// </summary>
    public AnimationClip leftThrowMixAnimation;
    public AnimationClip rightThrowMixAnimation;

    public Transform leftThrowMixTransform;
    public Transform rightThrowMixTransform;
    
    /// <summary>
    /// Restart sets these up; each stays null when its clip or transform is unassigned, and every
    /// use checks for that.
    /// </summary>
    private AnimationState mLThrowMixAnimation;
    private AnimationState mRThrowMixAnimation;

  /// <summary>
  /// Land, Run, RunAfterRoll and the end of a head turn return to this loop; BumpLeft and BumpRight
  /// set it to runDazed and NormalRun sets it back to run.
  /// </summary>
  private AnimationClip mCurrentRun;
  /// <summary>
  /// Seconds left until the next head turn may start; Update counts it down only while no head turn
  /// is playing.
  /// </summary>
  private float mLookbackTime = 0.0f;
	public float lookbackSeconds	= 10.0f;
	
	
    /// <summary>
    /// kCenter enables the same right-side clip as kRight.
    /// </summary>
    public enum Throwdir
    {
        kLeft,
        kRight,
        kCenter
    };

    void Awake()
    {
        // Restart never touches mCurrentRun, so a dazed run survives a Restart.
        mCurrentRun = run;
    }



  void Start() {        
        Restart();
	}
	
	public void Restart(){
		if (leftThrowMixAnimation && leftThrowMixTransform)
        {
            // ClampForever holds the last pose while the state is enabled, and layer 10 keeps the
            // clip above base-layer clips. The state starts disabled so only Throw turns it on.
            mLThrowMixAnimation = animation[leftThrowMixAnimation.name];
            mLThrowMixAnimation.wrapMode = WrapMode.ClampForever;
            mLThrowMixAnimation.weight = 1.0f;
            mLThrowMixAnimation.layer = 10;
            mLThrowMixAnimation.blendMode = AnimationBlendMode.Additive;
            mLThrowMixAnimation.AddMixingTransform(leftThrowMixTransform);
            mLThrowMixAnimation.enabled = false;
        }
        if (rightThrowMixAnimation && rightThrowMixTransform)
        {
            mRThrowMixAnimation = animation[rightThrowMixAnimation.name];
            mRThrowMixAnimation.wrapMode = WrapMode.ClampForever;
            mRThrowMixAnimation.weight = 1.0f;
            mRThrowMixAnimation.layer = 10;
            mRThrowMixAnimation.blendMode = AnimationBlendMode.Additive;
            mRThrowMixAnimation.AddMixingTransform(rightThrowMixTransform);
            mRThrowMixAnimation.enabled = false;
        }
		
		
 		// Clearing the crash flag lets Run, Land, RunAfterRoll, NormalRun, the strafes and the
 		// head turn act again.
 		mIsCrashed = false;
		mLookbackTime = lookbackSeconds;
	}

    void Update() {
        if (!mIsCrashed)
        {
		if(runHeadTurnL && runHeadTurnR){
			if (mLookbackAnim != null)
			{
				// When the head turn ends, Play restarts the run loop at once. Every action method
				// clears mLookbackAnim first, so this branch never overrides their clips.
				if (!animation.IsPlaying(mLookbackAnim.name))
				{
					animation.Play(mCurrentRun.name);
					mLookbackAnim = null;
				}
			} else {			
				mLookbackTime -= Time.deltaTime;
				// A head turn only starts from the plain run clip, so none starts while dazed,
				// mounted or mid-action. It also needs that state's time to be exactly 0.
				if (mLookbackTime <= 0 &&
					animation.IsPlaying(run.name) &&
					animation[run.name].time == 0)
				{
					// Random.Range with ints returns 0 to 99, so 51 to 99 pick the left turn: 49
					// in 100 go left, 51 go right.
					mLookbackAnim = Random.Range(0,100) > 50 ? runHeadTurnL : runHeadTurnR;
					animation.Play(mLookbackAnim.name);
                    if (voxLookback != null && voxLookback.Length > 0)
                        ErController.PlayVoice(voxLookback[Random.Range(0, voxLookback.Length)],true);
					
					// The timer restarts once a turn begins and pauses while the turn plays, so
					// with the default 10 seconds two head turns are at least 10 seconds apart.
					mLookbackTime = lookbackSeconds;
				}
			}
		}
	        
        }
    }

    public void Throw(Throwdir dir)
    {
        // Both sides are disabled and the pending StopThrow is cancelled first. A new throw then
        // gets its full 0.3 seconds instead of being cut off by the old timer, and only one side
        // is active at a time.
        StopThrow();
        CancelInvoke("StopThrow");
        if (dir == Throwdir.kCenter)
        {
            if (mRThrowMixAnimation)
            {
                mRThrowMixAnimation.enabled = true;
            }
        }
        else if (dir == Throwdir.kLeft)
        {
            if (mLThrowMixAnimation)
            {
                mLThrowMixAnimation.enabled = true;
            }
        }
        else if (dir == Throwdir.kRight)
        {
            if (mRThrowMixAnimation)
            {
                mRThrowMixAnimation.enabled = true;
            }
        }
        Invoke("StopThrow", 0.3f);
    }

    public void NormalRun()
    {
        if (!mIsCrashed)
        {
            // Only a dazed run gets the recovery clip with the run loop queued after it. Otherwise
            // only mCurrentRun is reset and the current clip keeps playing.
            if (mCurrentRun == runDazed)
            {
                animation.CrossFade(runDazedRecovery.name, 0.1f);
                animation.CrossFadeQueued(run.name, 0.1f);
            }
            mCurrentRun = run;
        }
    }

    void OnPause(bool isPause)
    {
        animation.enabled = !isPause;
    }
    
    void StopThrow()
    {
        if (mRThrowMixAnimation != null)
        {
            mRThrowMixAnimation.enabled = false;
        }
        if (mLThrowMixAnimation != null)
        {
            mLThrowMixAnimation.enabled = false;
        }        
    }
    
    /// <summary>
    /// Unlike the side bumps, this leaves mCurrentRun alone, so the next Land or Run returns to
    /// whichever loop was current.
    /// </summary>
    public void Bump()
    {
        mLookbackAnim = null;
        animation.CrossFade(runDazed.name, bumpBlend);
    }
    public void BumpLeft()
    {
        mLookbackAnim = null;
        animation.CrossFade(bumpL.name, bumpBlend);
        // Later calls to Land, Run and RunAfterRoll keep the dazed loop until NormalRun is called.
        mCurrentRun = runDazed;
		animation.CrossFadeQueued(runDazed.name, bumpToRunBlend);
    }
    public void BumpRight()
    {
        mLookbackAnim = null;
        animation.CrossFade(bumpR.name, bumpBlend);
        mCurrentRun = runDazed;
		animation.CrossFadeQueued(runDazed.name, bumpToRunBlend);
    }
    public void MountLight()
    {
        mLookbackAnim = null;
        animation.CrossFade(mountLightStart.name, mountStartBlend);
        animation.CrossFadeQueued(mountLight.name, mountStartBlend);
    }
    public void MountLightJump()
    {
        mLookbackAnim = null;
        animation.CrossFade(mountLightJump.name, jumpPoseBlend);
    }
    public void MountLightLand()
    {
        mLookbackAnim = null;
        animation.CrossFade(mountLight.name, jumpPoseBlend);
    }
    public void MountLightStrafeLeft()
    {
        mLookbackAnim = null;
        animation.CrossFade(mountLightStrafeLeft.name, strafeLeftBlend);
        animation.CrossFadeQueued(mountLight.name, strafeToRunBlend);
    }
    public void MountLightStrafeRight()
    {
        mLookbackAnim = null;
        animation.CrossFade(mountLightStrafeRight.name, strafeRightBlend);
        animation.CrossFadeQueued(mountLight.name, strafeToRunBlend);
    }
    public void MountLightCrash()
    {
        mLookbackAnim = null;
        animation.CrossFade(mountLightCrash.name, crashStartBlend);
    }
    public void MountHeavy()
    {
        mLookbackAnim = null;
        animation.CrossFade(mountHeavyStart.name, mountStartBlend);
        animation.CrossFadeQueued(mountHeavy.name, mountStartBlend);
    }
    public void Fly()
    {
        mLookbackAnim = null;
        animation.CrossFade(fly.name,flyBlend); 
    }
    public void Crash()
    {
        // Stays set until Restart; CrashEnd does not clear it.
        mIsCrashed = true;
        mLookbackAnim = null;
        animation.CrossFade(crashStart.name, crashStartBlend);
    }
    public void BumpCrash()
    {
        mLookbackAnim = null;
        animation.CrossFade(bumpCrash.name, crashStartBlend);
    }
    public void CrashEnd()
    {
        mLookbackAnim = null;
        animation.CrossFade(crashEnd.name, crashEndBlend);
    }

    public bool IsFalling()
    {
      return animation.IsPlaying(falling.name);
    }
	
	public bool IsJump2()
	{
		return animation.IsPlaying(jump2Pose.name);
	}

    public void Fall()
    {
        mLookbackAnim = null;
        animation.CrossFade(falling.name, fallBlend);
    }

    public void Land()
    {
        // Returns to mCurrentRun, so a dazed character lands back in the dazed loop; does nothing
        // once crashed.
        if (!mIsCrashed)
        {
            mLookbackAnim = null;
            animation.CrossFade(mCurrentRun.name, landToRunBlend);
        }
    }

    public void Jump()
    {
      mLookbackAnim = null;
      animation.CrossFade(jumpPose.name, jumpPoseBlend);
    }

	public void Jump2()
	{
		mLookbackAnim = null;
		animation.CrossFade(jump2Pose.name, jumpPoseBlend);
	}

    public void Roll()
    {
        mLookbackAnim = null;
        animation.CrossFade(rollStart.name, rollStartBlend);
        animation.CrossFadeQueued(rolling.name, rollingBlend);
    }
    public void RollLightMount()
    {
        mLookbackAnim = null;
        animation.CrossFade(rollMountStart.name, rollStartBlend);
        animation.CrossFadeQueued(rollingMount.name, rollingBlend);
    }
    public void MountAfterRoll()
    {
        mLookbackAnim = null;
        animation.CrossFade(rollMountEnd.name, rollEndBlend);
        animation.CrossFadeQueued(mountLight.name, mountStartBlend);
    }

    public void Run()
    {
        if (!mIsCrashed)
        {
            mLookbackAnim = null;
            animation.Play(mCurrentRun.name);
        }
    }

    public void RunAfterRoll()
    {
        if (!mIsCrashed)
        {
            mLookbackAnim = null;
            animation.CrossFade(rollEnd.name, rollEndBlend);
            animation.CrossFadeQueued(mCurrentRun.name, rollToRunBlend);
        }
    }

    public void StrafeLeft()
    {
        if (!mIsCrashed)
        {
            mLookbackAnim = null;
            mLookbackAnim = null;
            animation.CrossFade(strafeLeft.name, strafeLeftBlend);
            // Queues the plain run clip, not mCurrentRun, so strafing while dazed returns to the
            // normal run while mCurrentRun stays runDazed; StrafeRight does the same.
            animation.CrossFadeQueued(run.name, strafeToRunBlend);
        }
    }

    public void StrafeRight()
    {
        if (!mIsCrashed)
        {
            mLookbackAnim = null;
            animation.CrossFade(strafeRight.name, strafeRightBlend);
            animation.CrossFadeQueued(run.name, strafeToRunBlend);
        }
    }

    /// <summary>
    /// The head-turn clip now playing, or null; while it is set, Update waits for the clip to end
    /// instead of counting down mLookbackTime.
    /// </summary>
    private AnimationClip mLookbackAnim;
    private bool mIsCrashed;
}
