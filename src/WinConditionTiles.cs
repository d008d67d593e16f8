/*
 * Counts destroyed tiles of one type and color toward a target, and raises the target for each
 * matching tile spawned, so spawned tiles must be cleared too.
 */
using UnityEngine;

public class WinConditionTiles : WinCondition
{
	public System.Type tileType;
    public TileColors tileColor;
	public int amountRequired;
	public int currentAmount;
	
	public  WinConditionTiles(System.Type type, TileColors color, int amount)
	{
		tileType = type;
        tileColor = color;
		amountRequired = amount;
		currentAmount = 0;
        
        displayPriority = 2;
	}
	
	public void OnTileDestroyed(BoardObject t)
	{
		// Normal tiles get counted even if they're blinking
		if((tileType == typeof(NormalTile) && t.GetType() == typeof(BlinkingTile)) || t.GetType() == tileType)
		{
			// Color 0 is for don't care
            if(tileColor == TileColors.Dont_Care || ((t is BaseTile) && tileColor == ((BaseTile)t).TileColor))
            {
                // The type must match exactly, apart from BlinkingTile counting for NormalTile, so
                // other derived types do not count. With a specific color set, objects that are
                // not BaseTile never count.
                currentAmount++;
            }

        }
	}

    public void OnTileSpawned(BoardObject t)
    {
		// Spawned tiles raise the total only when OnTileDestroyed would count them.
		if((tileType == typeof(NormalTile) && t.GetType() == typeof(BlinkingTile)) || t.GetType() == tileType)
		{
			if(tileColor == TileColors.Dont_Care || ((t is BaseTile) && tileColor == ((BaseTile)t).TileColor))
            {
                // For example, 10 required plus two matching spawns makes 12.
                amountRequired ++;
            }
        }
    }

    public override bool IsComplete()
	{
		return currentAmount >= amountRequired;
	}

    public override int AmountRequired()
    {
        return this.amountRequired;
    }

    public override int AmountCompleted()
    {
        return this.currentAmount;
    }
}
