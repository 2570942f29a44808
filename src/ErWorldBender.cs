/*
 * Bends the world sideways and vertically according to depth in front of the camera, and publishes
 * the bend values as global shader floats. GetPositionWithBend applies the same values to a single
 * point. Start and OnEnable publish the values, and Start schedules NewBend. NewBend picks a
 * target, Update eases horizBend toward it and then schedules the next NewBend, and a crash stops
 * this cycle.
 */
using UnityEngine;
using System;

[AddComponentMenu("EndlessRunner/ErWorldBender")]
public class ErWorldBender : MonoBehaviour
{
    public float vertBendHeight = 3.0f;
    public float vertBendPhaseShift = 55.0f;
    public float vertBendInvLength;
    public float bendSpeed = 0.0001f;

    public float bendMin = 0.001f;
    public float bendMax = 0.0005f;
    public float bendChangeFrequencyMin = 2.0f;
    public float bendChangeFrequencyMax = 5.0f;

    public float horizBend;      // amount to bend the world
        
    private float mTargetHorizBend;
    private bool mIsTarget;

    public static ErWorldBender sInstance;
    private Vector3 mPos = new Vector3();
        
    /// <summary>
    /// The point is converted to camera space, where z = -mPos.z is the depth ahead. x shifts by
    /// z²·horizBend and y by (vertBendHeight − (z − vertBendPhaseShift)²)·vertBendInvLength, e.g. a
    /// depth of 10 with horizBend 0.0005 moves x by 0.05. Without a main camera the point is
    /// returned unchanged.
    /// </summary>
    public Vector3 GetPositionWithBend(Vector3 pos)
    {
        if(Camera.main)
        {
            mPos = Camera.main.worldToCameraMatrix.MultiplyPoint( pos );
                
            float z = -mPos.z;

            mPos.x += z * z * horizBend;
            mPos.y += (vertBendHeight - (z - vertBendPhaseShift) * (z - vertBendPhaseShift)) * vertBendInvLength;

            return Camera.main.cameraToWorldMatrix.MultiplyPoint( mPos );
        }

        return pos;
    }
                
    void OnEnable()
    {
        Shader.SetGlobalFloat( "_VertBendHeight", vertBendHeight );
        Shader.SetGlobalFloat( "_VertBendInvLength", vertBendInvLength );
        Shader.SetGlobalFloat( "_VertBendPhaseShift", vertBendPhaseShift );
        Shader.SetGlobalFloat( "_HorizBend", horizBend );

        ErController.onCrashE += new ErController.CrashHandler( OnCrash );
    }

    void OnDisable()
    {
        // Zeroing the globals leaves shaders drawing an unbent world while this component is
        // disabled.
        Shader.SetGlobalFloat( "_VertBendHeight", 0.0f);
        Shader.SetGlobalFloat( "_VertBendInvLength", 0.0f);
        Shader.SetGlobalFloat( "_VertBendPhaseShift", 0.0f);
        Shader.SetGlobalFloat( "_HorizBend", 0.0f );

        ErController.onCrashE -= new ErController.CrashHandler( OnCrash );
    }
        
    void  Start()
    {
        sInstance = this;

        Shader.SetGlobalFloat( "_VertBendHeight", vertBendHeight );
        Shader.SetGlobalFloat( "_VertBendInvLength", vertBendInvLength );
        Shader.SetGlobalFloat( "_VertBendPhaseShift", vertBendPhaseShift );
        Shader.SetGlobalFloat( "_HorizBend", horizBend );

        Invoke( "NewBend", 4.0f );
    }

    void OnCrash()
    {
        // Stops the pending bend and any easing, leaving horizBend at its current value.
        CancelInvoke( "NewBend" );
        mIsTarget = false;
    }
            
    void  Update()
    {
        if( mIsTarget )
        {
            if( mTargetHorizBend > horizBend )
            {
                // The step per frame is deltaTime·sTimeScale·bendSpeed, e.g. 0.02·1·0.0001 =
                // 0.000002, so reaching 0.0005 from 0 takes 250 frames.
                horizBend += Time.deltaTime * ErController.sTimeScale * bendSpeed;
                if( horizBend >= mTargetHorizBend )
                {
                    horizBend = mTargetHorizBend;
                    mIsTarget = false;
                    Invoke( "NewBend", UnityEngine.Random.Range( bendChangeFrequencyMin, bendChangeFrequencyMax) );
                }
            }
            else
            {
                // A target equal to horizBend also lands here; it is clamped at once and schedules
                // the next bend.
                horizBend -= Time.deltaTime * ErController.sTimeScale * bendSpeed;
                if( horizBend <= mTargetHorizBend )
                {
                    horizBend = mTargetHorizBend;
                    mIsTarget = false;
                    Invoke( "NewBend", UnityEngine.Random.Range( bendChangeFrequencyMin, bendChangeFrequencyMax) );
                }

            }
            Shader.SetGlobalFloat( "_HorizBend", horizBend );
        }
            
    }
        
    void NewBend()
    {
        float r;

        // From a straight world there is roughly a third chance each of a positive bend, a
        // negative bend or staying at zero. From a bent world, half the time the target returns to
        // zero; otherwise the same target is kept.
        if( mTargetHorizBend == 0.0f )
        {
            r = UnityEngine.Random.value;
            if( r < 0.33f )
            {
                mTargetHorizBend = UnityEngine.Random.Range( bendMin, bendMax );
            }
            else if( r < 0.66f )
            {
                mTargetHorizBend = -UnityEngine.Random.Range( bendMin, bendMax );
            }
            else
            {
                mTargetHorizBend = 0.0f;
            }
        }
        else
        {
            r = UnityEngine.Random.value;
            if( r < 0.5f )
            {
                mTargetHorizBend = 0.0f;
            }
        }

        mIsTarget = true;
    }
}
