/*
 * Builds a per-column pool of tile types from a rule string and draws random tiles from it.
 * generateTilePool must run before the draw methods. Each column's list holds one entry per rule
 * token, so repeated tokens weight the draw. clearTilePool empties the pool so it can be rebuilt.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileSpawner
{
	// The pool is the tile distribution at the beginning of the game
	// Store it for future queries
	List<List<TileTypes>> spawnedPoolMatrix = new List<List<TileTypes>>();

	/// <summary>
	/// Values 0 to 5 are the ordinary colours; getNormalTileAt rejects any value at or above Blink.
	/// </summary>
	public enum TileTypes
	{
		Orange  = 0,
		White	= 1,
		Red		= 2,
		Purple	= 3,
		Green	= 4,
		Blue	= 5,
		Blink	= 28,
		Invalid = 99
	}

	public TileTypes getNormalTileAt(int colNum)
	{
		if(colNum<0 || colNum >=spawnedPoolMatrix.Count)
		{
			Debug.LogError("TileSpawner: Requested tile column is not inside the [0, " + (spawnedPoolMatrix.Count-1) + "] interval");
			return TileTypes.Invalid;
		}
		else
		{
			// Redraws until a colour below Blink comes up, so the column must contain at least
			// one. Example: with the pool [Red, Blink], each try returns Red with chance 1/2.
			int randNum = Random.Range (0, spawnedPoolMatrix[colNum].Count);
			while(spawnedPoolMatrix[colNum][randNum] >= TileTypes.Blink)
				randNum = Random.Range (0, spawnedPoolMatrix[colNum].Count);
			return spawnedPoolMatrix[colNum][randNum];
		}
	}

	public TileTypes getTileAt(int colNum)
	{
		if(colNum<0 || colNum >=spawnedPoolMatrix.Count)
		{
			Debug.LogError("TileSpawner: Requested tile column is not inside the [0, " + (spawnedPoolMatrix.Count-1) + "] interval");
			return TileTypes.Invalid;
		}
		else
		{
		    // Random.Range with int arguments excludes the upper bound, so every index of the
		    // column can come up; an empty column makes the indexing throw.
		    int randNum = Random.Range (0, spawnedPoolMatrix[colNum].Count);
		    return spawnedPoolMatrix[colNum][randNum];
		}
	}

	public int GetTileCount(int colNum)
	{
		// Unlike the draw methods, this does no range check.
		return spawnedPoolMatrix[colNum].Count;
	}

    public void clearTilePool()
    {
        foreach (List<TileTypes> c in spawnedPoolMatrix)
        {
            c.Clear();
        }

        spawnedPoolMatrix.Clear();
    }

    /// <summary>
    /// Columns are split on '|' and tokens within a column on '.'. Example: "A|R.R.B" gives column
    /// 0 all six colours once, and column 1 Red twice and Blue once, so Red is drawn with chance
    /// 2/3. A wrong column count logs an error and adds nothing. The pool must be empty first,
    /// because tokens go to spawnedPoolMatrix[i], which is the new list only when the matrix
    /// started empty.
    /// </summary>
    public void generateTilePool(int colNum, string ruleString)
	{
		string[] columnRules = ruleString.Split('|');

		if(columnRules.Length != colNum){
			Debug.LogError("TileSpawner: rule string has an incorrect number of rules. More or less than the actual board column number.");
		}else{
			// For each column spawn tiles
			for(int i=0; i<columnRules.Length; i++)
			{
				// Create the list for this column
				spawnedPoolMatrix.Add(new List<TileTypes>());

				// Get individual rules of the column
				string[] colRules = columnRules[i].Split('.');

				foreach(string rule in colRules){

					switch(rule){
						case "A":
							spawnedPoolMatrix[i].Add(TileTypes.Orange); spawnedPoolMatrix[i].Add(TileTypes.White); spawnedPoolMatrix[i].Add(TileTypes.Red); spawnedPoolMatrix[i].Add(TileTypes.Purple);
							spawnedPoolMatrix[i].Add(TileTypes.Green);  spawnedPoolMatrix[i].Add(TileTypes.Blue);
							break;
						case "O":
							spawnedPoolMatrix[i].Add(TileTypes.Orange);
							break;
						case "W":
							spawnedPoolMatrix[i].Add(TileTypes.White);
							break;
						case "R":
							spawnedPoolMatrix[i].Add(TileTypes.Red);
							break;
						case "P":
							spawnedPoolMatrix[i].Add(TileTypes.Purple);
							break;
						case "G":
							spawnedPoolMatrix[i].Add(TileTypes.Green);
							break;
						case "B":
							spawnedPoolMatrix[i].Add(TileTypes.Blue);
							break;
						case "K":
							spawnedPoolMatrix[i].Add(TileTypes.Blink);
							break;
						// Unknown tokens, including the empty one a trailing '.' produces, are
						// logged and skipped; the column is still kept.
						default:
							Debug.LogError("TileSpawner: rule string has an incorrect format on column: " + (i+1));
							break;
					}

				}
			}
		}
	}
}
