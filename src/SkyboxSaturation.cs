/*
 * Fades the `_Saturation` value of its renderer's material toward a target. It registers itself
 * with ErChunkManager on Start. After SetSaturation, Update eases the current value toward the
 * target once the optional delay has passed.
 */
using UnityEngine;

public class SkyboxSaturation : MonoBehaviour
{
    private float           mSaturationDest;
    private float           mSaturation = 1.0f;
    private bool            mIsChanging;
    
    public float            fadeSpeed   = 5.0f;
    public float            delay       = 4.0f;
    
    void Start()
    {
		ErChunkManager.sInstance.SetSkyBoxSaturation(this);     
    }
    
    public void SetSaturation(float inVal)
    {
        // The target is stored at once, but the easing only starts when Saturate fires after delay
        // seconds.
        if(delay != 0.0f) {
            Invoke("Saturate", delay);
        }
        else {
            mIsChanging = true;
        }

        mSaturationDest = inVal;
    }
    
    private void Saturate()
    {
        mIsChanging = true;
    }
    
    void Update()
    {
        if(mIsChanging)
        {
            // Each frame closes a fraction deltaTime*fadeSpeed of the remaining gap, for example
            // about 8% at 60 fps with speed 5. Lerp clamps that fraction to 1.
            mSaturation = Mathf.Lerp(mSaturation, mSaturationDest, Time.deltaTime * fadeSpeed);
            
            if(mSaturation == mSaturationDest)
            {
                mIsChanging = false;
            }
            
            renderer.material.SetFloat("_Saturation", mSaturation);
        }
    }
}
