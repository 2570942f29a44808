/*
 * Stats variant of the pause screen that clears mIsInGame before the base Start, which reads it.
 */
using UnityEngine;

public class GuiStats : GuiPaused 
{
  	protected override void Start()
  	{
        mIsInGame   =   false;
        base.Start();
	}
}
