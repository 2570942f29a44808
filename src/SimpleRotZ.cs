using UnityEngine;

public class SimpleRotZ : MonoBehaviour
{
	public float speed	= 1.0f;
	
	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		// Rotates `speed` degrees per second around the local Z axis.
		transform.Rotate(Vector3.forward * Time.deltaTime * speed);
	}
}
