using UnityEngine;

public class ErJumper : MonoBehaviour
{
	public Animation animationNode;
	public AnimationClip jumpStartAnim;
	public	AnimationClip fallLoopAnim;
	public AnimationClip idleAnim;
    
    public float jumpInterval = 2.0f;
    public float jumpForce = 10.0f;
	// Update is called once per frame
	void
	Update ()
	{
		if (animationNode.IsPlaying(jumpStartAnim.name))
        {
            if (rigidbody.velocity.y <= 0.0f)
            {
                animationNode.Play(fallLoopAnim.name);
            }
        }
        else  if (animationNode.IsPlaying(fallLoopAnim.name))
        {
            // Exactly zero vertical speed is taken as landed, which can also happen for an instant
            // at the top of the arc.
            if (rigidbody.velocity.y == 0.0f)
            {
                animationNode.Play(idleAnim.name);
            }
        }
	}
    
    void
    Jump()
    {
        rigidbody.AddForce(Vector3.up * jumpForce);
        animationNode.Play(jumpStartAnim.name);
    }
    
    void
    OnDestroy()
    {
        CancelInvoke("Jump");
		
		ErController.onCrashE	-= OnCrash;
    }
    
    void
	OnCreate(float inTime)
	{
		// Subscribed here rather than in OnEnable because pooled objects get OnCreate on reuse;
		// OnCrash and OnDestroy unsubscribe, and a reuse drops what a hidden part still holds.
		ErController.onCrashE	-= OnCrash;
		ErController.onCrashE	+= OnCrash;
		
        rigidbody.isKinematic = false;
        animationNode.Play(idleAnim.name);		
        CancelInvoke("Jump");
        InvokeRepeating("Jump", jumpInterval, jumpInterval);
	}
    
    void OnCrash()
    {
		ErController.onCrashE	-= OnCrash;
		CancelInvoke("Jump");
		
        animationNode.Play(idleAnim.name);
        // A random start time keeps jumpers from idling in step after a crash.
        animationNode[idleAnim.name].time = Random.Range(0.0f, animationNode[idleAnim.name].length);
    }
}
