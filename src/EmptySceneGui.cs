using UnityEngine;

public class EmptySceneGui : MonoBehaviour
{



	// Use this for initialization
	void Start ()
	{
		// Opens the home screen as soon as this scene starts.
		UiManager.AddScreen ("GuiHome", string.Empty, true, false);
	}
}
