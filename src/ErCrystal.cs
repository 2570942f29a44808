/*
 * Runs a collectible crystal that awards gems when the player's collider touches it or when it
 * comes within radius of the player. Start, and OnCreate when it is sent, cache the player
 * controller. They also give the crystal a starting yaw unless an ErMover is attached. Each frame,
 * Update collects the crystal if it is close enough. Otherwise it either flies the crystal toward
 * the player or, while the crystal is in the player's height band, spins it and starts tracking
 * once it is behind the player's attraction Z line. Both collection paths update game stats, play
 * the sound, raise onCollectedE, deactivate the object and clear mPlayer, which stops all Update
 * work until the player is looked up again.
 */
using UnityEngine;

[AddComponentMenu("EndlessRunner/ErCrystal")]
public class ErCrystal : MonoBehaviour
{
	public AudioClip sound;
	
	public int amount = 1;
	/// <summary>
	/// Collection distance, compared squared against the player offset: a radius of 2 collects at a
	/// sqrMagnitude of 4 or less.
	/// </summary>
	public float radius = 2.0f;
	public float accel = 30.0f;
	public float rotateSpeed = 0.05f;
	public bool isCrown;
	
	private Vector3 mDir;
	private float mSpeed;
	
	private bool mIsTracking;
	private ErController mPlayer;
	
	private float mAngleY;
	
	public delegate void CollectedHandler();
	public static event CollectedHandler onCollectedE;
	
	
	// Use this for initialization
	void 
	Start ()
	{
        mPlayer	= GameObject.Find("Igor").GetComponent<ErController>();
		
		if (rotateSpeed != 0.0f && gameObject.GetComponent<ErMover>() == null)
		{
			// Yaw in degrees is four times the Z position, so a crystal at z = 10 starts at 40
			// degrees and neighbours in a row face different ways.
			transform.rotation = Quaternion.Euler(0.0f, transform.position.z * 4.0f, 0.0f);	
		}
	}
	
	void
	OnDestroy ()
	{
		mIsTracking = false;	
		mPlayer 	= null;
	}

	void OnCreate(float inTime)
	{		
		mPlayer	= GameObject.Find("Igor").GetComponent<ErController>();
		
		if (rotateSpeed != 0.0f && gameObject.GetComponent<ErMover>() == null)
		{
			transform.rotation = Quaternion.Euler(0.0f, transform.position.z * 4.0f, 0.0f);	
		}
	}
	
	void
	OnTriggerEnter (
		Collider col
	)
	{
		if (col.tag == "Player")
		{
			if (!mPlayer)
			{
				mPlayer	= GameObject.Find("Igor").GetComponent<ErController>();
			}
			
			var amt			= (float)amount;
			// The product is truncated: amount 3 with a multiplier of 1.5 gives 4.5, stored as 4
			// gems.
			var gemsAdded = (int)(amt * mPlayer.GetGemMultiplier());
			
			if (null != User.sInstance)
			{			
				// An amount of 1 counts as a crystal with coin effects; any other amount counts as
				// a ruby with crown effects. Both then add the multiplied gems.
				if (amount == 1.0f)
				{
					mPlayer.CoinVfx();
					User.sInstance.GetGameStats().IncrementCrystals(1);
				}
				else
				{
					mPlayer.CrownVfx();
					User.sInstance.GetGameStats().IncrementRubies(1);
				}
				User.sInstance.GetGameStats().IncrementGems(gemsAdded);
			}
						
			mPlayer = null;
						
			if (Achievement.sInstance && isCrown)
			{
				Achievement.sInstance.DisplayKingsCrown();
			}
			
    		if (sound) 
            {
                So.und.playSound(sound);
            }
		
			if (onCollectedE != null)
			{
				onCollectedE();
			}
	
            gameObject.SetActive(false);
			
			mIsTracking = false;
	        mPlayer         = null;

		}
	}
	
	// Update is called once per frame
	void Update ()
	{	
		if (mPlayer)
		{
			float attractZ 	= mPlayer.GetGemAttractZ();
			
			var amt			= (float)amount;
			
			mDir = mPlayer.transform.position - transform.position;
			var mag = mDir.sqrMagnitude;
				
			// The squared comparison avoids a square root and matches the radius check in
			// OnTriggerEnter.
			if (mag <= (radius*radius))
			{			
				var gemsAdded = (int)(amt * mPlayer.GetGemMultiplier());
			
				if (null != User.sInstance)
				{			
					if (amount == 1.0f)
					{
						mPlayer.CoinVfx();
						User.sInstance.GetGameStats().IncrementCrystals(1);
					}
					else
					{
						mPlayer.CrownVfx();
						User.sInstance.GetGameStats().IncrementRubies(1);
					}
					User.sInstance.GetGameStats().IncrementGems(gemsAdded);
				}
				
				mPlayer = null;
	
	    		if (sound) 
	            {
	                So.und.playSound(sound);
	            }
				
				if (onCollectedE != null)
				{
					onCollectedE();
				}
				
	            gameObject.SetActive(false);
				
				mIsTracking = false;
	            mPlayer         = null;
				return;
			}				
			
			
			if (mIsTracking)
			{
				mDir.Normalize();
				
				float playerSpeed = 	mPlayer.GetRunSpeed();
				// Speed grows every frame by accel times run speed: accel 30, run speed 20 and a
				// scaled delta of 0.02 add 12 units per second each frame.
				mSpeed += (accel * playerSpeed) * (Time.deltaTime * ErController.sTimeScale);
				transform.position += (mDir * mSpeed) * (Time.deltaTime * ErController.sTimeScale);
				
			}
			else
			{
				
				// Heights fall into three bands, split at the player's ceiling and at y = -2. The
				// crystal spins and may start tracking only when it shares the player's band.
				var isInPlayerBand = false;
				
				if (mPlayer.transform.position.y >= mPlayer.ceiling)
				{
					if (transform.position.y >= mPlayer.ceiling)
					{
						isInPlayerBand = true;
					}
				}
				else if (mPlayer.transform.position.y >= -2.0f)
				{
					if (transform.position.y >= -2.0f && transform.position.y < mPlayer.ceiling)
					{
						isInPlayerBand = true;
					}
				}
				else
				{
					if (transform.position.y < -2.0f)
					{
						isInPlayerBand = true;
					}
				}
				
				if (isInPlayerBand)
				{
					// The rotation is rotateSpeed degrees per frame and is not scaled by frame
					// time.
					transform.Rotate(Vector3.up, rotateSpeed);
					
					if (!isCrown)
					{
						// Crowns are never attracted, and an attractZ of zero or less turns
						// attraction off.
						if (attractZ > 0.0f)
						{						
							
							if (transform.position.z <= attractZ)
							{
								Track();
							}
						}
					}
				}
			}
		}		
	}
	
	void 
	Track ()
	{
		// Tracking starts from rest. After this, Update skips the band test and the spin and only
		// moves toward the player.
		mIsTracking = true;
		mSpeed = 0.0f;
	}
			
}
