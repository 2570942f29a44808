/*
 * Shifts the object once at Start by an offset chosen from the screen's width-to-height ratio. The
 * first matching ratio wins, and its offset is added to the current position. If no ratio matches,
 * the object stays where it is.
 */
using UnityEngine;

public class UIResolutionPositionOffset : MonoBehaviour
{
    public Vector3 offset640x960;
    public Vector3 offset768x1024;
    public Vector3 offset691x1229;
    public Vector3 offset75x128;
    public Vector3 offset40x71;
    public Vector3 offset9x16;
    public Vector3 offset10x16;
    public Vector3 offset3x5;
    public Vector3 offset3x4;
    public Vector3 offset2x3;
    /// <summary>
    /// This static is separate from IosCameraSelector's field of the same name and is recomputed by
    /// every instance's Start.
    /// </summary>
    public static  float    sAspectRatio = 2f/3f;

    void Start()
    {
        Vector3 pos = transform.position;

        sAspectRatio = (float)Screen.width / (float)Screen.height;
        
        // For example, 768x1024 gives 0.75, which skips the first three tests and adds offset3x4.
        if(Mathf.Approximately(sAspectRatio, 9f/16f))
        {
            pos += offset9x16;
            transform.position = pos;
        }
        else if(Mathf.Approximately(sAspectRatio, 3f/5f))
        {
            pos += offset3x5;
            transform.position = pos;
        }
        else if(Mathf.Approximately(sAspectRatio, 2f/3f))
        {
            pos += offset2x3;
            transform.position = pos;
        }
        else if(Mathf.Approximately(sAspectRatio, 3f/4f))
        {
            pos += offset3x4;
            transform.position = pos;
        }
        else if(Mathf.Approximately(sAspectRatio, 5f/8f))
        {
            // 5:8 is the same ratio as 10:16, so it uses offset10x16.
            pos += offset10x16;
            transform.position = pos;
        }
        else if(Mathf.Approximately(sAspectRatio, 40f/71f))
        {
            pos += offset40x71;
            transform.position = pos;
        }
        else if(Mathf.Approximately(sAspectRatio, 75f/128f))
        {
            // The offset is applied once, so a change of screen size after Start does not move the
            // object again.
            pos += offset75x128;
            transform.position = pos;
        }
    }
}
