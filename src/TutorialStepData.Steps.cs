/*
 * Holds one tutorial step's settings and answers questions about its layer grid: whether selection
 * is unrestricted, which cells may be selected, and where numbered path cells sit.
 */
using UnityEngine;

public partial class TutorialStepData
{
    public const int MOVES_MASK = 0;
    public const int OBJECTIVES_MASK = 1;
    public const int POWER1_MASK = 2;
    public const int POWER2_MASK = 3;
    public const int POWER3_MASK = 4;

    public int[,] layerData;
    /// <summary>
    /// Starts at -1, which has every bit set.
    /// </summary>
    public int mask = -1; // bit mask to enable/disable UI items
    public string text;
    public bool needsMagicShape;
    public bool forcePowerup;
    public Powerup.Types forcePowerupType;
    public bool skipByTap;
    public bool rainbow;

    /// <summary>
    /// True only when every cell is NoTile, which includes an empty grid. The first other value
    /// returns false.
    /// </summary>
    public bool FreeSelection() 
	{
        int val;
		int[,] mat = this.layerData;
		
		for(int r=0; r < mat.GetLength(0); r++)
		{
			for(int c=0; c < mat.GetLength(1); c++)
			{
				val = mat[r,c];
				
				// special values
				if(val != (int)TileLayerType.NoTile) 
				{
					return false;
				}
			}
		}
		
		return true;
	}

    public bool CanSelectTile( GridCoord coord ) 
    {
        if ( FreeSelection() )
        {
            return true;
        }
        // Otherwise only cells holding a value other than NoTile may be selected.
        return layerData[coord.row,coord.col] != (int)TileLayerType.NoTile;
    }

    // retrieves the maximum path from the layer data, we define it as the highest path index found +1
    public int GetMaxPath()
    {
        int result = 0;

        int val;
        int[,] mat = this.layerData;

        for (int r = 0; r < mat.GetLength(0); r++)
        {
            for (int c = 0; c < mat.GetLength(1); c++)
            {
                val = mat[r, c];

                if (val >= (int)TileLayerType.Path1 &&
                    val <= (int)TileLayerType.Path10)
                {
                    // Assumes Path1 to Path10 are consecutive values. A grid holding Path1 and
                    // Path3 yields 3, and a grid with no path cells yields 0.
                    int pathValue = val - (int)TileLayerType.Path1 + 1;

                    if (result < pathValue)
                    {
                        result = pathValue;
                    }
                }
            }
        }

        return result;
    }

    public GridCoord GetPathCoord( int idx )
    {
        for (int r = 0; r < this.layerData.GetLength(0); r++)
        {
            for (int c = 0; c < this.layerData.GetLength(1); c++)
            {
                int valIt = this.layerData[r, c];
                // idx is zero-based, so idx 0 finds Path1. The first match in row-major order
                // wins, and (-1, -1) means not found.
                if (valIt == ((int)TileLayerType.Path1) + idx)
                {
                    return new GridCoord(r, c);
                }
            }
        }

        return new GridCoord(-1, -1);
    }
}
