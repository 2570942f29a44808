/*
 * ErBagInfo describes how many chunks to take from a bag and which bag follows it, while
 * ErChunkBag hands out track chunks from its list of names. Create resolves trackChunks against
 * ErChunkManager.sInstance.chunks into a free list. GetNext moves each pick from the free list to
 * the used list and rebuilds the free list once it empties, starting a new pass.
 */
using UnityEngine;
using System;



[Serializable]
public class ErBagInfo
{
    public ErChunkBag   bag;
    public int          chunkCountMin = 1;
    public int          chunkCountMax = 1;
    public int          nextBagIndex = -1;
}



[AddComponentMenu("EndlessRunner/ErChunkBag")]
public class ErChunkBag : MonoBehaviour
{
    public string       music               = string.Empty;
    public float        speedIncrement      = 0.0f;
    public bool         isRandom            = true;
    public float        skyboxSaturation    = 1.0f;
    public string[]     trackChunks;
    
    private System.Collections.Generic.List<ErChunkData>   mFree;
    private System.Collections.Generic.List<ErChunkData>   mUsed;

    public void Create()
    {
        // Both lists are replaced, so a refill also forgets the used list.
        mFree = new System.Collections.Generic.List<ErChunkData>();
        mUsed = new System.Collections.Generic.List<ErChunkData>();

        // Only the first chunk with a matching name is added; a name with no match adds nothing,
        // and a name listed twice adds its chunk twice.
        foreach (var chunkName in trackChunks)
        {
            foreach (ErChunkData chunk in ErChunkManager.sInstance.chunks)
            {
                if( chunk.name == chunkName )
                {
                    mFree.Add(chunk);
                    break;
                }
            }
        }
    }

    public ErChunkData GetNext(ErChunkData current)
    {
        ErChunkData chunk = null;

        if( mFree == null )
        {
            Create();
        }

        if(isRandom)
        {
            int count = mFree.Count;
            // Scanning starts at a random index and wraps around, e.g. with 4 free chunks and a
            // start of 2 the order is 2, 3, 0, 1; since IsFit as shown accepts every chunk, the
            // first candidate is taken.
            int index = UnityEngine.Random.Range(0, count);

            for (int i = 0; i < count; i++)
            {
                if( current == null || current.IsFit(mFree[index] ) )
                {
                    chunk = mFree[index];
                    mUsed.Add(chunk);
                    mFree.RemoveAt(index);
                    if( mFree.Count == 0 )
                    {
                        Create();
                    }
                    break;
                }

                index++;
                if( index >= count )
                {
                    index = 0;
                }
            }

            // no free chunk found, then use a used one
            if( chunk == null )
            {
                // This fallback picks from the used chunks without moving them between lists.
                count = mUsed.Count;
                index = UnityEngine.Random.Range( 0, count );

                for (int i = 0; i < count; i++)
                {
                    if( current == null || current.IsFit(mUsed[index] ) )
                    {
                        chunk = mUsed[index];
                        break;
                    }

                    index++;
                    if( index >= count )
                    {
                        index = 0;
                    }
                }

                if( chunk == null )
                {
                    Debug.LogWarning( "no matching chunk found!" );
                }
            }
        }
        else
        {
            // In order mode, chunks come out in trackChunks order.
            chunk = mFree[0];
            mUsed.Add(chunk);
            mFree.RemoveAt(0);
            if( mFree.Count == 0 )
            {
                Create();
            }
        }

        return chunk;
    }
}
