/*
 * Delivers an explosion to ErDestructable objects and plays its sound and particles. Shoot hits
 * just the collider it is given. Explode gathers masked colliders within Radius and also casts a
 * ray upward from each one to reach objects stacked above. Effects play only if a destructible was
 * found, unless Radius is zero or less, in which case they always play. When life is positive,
 * OnDestroy is scheduled to stop the particles and detach the object from its parent.
 */
using UnityEngine;

[AddComponentMenu("EndlessRunner/ErExplosion")]
public class ErExplosion : MonoBehaviour  
{
	public LayerMask mask;
	public AudioClip sound;
	public float life;
	
	private RaycastHit mRayHit = new RaycastHit();
	private ParticleSystem mParticleSystem	= null;

	public float Radius = 10.0f;
	public float Force = 100.0f;
	
	void Awake()
	{
		mParticleSystem = GetComponent<ParticleSystem>();	
		
		if (mParticleSystem != null)
		{
			mParticleSystem.Stop();
		}
	}
	
	public void
	Shoot (
		Collider col
	)
	{	
		ErDestructable dest = col.gameObject.GetComponent<ErDestructable>();
	
		if (dest != null)
		{
			dest.OnExplode(transform.position, Force, Radius);		
		}
		
		if (sound)
		{
			So.und.playSound(sound);	
		}

		if (mParticleSystem != null)
		{
			mParticleSystem.Play(true);	
		}
		
		if (life > 0.0f)
		{
			// Scheduling OnDestroy by name reuses the same cleanup that Unity runs on destruction.
			// Its CancelInvoke drops any pending call.
			Invoke("OnDestroy", life);
		}
	}
	
	public void
	Explode()
	{
		if (Radius > 0.0f)
		{
			Collider[] col;
			var peoplefound = false;
			
			col = Physics.OverlapSphere(transform.position, Radius, mask);
					
			foreach(Collider hit in col)
			{
				if (!hit)
				{
					continue;
				}
						
				ErDestructable dest = hit.gameObject.GetComponent<ErDestructable>();
	
				if (dest != null)
				{
					peoplefound = true;
					dest.OnExplode(transform.position, Force, Radius);		
				}
				
				
				// The 20-unit upward ray lets a blast on one object also reach a destructible
				// resting on top of it.
				if (Physics.Raycast(hit.transform.position, Vector3.up, out mRayHit, 20.0f, mask))
				{							
					dest = mRayHit.collider.gameObject.GetComponent<ErDestructable>();
		
					if (dest != null)
				    {
						peoplefound = true;
						dest.OnExplode(transform.position, Force, Radius);		
					}	
				}			
			}
	
			if (peoplefound)
			{			
				if (sound)
				{
					So.und.playSound(sound);	
				}
	
				if (mParticleSystem != null)
				{
					mParticleSystem.Play(true);	
				}
			}
		}
		else
		{
			if (sound)
			{
				So.und.playSound(sound);	
			}

			if (mParticleSystem != null)
			{
				mParticleSystem.Play(true);	
			}
		}
		
		if (life > 0.0f)
		{
			Invoke("OnDestroy", life);
		}
	}
	
	public ParticleSystem
	GetPtxSystem()
	{
		return mParticleSystem;	
	}
	
	void
	OnDestroy()
	{
		CancelInvoke("OnDestroy");
		if (mParticleSystem != null)
		{
			if (mParticleSystem.IsAlive())
			{		 		
				mParticleSystem.Stop(true);	
				mParticleSystem.Clear();
			}
		}

		// Detaching here undoes any parenting done by the thrower, such as ErGrenade placing the
		// explosion under a chunk holder.
		transform.parent = null;
	}
}
