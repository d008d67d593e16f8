using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

/// <summary>
/// One tutorial step. It holds the text, the allowed cells, a pointer path, a mask code and an
/// optional forced powerup.
/// </summary>
public class TutorialStepData : Serializable
{
	public string text;
	
	//int[,]:  
	//  0 - everything is fine
	//	x >= 10 - add piece by this pattern
	public int[,] layerData;
	
	public int mask;
	
	public bool rainbow;
	
	public bool forcePowerup = false;
	
	public int forcePowerupType = -1;
		
	public List<GridCoord> pathData;
	
	public bool needsMagicShape;
	
	/// <summary>
	/// A cell is selectable only when its layer value is 0. Any other code, including 37 and 38 set
	/// for rainbow steps, blocks it.
	/// </summary>
	public bool CanSelectTile(GridCoord c)
	{		
		int val = layerData[c.row, c.col];
		
		return val == 0;
	}
	
	public GridCoord GetPathCoord(int index)
	{
		return pathData[index];
	}
	
	public int GetMaxPath()
	{
		return pathData.Count;
	}

	#region implemented abstract members of Serializable
	
	public override JsonData Serialize ()
	{
		var o = new LitDictionary();
		
		o["text"] = text;
				
		o["mask"] = mask;
		o["rainbow"] = rainbow;
			
		o["forcePowerup"] = forcePowerup;
		o["forcePowerupType"] = forcePowerupType;

		o["layerData"] = Serializator.SerializeGridArray(layerData);
		
		o["pathData"] = Serializator.SerializeList<GridCoord>(pathData);

		o["needsMagicShape"] = needsMagicShape;
		
		return o;
	}
	
	public override void Deserialize (JsonData d)
	{
		text = (string)d["text"];

		rainbow = (bool)d["rainbow"];
		
		mask = (int)d["mask"];
		
		forcePowerup = (bool)d["forcePowerup"];
		forcePowerupType = (int)d["forcePowerupType"];
			
		// Always read as a 9x9 grid, whatever the size of the level board.
		layerData = Serializator.DeserializeGridArray(d["layerData"], 9, 9);
		
		pathData = Serializator.DeserializeList<GridCoord>(d["pathData"]);

		needsMagicShape = (bool)d["needsMagicShape"];
	}
	#endregion
	
}
