/*
 * Moves the camera after each frame toward a target pose chosen from the player's state.
 * Underground comes first, then flying, then the player being above middle, then normal running.
 * Each axis is interpolated toward its target at its own speed. Transitions raise the Y or Z speed
 * for a while, and a later YTransDone call restores the base speeds. Shake and SlightShake set a
 * shake power that replaces the rotation interpolation with random jitter until it decays.
 * SetOverrideY can pin the target height; passing no value releases it.
 */
using UnityEngine;

[AddComponentMenu("EndlessRunner/ErFollowCamera")]
public class ErFollowCamera : MonoBehaviour 
{
	public Transform lowAngle;
	public Transform highAngle;
	public float speedRot = 1.0f;
	public float speedX = 1.0f;
	public float speedY = 1.0f;
	public float speedZ = 1.0f;
	public float middle = 15.0f;
	public float shakePower = 0.3f;
	public float shakeDapen = 0.017f;
	public float slightShakePower = 0.3f;
    
    /// <summary>
    /// float.MinValue acts as the marker for no override, and it is also SetOverrideY's default
    /// argument.
    /// </summary>
    private float mOverrideY = float.MinValue;
	

	private ErController mPlayerController;
	
	private Vector3 mOrigPos;
	private Quaternion mOrigRot;
	private Quaternion mRot;
	private Quaternion mWorkRot;
	private Vector3 mPos;
	private Vector3 mWorkPos;
	private float mXSpeed;
	private float mYSpeed;
	private float mZSpeed;
	
	private bool mIsMiddle;
	private bool mIsFly;
	private float mShakePower;
	
	private bool mIsUnderGround;
	
    // temp hack to enable camera adjustment
    public void SetOverrideY(float y = float.MinValue)
    {
        mOverrideY = y;
    }
	
	// Use this for initialization
	void 
	Start () 
	{
		mPlayerController	= FindObjectOfType(typeof(ErController)) as ErController;	
		
		mWorkRot.Set(0,0,0,0);
		
		mOrigPos 	= transform.position;
		mOrigRot 	= transform.rotation;
		
		mXSpeed		= speedX;
		mYSpeed		= speedY;
		mZSpeed		= speedZ;
		
		mPos		= mOrigPos;
		// X follows the player from the start; every branch of LateUpdate also keeps updating it.
		mPos.x		= mPlayerController.transform.position.x;
		
		mRot = mOrigRot;
	}
	
	void
	Shake (
		bool isunder = false
	)
	{		
		mRot = transform.rotation;
		mShakePower = shakePower;
		
		if (isunder)
		{
			// This only ever sets the flag. LateUpdate clears it once the player is neither
			// force-rolling nor underground.
			mIsUnderGround = isunder;
		}
	}
	
	void
	SlightShake()
	{		
		mRot = transform.rotation;
		mShakePower = slightShakePower;
	}
	
	
	void
	UpAirCam()
	{
		mPos		= highAngle.position;
		mRot		= highAngle.rotation;
		mYSpeed 	= 1.0f;
		mZSpeed 	= 4.0f;
		
		// The high-angle speeds hold for six seconds before YTransDone restores them.
		Invoke("YTransDone", 6.0f);		
	}
	
	void 
	LateUpdate () 
	{		
		if (mIsUnderGround)
		{
			if (!mPlayerController.IsForceRoll() && !mPlayerController.GetIsUnderground())
			{
				mIsUnderGround = false;	
			}
				
			// The height check makes the switch to the low angle, and its stats increment, happen
			// once per underground entry. It can still run in the same frame the flag is cleared.
			if (mPos.y != lowAngle.position.y)
			{
				mIsFly		= false;
				mIsMiddle 	= false;
				mPos 		= lowAngle.position;
				mRot		= lowAngle.rotation;
				
				if (null != User.sInstance)
				{
					User.sInstance.GetGameStats().IncrementUndergrounds();
				}	
				
				mYSpeed 	= speedY * 2.0f;
				Invoke("YTransDone", 2.0f);					
			}
			
			mPos.x = mPlayerController.transform.position.x;
		}
		else if (mPlayerController.GetIsFlying())
		{
			if (!mIsFly)
			{
				mIsFly = true;
				mIsMiddle = false;
				
				UpAirCam();					

			}
			
		
			mPos.x = mPlayerController.transform.position.x;
		}
		else if (mPlayerController.transform.position.y > middle && !mIsFly)
		{
			if (!mIsMiddle)
			{
				mIsFly = false;
				mIsMiddle = true;
				// The middle view raises the camera 10 units above its start and keeps the
				// original rotation, with no change of speed.
				mPos.y = mOrigPos.y + 10.0f;
				mRot = mOrigRot;				
			}
			
			mPos.x = mPlayerController.transform.position.x;
		}
		else
		{			
			if (mPos.y != mOrigPos.y)
			{
				mPos = mOrigPos;
				mRot = mOrigRot;	

				// Returning from the middle view keeps the normal Y speed; other returns move
				// twice as fast for two seconds.
				if (!mIsMiddle)
				{
					mYSpeed = speedY * 2.0f;
					Invoke("YTransDone", 2.0f);					
				}
			
				mIsFly = false;
				mIsMiddle = false;							
			}

			mPos.x = mPlayerController.transform.position.x;
	
		}

        // temp hack to allow for camera info to set override Y
        float targetY = mPos.y;
        if (mOverrideY != float.MinValue)
        {
            targetY = mOverrideY;
        }

		mWorkPos 	= transform.position;
		// The factor is a fraction of the remaining gap per frame: a delta of 0.016 at speed 1
		// closes 1.6 percent. Mathf.Lerp clamps factors above 1.
		mWorkPos.x 	= Mathf.Lerp(mWorkPos.x, mPos.x, Time.deltaTime * ErController.sTimeScale * mXSpeed);
		mWorkPos.y 	= Mathf.Lerp(mWorkPos.y, targetY, Time.deltaTime * ErController.sTimeScale * mYSpeed);
		mWorkPos.z 	= Mathf.Lerp(mWorkPos.z, mPos.z, Time.deltaTime * ErController.sTimeScale * mZSpeed);
		
		transform.position	= mWorkPos;
		
		if (mShakePower > 0.0f)
		{
			// Each quaternion component gets an offset of up to 0.2 times the power, so a power of
			// 0.3 jitters each component by as much as 0.06.
			mWorkRot.Set(mRot.x + Random.Range(-mShakePower, mShakePower) * 0.2f,
						 mRot.y + Random.Range(-mShakePower, mShakePower) * 0.2f,
						 mRot.z + Random.Range(-mShakePower, mShakePower) * 0.2f,
						 mRot.w + Random.Range(-mShakePower, mShakePower) * 0.2f);
			
			transform.rotation = mWorkRot;
			
			// The power drops by a fixed amount each frame: 0.3 less 0.017 per frame ends after 18
			// frames, and the rotation then eases back to mRot.
			mShakePower -= shakeDapen;

		}
		else
		{
			transform.rotation 	= Quaternion.Lerp(transform.rotation, mRot, Time.deltaTime * ErController.sTimeScale * speedRot);
		}	
	}
	
	void
	YTransDone()
	{
		mYSpeed = speedY;
		mZSpeed = speedZ;		
	}
}
