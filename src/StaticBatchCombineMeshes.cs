using UnityEngine;

// world batching, that's what she was saying.

public class StaticBatchCombineMeshes : MonoBehaviour
{
	void Start()
	{
		// Combines static child meshes once. Combined children must not move afterwards.
		StaticBatchingUtility.Combine(this.gameObject);
	}
}
