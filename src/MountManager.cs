/*
 * Holds the five mount controllers as scene objects that persist between levels. Awake marks them
 * persistent and hides them. OnGameLevelEnter shows all five, and OnGameLevelExit detaches each
 * from whatever parent it was given.
 */
using UnityEngine;

public class MountManager : MonoBehaviour
{
    public static MountManager sInstance;

    public ErMotobikeController bike;
    public ErDonkeyController   donkey;
    public ErBirdController     bird;
    public ErBullController     bull;
    public ErCatController      cat;

	public MountManager()
	{
	}
	
    // this class doesn't create the parent instances - but the children need to live between levels!
    private void Awake()
    {
        // Each Awake overwrites the static reference, so the last MountManager to wake becomes the
        // shared one.
        sInstance = this;

        DontDestroyOnLoad(base.gameObject);

        DontDestroyOnLoad(this.bike.gameObject);
        DontDestroyOnLoad(this.cat.gameObject);
        DontDestroyOnLoad(this.bull.gameObject);
        DontDestroyOnLoad(this.donkey.gameObject);
        DontDestroyOnLoad(this.bird.gameObject);

        // All mounts start hidden until a level is entered.
        bike.gameObject.SetActive(false);
        donkey.gameObject.SetActive(false);
        bird.gameObject.SetActive(false);
        bull.gameObject.SetActive(false);
        cat.gameObject.SetActive(false);
    }

    /// <summary>
    /// inMountName is not read; all five mounts are activated whatever name is passed.
    /// </summary>
    public void OnGameLevelEnter(string inMountName)
    {
        bike.gameObject.SetActive(true);
        donkey.gameObject.SetActive(true);
        cat.gameObject.SetActive(true);
        bird.gameObject.SetActive(true);
        bull.gameObject.SetActive(true);
    }
    
    public void OnGameLevelExit()
    {
        // Unity's bool test on an object skips fields that are unassigned or already destroyed.
        if( bike )
        {
            // Setting parent to null moves the mount back to the scene root, so it is no longer a
            // child of level objects.
            bike.transform.parent = null;
        }

        if( donkey )
        {
            donkey.transform.parent = null;
        }

        if( cat )
        {
            cat.transform.parent = null;
        }

        if( bird )
        {
            bird.transform.parent = null;
        }

        if( bull )
        {
            bull.transform.parent = null;
        }
    }
}
