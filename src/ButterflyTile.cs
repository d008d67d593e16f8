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

	/// <summary>
	/// A butterfly joins a chain of any colour and takes that colour (None when it starts the
	/// chain). It recolours only itself: the colour setter of other tiles is not reachable.
	/// </summary>
	public void OnSelection(TileColors chainColor)
	{
		selectionColor = chainColor;
		TileColor = chainColor;
	}

	/// <summary>
	/// Out of the chain it is colourless again.
	/// </summary>
	public void OnDeselection()
	{
		selectionColor = TileColors.None;
		TileColor = TileColors.None;
	}
}
