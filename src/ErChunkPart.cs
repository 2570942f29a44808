/*
 * One placed piece of a chunk layout: its pool index, position, rotation and the index of a mirror
 * variant. CompareTo orders pieces by ascending z.
 */
using UnityEngine;

[System.Serializable]
public class ErChunkPart : System.IComparable
{
    public int idx;
    public Vector3 pos;
    public Quaternion rot;
    public int mirrorIdx;

    /// <summary>
    /// A null argument sorts first and any other type compares equal. A part at z 5 compared with
    /// one at z 12 returns -1.
    /// </summary>
    public int CompareTo(object obj)
    {
        if (obj == null)
        {
            return 1;
        }
        ErChunkPart part = obj as ErChunkPart;
        if (part != null)
        {
            if (part.pos.z > pos.z)
            {
                return -1;
            }
            else if (part.pos.z < pos.z)
            {
                return 1;
            }
            else
            {
                return 0;
            }

        }
        else
        {
            return 0;
        }
    }
}
