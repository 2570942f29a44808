/*
 * Shows the count of the item named itemName, seeded at start and updated only by inventory events
 * whose name matches.
 */
using UnityEngine;

public class UiInventoryText : MonoBehaviour
{
	public TextMesh	text;
	public string	itemName;
		
	void OnEnable()
	{
		User.onItemCount += OnInventoryChanged;
	}
	
	void OnDisable()
	{
		User.onItemCount -= OnInventoryChanged;
	}

	// Use this for initialization
	void Start ()
	{
		OnInventoryChanged(itemName, User.sInstance.GetItemCount(itemName));
	}

	private void OnInventoryChanged(string inName, int inAmount)
	{
		if (inName == itemName)
		{
			text.text = inAmount.ToString();
		}
	}
}
