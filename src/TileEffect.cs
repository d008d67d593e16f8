/*
 * Abstract board object with a colour that subclasses prepare and trigger.
 */
using UnityEngine;

public abstract class TileEffect : BoardObject
{
	public TileColors tileColor;
	
	public abstract void Trigger();
	public abstract void Prepare();
}
