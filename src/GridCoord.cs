/*
 * Mutable row and column pair compared by value, so separate instances with equal fields match
 * through Equals and ==.
 */
using UnityEngine;

public class GridCoord
{
	public int row;
	public int col;

	public GridCoord(int _row, int _col)
	{
		row = _row;
		col = _col;
	}

	public override bool Equals(System.Object obj)
	{
		if (obj == null || !(obj is GridCoord))
			return false;
	
		GridCoord other = (GridCoord)obj;
		return row == other.row && col == other.col;
	}
	
	public override int GetHashCode()
	{
		// Row goes in the upper bits: (2,3) hashes to 131075.
		return (row << 16) + col;
	}

	public static bool operator == (GridCoord a, GridCoord b)
	{
		// Also covers both sides being null.
		if (System.Object.ReferenceEquals(a, b))
			return true;
		if ((object)a == null || (object)b == null)
			return false;
		return a.row == b.row && a.col == b.col;
	}
	
	public static bool operator != (GridCoord a, GridCoord b)
	{
		return !( a == b );
	}
}
