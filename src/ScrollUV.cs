using UnityEngine;

// horizontal UV Scroll for things like water effect.

public class ScrollUV : MonoBehaviour
{
	public float scrollSpeed = 0.5f;
	
	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		// Offset grows with total game time. The texture should wrap to loop.
		float scroll = Time.time * scrollSpeed;
		renderer.material.SetTextureOffset("_MainTex", new Vector2(scroll, 0));
	}
}
