/*
 * A pickup that adds count grenades to the saved Grenade item count when an object tagged Player
 * touches its trigger. It also plays a sound, shows an optional notification and starts the
 * player's refill effect. mPlayer doubles as an active flag: once it is cleared by pickup, by the
 * player passing or by destruction, Update neither spins nor hides the object.
 */
using UnityEngine;



/*
 * Gives the player grenades
 */
[AddComponentMenu("EndlessRunner/PowerUps/ErGrenadeRefill")]
public class ErGrenadeRefill : MonoBehaviour
{
	public GameObject visualNotification ;
	public AudioClip sound;
	public int count = 5 ;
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
        mPlayer = null;
    }

    void Update() 
	{
		if( mPlayer )
		{
			if( rotateSpeed != 0.0f )
			{
				transform.Rotate( Vector3.up, rotateSpeed * Time.deltaTime );
			}

			if( mPlayer.transform.position.z > ( transform.position.z + 5.0f) )
			{
				gameObject.SetActive(false);
				mPlayer = null;
			}
		}
	}

    void OnTriggerEnter( Collider col ) 
	{
		if( col.tag == "Player" )
		{
			if( User.sInstance) 	User.sInstance.SetItemCount("Grenade", User.sInstance.GetItemCount("Grenade") + count);
			if( sound )             So.und.playSound(sound);
			if( visualNotification )
			{
				GameObject showNotification = Instantiate(visualNotification) as GameObject;
				// The notification copy removes itself after 3 seconds.
				Destroy(showNotification, 3);
			}

			gameObject.SetActive(false);
			// This is called before mPlayer is cleared just below.
			mPlayer.AmmoRefillVfx();
			mPlayer = null;
		}
	}
}
