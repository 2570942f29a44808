/*
 * Pool entry for one part type: its prefab and how many copies ErChunkManager creates up front.
 */
using UnityEngine;

[System.Serializable]
public class ErChunkPartInfo
{
    public GameObject prefab;
    public int maxUsed;
}
