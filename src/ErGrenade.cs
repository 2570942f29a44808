/*
 * Throws a grenade forward from the player and fires an explosion at the obstacle it is aimed at.
 * Throw sets the velocity along a forward direction pitched by angle, with speed equal to the
 * player's run speed plus throwSpeed. It then casts a forward ray up to maxDistance to pick the
 * target collider. FixedUpdate shows the grenade once it passes z = 3. When the grenade reaches
 * the target's near face, FixedUpdate clamps it there, snaps the explosion to a lane, bends that
 * position through ErWorldBender and sends it Shoot. Update stops the throw at maxDistance or
 * below y = -50, and pausing stops only Update's checks and spin.
 */
using UnityEngine;

[AddComponentMenu("EndlessRunner/ErGrenade")]
public class ErGrenade : MonoBehaviour 
{
	public GameObject explosion;
	public Vector3 positionOffset;
	public AudioClip throwSound;
	
	public float throwSpeed = 20.0f;
	public float maxDistance = 0.0f;
	public float rotateSpeed = 3.0f;
	public float angle = -10.0f;

	private bool mIsPaused;
	
	private ErWorldBender mWorldBend;
	
	private Vector3 mPos;
	private Vector3 mStartPos;
	
	public LayerMask layerMask;
	
	private Collider mCol;
	
	private GameObject player;
	
	private ErController playerController;
	
	void
	Awake () 
	{	
		// The prefab reference is replaced by one instance that every throw reuses.
		explosion = Instantiate(explosion) as GameObject;
		
		rigidbody.isKinematic = true;
		collider.enabled = false;
		renderer.enabled = false;
		
		mWorldBend = FindObjectOfType(typeof(ErWorldBender)) as ErWorldBender;       		
      		
		player = GameObject.Find("Igor");
		
		playerController =	player.GetComponent<ErController>();
	}
	
	void
	FixedUpdate ()
	{
		// A kinematic body marks the grenade as idle; each stop path sets it so this block does no
		// more work.
		if (!rigidbody.isKinematic)
		{
			if (!renderer.enabled)
			{
				if (transform.position.z >= 3.0f)
				{			
					renderer.enabled = true;	
				}
			}
				
			if (mCol != null)
			{
				// The contact Z is the target's centre minus both half depths: a target at z = 40
				// with half depth 1 and a grenade with half depth 0.5 stops at 38.5.
				if (transform.position.z >= (mCol.transform.position.z - mCol.bounds.extents.z - collider.bounds.extents.z))
				{
					Vector3 pos = transform.position;
					
					pos.z = (mCol.transform.position.z - mCol.bounds.extents.z - collider.bounds.extents.z);					
					transform.position	= pos;
					
					explosion.transform.parent = ErChunkManager.sInstance.GetFarChunkHolder().transform;
					
					mPos = transform.position;
					
			        // The explosion snaps to the nearest lane: 5.5 and above goes to 11, -5.5 to
			        // under 5.5 goes to 0, and anything below -5.5 goes to -11.
			        mPos.x = (mPos.x >= 5.5f) ? 11 : ((mPos.x >= -5.5f) ? 0 : -11);
					
					explosion.transform.position = mWorldBend.GetPositionWithBend(mPos);

					explosion.SendMessage("Shoot", mCol);
					
					rigidbody.isKinematic 	= true;
					renderer.enabled		= false;
				}
			}				
		}
	}
	
	void OnEnable () 
	{
		ErController.onPauseE	+= OnPause;
	}
	
	void OnDisable () 
	{
		ErController.onPauseE	-= OnPause;
	}
		
	void OnPause(bool isPause)
	{
		mIsPaused	= isPause;
	}
	
	public void
	Cancel()
	{
		rigidbody.isKinematic = true;
		renderer.enabled = false;
	}
	
	public void
	Throw ()
	{
		mCol = null;
		
		rigidbody.isKinematic = false;
		transform.position = player.transform.position + positionOffset;

		renderer.enabled = false;
			
		if (throwSound)
		{
			So.und.playSound(throwSound);
		}
		
		float grenadeSpeed =	 playerController.GetRunSpeed() + throwSpeed;
		
		Vector3 worldZ;
		worldZ = Vector3.zero;
		worldZ.z = 1.0f;
		
		// A negative angle about the right axis pitches the forward vector upward. At -10 degrees
		// and a speed of 40, the velocity is about (0, 6.9, 39.4).
		Quaternion q = Quaternion.AngleAxis(angle, Vector3.right);
		
		worldZ = q * worldZ;
		
		rigidbody.velocity = worldZ;
		
		rigidbody.velocity *= grenadeSpeed;
		
		mStartPos = transform.position;
		
		
		RaycastHit hit;
		// Without a hit, mCol stays null and FixedUpdate never triggers the explosion for this
		// throw.
		if (Physics.Raycast(transform.position, Vector3.forward, out hit, maxDistance, layerMask.value))
		{
			mCol = hit.collider;		
		}
	}
	
	// Update is called once per frame
	void 
	Update () 
	{
		if (!mIsPaused)
		{
			// A maxDistance of zero or less turns this range limit off.
			if (maxDistance > 0.0f && 
				Vector3.Distance(transform.position, mStartPos) >= maxDistance)
			{
				rigidbody.isKinematic = true;
				renderer.enabled = false;
				return;
			}
			if (rigidbody && !rigidbody.isKinematic)
			{
				if (rotateSpeed != 0.0f)
				{
					// Unlike the crystal spin, this rotation is in degrees per second, because it
					// is scaled by frame time.
					transform.Rotate(Vector3.up, rotateSpeed * Time.deltaTime);
				}
			}
		
			if (transform.position.y <= -50.0f)
			{
				rigidbody.isKinematic = true;				
				renderer.enabled = false;			
			}				
		}
	}
}
