using UnityEngine;

public class CleanupHelper : MonoBehaviour
{


	// Use this for initialization
	void Start ()
	{
		// subscribe
		GuiResults.OnCleanup += OnCleanupHelper;
	}

	/// <summary>
	/// Runs once: it unsubscribes before destroying itself so the static event holds no destroyed
	/// component.
	/// </summary>
	void OnCleanupHelper()
	{
		// unsubscribe
		GuiResults.OnCleanup -= OnCleanupHelper;

		// suicide
		if (this != null) {
			DestroyObject(gameObject);
		}
	}

}
