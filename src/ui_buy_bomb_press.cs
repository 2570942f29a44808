/*
 * Its click handler is empty, so pressing this object has no effect.
 */
using UnityEngine;
public class ui_buy_bomb_press : MonoBehaviour {

	void OnMouseDown() 
	{
	}
}
