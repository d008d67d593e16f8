using UnityEngine;

/// <summary>
/// Keeps NormalTile's destruction unchanged, so nothing is added here.
/// </summary>
public class LinkTile : NormalTile
{
	public override void TriggerDestroy()
	{
		base.TriggerDestroy ();
	}
}
