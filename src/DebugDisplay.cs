/*
 * Shows the names of the last two level chunks in a label at the bottom left, updated from the
 * ErChunkManager.onNextChunk event while the component is enabled.
 */
using System;
using UnityEngine;

public class DebugDisplay : MonoBehaviour {
	
	string text = string.Empty;
	
	// Use this for initialization
	void Start () {
		if( !guiText ) { 
			Debug.Log("UtilityFramesPerSecond needs a GUIText component!");
			enabled = false;
			return;
		}
	}
	
	void OnDisable()
	{
		ErChunkManager.onNextChunk -= OnNextChunk;
	}
	
	void OnEnable()
	{
		ErChunkManager.onNextChunk += OnNextChunk;
	}

	/// <summary>
	/// Drops the oldest name and appends the new one: "" → "A:" → "A:B:" → "B:C:". A null chunk
	/// only drops the oldest name.
	/// </summary>
	void OnNextChunk(ErChunkData chunkData) {
		string withoutPreviousName = text;
		int col = withoutPreviousName.IndexOf(":");
        if (col != -1 && (col + 1) < withoutPreviousName.Length)
        {
			withoutPreviousName = withoutPreviousName.Substring(col+1);
		}
        if (chunkData != null)
            withoutPreviousName = withoutPreviousName + chunkData.name + ":";
        text = withoutPreviousName;
	}

    void OnGUI()
    {
		GUI.Label(new Rect(5, Screen.height-20, 300, 30), text );        
    }
}
