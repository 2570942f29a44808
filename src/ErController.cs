/*
 * Runs the player character of an endless runner. Each frame it turns touch or mouse swipes and
 * taps into a queue of directions. Each physics step it applies lane strafing, jumps, rolls,
 * gravity and forward speed to a CharacterController, then sets z back to 0, so the character
 * keeps a fixed depth. Collisions and triggers are sorted into bumps, which slow the runner for a
 * while, and crashes, which stop the run and end in CrashEnd and then Fail or Continue. Riding one
 * of three mounts changes the collider, the jump height and how hits are handled, and a timer run
 * by Invoke blinks the mount before dismounting. Static events tell other components about each of
 * these state changes, and pools of particle effects built in Start are reused by taking the first
 * idle member.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("EndlessRunner/ErController")]
[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(ErAnimation))]
public class ErController : MonoBehaviour
{
	/// <summary>
	/// Start passes this name to GameObject.Find to fill the light mount slot. "Donkey" and "Cat"
	/// each hide the other two light mount objects, and any other value hides the Donkey and Cat
	/// objects.
	/// </summary>
	public string lightMountName = "Donkey";
	
    /// <summary>
    /// Each static event is raised only when it has subscribers. The flag passed to onGoE is true
    /// when Go finds a nonzero run speed, which happens when ContinueOk resumes a crashed run and
    /// not on the first start.
    /// </summary>
    public delegate void GoHandler(bool isResume);
    public static event GoHandler onGoE;

    public delegate void CrashHandler();
    public static event CrashHandler onCrashE;

    public delegate void CrashEndHandler();
    public static event CrashEndHandler onCrashEndE;

    public delegate void ContinueHandler();
    public static event ContinueHandler onContinueE;

    public delegate void BumpHandler();
    public static event BumpHandler onBumpE;

    /// <summary>
    /// onMountE is raised with true after a mount is set up. It is raised with false during a
    /// dismount, before mMountType returns to kNone, so handlers still receive the type being left.
    /// </summary>
    public delegate void MountHandler(MountType type, bool isMount);
    public static event MountHandler onMountE;

    public delegate void JumpHandler();
    public static event JumpHandler onJumpE;

    public delegate void RollHandler();
    public static event RollHandler onRollE;

    /// <summary>
    /// Pause raises this event before it changes the running flag and sTimeScale.
    /// </summary>
    public delegate void PauseHandler(bool InIsPause);
    public static event PauseHandler onPauseE;

    /// <summary>
    /// Each value except kNone indexes mMounts: kLight is 0, kHeavy is 1 and kAiriel is 2, and kMax
    /// (3) is the array length. kNone is -1 and must never reach an index.
    /// </summary>
    public enum MountType { kNone = -1, kLight, kHeavy, kAiriel, kMax }

    /// <summary>
    /// GetSwipeDir returns kInvalid when a drag is below both thresholds. Only the four real
    /// directions are ever put in mInputQueue.
    /// </summary>
    private enum Direction { kInvalid, kLeft, kRight, kUp, kDown }

    /// <summary>
    /// Holds the voice clip that is currently treated as playing. VoiceDone clears it 0.5 s after
    /// each play, and Start, Go and OnApplicationPause clear it too.
    /// </summary>
    public static Sound sCurrentVoice;
    /// <summary>
    /// Every timed step in FixedUpdate is multiplied by this value, except the flight climb. Pause
    /// sets it to 0, and Go and unpausing set it to 1.
    /// </summary>
    public static float sTimeScale = 1f;
    /// <summary>
    /// Awake sets this field. Static PlayVoice dereferences it to schedule VoiceDone, so PlayVoice
    /// needs a controller that has already run Awake.
    /// </summary>
    private static ErController sInstance;
    public bool autoRun = true;
    /// <summary>
    /// FixedUpdate subtracts gravity*dt*dt from mVelocity.y, so mVelocity holds a displacement per
    /// step and not a speed. With the default of 30 and dt 0.02, each airborne step takes 0.012
    /// off.
    /// </summary>
    public float gravity = 30.0f;
    public float startRunSpeed = 50.0f;
    public float maxRunSpeed = 75.0f;
    public float runAcceleration = 10.0f;
    /// <summary>
    /// This is assigned straight to mVelocity.y as a displacement per step when jumping unmounted.
    /// jumpMountSpeed is used instead while mounted, and jumpDismountSpeed on a crash dismount.
    /// </summary>
    public float jumpSpeed = 0.33f;
    public float jumpMountSpeed = 2.0f;
    public float jumpDismountSpeed = 4.0f;
    /// <summary>
    /// A roll lasts this many seconds, unless a Duck trigger keeps the player stuck under an
    /// obstacle. While rolling, the controller uses rollCollideHeight and rollCollideCenter.
    /// </summary>
    public float rollDuration = 1.0f;
    public float rollCollideHeight = 1.0f;
    public Vector3 rollCollideCenter = new Vector3(0.0f, 1.5f, 0.0f);
    /// <summary>
    /// Lanes sit at -strafeDistance, 0 and +strafeDistance. A sideways swipe moves mTargetX by this
    /// amount, and a swipe past an outer lane bumps instead.
    /// </summary>
    public float strafeDistance = 4.0f;
    /// <summary>
    /// This is the largest x displacement per physics step while moving toward mTargetX. Start
    /// copies it into mStrafeSpeedX.
    /// </summary>
    public float strafeSpeedX = 1.8f;
    /// <summary>
    /// While flying below the ceiling, this is added to mVelocity.y every step, using raw
    /// deltaTime.
    /// </summary>
    public float flyAccelY = 0.5f;
    /// <summary>
    /// CrashEnd waits this many seconds before calling Fail, unless the saw_tutorial1 preference
    /// equals 1.
    /// </summary>
    public float delayFail = 3f;
    /// <summary>
    /// Serves both as the cooldown between bumps and as the time before RestoreSpeed undoes the
    /// slowdown from a bump.
    /// </summary>
    public float bumpStunTime = 1.0f;
    /// <summary>
    /// Bump multiplies the current run speed by this factor. RestoreSpeed later replaces the result
    /// with the saved target speed.
    /// </summary>
    public float bumpStunSpeed = 10.0f;
    /// <summary>
    /// When true, a bump while unmounted and chased becomes a crash.
    /// </summary>
    public bool isCrashOnSlowBump = true;
    public GameObject uiFly;
    public GameObject uiBullMount;
    public int grenadeCount = 5;
    public GameObject grenade;
    /// <summary>
    /// Flight climbs until the player's y reaches this value, and then vertical motion is held at
    /// 0.
    /// </summary>
    public float ceiling = 25.0f;
    /// <summary>
    /// While mounted, this is added to the z of the collider center, on top of the original offset.
    /// </summary>
    public float mountCollisionOffsetZ = 4.0f;
    public float flySpeedMultiplier = 1.5f;
    /// <summary>
    /// These are head-on hit thresholds. One is the lane drift that still counts as a bump, the
    /// other is the obstacle top height above the player that still counts as a bump.
    /// </summary>
    public float headOnBumpDistanceX = 2.0f;
    public float headOnBumpDistanceY = 2.0f;
    public float rotYawSpeed = 0.1f;
    public AudioClip[] crashSfx;
    public AudioClip[] jumpSfx;
    public AudioClip[] strafeSfx;
    public AudioClip[] rollSfx;
    public AudioClip[] bumpSfx;
    public GameObject gemGravityEffect;
    /// <summary>
    /// The number of seconds that SetInvinsible keeps the player invincible before
    /// DisableInvincibility runs.
    /// </summary>
    public float invincibleDuaration = 4.0f;
    public int bullVfxCount = 4;
    public GameObject bullVfx;
    public Vector3 bullVfxOffset;
    public float debugRunSpeed = 0.0f;
    /// <summary>
    /// Minimum drag distances in pixels that count as a swipe. Start rescales both against the
    /// screen width.
    /// </summary>
    public float swipeMinDistanceX = 40;
    public float swipeMinDistanceY = 30;
    public int coinVfxCount = 10;
    public int crownVfxCount = 4;
    public GameObject coinVfx;
    public GameObject crownVfx;
    /// <summary>
    /// CrownVfx uses this offset as well as CoinVfx.
    /// </summary>
    public Vector3 coinVfxOffset = new Vector3(0.0f, 5.0f, 3.0f);
    /// <summary>
    /// The gem attraction effect is made a child of this transform and placed 2 units below it.
    /// </summary>
    public Transform spine;
    public int bloodVfxCount = 8;
    public GameObject bloodVfx;
    public GameObject lowBloodVfx;
    public int littleBloodVfxCount = 8;
    public GameObject littleBloodVfx;
    public GameObject lowLittleBloodVfx;
    public int shotgunVfxCount = 4;
    public int ammoRefillVfxCount = 1;
    public AudioClip sfxReload;
    public AudioClip[] sfxMount;
    public AudioClip[] sfxLightMount;
    public GameObject shotgunVfx;
    public GameObject ammoRefillVfx;
    public Transform muzzleLocator;
    public GameObject crashVfx;
    public GameObject noBombsUI;
    public GameObject bloodClownVfx;
    public GameObject ballPopVfx;
    public int bloodClownVfxCount = 4;
    public int ballPopVfxCount = 4;
    /// <summary>
    /// The effect pools below are fixed-size arrays filled in Start. Each spawn method takes the
    /// first member whose particle system is missing or stopped, and spawns nothing when every
    /// member is busy.
    /// </summary>
    private ErExplosion[] mAmmoRefillVfx;
    private ErExplosion[] mShotgunVfx;
    private ErExplosion[] mBloodVfx;
    private ErExplosion[] mLowBloodVfx;
    private ErExplosion[] mLittleBloodVfx;
    private ErExplosion[] mLowLittleBloodVfx;
    private ErExplosion[] mBallPopVfx;
    /// <summary>
    /// Set when a roll ends in the air, so the next landing plays Land even though a roll was in
    /// progress.
    /// </summary>
    private bool mIsRunAfterRollLand = false;
    /// <summary>
    /// Mount objects indexed by MountType, filled in Start.
    /// </summary>
    private GameObject[] mMounts = null;
    private CharacterController mController = null;
    /// <summary>
    /// First-in first-out queue of swipe directions. ProccessInput only looks at the head and
    /// removes it once it is handled or no longer valid, so a head that is kept waiting holds back
    /// every later entry.
    /// </summary>
    private List<Direction> mInputQueue = new List<Direction>();
    private ErAnimation mAnimation = null;
    private GameObject[] mGrenades = null;
    private GameObject mLastGrenade = null;
    private ErExplosion[] mBullVfx = null;
    private ErExplosion[] mCoinVfx = null;
    private ErExplosion[] mCrownVfx = null;
    private ErExplosion[] mClownBloodVfx = null;
    /// <summary>
    /// The displacement passed to CharacterController.Move each step. Its z is rebuilt every step
    /// from the run speed.
    /// </summary>
    private Vector3 mVelocity = new Vector3();
    /// <summary>
    /// A scratch vector shared by many methods, including GetSwipeDir. It holds nothing between
    /// calls.
    /// </summary>
    private Vector3 mPos = new Vector3();
    /// <summary>
    /// The controller center as found in Start. Rolls and dismounts restore it.
    /// </summary>
    private Vector3 mColliderOffset = new Vector3();
    /// <summary>
    /// Seconds spent on the ground since the last jump. A jump needs at least 0.01.
    /// </summary>
    private float mGroundedTime = 0.0f;
    /// <summary>
    /// The controller height as found in Start. RollDone and dismounts restore it.
    /// </summary>
    private float mCollideHeight = 0.0f;
    /// <summary>
    /// mTargetX is the lane the player is moving toward. mLastX is the last lane actually reached,
    /// which bumps and reversals fall back to.
    /// </summary>
    private float mTargetX = 0f;
    private float mLastX = 0f;
    private float mRunSpeed = 0.0f;
    private float mLastRunSpeed = 0.0f;
    /// <summary>
    /// Starts at -1, and Bump only fires once it exceeds bumpStunTime. With a stun time of 1.0, the
    /// first possible bump therefore comes 2 s into the run.
    /// </summary>
    private float mTimeSinceBump = -1f;
    private float mVelocityZ = 0.0f;
    private float mGravityMultiplier = 1.0f;
    private float mGemMultiplier = 1.0f;
    /// <summary>
    /// A value of -1 means gem attraction is inactive. CancelGemAttract resets it to -1.
    /// </summary>
    private float mGemAttractZ = -1f;
    private float mTargetRunSpeed = 0.0f;
    /// <summary>
    /// mMountTime is when the current mount timer was started or restarted. A duration of -1 means
    /// the mount never times out.
    /// </summary>
    private float mMountTime = -1.0f;
    private float mMountDuration = -1.0f;
    private float mTotalDistance = 0.0f;
    private float mRollTimeLeft = 0.0f;
    private float mStrafeSpeedX = 0f;
    private MountType mMountType = MountType.kNone;
    /// <summary>
    /// Counts blink toggles once a mount's time has run out. A nonzero count tells Pause to resume
    /// blinking instead of the full timer.
    /// </summary>
    private int mBlinkMountCount = 0;
    private bool mWasGrounded = false;
    private bool mIsRunning = false;
    private bool mIsCrashed = false;
    private bool mIsGroundCrash = false;
    private bool mIsChased = false;
    private bool mIsSwiping = false;
    private Direction mLastDirection = Direction.kInvalid;
    /// <summary>
    /// True while inside a Duck trigger. The roll timer then cannot end the roll, and only
    /// OnTriggerExit can.
    /// </summary>
    private bool mIsStuckUnder = false;
    private bool mIsInvinsible = false;
    /// <summary>
    /// True during a roll started by RollUnderground. Swipes and taps are ignored while it is set.
    /// </summary>
    private bool mIsForceRoll = false;
    private bool mIsUnderground = false;
    private GameObject mGemGravityEffect = null;
    private bool mIsRolling = false;
    private bool mCanGrenade = false;
    private bool mIsTorero = false;
    private Vector2 mTouchPos = new Vector2();
    private ErWorldBender mWorldBender = null;
    private float mGemAttractDuration = 0.0f;
    private float mGemAttractTime = 0.0f;
    private int mTimesBumpOnMount = 0;

    private Transform WorldScrollTransform;

    /// <summary>
    /// When true, the blood and little blood spawners draw from the low-cost pools.
    /// </summary>
    bool bMinSystemSpec;

    /// <summary>
    /// With override, any voice still playing is stopped and the new clip plays. Without it, the
    /// clip plays only when no tracked voice is playing. Both paths reset the VoiceDone timer to
    /// 0.5 s, so a longer clip stops being tracked after half a second, and a later non-override
    /// clip can then start over it.
    /// </summary>
    public static void PlayVoice(AudioClip inClip, bool inIsOverride = false)
    {
        if (inIsOverride)
        {
            if ((sCurrentVoice != null) &&
                (sCurrentVoice.m_AudioSource != null) &&
                (sCurrentVoice.m_AudioSource.isPlaying))
            {
                sCurrentVoice.stop();
                sCurrentVoice = null;
            }
            sCurrentVoice = So.und.playSound(inClip);
            sInstance.CancelInvoke("VoiceDone");
            sInstance.Invoke("VoiceDone", 0.5f);
        }
        else if ((sCurrentVoice == null) ||
                     (sCurrentVoice.m_AudioSource == null) ||
                     (sCurrentVoice.m_AudioSource.isPlaying == false))
        {
            sCurrentVoice = So.und.playSound(inClip);
            sInstance.CancelInvoke("VoiceDone");
            sInstance.Invoke("VoiceDone", 0.5f);
        }
    }

    private void VoiceDone()
    {
        sCurrentVoice = null;
    }

    /// <summary>
    /// Returns true only while the tracked source is playing. A voice found finished is cleared
    /// here as well.
    /// </summary>
    public static bool IsVoicePlaying()
    {
        if ((sCurrentVoice == null) ||
            (sCurrentVoice.m_AudioSource == null))
        {
            return false;
        }
        if (sCurrentVoice.m_AudioSource.isPlaying == false)
        {
            sCurrentVoice = null;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Drops the tracked voice when the application pauses or resumes, so IsVoicePlaying and
    /// PlayVoice treat the channel as free.
    /// </summary>
    private void OnApplicationPause(bool inIsPaused)
    {
        sCurrentVoice = null;
    }

    /// <summary>
    /// Registers the static instance before any PlayVoice call, caps the frame rate at 60 and swaps
    /// the home and options screens for the in-game screen when a UI manager exists. A camera
    /// tagged 3DUICamera is set to clear depth only, so it draws on top of the scene image.
    /// </summary>
    private void Awake()
    {
        sInstance = this;
        mInputQueue = new List<Direction>();

		Application.targetFrameRate = 60;
		AndroidBridge.HideLoading();
        if (UiManager.sInstance != null)
        {
            UiManager.RemoveScreen("GuiHome");
            UiManager.RemoveScreen("GuiOptions");
            UiManager.AddScreen("GuiInGame", string.Empty, true, false);
        }
        foreach (Camera camera in Camera.allCameras)
        {
            if (camera.tag == "3DUICamera")
            {
                camera.clearFlags = CameraClearFlags.Depth;
            }
        }
        // The chunk manager restarts with this controller. The world scroll transform becomes the
        // parent of the pooled effects, and this line needs an ErWorldScroll in the scene.
        ErChunkManager.sInstance.Restart(this);

        WorldScrollTransform = ((ErWorldScroll)FindObjectOfType(typeof(ErWorldScroll))).transform;
    }
    
    /// <summary>
    /// Indexes by the enum value, so kNone (-1) is out of range.
    /// </summary>
    public GameObject GetMount(MountType inType)
    {
        return mMounts[(int)inType];
    }

    // Update is called once per frame
    private void Update()
    {
        if (mIsRunning == true)
        {
            // A player who has fallen below -200 is moved to the origin and given a forced crash,
            // which skips the mount checks in Crash.
            if (transform.position.y < -200f)
            {
                transform.position = Vector3.zero;
                Crash(transform.position, null, false, true);
                return;
            }

            // The gem attraction effect follows the player on x, shifted by the world bend so that
            // it lines up with the curved world.
            if (mGemGravityEffect && mWorldBender)
            {
                mPos = mGemGravityEffect.transform.position;
                mPos.x = transform.position.x + (mWorldBender.horizBend * 1000f);
                mGemGravityEffect.transform.position = mPos;
            }

            if (Input.touchCount > 0)
            {
                // Only the first touch is read. Began records the gesture start and clears the
                // swipe flag for the new gesture.
                Touch lTouch = Input.touches[0];
                if (lTouch.phase == TouchPhase.Began)
                {
                    mIsSwiping = false;
                    mTouchPos = lTouch.position;
                }
                else if (lTouch.phase == TouchPhase.Ended)
                {
                    // A release only counts as a tap or late swipe if no direction was queued
                    // earlier in this gesture.
                    if (!mIsSwiping)
                    {
                        OnTouchUp1(lTouch.position);
                    }
                }
                else if (mIsForceRoll == false &&
                    mIsSwiping == false)
                {
                    Direction lDir = GetSwipeDir(lTouch.position);
                    if (lDir != Direction.kInvalid)
                    {
                        mIsSwiping = true;
                        mInputQueue.Add(lDir);
                    }
                }
            }

            else if (Input.GetMouseButtonDown(0))
            {
                mIsSwiping = false;
                mTouchPos = Input.mousePosition;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (!mIsSwiping)
                {
                    OnTouchUp1(Input.mousePosition);
                }
            }
            else if (Input.GetMouseButton(0) &&
                mIsForceRoll == false &&
                mIsSwiping == false)
            {
                Direction lDir = GetSwipeDir(Input.mousePosition);
                if (lDir != Direction.kInvalid)
                {
                    mIsSwiping = true;
                    mInputQueue.Add(lDir);
                }
            }

            // The queue is processed every running frame, so input held back, such as a jump
            // swiped in mid-air, is retried until it is handled or dropped.
            ProccessInput();
        }
    }

    // Main Player Fixed Update loop...
    private void FixedUpdate()
    {
        // Crash state...
        if (mIsCrashed)
        {
            // The multiplier may still be 10 if the crash came during a roll, in which case the
            // fall is ten times faster.
            mVelocity.y -= (gravity * mGravityMultiplier * Time.deltaTime * sTimeScale * Time.deltaTime * sTimeScale);
            mController.Move(mVelocity);
        }
        // Normal state...
        else if (mIsRunning)
        {
            bool lIsGrounded = mController.isGrounded;

            mTimeSinceBump += Time.deltaTime * sTimeScale;

            // The speed rises by runAcceleration*dt until it reaches the target. For example, 50
            // toward 55 at 10/s and dt 0.02 gains 0.2 per step and takes 25 steps. A speed above
            // the target is clamped down to it in one step.
            if (mTargetRunSpeed != mRunSpeed)
            {
                mRunSpeed += runAcceleration * Time.deltaTime * sTimeScale;
                if (mRunSpeed > mTargetRunSpeed)
                {
                    mRunSpeed = mTargetRunSpeed;
                }
            }

            // Flying ignores gravity and the grounded state, and marks the player as not grounded
            // so no landing logic runs while flying.
            if (mMountType == MountType.kAiriel)
            {
                mWasGrounded = false;
                if (transform.position.y < ceiling)
                {
                    mVelocity.y += flyAccelY * Time.deltaTime;
                }
                else
                {
                    mVelocity.y = 0.0f;
                }
            }
            else if (lIsGrounded)
            {
                mGroundedTime += Time.deltaTime * sTimeScale;
                mGravityMultiplier = 1.0f;
                if (mVelocity.y < 0)
                {
                    mVelocity.y = -0.01f;
                }

                // This runs once per landing. A mounted landing goes to the mount unless rolling,
                // and otherwise Land plays unless a roll is in progress that was not ended in the
                // air.
                if (mWasGrounded == false)
                {
                    mWasGrounded = true;

                    if ((GetIsMounted() == true) &&
                        (mIsRolling == false))
                    {
                        mMounts[(int)mMountType].SendMessage("Land");
                        if (mMountType == MountType.kLight)
                        {
                            mAnimation.MountLightLand();
                        }
                    }
                    else if ((mIsRunAfterRollLand == true) || (mIsRolling == false))
                    {
                        mAnimation.Land();
                    }

                    mIsRunAfterRollLand = false;

                    // The torero flag set by a trigger while airborne only pays off, through the
                    // achievement display, on the landing that follows.
                    if (mIsTorero == true)
                    {
                        mIsTorero = false;
                        if (Achievement.sInstance)
                        {
                            Achievement.sInstance.DisplayTorero();
                        }
                    }
                }
            }
            else
            {
                // Fall plays only when moving down, not already in Jump2 or falling, not rolling
                // and not mounted.
                if ((mIsCrashed == false) &&
                    (mVelocity.y < -0.01f) &&
                    (mAnimation.IsJump2() == false) &&
                    (mAnimation.IsFalling() == false) &&
                    (mIsRolling == false) &&
                    (GetIsMounted() == false))
                {
                    mAnimation.Fall();
                }

                mVelocity.y -= (gravity * mGravityMultiplier * Time.deltaTime * sTimeScale * Time.deltaTime * sTimeScale);
                mWasGrounded = false;
            }

            // Moves toward the target lane by at most mStrafeSpeedX per step, so it never
            // overshoots. From x 0 toward 4 at 1.8, the steps are 1.8, 1.8 and 0.4.
            if (mTargetX > transform.position.x)
            {
                mVelocity.x = Mathf.Min(mStrafeSpeedX, mTargetX - transform.position.x);
            }
            else if (mTargetX < transform.position.x)
            {
                mVelocity.x = -Mathf.Min(mStrafeSpeedX, transform.position.x - mTargetX);
            }
            else
            {
                mVelocity.x = 0f;
            }

            // The forward distance for this step. For example, run speed 50 at dt 0.02 gives 1.0,
            // or 1.5 while flying with the default multiplier.
            if (mMountType == MountType.kAiriel)
            {
                mVelocityZ = mRunSpeed * Time.deltaTime * sTimeScale * flySpeedMultiplier;
            }
            else
            {
                mVelocityZ = mRunSpeed * Time.deltaTime * sTimeScale;
            }
            // The controller is placed twice the step behind z 0 and moved forward by twice the
            // step, so the sweep can hit obstacles ahead. z is then set back to 0, and the
            // character never advances in world z.
            mPos = transform.position;
            mPos.z = -mVelocityZ * 2.0f;
            transform.position = mPos;
            mVelocity.z = mVelocityZ * 2.0f;

            mController.Move(mVelocity);

            mPos = transform.position;
            mPos.z = 0.0f;
            transform.position = mPos;

            // Exact arrival clears the ±23° tilt from an airborne strafe and records the lane as
            // reached. Arrival does happen exactly, because the last step above moves by the exact
            // remaining distance.
            if (mTargetX == transform.position.x)
            {
                transform.rotation = Quaternion.AngleAxis(0, Vector3.forward);
                mLastX = mTargetX;
            }

            // Distance counts the single step, not the doubled sweep.
            mTotalDistance += mVelocityZ;

            if (User.sInstance != null)
            {
                User.sInstance.GetGameStats().IncrementDistance(mVelocityZ);
            }

            // When the roll timer runs out while still under a Duck obstacle, the roll continues,
            // and OnTriggerExit ends it later.
            if (mRollTimeLeft > 0)
            {
                mRollTimeLeft -= Time.deltaTime * sTimeScale;
                if (mRollTimeLeft <= 0)
                {
                    if (mIsStuckUnder == false)
                    {
                        RollDone();
                    }
                }
            }
        }
    }

    // Triggers can by crash or stuck under... Bump is otherwise handled by controller hit...
    void OnTriggerEnter(Collider hit)
    {
        if (mIsRunning == true)
        {
            if (hit.gameObject.tag == "torero")
            {
                mIsTorero = true;
            }
            else if (mIsInvinsible == false)
            {
                switch (LayerMask.LayerToName(hit.gameObject.layer))
                {
                    case "Bump":
                        Bump(0, 0, hit.gameObject, hit.transform.position);
                        break;
                    case "Duck":
                        mIsStuckUnder = true;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Leaving a Duck trigger while stuck ends the roll at once and counts a roll-under. Leaving it
    /// while not stuck does nothing.
    /// </summary>
    void OnTriggerExit(Collider hit)
    {
        if (mIsRunning == true)
        {
            switch (LayerMask.LayerToName(hit.gameObject.layer))
            {
                case "Duck":
                    if (mIsStuckUnder == true)
                    {
                        mIsStuckUnder = false;
                        RollDone();
                        if (User.sInstance != null)
                        {
                            User.sInstance.GetGameStats().IncrementRollUnders();
                        }
                    }
                    break;
            }
        }
    }


    /// <summary>
    /// Can be reached early from a floor collision, so any pending timed call is cancelled first to
    /// keep it from running twice.
    /// </summary>
    void CrashEnd()
    {
        CancelInvoke("CrashEnd");

        // The crash-end animation is skipped when Run_Fall is still playing.
        if (animation.IsPlaying("Run_Fall") == false)
        {
            mAnimation.CrashEnd();
        }

        if (onCrashEndE != null)
        {
            onCrashEndE();
        }
        mIsCrashed = false;
        mIsGroundCrash = false;

		// Fail is scheduled only when saw_tutorial1 is not 1. Otherwise the results screen is left
		// to other code.
		if(PlayerPrefs.GetInt("saw_tutorial1")!=1)
		{
       		Invoke("Fail", delayFail);
		}

        // Without a UI manager, as in a scene run directly, both chunks are destroyed and the
        // level reloads in place of the results flow.
        if (UiManager.sInstance == null)
        {
            ErChunkManager.sInstance.DestroyChunk(GameObject.Find("Chunk_A"));
            ErChunkManager.sInstance.DestroyChunk(GameObject.Find("Chunk_B"));
            Application.LoadLevel(Application.loadedLevel);
        }
    }

    /// <summary>
    /// An airborne crash ends as soon as the controller touches a Floor layer object or a flat
    /// upward surface. A ground crash keeps its flag and waits for its own 0.5 s timer instead.
    /// </summary>
    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        if (mIsCrashed == true && mIsGroundCrash == false)
        {
            if (hit.gameObject.layer == LayerMask.NameToLayer("Floor")
                || hit.normal.y == 1.0f)
            {
                CrashEnd();
            }
        }

        // Crash layer hits are sorted by normal. A side hit with |x| of 0.8 or more bumps and
        // passes the normal x so Bump reverts the lane. A head-on hit with z at or below -0.85,
        // not on a ramp, is handled next, and spikes always bump.
        if (mIsRunning == true && mIsInvinsible == false)
        {
            switch (LayerMask.LayerToName(hit.gameObject.layer))
            {
                case "Crash":
                    if (hit.normal.x >= 0.8f || hit.normal.x <= -0.8f)
                    {
                        Bump(hit.normal.x, hit.normal.y, hit.gameObject, hit.point);
                    }
                    else if (hit.normal.z <= -0.85f && hit.gameObject.tag != "ramp")
                    {
                        // A head-on hit more than headOnBumpDistanceX from the last lane is taken
                        // as clipping an obstacle mid-strafe, and only bumps.
                        if (Mathf.Abs(transform.position.x - mLastX) > this.headOnBumpDistanceX)
                        {
                            Bump(0.0f, 0.0f, hit.gameObject, hit.point);
                        }
                        else
                        {
                            if (mAnimation.IsFalling() == false)
                            {
                                // When not falling, an obstacle whose top is close above the
                                // player's feet bumps, and a taller one crashes. For example, top
                                // 3.5 against y 2 leaves 1.5, below the default 2, so it bumps.
                                if (hit.gameObject.collider.bounds.max.y - transform.position.y < this.headOnBumpDistanceY)
                                {
                                    Bump(0.0f, 0.0f, hit.gameObject, hit.point);
                                }
                                else
                                {
                                    Crash(hit.point, hit.gameObject, false);
                                }
                            }
                            else
                            {
                                Crash(hit.point, hit.gameObject, false);
                            }
                        }
                    }
                    else if (hit.gameObject.tag == "spike")
                    {
                        Bump(0.0f, 0.0f, hit.gameObject, hit.point);
                    }
                    break;

            }
        }
    }

    // Use this for initialization
    void Start()
    {
        sCurrentVoice = null;
        // The field is replaced by its own instance, and only that instance is shown and hidden
        // later.
        noBombsUI = Instantiate(noBombsUI) as GameObject;
        noBombsUI.SetActive(false);

        if (User.sInstance)
        {
            User.sInstance.ResetGameStats();
        }

        // Both thresholds are rescaled against the screen width. At 1280 pixels wide, X becomes
        // 40*640/1280 = 20 and Y becomes 30*960/1280 = 22.5.
        swipeMinDistanceX = swipeMinDistanceX * (640.0f / Screen.width);
        swipeMinDistanceY = swipeMinDistanceY * (960.0f / Screen.width);

        mWorldBender = FindObjectOfType(typeof(ErWorldBender)) as ErWorldBender;

        mCanGrenade = true;

        // All three lookups must find an object, because every slot is deactivated right after and
        // SetMount activates them by index.
        mMounts = new GameObject[(int)MountType.kMax];
        
        MountManager.sInstance.OnGameLevelEnter(lightMountName);
        mMounts[(int)MountType.kLight] = GameObject.Find(lightMountName);
        mMounts[(int)MountType.kHeavy] = GameObject.Find("Bull");
        mMounts[(int)MountType.kAiriel] = GameObject.Find("Bird");

        mStrafeSpeedX = strafeSpeedX;
        
        foreach (GameObject mount in mMounts)
        {
            mount.SetActive(false);
        }

        // Light mount objects other than the chosen one are hidden, so only the chosen one can
        // appear.
        if (lightMountName == "Donkey")
        {
            GameObject lMount = GameObject.Find("Cat");
            lMount.SetActive(false);
            lMount = GameObject.Find("Motorbike");
            lMount.SetActive(false);
        }
        else if (lightMountName == "Cat")
        {
            GameObject lMount = GameObject.Find("Donkey");
            lMount.SetActive(false);
            lMount = GameObject.Find("Motorbike");
            lMount.SetActive(false);
        }
		else
		{
            GameObject lMount = GameObject.Find("Donkey");
            lMount.SetActive(false);
            lMount = GameObject.Find("Cat");
            lMount.SetActive(false);
		}
        

        mMountType = MountType.kNone;
        mPos = new Vector3();

        // The grenade pool. Grenade throws the first member whose rigidbody is kinematic.
        mGrenades = new GameObject[grenadeCount];
        for (int i = 0; i < grenadeCount; ++i)
        {
            mGrenades[i] = Instantiate(grenade) as GameObject;
        }

        mBullVfx = new ErExplosion[bullVfxCount];
        for (int i = 0; i < bullVfxCount; ++i)
        {
            GameObject lTempVfx = Instantiate(bullVfx) as GameObject;
            mBullVfx[i] = lTempVfx.GetComponent<ErExplosion>();
        }

        mCoinVfx = new ErExplosion[coinVfxCount];
        for (int i = 0; i < coinVfxCount; ++i)
        {
            GameObject lTempVfx = Instantiate(coinVfx) as GameObject;
            mCoinVfx[i] = lTempVfx.GetComponent<ErExplosion>();
        }

        mCrownVfx = new ErExplosion[crownVfxCount];
        for (int i = 0; i < crownVfxCount; ++i)
        {
            GameObject lTempVfx = Instantiate(crownVfx) as GameObject;
            mCrownVfx[i] = lTempVfx.GetComponent<ErExplosion>();
        }

        mBloodVfx = new ErExplosion[bloodVfxCount];
        for (int i = 0; i < bloodVfxCount; ++i)
        {
            GameObject lTempVfx = Instantiate(bloodVfx) as GameObject;
            mBloodVfx[i] = lTempVfx.GetComponent<ErExplosion>();
        }

        mClownBloodVfx = new ErExplosion[bloodClownVfxCount];
        for (int i = 0; i < bloodClownVfxCount; ++i)
        {
            GameObject lTempVfx = Instantiate(bloodClownVfx) as GameObject;
            mClownBloodVfx[i] = lTempVfx.GetComponent<ErExplosion>();
        }

        mBallPopVfx = new ErExplosion[ballPopVfxCount];
        for (int i = 0; i < ballPopVfxCount; ++i)
        {
            GameObject lTempVfx = Instantiate(ballPopVfx) as GameObject;
            mBallPopVfx[i] = lTempVfx.GetComponent<ErExplosion>();
        }

        mLittleBloodVfx = new ErExplosion[littleBloodVfxCount];
        for (int i = 0; i < littleBloodVfxCount; ++i)
        {
            GameObject lTempVfx = Instantiate(littleBloodVfx) as GameObject;
            mLittleBloodVfx[i] = lTempVfx.GetComponent<ErExplosion>();
        }

        mLowBloodVfx = new ErExplosion[bloodVfxCount];
        for (int i = 0; i < bloodVfxCount; ++i)
        {
            GameObject lTempVfx = Instantiate(lowBloodVfx) as GameObject;
            mLowBloodVfx[i] = lTempVfx.GetComponent<ErExplosion>();
        }

        mLowLittleBloodVfx = new ErExplosion[littleBloodVfxCount];
        for (int i = 0; i < littleBloodVfxCount; ++i)
        {
            GameObject lTempVfx = Instantiate(lowLittleBloodVfx) as GameObject;
            mLowLittleBloodVfx[i] = lTempVfx.GetComponent<ErExplosion>();
        }

        mShotgunVfx = new ErExplosion[shotgunVfxCount];
        for (int i = 0; i < shotgunVfxCount; ++i)
        {
            GameObject lTempVfx = Instantiate(shotgunVfx) as GameObject;
            mShotgunVfx[i] = lTempVfx.GetComponent<ErExplosion>();
        }

        mAmmoRefillVfx = new ErExplosion[ammoRefillVfxCount];
        for (int i = 0; i < ammoRefillVfxCount; ++i)
        {
            GameObject lTempVfx = Instantiate(ammoRefillVfx) as GameObject;
            mAmmoRefillVfx[i] = lTempVfx.GetComponent<ErExplosion>();
        }

        mVelocity = new Vector3();
        mController = GetComponent<CharacterController>();
        // The original collider size is cached here, before any mount or roll changes it. Every
        // restore goes back to these values.
        mCollideHeight = mController.height;
        mColliderOffset = mController.center;

        mAnimation = GetComponent<ErAnimation>();

        mLastX = mTargetX = 0f;

        mGemMultiplier = 1;

        // Without a UI manager, no start button exists, so the run begins at once.
        if (autoRun == true && UiManager.sInstance == null)
        {
            Go();
        }
    }

    public float GetVelocityZ()
    {
        return mVelocityZ;
    }

    public Vector3 GetVelocity()
    {
        return mVelocity;
    }

    public float GetGemAttractZ()
    {
        return mGemAttractZ;
    }

    public bool GetIsMounted()
    {
        return (mMountType != MountType.kNone);
    }

    public MountType GetMountType()
    {
        return mMountType;
    }

    public float GetGemMultiplier()
    {
        return mGemMultiplier;
    }

    public float GetRunSpeed()
    {
        return mRunSpeed;
    }

    public bool GetIsRunning()
    {
        return mIsRunning;
    }

    public bool GetIsUnderground()
    {
        return mIsUnderground;
    }

    public bool GetIsFlying()
    {
        return mMountType == MountType.kAiriel;
    }

    public float GetTargetX()
    {
        return mTargetX;
    }

    /// <summary>
    /// Only applies while mounted with a timed mount. Remaining time is computed, the clock
    /// restarts and the bonus is added. For example, a 10 s mount 3 s in, given 5 more, becomes 12
    /// s from now, and any blinking already begun is stopped and its count reset.
    /// </summary>
    public void IncrementMountDuration(float duration)
    {
        if (mMountType != MountType.kNone &&
            mMountDuration != -1.0f)
        {
            CancelInvoke("BlinkMount");

            float elapsed = Time.time - mMountTime;
            elapsed = mMountDuration - elapsed;
            mMountTime = Time.time;
            mMountDuration = elapsed + duration;
            mBlinkMountCount = 0;
            Invoke("BlinkMount", mMountDuration);
        }
    }

    /// <summary>
    /// The remaining time, plus 0.6 s. For example, duration 10 with 4 s elapsed returns 6.6.
    /// </summary>
    public float GetMountTimeLeft()
    {
        return (mMountDuration + 600f / 1000f) - (Time.time - mMountTime);
    }

    public void EnableGrenade(bool enable)
    {
        mCanGrenade = enable;
    }

    /// <summary>
    /// Cancels only the most recently thrown grenade, and forgets it afterwards.
    /// </summary>
    public void CancelGrenade()
    {
        if (mLastGrenade != null)
        {
            mLastGrenade.GetComponent<ErGrenade>().Cancel();
            mLastGrenade = null;
        }
    }

    /// <summary>
    /// Pausing turns the mount and gem timers into remaining durations and cancels their timed
    /// calls. Resuming restarts them with what was left, or continues blinking every 0.06 s if
    /// blinking had begun. The gem multiplier timer is not stopped.
    /// </summary>
    public void Pause(bool isPause)
    {
        if (onPauseE != null)
        {
            onPauseE(isPause);
        }

        // Sent to every component on this object, with the same flag as the event.
        SendMessage("OnPause", isPause);

        mIsRunning = !isPause;

        if (isPause == true)
        {
            if (GetIsMounted() == true)
            {
                CancelInvoke("BlinkMount");

                if (mMountDuration != -1.0f)
                {
                    float lElapsed = Time.time - mMountTime;
                    mMountDuration = mMountDuration - lElapsed;
                }
            }

            if (mGemGravityEffect)
            {
                CancelInvoke("CancelGemAttract");

                float lElapsed = Time.time - mGemAttractTime;
                mGemAttractDuration = mGemAttractDuration - lElapsed;
            }

            CancelGrenade();
        }
        else
        {
            if (GetIsMounted() == true)
            {
                if (mBlinkMountCount > 0)
                {
                    Invoke("BlinkMount", 0.06f);
                }
                else if (mMountDuration != -1.0f)
                {
                    mMountTime = Time.time;
                    Invoke("BlinkMount", mMountDuration);
                }
            }

            if (mGemGravityEffect)
            {
                mGemAttractTime = Time.time;
                Invoke("CancelGemAttract", mGemAttractDuration);
            }
        }

        if (mIsRunning == false)
        {
            mVelocityZ = 0;
            // sTimeScale at 0 freezes every time-scaled step; the flight climb uses raw
            // deltaTime, but FixedUpdate runs nothing while not running.
            sTimeScale = 0.0f;
        }
        else
        {
            sTimeScale = 1.0f;
        }
    }

    /// <summary>
    /// Keeps a single effect instance, created on first use under the spine. Calling again while
    /// active replaces the attraction z and restarts the full duration.
    /// </summary>
    public void SetGemAttractZ(float attractZ, float duration)
    {
        mGemAttractZ = attractZ;

        CancelInvoke("CancelGemAttract");

        if (mGemGravityEffect == null && gemGravityEffect)
        {
            mGemGravityEffect = Instantiate(gemGravityEffect) as GameObject;
            mGemGravityEffect.transform.parent = spine;
            mPos = spine.position;
            mPos.y -= 2;
            mGemGravityEffect.transform.position = mPos;
        }

        mGemAttractTime = Time.time;
        mGemAttractDuration = duration;

        Invoke("CancelGemAttract", duration);
    }

    /// <summary>
    /// A second call replaces the multiplier and restarts the timer. Nothing stacks.
    /// </summary>
    public void SetGemMultiplier(float val, float duration)
    {
        mGemMultiplier = val;

        CancelInvoke("CancelGemMultiplier");

        Invoke("CancelGemMultiplier", duration);
    }

    /// <summary>
    /// The normal run animation is restored only when the chase ends while unmounted.
    /// </summary>
    public void SetIsChased(bool chase)
    {
        mIsChased = chase;
        if (chase == false && GetIsMounted() == false)
        {
            mAnimation.NormalRun();
        }
    }

    /// <summary>
    /// Mounting only happens from an unmounted state, and dismounting only from a mounted state.
    /// Any other combination is ignored. Mount time starts when this call is made. A duration of -1
    /// makes the mount permanent, and any other value schedules BlinkMount at that many seconds.
    /// </summary>
    public void SetMount(bool isMount, MountType type = MountType.kNone, float duration = 0, bool isCrash = false)
    {
        if (isMount == true && type != MountType.kNone && mMountType == MountType.kNone)
        {
            mMounts[(int)type].SetActive(true);
            mMounts[(int)type].transform.parent = transform;
            mMounts[(int)type].SendMessage("Activated", SendMessageOptions.DontRequireReceiver);

            mTimesBumpOnMount = 0;

            if (sfxMount != null && sfxMount.Length > 0)
            {
                PlayVoice(sfxMount[UnityEngine.Random.Range(0, sfxMount.Length)]);
            }

            // Flying grants invincibility without blinking for invincibleDuaration and shifts the
            // collider forward. Height is untouched, which is why the flying dismount restores
            // only the center.
            if (type == MountType.kAiriel)
            {
                SetInvinsible(true, false);
                mAnimation.Fly();
                Vector3 lTempPos = transform.position;

                if (User.sInstance != null)
                {
                    User.sInstance.GetGameStats().IncrementStorks();
                }

                lTempPos = mColliderOffset;
                lTempPos.z += mountCollisionOffsetZ;
                mController.center = lTempPos;

                if (uiFly != null)
                {
                    GameObject lVfx = Instantiate(this.uiFly) as GameObject;
                    Destroy(lVfx, 3);
                }
            }
            else if (type == MountType.kHeavy)
            {
                // The heavy mount lifts the player 4 units and makes the collider 12 tall,
                // centered at y 6, so the larger body does not start inside the floor.
                if (uiBullMount != null)
                {
                    GameObject lVfx = Instantiate(this.uiBullMount) as GameObject;
                    Destroy(lVfx, 3);
                }

                mPos = transform.position;
                mPos.y += 4;
                transform.position = mPos;
                mController.height = 12f;
                Vector3 lTempPos = mColliderOffset;
                lTempPos.z += mountCollisionOffsetZ;
                lTempPos.y = 6f;
                mController.center = lTempPos;
				
                mAnimation.MountHeavy();

                if (User.sInstance != null)
                {
                    User.sInstance.GetGameStats().IncrementBulls();
                }
            }
            else
            {
                if (sfxLightMount != null && sfxLightMount.Length > 0)
                {
                    PlayVoice(sfxLightMount[UnityEngine.Random.Range(0, sfxLightMount.Length)]);
                }

                mAnimation.MountLight();
				
                if (User.sInstance != null)
                {
                    User.sInstance.GetGameStats().IncrementDonkies();
                }

                PlayerPrefs.SetInt("used_donkey", 1);

                Vector3 lTempPos = mColliderOffset;
                lTempPos.z += mountCollisionOffsetZ;
                mController.center = lTempPos;
            }

            // The heavy mount is placed 2 units ahead of the player. The other mounts keep their
            // own offset, with the player's height added to it, and the player is lifted 4 units
            // onto them.
            if (type == MountType.kHeavy)
            {
                Vector3 lTempPos = transform.position;
                lTempPos.z += 2f;
                mMounts[(int)type].transform.position = lTempPos;
            }
            else
            {
                Vector3 lTempPos = mMounts[(int)type].transform.position;
                lTempPos.x = transform.position.x;
                lTempPos.y += transform.position.y;
                mMounts[(int)type].transform.position = lTempPos;

                mPos = transform.position;
                mPos.y += 4;
                transform.position = mPos;
            }
            // Any blink left over from an earlier mount is cancelled and its count cleared before
            // the new timer starts.
            CancelInvoke("BlinkMount");
            mBlinkMountCount = 0;
            mMountType = type;
            mMountDuration = duration;
            mMountTime = Time.time;

            if (mMountDuration != -1.0f)
            {
                Invoke("BlinkMount", duration);
            }

            if (onMountE != null)
            {
                onMountE(mMountType, true);
            }
        }
        else if (isMount == false && mMountType != MountType.kNone)
        {
            // Dismounting detaches and hides the mount and returns the collider to the values
            // cached in Start.
            CancelInvoke("BlinkMount");

            mMounts[(int)mMountType].transform.parent = null;
            mMounts[(int)mMountType].SendMessage("Deactivate",SendMessageOptions.DontRequireReceiver);
            mMounts[(int)mMountType].SetActive(false);

            if (mMountType == MountType.kAiriel)
            {
                mVelocity.y = 0.0f;
                mController.center = mColliderOffset;
            }
            else
            {
                mController.height = mCollideHeight;
                mController.center = mColliderOffset;
            }

            if (mMountType == MountType.kLight || mMountType == MountType.kHeavy)
            {
                // A crash dismount from a light or heavy mount shakes the camera and throws the
                // player up with jumpDismountSpeed. Every dismount ends in blinking invincibility.
                if (isCrash == true)
                {
                    GameObject.Find("Main Camera").SendMessage("Shake", false);
                    mVelocity.y = jumpDismountSpeed;
                    mAnimation.Jump();
                }
                else
                {
                    mAnimation.Run();
                }
            }
            else
            {
                mAnimation.Run();
            }

            if (onMountE != null)
            {
                onMountE(mMountType, false);
            }

            mMountType = MountType.kNone;
            SetInvinsible(true, true);
        }
    }

    public bool IsInvinsible()
    {
        return mIsInvinsible;
    }

    /// <summary>
    /// Enabling schedules DisableInvincibility after invincibleDuaration, and with blink set it
    /// also toggles the first child renderer every 0.1 s. Disabling cancels both and forces the
    /// renderer back on.
    /// </summary>
    private void SetInvinsible(bool isInv, bool isBlink = false)
    {
        mIsInvinsible = isInv;
        if (mIsInvinsible)
        {
            if (isBlink == true)
            {
                InvokeRepeating("BlinkInvincibility", 0.1f, 0.1f);
            }
            Invoke("DisableInvincibility", invincibleDuaration);
        }
        else
        {
            CancelInvoke("BlinkInvincibility");
            CancelInvoke("DisableInvincibility");
            GetComponentInChildren<Renderer>().enabled = true;
        }
    }

    private void DisableInvincibility()
    {
        SetInvinsible(false);
    }

    private void BlinkInvincibility()
    {
        GetComponentInChildren<Renderer>().enabled = !GetComponentInChildren<Renderer>().enabled;
    }

    /// <summary>
    /// Bumps are ignored during the cooldown. On the heavy mount a bump only damages a destructible
    /// obstacle. Otherwise it becomes a crash when chased and unmounted, a crash dismount on a
    /// second bump while on the light mount, or a stumble.
    /// </summary>
    private void Bump(float x, float y, GameObject go, Vector3 inPos)
    {
        if (mIsRunning == true && mTimeSinceBump > bumpStunTime)
        {
            mTimeSinceBump = 0.0f;

            if (mMountType != MountType.kHeavy)
            {
                if (mMountType == MountType.kNone && mIsChased == true && isCrashOnSlowBump == true)
                {
                    Crash(inPos, go, true);
                }
                else if (mMountType == MountType.kLight && mTimesBumpOnMount > 0)
                {
                    SetMount(false, mMountType, 0, true);
                }
                else
                {
                    // A nonzero normal x means a side hit, so the player is sent back to the last
                    // lane reached.
                    if (x != 0.0f)
                    {
                        mTargetX = mLastX;
                    }

                    if (mMountType == MountType.kNone)
                    {
                        if (mLastDirection == Direction.kLeft)
                        {
                            mAnimation.BumpLeft();
                        }
                        else if (mLastDirection == Direction.kRight)
                        {
                            mAnimation.BumpRight();
                        }
                        else
                        {
                            mAnimation.Bump();
                        }
                    }
                    else if (mMountType == MountType.kLight)
                    {
                        mTimesBumpOnMount++;
                    }

                    // bumpSfx must hold at least one clip, because Random.Range(0, 0) returns 0
                    // and indexing an empty array throws.
                    PlayVoice(bumpSfx[UnityEngine.Random.Range(0, bumpSfx.Length)]);

                    if (onBumpE != null)
                    {
                        onBumpE();
                    }

                    // The saved value is the target speed, not the current one. After the stun,
                    // RestoreSpeed therefore returns to the target even if the ramp had not
                    // reached it yet.
                    mLastRunSpeed = mTargetRunSpeed;
                    mRunSpeed = this.bumpStunSpeed * mRunSpeed;
                    CancelInvoke("RestoreSpeed");
                    Invoke("RestoreSpeed", this.bumpStunTime);
                    GameObject.Find("Main Camera").SendMessage("SlightShake");
                    // The player is lifted one unit, so the next Move does not start inside the
                    // obstacle.
                    transform.position += Vector3.up;

                    if (mMountType == MountType.kNone)
                    {
                        if (go)
                        {
                            // The destructible component is looked for on the hit object and then
                            // on its parent. An unmounted bump asks it to react to the player, a
                            // mounted one to the mount, with the bull effect.
                            ErDestructable lDestructable = go.GetComponent<ErDestructable>();
                            if ((lDestructable == null) && (go.transform.parent))
                            {
                                lDestructable = go.transform.parent.GetComponent<ErDestructable>();
                            }
                            if (lDestructable != null)
                            {
                                lDestructable.OnPlayerHit(inPos);
                            }
                        }
                    }
                    else
                    {
                        if (go)
                        {
                            ErDestructable lDestructable = go.GetComponent<ErDestructable>();
                            if ((lDestructable == null) && (go.transform.parent))
                            {
                                lDestructable = go.transform.parent.GetComponent<ErDestructable>();
                            }
                            if (lDestructable != null)
                            {
                                BullVfx();
                                lDestructable.OnMountHit(inPos, mMountType);
                            }
                        }
                    }
                }
            }
            else
            {
                if (go)
                {
                    ErDestructable lDestructable = go.GetComponent<ErDestructable>();
                    if ((lDestructable == null) && (go.transform.parent))
                    {
                        lDestructable = go.transform.parent.GetComponent<ErDestructable>();
                    }
                    if (lDestructable != null)
                    {
                        BullVfx();
                        lDestructable.OnMountHit(inPos, mMountType);
                    }
                }
            }
        }
    }

    private void RestoreSpeed()
    {
        mRunSpeed = mLastRunSpeed;
    }

    private void CancelGemAttract()
    {
        if (mGemGravityEffect)
        {
            Destroy(mGemGravityEffect);
            mGemGravityEffect = null;
        }
        CancelInvoke("CancelGemAttract");

        mGemAttractZ = -1;
    }

    private void CancelGemMultiplier()
    {
        CancelInvoke("CancelGemMultiplier");
        mGemMultiplier = 1;
    }

    /// <summary>
    /// The first call comes when the mount's duration ends. Each call toggles the renderer and
    /// schedules the next 0.06 s later, and Warning is sent on the 10th. The 12th call sees a count
    /// of 11, forces the renderer on and dismounts, about 0.66 s after blinking started.
    /// </summary>
    private void BlinkMount()
    {
        if (mBlinkMountCount > 10)
        {
            Renderer renderer = mMounts[(int)mMountType].renderer;
            if (!renderer)
            {
                renderer = mMounts[(int)mMountType].GetComponentInChildren<Renderer>();
            }
            renderer.enabled = true;
            mBlinkMountCount = 0;
            SetMount(false);
        }
        else
        {
            Renderer renderer = mMounts[(int)mMountType].renderer;
            if (!renderer)
            {
                renderer = mMounts[(int)mMountType].GetComponentInChildren<Renderer>();
            }
            renderer.enabled = !renderer.enabled;
            Invoke("BlinkMount", 0.06f);
            mBlinkMountCount++;
            if (mBlinkMountCount == 10)
            {
                mMounts[(int)mMountType].SendMessage("Warning", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Only acts while running. A non-forced hit on the heavy mount just smashes the obstacle. On
    /// other mounts the hit damages the obstacle, undoes a strafe in progress and counts as a bump.
    /// Only unmounted or forced crashes stop the run. The go argument is dereferenced in the
    /// mounted branches, so mounted callers must pass an object.
    /// </summary>
    private void Crash(Vector3 inPos, GameObject go, bool isBump, bool isForceDeath = false)
    {
        if (mIsRunning == true)
        {
            if ((isForceDeath == false) &&
                (mMountType == MountType.kHeavy))
            {
                ErDestructable lDestructable = go.GetComponent<ErDestructable>();
                if (lDestructable == null && go.transform.parent)
                {
                    lDestructable = go.transform.parent.GetComponent<ErDestructable>();
                }
                if (lDestructable != null)
                {
                    BullVfx();
                    lDestructable.OnMountHit(inPos, mMountType);
                }
            }
            else if ((isForceDeath == false) &&
                (mMountType != MountType.kNone))
            {
                ErDestructable lDestructable = go.GetComponent<ErDestructable>();
                if (lDestructable == null && go.transform.parent)
                {
                    lDestructable = go.transform.parent.GetComponent<ErDestructable>();
                }
                if (lDestructable != null)
                {
                    BullVfx();
                    lDestructable.OnMountHit(inPos, mMountType);
                }

                if (mTargetX != transform.position.x)
                {
                    mTargetX = mLastX;
                }

                PlayVoice(bumpSfx[UnityEngine.Random.Range(0, bumpSfx.Length)]);
                if (onBumpE != null)
                {
                    onBumpE();
                }
            }
            else
            {
                // Stopping zeroes the velocity and the running flag. mRunSpeed is kept, so a later
                // Go through ContinueOk resumes at the same speed.
                mVelocityZ = 0.0f;
                mVelocity = Vector3.zero;
                mIsRunning = false;
                if (User.sInstance)
                {
                    User.sInstance.GetGameStats().Stop();
                }

                if (isBump)
                {
                    PlayVoice(bumpSfx[UnityEngine.Random.Range(0, bumpSfx.Length)]);
                    mAnimation.BumpCrash();
                    Invoke("CrashEnd", 3.0f);
                }
                else
                {
                    PlayVoice(crashSfx[UnityEngine.Random.Range(0, crashSfx.Length)]);
                    // A crash on the ground ends by timer after 0.5 s. mIsGroundCrash keeps
                    // collisions from ending it sooner. Airborne and bump crashes wait 3 s, but an
                    // airborne one ends early on landing.
                    if (mController.isGrounded)
                    {
                        mIsGroundCrash = true;
                        Invoke("CrashEnd", 0.5f);
                    }
                    else
                    {
                        Invoke("CrashEnd", 3.0f);
                    }
                    mAnimation.Crash();
                    if (crashVfx != null)
                    {
                        go = Instantiate(crashVfx) as GameObject;
                        go.transform.position = transform.position + Vector3.up * 2.0f;
                    }
                }

                mIsCrashed = true;

                if (onCrashE != null)
                {
                    onCrashE();
                }
            }
        }
    }

    /// <summary>
    /// The medpack cost depends on the total bags: under 10 costs 1, under 20 costs 2, under 30
    /// costs 3, otherwise 5. For example, 25 bags costs 3. Returns false only when a purchase is
    /// pending and ContinueOk will come later through OnItemCount. Returns true when the continue
    /// or fail was handled at once. In the editor a shortfall is ignored.
    /// </summary>
    public bool Continue()
    {
        int lMedPackCount;
        if (ErChunkManager.sInstance.GetTotalBags() < 10)
        {
            lMedPackCount = 1;
        }
        else if (ErChunkManager.sInstance.GetTotalBags() < 20)
        {
            lMedPackCount = 2;
        }
        else if (ErChunkManager.sInstance.GetTotalBags() < 30)
        {
            lMedPackCount = 3;
        }
        else
        {
            lMedPackCount = 5;
        }
        if (User.sInstance.GetItemCount("Medpack") < lMedPackCount)
        {
            if (!Application.isEditor)
            {
                Dictionary<string, string> lDict = new Dictionary<string, string>();
                GemProduct lProduct = GemProductManager.sInstance.GetProductByID("medpack_01");
                // When the product is unavailable, an alert is shown and the run fails at once.
                // The true return means no purchase is pending.
                if (lProduct == null || lProduct.isAvailable == false)
                {
                    AndroidBridge.ShowAlert("Store Error", "Medpack not available", "Continue", string.Empty, string.Empty);
                    Fail();
                    return true;
                }
                else
                {
                    lDict["name"] = lProduct.ID;
                    FlurryAnalytics.sInstance.TrackEvent("Buy IAP Click", false, lDict);
                    // The handler is subscribed before the purchase starts, so a medpack count
                    // change that arrives right away is not missed.
                    User.onItemCount += OnItemCount;
                    GemProductManager.sInstance.Purchase(lProduct);
                    return false;
                }
            }
            else
            {
                ContinueOk();
            }
        }
        else
        {
            ContinueOk();
        }

        return true;
    }

    /// <summary>
    /// Reacts to the first Medpack count change only, then unsubscribes itself before continuing.
    /// </summary>
    void OnItemCount(string inName, int inAmount)
    {
        if (inName == "Medpack")
        {
            User.onItemCount -= OnItemCount;
            ContinueOk();
        }
    }

    /// <summary>
    /// The cost tiers must match Continue so the charge equals what was checked. The crash state is
    /// cleared and both chunks are emptied before Go restarts the run. Grenades stay blocked for
    /// 0.5 s after the continue.
    /// </summary>
    void ContinueOk()
    {
        int lMedPackCount;
        if (ErChunkManager.sInstance.GetTotalBags() < 10)
        {
            lMedPackCount = 1;
        }
        else if (ErChunkManager.sInstance.GetTotalBags() < 20)
        {
            lMedPackCount = 2;
        }
        else if (ErChunkManager.sInstance.GetTotalBags() < 30)
        {
            lMedPackCount = 3;
        }
        else
        {
            lMedPackCount = 5;
        }
        User.sInstance.GetGameStats().Resume();
        mIsCrashed = false;
        mIsGroundCrash = false;
        User.sInstance.GetGameStats().IncrementMedpacks();
        User.sInstance.SetItemCount("Medpack", User.sInstance.GetItemCount("Medpack") - lMedPackCount);
        ErChunkManager.sInstance.ClearChunk(GameObject.Find("Chunk_A"));
        ErChunkManager.sInstance.ClearChunk(GameObject.Find("Chunk_B"));
        if (onContinueE != null)
        {
            onContinueE();
        }
        mAnimation.Restart();
        Go();
        EnableGrenade(false);
        Invoke("UpdateGrenadeFiring", 0.5f);
    }

    void UpdateGrenadeFiring()
    {
        mCanGrenade = true;
    }

    /// <summary>
    /// Requires User.sInstance. It sends the end-of-run stats, drops any pending purchase handler
    /// so a later medpack change cannot restart the run, and swaps the in-game screen for the
    /// results screen.
    /// </summary>
    public void Fail()
    {
        Dictionary<string, string> lDict = new Dictionary<string, string>();
        lDict["ammoUsed"] = User.sInstance.GetGameStats().GetShotsFired().ToString();
        lDict["coinsEarned"] = User.sInstance.GetGameStats().GetGems().ToString();
        lDict["zombiesKilled"] = User.sInstance.GetGameStats().GetInsects().ToString();
        lDict["characterId"] = User.sInstance.GetCharacterId().ToString();

        lDict["continues"] = User.sInstance.GetGameStats().GetMedpacks().ToString();
        lDict["isRestart"] = "false";

        FlurryAnalytics.sInstance.EndEvent("Run", lDict);

        User.onItemCount -= OnItemCount;
        mIsCrashed = false;
        mIsGroundCrash = false;
        UiManager.RemoveScreen("GuiInGame");
        UiManager.AddScreen("GuiResults", string.Empty, true, false);
    }

    /// <summary>
    /// Only raises the target speed, never the current one, and only once a run has a speed. The
    /// target is capped at maxRunSpeed, so 70 plus 10 with a cap of 75 gives 75.
    /// </summary>
    public void IncrementRunSpeed(float speed)
    {
        if (mRunSpeed > 0)
        {
            float targetSpeed = Mathf.Min(maxRunSpeed, mTargetRunSpeed + speed);
            if (targetSpeed < mTargetRunSpeed)
            {
                Debug.Log("BADDDDD");
            }
            mTargetRunSpeed = targetSpeed;
        }
    }

    /// <summary>
    /// onGoE gets its flag before the speed is set, so the first start reports false. Only a zero
    /// speed is reset, to startRunSpeed plus debugRunSpeed, and a resume keeps the speed from
    /// before the crash.
    /// </summary>
    public void Go()
    {
        sCurrentVoice = null;

        sTimeScale = 1;
        if (onGoE != null)
        {
            onGoE(mRunSpeed != 0.0f);
        }
        if (mRunSpeed == 0)
        {
            mTargetRunSpeed = mRunSpeed = startRunSpeed + debugRunSpeed;
        }

        if (GetIsMounted() == false)
        {
            mAnimation.Run();
        }

        mIsRunning = true;

        if (User.sInstance != null)
        {
            Dictionary<string, string> lDict = new Dictionary<string, string>();
            lDict["ammoUsed"] = "-";
            lDict["coinsEarned"] = "-";
            lDict["zombiesKilled"] = "-";
            lDict["characterId"] = User.sInstance.GetCharacterId().ToString();
            FlurryAnalytics.sInstance.TrackEvent("Run", true, lDict);
        }

    }

    private void TurnOffNoBombsUi()
    {
        if (noBombsUI != null)
        {
            noBombsUI.SetActive(false);
        }
    }

    /// <summary>
    /// Without a user, ammo counts as 1. A kinematic grenade is taken as idle in the pool, and only
    /// the first one found is thrown. When none is idle, nothing happens. With no ammo, the reload
    /// sound plays and the no-bombs UI shows for 1 s.
    /// </summary>
    private void Grenade()
    {
        
        if (mIsRunning && mCanGrenade)
        {
            int lAmmoCount = User.sInstance ? User.sInstance.GetItemCount("Grenade") : 1;
            if (lAmmoCount > 0)
            {
                foreach (GameObject grenade in mGrenades)
                {
                    if (grenade.rigidbody.isKinematic == true)
                    {
                        grenade.SendMessage("Throw");
                        if (User.sInstance)
                        {
                            User.sInstance.SetItemCount("Grenade", lAmmoCount - 1);
                            // Using the last grenade shows the no-bombs UI right away, not on the
                            // next attempt.
                            if (lAmmoCount - 1 <= 0)
                            {
                                noBombsUI.SetActive(true);
                                Invoke("TurnOffNoBombsUi", 1.0f);
                            }

                        }
                        CancelInvoke("PlayReloadSfx");
                        Invoke("PlayReloadSfx", 1.0f);
                        mLastGrenade = grenade;
                        mAnimation.Throw(ErAnimation.Throwdir.kCenter);

                        if (User.sInstance != null)
                        {
                            User.sInstance.GetGameStats().IncrementShotsFired();
                        }

                        ShotgunVfx();
                        break;
                    }
                }
            }
            else
            {
                PlayReloadSfx();
                noBombsUI.SetActive(true);
                Invoke("TurnOffNoBombsUi", 1.0f);
            }
        }
    }

    private void PlayReloadSfx()
    {
        if (sfxReload != null)
        {
            So.und.playSound(sfxReload);
        }
    }

    /// <summary>
    /// Spawns at the player position plus coinVfxOffset, passed through the world bend. Unlike the
    /// other spawners, the coin effect is not reparented to the world scroll.
    /// </summary>
    public void CoinVfx()
    {
        if (mIsRunning == true)
        {
            foreach (ErExplosion vfx in mCoinVfx)
            {
                if (vfx.GetPtxSystem() == null || vfx.GetPtxSystem().isStopped == true)
                {
                    mPos = transform.position;
                    mPos += this.coinVfxOffset;
                    vfx.Explode();
                    vfx.transform.position = mWorldBender.GetPositionWithBend(mPos);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Uses the coin offset, but parents the effect to the world scroll so it moves with the world.
    /// </summary>
    public void CrownVfx()
    {
        if (mIsRunning == true)
        {
            foreach (ErExplosion vfx in mCrownVfx)
            {
                if (vfx.GetPtxSystem() == null || vfx.GetPtxSystem().isStopped == true)
                {
                    vfx.transform.parent = WorldScrollTransform;
                    mPos = transform.position;
                    mPos += this.coinVfxOffset;
                    vfx.Explode();
                    vfx.transform.position = mWorldBender.GetPositionWithBend(mPos);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Takes a world position from the caller and bends it. The low-cost pool is used when
    /// bMinSystemSpec is set.
    /// </summary>
    public void BloodVfx(Vector3 pos)
    {
        if (mIsRunning == true)
        {
            if (bMinSystemSpec)
            {
                foreach (ErExplosion vfx in mLowBloodVfx)
                {
                    if (vfx.GetPtxSystem() == null || vfx.GetPtxSystem().isStopped == true)
                    {
                        vfx.transform.parent = WorldScrollTransform;
                        vfx.Explode();
                        vfx.transform.position = mWorldBender.GetPositionWithBend(pos);
                        break;
                    }
                }
            }
            else
            {
                foreach (ErExplosion vfx in mBloodVfx)
                {
                    if (vfx.GetPtxSystem() == null || vfx.GetPtxSystem().isStopped == true)
                    {
                        vfx.transform.parent = WorldScrollTransform;
                        vfx.Explode();
                        vfx.transform.position = mWorldBender.GetPositionWithBend(pos);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Raises the given position 5 units before spawning.
    /// </summary>
    public void ClownBloodVfx(Vector3 pos)
    {
        if (mIsRunning == true)
        {
            pos.y += 5f;
            if (bMinSystemSpec)
            {
                foreach (ErExplosion vfx in mClownBloodVfx)
                {
                    if (vfx.GetPtxSystem() == null || vfx.GetPtxSystem().isStopped == true)
                    {
                        vfx.transform.parent = WorldScrollTransform;
                        vfx.Explode();
                        vfx.transform.position = mWorldBender.GetPositionWithBend(pos);
                        break;
                    }
                }
            }
            else
            {
                foreach (ErExplosion vfx in mClownBloodVfx)
                {
                    if (vfx.GetPtxSystem() == null || vfx.GetPtxSystem().isStopped == true)
                    {
                        vfx.transform.parent = WorldScrollTransform;
                        vfx.Explode();
                        vfx.transform.position = mWorldBender.GetPositionWithBend(pos);
                        break;
                    }
                }
            }
        }
    }

    public void LittleBloodVfx(Vector3 pos)
    {
        if (mIsRunning == true)
        {
            if (bMinSystemSpec)
            {
                foreach (ErExplosion vfx in mLowLittleBloodVfx)
                {
                    if (vfx.GetPtxSystem() == null || vfx.GetPtxSystem().isStopped == true)
                    {
                        vfx.transform.parent = WorldScrollTransform;
                        vfx.Explode();
                        vfx.transform.position = mWorldBender.GetPositionWithBend(pos);
                        break;
                    }
                }
            }
            else
            {
                foreach (ErExplosion vfx in mLittleBloodVfx)
                {
                    if (vfx.GetPtxSystem() == null || vfx.GetPtxSystem().isStopped == true)
                    {
                        vfx.transform.parent = WorldScrollTransform;
                        vfx.Explode();
                        vfx.transform.position = mWorldBender.GetPositionWithBend(pos);
                        break;
                    }
                }
            }
        }
    }

    public void BallPopVfx(Vector3 pos)
    {
        if (mIsRunning == true)
        {
            if (bMinSystemSpec)
            {
                foreach (ErExplosion vfx in mBallPopVfx)
                {
                    if (vfx.GetPtxSystem() == null || vfx.GetPtxSystem().isStopped == true)
                    {
                        vfx.transform.parent = WorldScrollTransform;
                        vfx.Explode();
                        vfx.transform.position = mWorldBender.GetPositionWithBend(pos);
                        break;
                    }
                }
            }
            else
            {
                foreach (ErExplosion vfx in mBallPopVfx)
                {
                    if (vfx.GetPtxSystem() == null || vfx.GetPtxSystem().isStopped == true)
                    {
                        vfx.transform.parent = WorldScrollTransform;
                        vfx.Explode();
                        vfx.transform.position = mWorldBender.GetPositionWithBend(pos);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spawns at the muzzle locator with no bend applied, because that transform is already in
    /// world space.
    /// </summary>
    public void ShotgunVfx()
    {
        if (mIsRunning == true)
        {
            foreach (ErExplosion vfx in mShotgunVfx)
            {
                if (vfx.GetPtxSystem() == null || vfx.GetPtxSystem().isStopped == true)
                {
                    vfx.transform.parent = WorldScrollTransform;
                    vfx.Explode();
                    vfx.transform.position = muzzleLocator.position;
                    break;
                }
            }
        }
    }

    public void AmmoRefillVfx()
    {
        if (mIsRunning == true)
        {
            foreach (ErExplosion vfx in mAmmoRefillVfx)
            {
                if (vfx.GetPtxSystem() == null || vfx.GetPtxSystem().isStopped == true)
                {
                    vfx.transform.parent = WorldScrollTransform;
                    vfx.Explode();
                    vfx.transform.position = transform.position;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The position is set before Explode and set again with the bend after it, so the effect
    /// always ends at the bent position.
    /// </summary>
    private void BullVfx()
    {
        if (mIsRunning == true)
        {
            foreach (ErExplosion vfx in mBullVfx)
            {
                if (vfx.GetPtxSystem() == null || vfx.GetPtxSystem().isStopped == true)
                {
                    vfx.transform.parent = WorldScrollTransform;
                    mPos = transform.position;
                    mPos += this.bullVfxOffset;
                    vfx.transform.position = mPos;
                    vfx.Explode();
                    vfx.transform.position = mWorldBender.GetPositionWithBend(mPos);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Handles only the head of the queue. While a strafe is in progress, only a reversal toward
    /// the last lane is handled, and any other head waits until the lane is reached. From lane 0
    /// toward 4, at x 1.8, a left swipe sets the target back to 0.
    /// </summary>
    private void ProccessInput()
    {
        if (mInputQueue.Count > 0)
        {
            mLastDirection = mInputQueue[0];

            if (mLastX != mTargetX)
            {
                if (mLastDirection == Direction.kLeft)
                {
                    if (mTargetX > transform.position.x)
                    {
                        mTargetX = mLastX;
                        if (mMountType != MountType.kNone)
                        {
                            mMounts[(int)mMountType].SendMessage("StrafeLeft");
                            if (mMountType == MountType.kLight)
                            {
                                mAnimation.MountLightStrafeLeft();
							}
                        }
                        else if (mController.isGrounded == true)
                        {
                            mAnimation.StrafeLeft();
                        }
                        PlayVoice(strafeSfx[UnityEngine.Random.Range(0, strafeSfx.Length)]);
                        mInputQueue.RemoveAt(0);
                    }
                }
                else if (mLastDirection == Direction.kRight)
                {
                    if (mTargetX < transform.position.x)
                    {
                        mTargetX = mLastX;
                        if (mMountType != MountType.kNone)
                        {
                            mMounts[(int)mMountType].SendMessage("StrafeRight");
                            if (mMountType == MountType.kLight)
                            {
                                mAnimation.MountLightStrafeRight();
                            }
                        }
                        else if (mController.isGrounded == true)
                        {
                            mAnimation.StrafeRight();
                        }
                        PlayVoice(strafeSfx[UnityEngine.Random.Range(0, strafeSfx.Length)]);
                        mInputQueue.RemoveAt(0);
                    }
                }
            }
            else
            {
                // Up is dropped while flying and while rising. It jumps after at least 0.01 s on
                // the ground. While falling it stays queued, so a swipe just before landing jumps
                // on touchdown.
                if (mLastDirection == Direction.kUp)
                {
                    if (mMountType == MountType.kAiriel)
                    {
                        mInputQueue.RemoveAt(0);
                    }
                    else if (mController.isGrounded == true && mGroundedTime >= 0.01f)
                    {
                        // A jump ends any roll in progress first. Mounted jumps replace jumpSpeed
                        // with jumpMountSpeed and let the mount play its own jump.
                        mVelocity.y = jumpSpeed;
                        if (mRollTimeLeft > 0)
                        {
                            RollDone();
                        }
                        mGroundedTime = 0;

                        if (mMountType != MountType.kNone)
                        {
                            mVelocity.y = jumpMountSpeed;
                            mMounts[(int)mMountType].SendMessage("Jump");
                            if (mMountType == MountType.kLight)
                            {
                                mAnimation.MountLightJump();
                            }
                        }
                        else if (UnityEngine.Random.value > 0.5f)
                        {
                            mAnimation.Jump();
                        }
                        else
                        {
                            mAnimation.Jump2();
                        }

                        if (onJumpE != null)
                        {
                            onJumpE();
                        }

                        if (User.sInstance != null)
                        {
                            User.sInstance.GetGameStats().IncrementJumps();
                        }

                        PlayVoice(jumpSfx[UnityEngine.Random.Range(0, jumpSfx.Length)]);
                        mInputQueue.RemoveAt(0);
                    }
                    else if (mVelocity.y > 0)
                    {
                        mInputQueue.RemoveAt(0);
                    }
                }
                else if (mLastDirection == Direction.kDown)
                {
                    // Down is dropped on the heavy and flying mounts. It starts a roll when no
                    // roll is timed. During the first half of a roll it is dropped, and during the
                    // second half it waits, chaining a new roll when the current one ends.
                    if (mMountType == MountType.kHeavy)
                    {
                        mInputQueue.RemoveAt(0);
                    }
                    else if (mMountType == MountType.kAiriel)
                    {
                        mInputQueue.RemoveAt(0);
                    }
                    else if (mRollTimeLeft == 0.0f)
                    {
                        // A multiplier of 10 makes an airborne roll drop quickly. FixedUpdate
                        // resets it to 1 on landing.
                        mGravityMultiplier = 10.0f;
                        mController.height = rollCollideHeight;
                        mController.center = rollCollideCenter;
                        if (mMountType == MountType.kLight)
                        {
                            mAnimation.RollLightMount();
                            mMounts[(int)mMountType].SendMessage("StartRoll");
                        }
                        else
                        {
                            mAnimation.Roll();
                        }
                        mIsRolling = true;
                        mRollTimeLeft = this.rollDuration;

                        if (onRollE != null)
                        {
                            onRollE();
                        }

                        if (User.sInstance != null)
                        {
                            User.sInstance.GetGameStats().IncrementRolls();
                        }

                        PlayVoice(rollSfx[UnityEngine.Random.Range(0, rollSfx.Length)]);
                        mInputQueue.RemoveAt(0);
                    }
                    else if (mRollTimeLeft > this.rollDuration * 0.5f)
                    {
                        mInputQueue.RemoveAt(0);
                    }
                }

                else if (mLastDirection == Direction.kLeft)
                {
                    // Strafing from a lane ends any roll. At the outer lane, a swipe outward bumps
                    // instead, except while flying. An airborne strafe that is not in Jump2, or
                    // that is falling, tilts the body ±23°, and FixedUpdate clears the tilt when
                    // the lane is reached.
                    RollDone();
                    if (mTargetX == -strafeDistance)
                    {
                        if (mMountType != MountType.kAiriel)
                        {
                            Bump(0.0f, 0.0f, null, this.transform.position);
                        }
                    }
                    else
                    {
                        if (mMountType != MountType.kNone)
                        {
                            mMounts[(int)mMountType].SendMessage("StrafeLeft");
                            if (mMountType == MountType.kLight)
                            {
                                mAnimation.MountLightStrafeLeft();
                            }
                        }
                        else if (mController.isGrounded == true)
                        {
                            mAnimation.StrafeLeft();
                        }
                        else if (mAnimation.IsFalling() ||
                            !mAnimation.IsJump2())
                        {
                            transform.rotation = Quaternion.AngleAxis(23.0f, Vector3.forward);
                        }

                        PlayVoice(strafeSfx[UnityEngine.Random.Range(0, strafeSfx.Length)]);
                        mTargetX -= strafeDistance;
                    }
                    mInputQueue.RemoveAt(0);
                }

                else if (mLastDirection == Direction.kRight)
                {
                    RollDone();
                    if (mTargetX == strafeDistance)
                    {
                        if (mMountType != MountType.kAiriel)
                        {
                            Bump(0.0f, 0.0f, null, this.transform.position);
                        }
                    }
                    else
                    {
                        if (mMountType != MountType.kNone)
                        {
                            mMounts[(int)mMountType].SendMessage("StrafeRight");
                            if (mMountType == MountType.kLight)
                            {
                                mAnimation.MountLightStrafeRight();
                            }
                        }

                        else if (mController.isGrounded == true)
                        {
                            mAnimation.StrafeRight();
                        }
                        else if (mAnimation.IsFalling() ||
                            !mAnimation.IsJump2())
                        {
                            transform.rotation = Quaternion.AngleAxis(-23.0f, Vector3.forward);
                        }

                        PlayVoice(strafeSfx[UnityEngine.Random.Range(0, strafeSfx.Length)]);
                        mTargetX += strafeDistance;
                    }
                    mInputQueue.RemoveAt(0);
                }
            }
        }
    }

    /// <summary>
    /// Snaps the player to the given x and starts a forced roll. The queue is cleared and swipes
    /// are blocked for rollDuration. The underground flag is set 0.5 s later, and it stays set
    /// until ExitUnderground is called.
    /// </summary>
    public void RollUnderground(float x)
    {
        mPos = transform.position;
        mTargetX = mPos.x = x;
        transform.position = mPos;
        mGravityMultiplier = 10.0f;
        mController.height = rollCollideHeight;
        mController.center = rollCollideCenter;
        if (mMountType == MountType.kLight)
        {
            mAnimation.RollLightMount();
            mMounts[(int)mMountType].SendMessage("StartRoll");
        }
        else if (mMountType != MountType.kHeavy)
        {
            mAnimation.Roll();
        }
        PlayVoice(rollSfx[UnityEngine.Random.Range(0, rollSfx.Length)]);
        mRollTimeLeft = this.rollDuration;
        mIsForceRoll = true;
        Invoke("TurnOffForceRoll", this.rollDuration);
        mIsRolling = true;
        mInputQueue.Clear();

        Invoke("EnterUnderground", 0.5f);
    }

    private void EnterUnderground()
    {
        mIsUnderground = true;
    }

    public void ExitUnderground()
    {
        mIsUnderground = false;
    }

    /// <summary>
    /// Measures from the gesture start. Horizontal movement is tested first, so a drag of (50, 50)
    /// against thresholds of 40 and 30 returns kRight.
    /// </summary>
    private Direction GetSwipeDir(Vector2 inPos)
    {
        Direction lDir = Direction.kInvalid;
        mPos = inPos - mTouchPos;
        if (mPos.x >= swipeMinDistanceX)
        {
            lDir = Direction.kRight;
        }
        else if (mPos.x <= -swipeMinDistanceX)
        {
            lDir = Direction.kLeft;
        }
        else if (mPos.y >= swipeMinDistanceY)
        {
            lDir = Direction.kUp;
        }
        else if (mPos.y <= -swipeMinDistanceY)
        {
            lDir = Direction.kDown;
        }
        return lDir;
    }

    /// <summary>
    /// Ignored during a forced roll or while flying. A release below the thresholds throws a
    /// grenade. A release past a threshold, when no swipe was queued during the drag, is queued and
    /// processed right away.
    /// </summary>
    private void OnTouchUp1(Vector2 inPos)
    {
        if (mIsForceRoll == false &&
            mMountType != MountType.kAiriel)
        {
			Direction lDir = GetSwipeDir(inPos);
            if (lDir == Direction.kInvalid)
            {
                Grenade();
            }
            else
            {
                mIsSwiping = true;
                mInputQueue.Add(lDir);
                ProccessInput();
            }
        }
    }

    /// <summary>
    /// Throws only while running, not force-rolling, not flying, and when the current gesture
    /// produced no swipe.
    /// </summary>
    private void OnTouchUp(Vector2 inPos)
    {
        if (mIsRunning == true &&
            mIsForceRoll == false &&
            mIsSwiping == false &&
            mMountType != MountType.kAiriel)
        {
            Grenade();
        }
    }

    public bool IsForceRoll()
    {
        return mIsForceRoll;
    }

    private void TurnOffForceRoll()
    {
        mIsForceRoll = false;
    }

    /// <summary>
    /// Does nothing unless running and rolling. The player is raised by half the height difference,
    /// so the taller collider does not start in the floor: with heights 5 and 1, it rises 2.
    /// </summary>
    private void RollDone()
    {
        if (mIsRunning == true && mIsRolling == true)
        {
            Vector3 lTempPos = transform.position;
            lTempPos.y += (mCollideHeight - mController.height) / 2.0f;
            transform.position = lTempPos;

            mController.center = mColliderOffset;
            mController.height = mCollideHeight;

            if (mMountType != MountType.kNone)
            {
                if (mMountType == MountType.kLight)
                {
                    mAnimation.MountAfterRoll();
                    mMounts[(int)mMountType].SendMessage("StopRoll");
                }
            }
            else if (mController.isGrounded)
            {
                // A roll that ends in the air sets a flag instead of playing the after-roll run,
                // so the next landing plays Land.
                mAnimation.RunAfterRoll();
            }
            else
            {
                mIsRunAfterRollLand = true;
            }

            mIsForceRoll = false;
            mRollTimeLeft = 0.0f;
            mIsStuckUnder = false;
            mIsRolling = false;
        }
    }

	/// <summary>
	/// Reports the flag that selects the low-cost effect pools.
	/// </summary>
	public bool IsMinSpecSystem()
	{
		return bMinSystemSpec;
	}
}
