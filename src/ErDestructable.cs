/*
 * Runs an obstacle that reacts to a player hit, an explosion or a mount hit. Each reaction happens
 * only when its isDestroyOn flag is set. Each entry point triggers the chosen blood or pop effects
 * through the player controller, sets mForce from its own force field and calls OnHit. OnHit
 * records stats, then hides the object, forwards a Hit message, or switches it to the Broken layer
 * and knocks its rigidbody away. Awake keeps the body kinematic until a hit. OnCreate resets the
 * layer, the collider and the bull flag, and finds the player that the hit methods need, so it
 * must run before any hit.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("EndlessRunner/ErDestructable")]
public class ErDestructable : MonoBehaviour 
{	
	public bool isBallPop;
	public bool isBloody;
	public bool isLittleBloody;
	public bool isClownBloody;
	public bool isShakeOnExplode;
	public bool isDestroyOnExplode;
	public bool isDestroyOnPlayerHit;
	public bool isDestroyOnMountHit;
	/// <summary>
	/// These three flags choose which mount types this obstacle knocks the player off; by default
	/// the light and aerial mounts are stopped and the heavy one passes.
	/// </summary>
	public bool blocksLightMount = true;
	public bool blocksHeavyMount;
	public bool blocksArielMount = true;
	public bool isBreakOnExplode;
	public bool isBreakOnMountHit;
	public bool isBreakOnPlayerHit;
	public Vector3 overrideForceDir;
	public float randomRotation=1.0f;
	
	public AudioClip sfx;
	
	public float explodeForce;
	public float playerForce;
	public float mountForce;
	
	public string[] brokenParts;
	public float[] forceXPerPart;
	
	public bool dontDestroy;
	public List<int> brokenPartId;
	
	public bool forceBrokenLayer = true;
	
	private float mForce;
	private bool mIsBull;

	private int mOrigLayer;
	private int mBrokenLayer;
	
	ErController player;
	
	/// <summary>
	/// Only x is rewritten per hit, so knockback always pushes up by one unit and forward by two
	/// per unit of force.
	/// </summary>
	private Vector3 mWorkVec = new Vector3(1.0f, 1.0f, 2.0f);
	
	// Use this for initialization
	void 
	Awake ()
	{
		if (rigidbody)
		{
			rigidbody.isKinematic = true;	
		}
		
		if (forceBrokenLayer)
		{
			mBrokenLayer = LayerMask.NameToLayer("Broken");
			// The original layer is kept so OnCreate can undo the switch to Broken made in OnHit.
			mOrigLayer = gameObject.layer;
		}
	}
	
	void OnCreate(float inTime)
	{	
		// Every hit method dereferences player for effects, so they depend on this lookup.
		player = FindObjectOfType(typeof(ErController)) as ErController;			
		mIsBull = false;
		
		if (forceBrokenLayer)
		{
			// The layers are restored because a previous knockback moved the object and its direct
			// children to Broken.
			gameObject.layer = mOrigLayer;
		
			foreach(Transform child in gameObject.transform)
			{
				child.gameObject.layer = mOrigLayer;
			}
		}
		
		if (collider != null)
		{
			collider.enabled = true;	
		}
	}
	
	void
	OnDestroy ()
	{
		if (rigidbody)
		{		
			// The body is made non-kinematic only long enough to zero both velocities, then
			// returned to kinematic.
			rigidbody.isKinematic = false;	
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			rigidbody.isKinematic = true;
		}
	}
	
	public void
	OnPlayerHit (
		Vector3 hitPos
	)
	{
		if (isDestroyOnPlayerHit)
		{		
			if (isBallPop)
			{
				player.BallPopVfx(transform.position);
			}
			if (isBloody)
			{
				player.BloodVfx(transform.position);
			}
			if (isLittleBloody)
			{
				player.LittleBloodVfx(transform.position);
			}
			if (isClownBloody)
			{
				player.ClownBloodVfx(transform.position);
			}			
			mForce = playerForce;	
			OnHit(isBreakOnPlayerHit, hitPos);
		}
	}
	
	public void
	OnExplode (
		Vector3 hitPos, 
		float force,
		float radius
	)
	{
		if (isDestroyOnExplode)
		{
			if (isBallPop)
			{
				player.BallPopVfx(transform.position);
			}
			if (isBloody)
			{
				player.BloodVfx(transform.position);
			}
			if (isLittleBloody)
			{
				player.LittleBloodVfx(transform.position);
			}
			if (isClownBloody)
			{
				player.ClownBloodVfx(transform.position);
			}
			gameObject.SendMessage("Exploded", SendMessageOptions.DontRequireReceiver);
			// The caller's force scales this part's own value: an explodeForce of 50 with a force
			// of 100 gives 5000.
			mForce = explodeForce * force;	
			
			if (tag == "insect")
			{				
				if (null != User.sInstance)
				{
					User.sInstance.GetGameStats().IncrementInsects();
				}
			}
			
			if (null != collider)
			{
				// A disabled collider is skipped by later physics queries such as ErExplosion's
				// overlap sphere, so the same blast does not find this object again.
				collider.enabled = false;
			}

			OnHit(isBreakOnExplode, hitPos);
		}
		else if (isShakeOnExplode)
		{
			// The shake applies only while still kinematic, so a second nearby explosion does not
			// push an already shaken object again.
			if (rigidbody.isKinematic)
			{
				rigidbody.isKinematic = false;
				rigidbody.AddForce(new Vector3(Random.Range(-1.0f,1.0f), 1.0f, 1.0f) * 8000.0f);
				rigidbody.AddTorque(new Vector3(Random.Range(-1.0f,1.0f), 1.0f, 1.0f) * 2000.0f);
			}
		}
		
	}
	
	public void
	OnMountHit (
		Vector3 hitPos, 
		ErController.MountType mountType
	)
	{
		if (isDestroyOnMountHit)
		{
			if (isBallPop)
			{
				player.BallPopVfx(transform.position);
			}
			if (isBloody)
			{
				player.BloodVfx(transform.position);
			}
			if (isLittleBloody)
			{
				player.LittleBloodVfx(transform.position);
			}
			if (isClownBloody)
			{
				player.ClownBloodVfx(transform.position);
			}
			
			if (mountType == ErController.MountType.kHeavy)
			{
				// This stays set until the part is reused, so later hits also count toward bull
				// stats.
				mIsBull = true;	
			}
			
			gameObject.SendMessage("MountHit", mountType, SendMessageOptions.DontRequireReceiver);
			mForce = mountForce;	
			
			if (tag == "insect")
			{				
				if (null != User.sInstance)
				{
					User.sInstance.GetGameStats().IncrementInsects();
				}
			}
			
			// A matching block flag dismounts the player. For example, a heavy mount passes a
			// default obstacle because blocksHeavyMount starts false.
			if ( ( (mountType == ErController.MountType.kHeavy) && blocksHeavyMount) ||
				 ( (mountType == ErController.MountType.kLight && blocksLightMount) ) ||
				 ( (mountType == ErController.MountType.kAiriel && blocksArielMount) ) )				
			{
				player.SetMount(false, mountType, 0.0f, true);
			}
			
			OnHit(isBreakOnMountHit, hitPos);
		}	
	}
	
	void
	OnHit(
		bool isBreak,
		Vector3 hitPos
	)
	{
		if (sfx)
		{
			So.und.playSound(sfx);
		}
		
		if (null != User.sInstance)
		{
			if (mIsBull)
			{
				User.sInstance.GetGameStats().IncrementBullDestroyed();
			}
			
			if (tag != "Untagged")
			{	
				if (tag == "barrel")
				{
					User.sInstance.GetGameStats().IncrementBarrels();
				}
				else if (tag == "jug")
				{
					if (mIsBull)
					{
						User.sInstance.GetGameStats().IncrementBullJugs();
					}
				}
			}
		}
		
		// With no force, the object is hidden, or, when dontDestroy is set, it is left active and
		// told about the hit.
		if (mForce == 0.0f)
		{
			if (!dontDestroy)
			{
				gameObject.SetActive(false);	
			}
			else
			{
				gameObject.SendMessage("Hit", SendMessageOptions.DontRequireReceiver);
			}
		}
		else if (isBreak)
		{
			// A breaking hit only hides the object when brokenParts has entries; with none,
			// nothing further happens.
			if (brokenParts != null && brokenParts.Length > 0)
			{
				gameObject.SetActive(false);	
			}
		}
		else
		{
			if (forceBrokenLayer)
			{
				gameObject.layer = mBrokenLayer;
				foreach(Transform child in gameObject.transform)
				{
					child.gameObject.layer = mBrokenLayer;
				}
			}
			
			rigidbody.isKinematic = false;
			if (Vector3.zero != overrideForceDir)
			{
				rigidbody.AddForce(overrideForceDir * mForce);			
			}
			else
			{
				// The push goes outward from the centre line, with a random side at exactly x = 0.
				// At x = -3 and force 1000, the force is (-1000, 1000, 2000), plus a random torque
				// of the same size.
				if (transform.position.x == 0.0f)
				{
					if (Random.value > 0.5f)
					{
						mWorkVec.x = 1.0f;
					}
					else
					{
						mWorkVec.x = -1.0f;
					}
				}
				else if (transform.position.x > 0.0f)
				{
					mWorkVec.x = 1.0f;
				}
				else
				{
					mWorkVec.x = -1.0f;
				}
				
				rigidbody.AddForce(mWorkVec * mForce);			
				rigidbody.AddTorque(Random.onUnitSphere * mForce);			
			}
						
		}
	}
}
