using UnityEngine;



/*
 * Track run,
 * to be put into bags
 */
[AddComponentMenu("EndlessRunner/ErChunk")]
public class ErChunk : MonoBehaviour
{
    /// <summary>
    /// Bit flags, so lanes can be combined.
    /// </summary>
    public enum LaneAccess
    {
        kLeft     = 0x001,
        kRight    = 0x002,
        kCenter   = 0x004,
    }

    [HideInInspector]
    public ErChunk.LaneAccess            	endBlockedLanes;                	// lanes not to create on
    [HideInInspector]
    public ErChunk.LaneAccess            	blockedLanes;                	// lanes not to create on

}
