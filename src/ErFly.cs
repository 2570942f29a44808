/*
 * A pickup that puts the player on an airborne mount (kAiriel) for a time chosen by the Bird
 * upgrade level, then plays its sound and deactivates itself. Start turns its collider into a
 * trigger and caches the ErController. Update spins the pickup at rotateSpeed degrees per second
 * and hides it after the player passes 5 units beyond it.
 */
using UnityEngine;



/*
 * Gives the player a flying mount
 * for a time
 */
[AddComponentMenu("EndlessRunner/PowerUps/ErFly")]
public class ErFly : MonoBehaviour
{
	public AudioClip sound;
	public float[] duration = new float[]{10.0f,12.5f,15.0f, 17.5f, 20.0f, 22.5f};

    public float rotateSpeed = 3.0f;

    private ErController mPlayer;

    // Use this for initialization
    void Start()
    {
        Collider c = GetComponent<Collider>();
        if( !c )
        {
            Debug.LogError( "Powerup needs a collider!" );
        }
        else
        {
            c.isTrigger = true;
        }

        mPlayer = FindObjectOfType(typeof(ErController)) as ErController;
    }

    void OnCreate(float inTime)
    {
        mPlayer = GameObject.Find( "Igor" ).GetComponent<ErController>();
    }

    void OnDestroy()
    {
        gameObject.SetActive(false);
        transform.parent = null;
    }

    void Update()
    {
        if( rotateSpeed != 0.0f )
        {
            transform.Rotate( Vector3.up, rotateSpeed * Time.deltaTime );
        }
        if( mPlayer.transform.position.z > ( transform.position.z + 5.0f) )
        {
            gameObject.SetActive(false);
        }
    }

    void OnTriggerEnter( Collider col )
    {
        if( col.tag == "Player" )
        {
            User user = User.sInstance;
			float t = 10.0f;
			// The upgrade level selects a duration entry, e.g. level 4 gives 20.0 seconds; 10
			// seconds is used when no User exists.
			if(user) t = duration[user.GetItemUpgrade("Bird")];
            mPlayer.SetMount(true, ErController.MountType.kAiriel, t, false);
            
            if( sound )
            {
                So.und.playSound(sound);
            }
            gameObject.SetActive(false);
        }
    }
}
