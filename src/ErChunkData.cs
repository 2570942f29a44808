/*
 * A serializable record of one track chunk: its parts, name, id, blocked lanes and whether it is
 * shown mirrored.
 */
using UnityEngine;
using System;



[Serializable]
public class ErChunkData
{
    public ErChunkPart[]										parts;
	public string												name;
	public ErChunk.LaneAccess                           		endBlockedLanes;       // lanes not to create on
    public ErChunk.LaneAccess                           		blockedLanes;          // lanes not to create on
    public int													id;
    
    public bool													isMirror;

    /// <summary>
    /// Picks a random mirror flag for the candidate, with an even chance either way, and returns
    /// true for every candidate.
    /// </summary>
    public bool IsFit(ErChunkData nextChunk)
    {
        bool isFit = true;

		nextChunk.isMirror = false ;
        if(UnityEngine.Random.value > 0.5f)
        {
            nextChunk.isMirror = true;
        }
        else
        {
            nextChunk.isMirror = false;
        }


        return isFit;
    }

	private bool IsMirrorFit( int blockedLanes )
	{
		bool isFit = true;
		
		return isFit;
	}
}
