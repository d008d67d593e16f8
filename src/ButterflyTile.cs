using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// No sprite changes on selection.
/// </summary>
public class ButterflyTile : NormalTile
{
	protected List<BaseTile> transformedTiles = new List<BaseTile>(8);
	protected List<TileColors> transformedColors = new List<TileColors>(8);
	protected TileColors selectionColor;

	public override void UpdateSprite()	{
	}
}
