/*
 * Takes one blurred snapshot from a camera into a screen-sized render texture and shows it on this
 * object's renderer as a static background. The game camera is used when an object named Igor
 * exists, otherwise the UI camera; OnDestroy re-enables the camera, clears its target and frees
 * the texture.
 */
using UnityEngine;

public class UiGameBackground : MonoBehaviour {
	
	private RenderTexture 	mTargetTexture;
	private Camera 			mCamera;
	
	// Use this for initialization
	void Start () {
		mTargetTexture = new RenderTexture(Screen.width, Screen.height, 0);
		bool isCameraGame = false;
		
		if (GameObject.Find("Igor"))
		{
			mCamera = Camera.main;
			isCameraGame = true;
		}
		else 
		{
			mCamera = GameObject.FindGameObjectWithTag("3DUICamera").GetComponent<Camera>();
		}
		
		if (mCamera == null) 
		{
			mCamera = GameObject.FindGameObjectWithTag("3DUICamera").GetComponent<Camera>();
			isCameraGame = false;
		}
		
		// Hidden during the render so the snapshot does not include this background itself.
		renderer.enabled = false;
		
		mCamera.targetTexture = mTargetTexture;
		BlurEffect blur = mCamera.GetComponent<BlurEffect>();
		blur.enabled = true;
		mCamera.Render();
		blur.enabled = false;
		
		if (isCameraGame || transform.parent.name.Contains("uiStats") == false)
		{
			mCamera.enabled = false;
		}
		else
		{
			mCamera.targetTexture = null;
		}
		
		renderer.enabled = true;
		renderer.material.mainTexture = mTargetTexture;
	}
	
	void OnDestroy() {
		if (mCamera) {
			mCamera.enabled = true;
			mCamera.targetTexture = null;
			mCamera = null;
		}
		
		if (mTargetTexture) {
			mTargetTexture.Release();
			Destroy(mTargetTexture);
			mTargetTexture = null;
		}
	}
}
