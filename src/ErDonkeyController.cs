/*
 * Plays a mount's animations in response to the movement messages it receives (jump, land, roll,
 * strafe) and freezes them while ErController reports a pause. It subscribes in OnEnable and
 * unsubscribes in OnDisable. Activated returns the mount to the position recorded in Awake and
 * restarts the run loop.
 */
using UnityEngine;

[AddComponentMenu("EndlessRunner/ErDonkeyController")]
public class ErDonkeyController : MonoBehaviour 
{	
	public AudioClip sfxMount;
	public AudioClip sfxCrash;
	
	public string duckToRun = "Donkey_DuckToRun";
	public string duckIdle = "Donkey_DuckIdle";
	public string runToDuck = "Donkey_RunToDuck";
	
	private Vector3 mOrigPos;
		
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
		// Disabling the Animation component holds the current pose until the game resumes.
		animation.enabled		= !isPause;
	}
	
	void 
	Awake () 
	{
		mOrigPos	= transform.position;
	}
	
	void Jump () 
	{
        animation.Play("Donkey_Jump");
	}
	
	void Land()
	{
        animation.CrossFade("Donkey_Running",0.1f);
	}
	
	void StartRoll()
	{		
		animation.CrossFade(runToDuck,0.1f);
		// Queuing makes the duck idle loop follow once the transition clip ends. The other moves
		// queue the running loop in the same way.
		animation.CrossFadeQueued(duckIdle,0.1f);
	}
	
	void StopRoll()
	{
		animation.CrossFade(duckToRun,0.1f);
		animation.CrossFadeQueued("Donkey_Running",0.1f);
	}
	
	void StrafeLeft()
	{
		animation.CrossFade("Donkey_strafe_left",0.1f);
		animation.CrossFadeQueued("Donkey_Running",0.1f);
	}
	
	void StrafeRight()
	{
		animation.CrossFade("Donkey_strafe_right",0.1f);
		animation.CrossFadeQueued("Donkey_Running",0.1f);
	}		
	
	void Activated()
	{
		So.und.playSound(sfxMount);
		// The position is restored before playing so each activation starts from the same spot.
		transform.position = mOrigPos;
		animation.enabled	= true;
		animation.Play("Donkey_Running");
	}
	
	void Deactivate()
	{
		So.und.playSound(sfxCrash);
	}
}
