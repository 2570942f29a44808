/*
 * Moves a chaser behind the player in response to ErController events. SetState runs the entry
 * actions for each state, and FixedUpdate moves the chaser each physics step. A bump drops it in
 * to run along; after chaseDuration it slows, drifts back and parks out of sight. A crash starts a
 * timed capture in which the crew appears at the player, and continuing restarts the run.
 */
using UnityEngine;

[AddComponentMenu("EndlessRunner/ErChaser")]
public class ErChaser : MonoBehaviour
{
    /// <summary>
    /// Hidden until a capture; it is then unparented and placed at the player's position.
    /// </summary>
    public GameObject crew;
    public Animation animationNode;
    public AnimationClip runAnim;
    public AnimationClip idleAnim;
    public AnimationClip captureStartAnim;
    public AnimationClip captureLoopAnim;
    public AudioClip sfxRoar;
    public AudioClip sfxAttack;

    public GameObject VFXblood;
    GameObject mVFXblood;

    private ErController mPlayerController;
    private CharacterController mController;


    private Vector3 mVel;
    private Vector3 mPos;
    private float mZ;
    /// <summary>
    /// Player x minus chaser x at Start; while running, the chaser steers to keep this lateral gap.
    /// </summary>
    private float mOffsetX;
    private float mOrgY;

    public float chaseDuration = 5.0f;
    public float gravity = 30.0f;

    private State mState;

    enum State
    {
        kRunning,
        kSlowDown,
        kStopped,
        kCatchPlayer,
        kCaughtPlayer
    }

    void OnEnable()
    {
        ErController.onBumpE += OnPlayerBump;
        ErController.onCrashE += OnPlayerCrash;
        ErController.onGoE += OnPlayerGo;
        ErController.onPauseE += OnPause;
        ErController.onContinueE += OnContinue;
    }

    void OnDisable()
    {
        ErController.onBumpE -= OnPlayerBump;
        ErController.onCrashE -= OnPlayerCrash;
        ErController.onGoE -= OnPlayerGo;
        ErController.onPauseE -= OnPause;
        ErController.onContinueE -= OnContinue;
    }

    void OnPause(bool isPause)
    {
        if (isPause)
        {
            // Zero speed freezes only animationNode's states, and resuming sets every state back
            // to speed 1.
            foreach (AnimationState state in animationNode)
                state.speed = 0;
        }
        else
        {
            foreach (AnimationState state in animationNode)
                state.speed = 1.0f;
        }
    }

    void OnContinue()
    {
        // The pending capture steps are cancelled so none of them fires after play resumes.
        CancelInvoke("ShowTheCrew");
        CancelInvoke("CaughtPlayer");
        CancelInvoke("Blood");
        SetState(State.kRunning);
    }

    void Start()
    {
        mController = (CharacterController)GetComponent("CharacterController");
        // Start needs an ErController in the scene, because its position is read on the next line.
        mPlayerController = FindObjectOfType(typeof(ErController)) as ErController;
        mOffsetX = mPlayerController.transform.position.x - transform.position.x;
        mVel = new Vector3();
        mZ = transform.position.z;
        mOrgY = transform.position.y;
        mState = State.kStopped;
        crew.SetActive(false);
    }

    void FixedUpdate()
    {
        switch (mState)
        {
        case State.kRunning:
            if (mController.isGrounded)
            {
                mVel.y = 0.0f;

                // Copies a player jump at 80% of the player's jumpSpeed whenever the chaser is
                // grounded and the player is moving up.
                if (mPlayerController.GetVelocity().y > 0.0f)
                {
                    mVel.y = mPlayerController.jumpSpeed * 0.8f;
                }
            }
            else
            {
                // Move takes a displacement, so mVel is a distance per step and gravity is applied
                // as gravity times the scaled step squared. With a 0.02 s step and time scale 1,
                // that removes 30 × 0.0004 = 0.012 each step.
                mVel.y -= gravity * (Time.deltaTime * ErController.sTimeScale) * (Time.deltaTime * ErController.sTimeScale);
            }

            // Steps toward the player's x minus the gap, capped at half the player's strafeSpeedX.
            // With a cap of 2, an error of 5 moves 2 this step and an error of 1 moves exactly 1.
            if (mPlayerController.transform.position.x > transform.position.x + mOffsetX)
            {
                mVel.x = Mathf.Min(mPlayerController.strafeSpeedX * 0.5f, 
                                   mPlayerController.transform.position.x - (transform.position.x + mOffsetX));
            }
            else if (mPlayerController.transform.position.x < transform.position.x + mOffsetX)
            {
                mVel.x = -Mathf.Min(mPlayerController.strafeSpeedX * 0.5f, 
                                    transform.position.x + mOffsetX - mPlayerController.transform.position.x);
            }
            else
            {
                mVel.x = 0.0f;
            }

            // z is forced to mZ before and after Move, so the z push of 3 never changes the stored
            // z; only the x and y motion remains.
            mPos = transform.position;
            mPos.z = mZ;
            transform.position = mPos;

            mVel.z = 3.0f;

            mController.Move(mVel);

            mPos = transform.position;
            mPos.z = mZ;
            transform.position = mPos;
            break;
        case State.kSlowDown:
            if (mController.isGrounded)
            {
                mVel.y = 0.0f;
            }
            else
            {
                mVel.y -= gravity * (Time.deltaTime * ErController.sTimeScale) * (Time.deltaTime * ErController.sTimeScale);
            }

            // Moves back at 30% of the player's forward speed until it is 10 units behind its
            // start, then stops.
            mVel.z = -mPlayerController.GetVelocityZ() * 0.3f;

            mController.Move(mVel);

            if (transform.position.z <= mZ - 10.0f)
            {
                SetState(State.kStopped);
            }
            break;
        case State.kCatchPlayer:
            if (mController.isGrounded)
            {
                mVel.y = 0.0f;
            }
            else
            {
                mVel.y -= gravity * (Time.deltaTime * ErController.sTimeScale) * (Time.deltaTime * ErController.sTimeScale);
            }

            mVel.z = 0.0f;

            mController.Move(mVel);

            break;
        case State.kStopped:
            break;


        case State.kCaughtPlayer:
            if (mController.isGrounded)
            {
                mVel.y = 0.0f;
            }
            else
            {
                mVel.y -= gravity * (Time.deltaTime * ErController.sTimeScale) * (Time.deltaTime * ErController.sTimeScale);
            }

            mVel.z = 0.0f;

            mController.Move(mVel);

            break;
        }
    }

    void CaughtPlayer()
    {
        SetState(State.kCaughtPlayer);
    }

    void OnPlayerBump()
    {
        // Starts 20 units above the player's height and falls in under gravity while running.
        if (!mPlayerController.GetIsMounted() && !mPlayerController.IsInvinsible())
        {
            mPos = transform.position;
            mPos.y = mPlayerController.transform.position.y + 20.0f;
            transform.position = mPos;
            SetState(State.kRunning);
        }
    }

    void OnPlayerCrash()
    {
        // Cancelling the pending SlowDown keeps the capture from being switched to kSlowDown.
        CancelInvoke("SlowDown");
        gameObject.SetActive(true);
        SetState(State.kCatchPlayer);
    }

    void OnPlayerGo(bool isResume)
    {
        // Only a fresh start begins a chase; a resume does not.
        if (!isResume)
        {
            SetState(State.kRunning);
        }
    }

    void SetState(State state)
    {
        mState = state;
        switch (mState)
        {
        case State.kRunning:
            // Entering kRunning removes blood and the 180-degree turn left by an earlier capture.
            // It then snaps the chaser to the player's lateral gap at mZ and schedules the
            // slowdown.
            if (mVFXblood != null)
            {
                Destroy(mVFXblood);
                mVFXblood = null;
            }
            if (transform.eulerAngles.y != 0)
            {
                transform.eulerAngles = Vector3.zero;
            }

            So.und.playSound(sfxRoar);

            mPlayerController.SetIsChased(true);
            mVel.x = 0.0f;
            mPos = transform.position;
            mPos.z = mZ;
            mPos.x = mPlayerController.transform.position.x - mOffsetX;
            transform.position = mPos;
            animationNode.Play(runAnim.name);
            Invoke("SlowDown", chaseDuration);
            crew.SetActive(false);
            break;
        case State.kSlowDown:
            mVel.x = 0;
            mPos.x = mPlayerController.transform.position.x - mOffsetX;
            break;
        case State.kStopped:
            mPos = transform.position;
            mPos.y = mOrgY;
            // Parks 40 units behind its start, at its original height.
            mPos.z = mZ - 40.0f;
            transform.position = mPos;
            mPlayerController.SetIsChased(false);
            mVel.x = 0;
            animationNode.Stop();
            break;
        case State.kCaughtPlayer:
            crew.animation.Play(captureLoopAnim.name);
            break;
        case State.kCatchPlayer:
            
            mPos = transform.position;
            mPos.y = mPlayerController.transform.position.y;
            transform.position = mPos;

            // Detaching places the crew at the player in world space, so the chaser's turn does
            // not move it.
            crew.transform.parent = null;
            Invoke("ShowTheCrew", 0.5f);

            transform.Rotate(0, 180, 0);
            animationNode.Play(idleAnim.name);
            break;
        }
    }

    void SlowDown()
    {
        SetState(State.kSlowDown);
    }

    void ShowTheCrew()
    {
        // Timeline from the crash: the crew appears at 0.5 s, blood at 1.5 s and the capture loop
        // at 2.5 s.
        mVel.x = 0;
        mPos = Vector3.zero;
        mPos.x = mPlayerController.transform.position.x;
        mPos.y = mPlayerController.transform.position.y;

        crew.SetActive(true);
        crew.transform.position = mPos;
        crew.animation.Play(captureStartAnim.name);

        Invoke("CaughtPlayer", 2.0f);

        So.und.playSound(sfxAttack);
        Invoke("Blood", 1.0f);
    }

    void Blood()
    {
        // mPos still holds the player's x and y from ShowTheCrew, since the capture states do not
        // rewrite it.
        mPos.z = -1;
        mVFXblood = Instantiate(VFXblood, mPos, Quaternion.identity) as GameObject;
        mVFXblood.transform.eulerAngles = new Vector3(270, 0, 0);
    }
}
