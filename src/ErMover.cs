using UnityEngine;

/// <summary>
/// Moves the part along its forward direction at speed units per second, scaled by the game's
/// time scale; a pooled part gets its speed back when it is reused.
/// </summary>
[AddComponentMenu("EndlessRunner/ErMover")]
public class ErMover : MonoBehaviour
{
    public float speed = 10.0f;

    private float mStartSpeed;

    void Awake()
    {
        mStartSpeed = speed;
    }

    void OnCreate(float inTime)
    {
        speed = mStartSpeed;
    }

    public void SetSpeed(float inSpeed)
    {
        speed = inSpeed;
    }

    void Update()
    {
        transform.position += transform.forward * speed * Time.deltaTime * ErController.sTimeScale;
    }
}
