/*
 * Scrolls this transform vertically between bottom and top as the pointer is dragged, and keeps it
 * moving with decaying momentum after release. It also sets the shared sDidScroll flag, which
 * button scripts check so that a press ending a drag isn't treated as a click.
 */
using UnityEngine;

public class UiTouchScroll : MonoBehaviour
{
	public static bool sDidScroll = false;
	
	public float top, bottom;
	public float scaleFactor = 0.001f;
	public float dampening = 0.00001f;
	
	private Vector3 mPos;
	private float mMouseY, mDeltaY, mSY;
	private bool mIsReady = false;
	
	private void Start() 
	{
		mPos = transform.position;
		mPos.y = bottom;
		transform.position = mPos;
	}
	
	private void Update()
	{
		mPos = transform.position;
		
		if (Input.GetMouseButtonDown(0)) 
		{
			sDidScroll = false;
			mIsReady = true;
			mDeltaY = 0;
			mSY = Input.mousePosition.y;
			mMouseY = Input.mousePosition.y;
		} 
		
		else if (mIsReady) 
		{
			if (Input.GetMouseButton(0)) 
			{
				// A press counts as a scroll once the pointer moves more than 10 pixels from where
				// it went down.
				if (Mathf.Abs(Input.mousePosition.y - mSY) > 10) sDidScroll = true;
				mDeltaY = (Input.mousePosition.y - mMouseY) * scaleFactor;
				mMouseY = Input.mousePosition.y;
			} 
			
			else if (Input.GetMouseButtonUp(0)) 
			{
				mMouseY = Input.mousePosition.y;
			} 
			
			else if (mDeltaY > 0) 
			{
				// The last drag delta becomes momentum after release. It shrinks by dampening per
				// second toward zero and is clamped so it never changes sign.
				mDeltaY -= Time.deltaTime * dampening;
				if (mDeltaY < 0) mDeltaY = 0;
			} 
			
			else if (mDeltaY < 0) 
			{
				mDeltaY += Time.deltaTime * dampening;
				if (mDeltaY > 0) mDeltaY = 0;
			}

			if (mDeltaY != 0) 
			{
				mPos.y += mDeltaY;
				if (mPos.y > top) {
					// Passing a bound clamps the position and sets a small opposite velocity, so
					// the content bounces back from the edge and then slows down.
					mDeltaY = -0.007f;
					mPos.y = top;
				}
				if (mPos.y < bottom) {
					mPos.y = bottom;
					mDeltaY = 0.007f;
				}
				transform.position = mPos;
			}
		}
	}
}
