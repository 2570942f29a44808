using UnityEngine;



/*
 * Moves this object and its partner holder
 * back along the z-axis by the player's speed.
 */
[AddComponentMenu("EndlessRunner/ErWorldScroll")]
public class ErWorldScroll : MonoBehaviour
{
    public ErChunkHolder other ;

    private ErController  mPlayerController;

    void Start()
    {
        mPlayerController = FindObjectOfType(typeof(ErController)) as ErController;
    }

    /// <summary>
    /// Moves this holder and its partner back by the player's z velocity each physics step, so the
    /// world passes the player.
    /// </summary>
    void FixedUpdate ()
    {
        Vector3 pos = transform.position;
        // The velocity is applied per fixed step, not scaled by time.
        pos.z -= mPlayerController.GetVelocityZ();
        transform.position = pos;

        pos = other.transform.position;
        pos.z -= mPlayerController.GetVelocityZ();
        other.transform.position = pos;
    }
}
