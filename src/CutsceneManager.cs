/*
 * Plays the opening scene, then hands control to the chosen player character. Awake spawns the
 * character; Start either runs the CutsceneStart and PlaySoldierAnim coroutines or, when
 * cutsceneActive is false, enables the follow camera and world bender at once and sends "Go".
 * CutsceneStart drives a fixed timeline and toggles igorMove, which makes Update slide the player,
 * the captain and the soldiers. The manager destroys itself when the timeline ends, which also
 * stops its coroutines and Update.
 */
using UnityEngine;
using System.Collections;

public class CutsceneManager : MonoBehaviour {

	public ErWorldBender erWorldBender;
	public ErFollowCamera erFollowCamera;
	
	public GameObject[] characters;
	
	public GameObject[] soldiers;
	/// <summary>
	/// Speed per second for the soldier at the same index; it must be at least as long as soldiers.
	/// </summary>
	public float[] soldiersSpeed;
	public GameObject camMain;
	
	public GameObject doorRig;
	public Transform igorStart;
	public Transform igorGoal;
	public GameObject gruntA;
	public Transform gruntAStart;
	public Transform gruntAGoal;
	
	public AnimationClip animDoorOpen;
	public AnimationClip animCamStart;
	public AnimationClip animIgorRun;
	public AnimationClip animSoldierRun;
	public AnimationClip animSoldierWalk;
	public AnimationClip animGruntARun;
	
	public AudioClip sfxBreakDoor;
	public AudioClip sfxHitDoor;
	public AudioClip sfxCreakDoor;
	public AudioClip sfxSoliers;
	
	public bool cutsceneActive = true;
	
	// state
	bool igorMove = false;
	
	public GameObject mPlayer;

	float moveTimeSeconds = 0.0f;


	// Use this for initialization
	void Awake ()
	{
		// Uses prefab 0 when no User exists, otherwise the stored character id as an index into
		// characters.
		mPlayer = Instantiate(characters[User.sInstance == null ? 0 : User.sInstance.GetCharacterId()]) as GameObject;
		mPlayer.name = "Igor";
	}

	
	// Use this for initialization
	void Start ()
	{
		if(!gruntA) {
			gruntA = GameObject.FindGameObjectWithTag("Captain");
		}
		
		if(!camMain) {
			camMain = GameObject.FindGameObjectWithTag("MainCamera");
		}
		
		if(cutsceneActive) {
			StartCoroutine ("CutsceneStart");
			StartCoroutine ("PlaySoldierAnim");
		} else {
			camMain.animation.enabled = false;
			erFollowCamera.enabled = true;
			erWorldBender.enabled = true;
			mPlayer.SendMessage ("Go");
		}
	}
	
	IEnumerator PlaySoldierAnim()
	{
		// Starts each soldier 0.1 s after the previous one, preferring the run clip and falling
		// back to walk when the soldier has no run clip.
		for(int i=0; i<soldiers.Length; ++i) {
			
			if(soldiers[i].animation[animSoldierRun.name] != null) {
				soldiers[i].animation.Play (animSoldierRun.name);
			} else if(soldiers[i].animation[animSoldierWalk.name] != null) {
				soldiers[i].animation.Play (animSoldierWalk.name);
			}
			
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	IEnumerator CutsceneStart()
	{
		// turn off bender update
		erWorldBender.enabled = false;
		
		StartCoroutine("CutsceneStartSounds");
		
		mPlayer.transform.position = igorStart.position;
        gruntA.transform.position = gruntAStart.position;
        doorRig.animation.Play(animDoorOpen.name);
        camMain.animation.Play(animCamStart.name);
        // Timeline from start: door and camera animations at 0 s, running and movement from 2 s to
        // 4 s, "Go" at 4 s, follow camera at 5 s, self-destruction at 7 s.
        yield return new WaitForSeconds (2.0f);
		
		mPlayer.GetComponent<ErAnimation>().Run ();
		gruntA.animation.Play (animGruntARun.name);
		igorMove = true;
        yield return new WaitForSeconds(2.0f);
		
		igorMove = false;
		mPlayer.SendMessage ("Go");
		yield return new WaitForSeconds(1.0f);
	
		erFollowCamera.enabled = true;
		yield return new WaitForSeconds(2.0f);
		
		Destroy(gameObject);
	}
	
	IEnumerator CutsceneStartSounds()
	{
		// Sound timeline: a quieter door hit at 1 s, then at 2 s full volume, world bending
		// resumes, a second hit and the soldiers, and 0.05 s later the break and creak.
		yield return new WaitForSeconds(1.0f);
        audio.volume = So.und.IsMute() ? 0.0f : 0.25f;
		audio.PlayOneShot(sfxHitDoor);
		yield return new WaitForSeconds(1.0f);

        audio.volume = So.und.IsMute() ? 0 : 1;
		erWorldBender.enabled = true; // start bending during sounds
		audio.PlayOneShot(sfxHitDoor);
		audio.PlayOneShot(sfxSoliers);
		
		yield return new WaitForSeconds(0.05f);
		audio.PlayOneShot(sfxBreakDoor);
		audio.PlayOneShot(sfxCreakDoor);
	}
	
	void Update()
	{
		if(igorMove) {
			moveTimeSeconds+=Time.deltaTime;
			// moveTimeSeconds/2 reaches 1 after two seconds, matching the 2 s wait in
			// CutsceneStart; Lerp clamps beyond that. The timer is never reset, so the slide runs
			// once.
			mPlayer.transform.position = Vector3.Lerp(igorStart.position, igorGoal.position, moveTimeSeconds/2.0f);
			gruntA.transform.position = Vector3.Lerp(gruntAStart.position, gruntAGoal.position, moveTimeSeconds/2.0f);
			
			for(int i=0; i<soldiers.Length; ++i) {
				// Moves along each soldier's own forward axis, independent of frame rate.
				soldiers[i].transform.Translate (Vector3.forward * Time.deltaTime * soldiersSpeed[i]);
			}
		}
	}
}
