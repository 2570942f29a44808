/*
 * A pickup that adds one to the saved Donkey item count when an object tagged Player enters its
 * trigger, then plays its sound and deactivates itself. Start makes its collider a trigger and
 * finds the ErController. Update spins the pickup each frame and uses that controller to hide it
 * once the player is more than 5 units beyond it in z.
 */
using UnityEngine;



/*
 * Gives the player one more donkey item
 */
[AddComponentMenu("EndlessRunner/PowerUps/ErDonkey")]
public class ErDonkey : MonoBehaviour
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
			if(user)
            {
                // The count is read and then written back, so a count of 2 becomes 3; nothing is
                // stored when there is no User.
                int count = user.GetItemCount("Donkey");
                user.SetItemCount("Donkey", count + 1);
            }
            
            if( sound )
            {
                So.und.playSound(sound);
            }
            gameObject.SetActive(false);
        }
    }
}
