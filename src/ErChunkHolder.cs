using UnityEngine;



/*
 * Wraps an Object in space along the z-axis.
 * If the object leaves the play area at one end,
 * it will be reappear at the other end
 * relative to the camera.
 * 
 * This can be used to repeat a background
 * or other item as it scrolls.
 */
[AddComponentMenu("EndlessRunner/ErChunkHolder")]
public class ErChunkHolder : MonoBehaviour
{
    /// <summary>
    /// Partner holder; the two take turns being placed ahead.
    /// </summary>
    public ErChunkHolder other ;
    
    private GameObject  mChunk;
    private GameObject  mAirChunk       = null;

    private ErController  mPlayerController;

    private float       mLength;
    private bool        mHasAirChunk    = false ;

    public float GetLength()
    {
        return mLength;
    }

    public void SetLength(float len)
    {
        mLength = len;
    }

    public void SetAirChunk(bool inIsAir)
    {
        mHasAirChunk = inIsAir;
    }

    void  OnEnable()
    {
        ErController.onMountE += new ErController.MountHandler(OnMount);
    }

    void  OnDisable()
    {
        ErController.onMountE -= new ErController.MountHandler(OnMount);
    }

    // Use this for initialization
    void  Start()
    {
        mPlayerController = FindObjectOfType(typeof(ErController)) as ErController;

        if( ErChunkManager.sInstance )
        {
            // Only the holder closer to the camera fills both, so startup runs once; chunks are
            // built at the origin and moved back.
            if(transform.position.z < other.transform.position.z)
            {
                Vector3 pos = transform.position ;
                transform.position = Vector3.zero ;
                ErChunkManager.sInstance.NextChunk(gameObject, mPlayerController, true);
                transform.position = pos;

                pos = other.transform.position ;
                other.transform.position = Vector3.zero ;
                ErChunkManager.sInstance.NextChunk(other.gameObject, mPlayerController, true);
                other.transform.position = pos;
            }
        }
    }
    
    // Update is called once per frame
    void  Update()
    {
        if( ErChunkManager.sInstance )
        {
            // Once fully behind by its own length, the holder is refilled and put right after its
            // partner.
            if(transform.position.z < -mLength)
            {
                Vector3 pos = transform.position;

                transform.position = Vector3.zero;
                // A new chunk has no air chunk yet.
                mHasAirChunk = false;
                ErChunkManager.sInstance.NextChunk(gameObject, mPlayerController, false);
                pos.z = other.transform.position.z + other.mLength;
                transform.position = pos;
            }
        }
    }

    void OnMount(ErController.MountType inType, bool isMount )
    {
        // A flying mount adds an air chunk if this holder has none.
        if( isMount && ( inType == ErController.MountType.kAiriel) && !mHasAirChunk)
        {
            ErChunkManager.sInstance.CreateAirChunk(gameObject, mPlayerController, true );
        }
    }
}
