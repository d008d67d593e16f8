using UnityEngine;

public class Powerup
{
	/// <summary>
	/// Values are used as indices into PowerupManager's list and the saved int array, so order must
	/// stay fixed; Count is the size, not a power-up, and None after it means none is selected.
	/// </summary>
	public enum Types
	{
        AddMoves = 0,
        AddTime,
        Gus,
        Jacqueline,
        Matilda,
        Teddy,
        WishMagicTile,
        ButterflyTile,
        Count,
        None,
	}
	
	public Types Type;
    public int Count;
}
