/*
 * Base for screens; UiManager calls these hooks when covered or uncovered.
 */
using UnityEngine;

public class UiScreen : MonoBehaviour
{
	public virtual void Activate()
	{
	}
	
	public virtual void Deactivate()
	{
	}
}
