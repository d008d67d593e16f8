using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

/// <summary>
/// The JSON form of a tutorial step; the step's data and checks are in TutorialStepData.Steps.cs.
/// pathData is kept for the JSON only: the pointer path is read from layerData.
/// </summary>
public partial class TutorialStepData : Serializable
{
	public List<GridCoord> pathData;

	#region implemented abstract members of Serializable
	
	public override JsonData Serialize ()
	{
		var o = new LitDictionary();
		
		o["text"] = text;
				
		o["mask"] = mask;
		o["rainbow"] = rainbow;
			
		o["forcePowerup"] = forcePowerup;
		o["forcePowerupType"] = (int)forcePowerupType;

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
		forcePowerupType = (Powerup.Types)(int)d["forcePowerupType"];
			
		// Always read as a 9x9 grid, whatever the size of the level board.
		layerData = Serializator.DeserializeGridArray(d["layerData"], 9, 9);
		
		pathData = Serializator.DeserializeList<GridCoord>(d["pathData"]);

		needsMagicShape = (bool)d["needsMagicShape"];
	}
	#endregion
	
}
