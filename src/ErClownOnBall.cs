/*
 * Ties an object to the surface found beneath it and drops it when that support is gone. After
 * OnCreate it waits 0.33 s, then casts a ray down; a hit becomes standOn and a miss calls Fall. If
 * isDestoyBall is set, Exploded passes an explosion to standOn's ErDestructable.
 */
using UnityEngine;

public class ErClownOnBall : MonoBehaviour
{
	public float fallSpeed		= 150;
	public LayerMask layerMask;

	public AnimationClip idle;

    public Animation animation;


    private GameObject standOn;

	public bool isDestoyBall	= true;
	public bool isStop			= true;

	void Exploded()
	{
		if(standOn && isDestoyBall)
		{
			ErDestructable destructable	= standOn.GetComponent<ErDestructable>();
			if(destructable != null)
            {
				destructable.OnExplode(transform.position,0,0);
			}
        }		
	}
	
	void OnDestroy()
	{
		CancelInvoke("FindStand");
		standOn	= null;
	}
	
	void OnCreate(float inTime)
	{
        // Kinematic is cleared before the velocities are zeroed and set again afterward, so the
        // body stays still and out of physics until Fall.
        if (rigidbody)
        {
            rigidbody.isKinematic = false;
            rigidbody.velocity = Vector3.zero;
            rigidbody.angularVelocity = Vector3.zero;
            rigidbody.isKinematic = true;   
        }
        
        animation.Play();
		
		standOn	= null;
		Invoke("FindStand", 0.33f);
	}
	
	void FindStand()
	{
        
		RaycastHit hit;
		// The ray starts 1 unit above the object, so it can find a surface level with the object
		// and reaches 14 units below it.
		if (Physics.Raycast (transform.position + Vector3.up, Vector3.down, out hit, 15, layerMask.value))
		{
			standOn	= hit.collider.gameObject;
		}
		else
		{
			Fall();
		}
	}
	
	void Fall()
	{
        if (rigidbody)
        {
            rigidbody.isKinematic   = false;
            rigidbody.velocity      = Vector3.down * fallSpeed;
        }
        if (idle)
        {
            animation.Play(idle.name);
        }

		if(isStop)
        {
			ErMover mover	= GetComponent<ErMover>();
            if (mover)
            {
				mover.SetSpeed(0);
            }
		}
		
		standOn	= null;
	}
	
	void Update()
	{
		// A deactivated support triggers Fall, and Fall clears standOn, so this fires only once.
		if(standOn && !standOn.activeSelf)
		{
			Fall();
		}
	}
}
