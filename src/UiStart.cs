/*
 * Plays the title intro as one coroutine: hidden elements drop in every 0.19 seconds, logo parts
 * pop every 0.24 seconds, the play button grows after a further second and then pulses, and
 * soldiers start running 0.1 seconds apart.
 */
using UnityEngine;
using System.Collections;

public class UiStart : MonoBehaviour
{
	public GameObject[]		ui;
	public GameObject[]		uiMesh;
	public GameObject[]		uiLogo;
	public GameObject[]		uiLogoMesh;
	public GameObject		uiPlay;
	public GameObject		uiPlayMesh;
	public AnimationClip	animUiDrop;
	public AnimationClip	animUiGrow;
	public AnimationClip	animUiPulse;
	public AnimationClip	animSoldierRun;
	public GameObject[]		soldiers;
	public AudioClip[]		sfxPop;

	// Use this for initialization
	void Start ()
	{
		StartCoroutine("UiAppear");
	}

	IEnumerator UiAppear()
	{
		uiPlayMesh.renderer.enabled = false;
		
		// ui.Length is used to index uiMesh, so uiMesh must be at least as long.
		for (int i = 0; i < ui.Length; i++)
		{
			uiMesh[i].renderer.enabled = false;
		}
		
		for (int i = 0; i < uiLogoMesh.Length; i++)
		{
			uiLogoMesh[i].renderer.enabled = false;
		}
		
		for (int i = 0; i < ui.Length; i++)
		{
			yield return new WaitForSeconds(0.19f);
			ui[i].animation.Play(animUiDrop.name);
			uiMesh[i].renderer.enabled = true;
		}
		
		for (int i = 0; i < uiLogo.Length; i++)
		{
			// Pitch rises by one per pop: starting at 1 with three logo parts it plays at 2, 3, 4
			// and the play button at 5.
			audio.pitch = audio.pitch + 1;
			yield return new WaitForSeconds(0.24f);
			audio.PlayOneShot(sfxPop[i]);
			uiLogo[i].animation.Play(animUiGrow.name);
			uiLogoMesh[i].renderer.enabled = true;
		}
		
		yield return new WaitForSeconds(1f);
		uiPlay.animation.Play(animUiGrow.name);
		audio.pitch = audio.pitch + 1;
		audio.PlayOneShot(sfxPop[0]);
		uiPlayMesh.renderer.enabled = true;

		yield return new WaitForSeconds(animUiGrow.length - 0.3f);
		uiPlay.animation.CrossFade(animUiPulse.name, 0.3f);
		
		for (int i = 0; i < soldiers.Length; i++)
		{
			yield return new WaitForSeconds(0.1f);
			soldiers[i].animation.Play(animSoldierRun.name);
		}
	}

}
