/*
 * Holds one level's settings and board layers, read from a TMX XML map. Load resets the state,
 * reads the map size and parses the Tiles, Specials and Slots grids. It then applies each map
 * property to scores, limits, win conditions, visuals and powerups. Win conditions that count
 * board items take their totals from those grids, so the layers are parsed before the properties.
 * Afterwards, Load pushes powerup lists to PowerupManager, sorts the win conditions by priority
 * and reads the tutorial layers. The remaining methods report progress, stars and level type
 * during play.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class LevelData {

	// Tile indices in layers. kind of hardcoded right now, be careful - (could easily be read from file though)	
	public const int TILE_NORMAL_FIRST = 1;
	public const int TILE_NORMAL_LAST = 6;
	public const int SPREADER = 7;
	public const int RANDOM_COLOR = 8;
	public const int TRAPPED_OBSOLETE = 9;
	public const int GOAL = 10;
	public const int BUTTERFLY = 11;
	public const int TUTORIAL_HIGHLIGHT = 13;
	/// <summary>
	/// FIRST/LAST and START/END pairs are inclusive ranges when passed to ItemCount, so
	/// TRAPPED_FIRST to TRAPPED_LAST covers codes 14, 15 and 16.
	/// </summary>
	public const int TRAPPED_FIRST = 14;
	public const int TRAPPED_LAST = 16;
	public const int SLOT_NORMAL = 18;
	public const int SLOT_BREAKABLE = 19;
	public const int BLOCKER_BREAKABLE_FIRST = 20;
	public const int BLOCKER_BREAKABLE_LAST = 24;
	public const int LDESTROYV = 25;
	public const int LDESTROYH = 26;
	public const int LDESTROYCROSS = 27;
	public const int BLINKINGTILE = 28;
	public const int LINKTILE = 29;
	public const int SLOT_LINK = 30;
	public const int SLOT_COLOR_START = 31;
	public const int SLOT_COLOR_END = 36;
	public const int TUTORIAL_PATH_START = 37;
	public const int TUTORIAL_PATH_END = 46;
	
	/// <summary>
	/// These 8x8 defaults size the grids in Reset; Load then replaces them with the map's width and
	/// height and reallocates the grids from the layers.
	/// </summary>
	public int numRows = 8;
    public int numCols = 8;
    public int totalScore = 0;

    public string levelTitle = "default";
    public string levelGoal = "this is the\ndefault empty level";
    
    public int targetScore = 1000;
    public int maxTileTypes = 5;

    public int totalMoves = 20;
    /// <summary>
    /// Score thresholds for one, two and three stars; NumStars and PointsShort read exactly these
    /// three entries, and Reset restores these defaults.
    /// </summary>
    public int[] starMilestones = { 1000, 2000, 3000 };
    public int powerupsUsed = 0;
    public float timeInLevel = 0f;

    public int generatedColorBombPowerup = 0;
    public int generatedLinePowerup = 0;
    public int generatedCrossPowerup = 0;
    public int attempts = 0;
    
    public string boardVisualsIndex = "Wood";
    public int environmentIndex = 1;
    public string characterIndex = "Child";

    public int wishMagicMax = 3;
    public bool enableLasso = true;
    /// <summary>
    /// Names checked by TryAddPowerup; a disabled name leaves a null placeholder rather than being
    /// dropped.
    /// </summary>
    public List<string> disabledPowerups = new List<string>();
    public string fixedMousePowerup = string.Empty;
    public string defaultMousePowerup = string.Empty;

    /// <summary>
    /// Layer grids are indexed [row, col] and hold the layer codes listed above.
    /// </summary>
    public int[,] slotData;

    public int[,] tileData;
    
    public int[,] specialTileData;
	
	/// <summary>
	/// Stays null unless the map sets TutorialSteps, in which case NumTutorialSteps reports 0.
	/// </summary>
	TutorialStepData[] tutorialSteps = null;

	public int currentTutorialStep = 0;
	
	public string[] powerupRewards = null;
	
    public List<WinConditionTiles> winConditionsTiles = new List<WinConditionTiles>();
    /// <summary>
    /// Only a TargetScore property creates this; CheckWinCondition and PercentageCompleted need it
    /// to be set.
    /// </summary>
    public WinConditionScore winConditionScore = null;
    public LoseConditionMoves loseConditionMoves = new LoseConditionMoves();
    public LoseConditionTime loseConditionTime = new LoseConditionTime();
    public TileSpawner tileSpawner = new TileSpawner();
    
    /// <summary>
    /// Runs at the start of Load so conditions, grids and tutorial data from a previous level don't
    /// carry over. Fields not listed here, such as targetScore, totalMoves, levelTitle and
    /// tileSpawner, keep their previous values until a property overwrites them.
    /// </summary>
    void Reset() {
    	slotData = new int[numRows, numCols];
    	tileData = new int[numRows, numCols];
    	specialTileData = new int[numRows, numCols];
    	tutorialSteps = null;
    	currentTutorialStep = 0;
    	winConditionsTiles.Clear();
    	winConditionScore = null;
    	loseConditionMoves = new LoseConditionMoves();
    	loseConditionTime = new LoseConditionTime();
    	starMilestones = new int[] { 1000, 2000, 3000 };
    	enableLasso = true;
    	disabledPowerups = new List<string>();
    	fixedMousePowerup = string.Empty;
    	defaultMousePowerup = string.Empty;
    	attempts = 0;
    }
    
    /// <summary>
    /// Returns the first node with the given element name and, when nameAttr is given, a name
    /// attribute equal to it; otherwise returns null. With nameAttr set, every element of that name
    /// that is checked must carry a name attribute.
    /// </summary>
    XmlNode FindNode(XmlNodeList list, string name, string nameAttr = null) {
    	foreach(XmlNode node in list) {
    		if(node.Name == name) {
    			if(nameAttr == null || nameAttr == node.Attributes.GetNamedItem("name").InnerText) {
    				return node;	
    			}
    		}
    	}
    	
    	return null;
    }
    
    string GetAttribute(XmlNode node, string name) {
    	// Returns null rather than throwing when the attribute is absent.
    	XmlNode atProp = node.Attributes.GetNamedItem(name);
    	if(atProp != null) {
    		return atProp.InnerText;	
    	}
    	return null;
    }
    
    /// <summary>
    /// Searches the layer's properties child for a property with this name and returns its value.
    /// It returns null when there is none, which callers treat as an off flag. The layer must have
    /// a properties child.
    /// </summary>
    string GetLayerProperty(XmlNode layerNode, string propName) {
    	XmlNode layerProperties = FindNode(layerNode.ChildNodes, "properties");
    	foreach(XmlNode node in layerProperties.ChildNodes) {
    		if(node.Name == "property" && GetAttribute(node, "name") == propName) {
    			return GetAttribute(node, "value");
    		}
    	}
    	return null;
    }
    
    /// <summary>
    /// Parses the layer's data text as comma-separated rows, one per line, into a [height, width]
    /// array. For example, the text "\n1,2\n3,4" with width 2 and height 2 gives {{1,2},{3,4}}.
    /// Entries past width on a row are ignored.
    /// </summary>
    int [,] GetLayerData(XmlNode layerNode) {
    	XmlNode dataNode = FindNode(layerNode.ChildNodes, "data");
    	
    	int width = int.Parse(GetAttribute(layerNode, "width"));
		int height = int.Parse(GetAttribute(layerNode, "height"));
		
		int[,] returnData = new int[height, width];
		
		string tileString = dataNode.InnerText;
		string[] allRows = tileString.Split('\n');
		
		for(int row = 0; row < height; row++) {
			//note that allRows contains data at index+1. 0 index is an empty string
			string rowString = allRows[row + 1];
			string[] cols = rowString.Split(',');
			
			for(int col = 0; col < width; col++) {
				int val = int.Parse(cols[col]);
				returnData[row, col] = val;
			}
		}
		return returnData;
    }
    
    /// <summary>
    /// Adds up the single-code counts for each code from typestart to typeend inclusive, scanning
    /// the whole layer once per code.
    /// </summary>
    int ItemCount(int[,] layer, int typestart, int typeend) {
    	int ret = 0;
    	for(int i = typestart; i <= typeend; i++) {
    		ret += ItemCount(layer, i);
    	}
    	return ret;
    }
    
    // find # of tiles within layer of type
    int ItemCount(int[,] layer, int type) {
    	int ret = 0;

		foreach (int i in layer) {
		    if(i == type) {
		    	ret++;
		    }
		}

    	return ret;
    }
    
    /// <summary>
    /// Returns false only when a resource can't be found; XmlDocument.Load failures and malformed
    /// map data surface as exceptions. With isResource true, filepath is a Resources path loaded as
    /// a TextAsset; otherwise it is a file system path.
    /// </summary>
    public bool Load(string filepath, bool isResource) {
    	Reset();
    	
    	// parse the tmx file
    	XmlDocument doc = new XmlDocument();
    	// A null resolver keeps the parser from fetching external resources such as DTDs.
    	doc.XmlResolver = null;
    	if(isResource) {
    		TextAsset levelText = Resources.Load(filepath) as TextAsset;
	    	if(levelText == null) {
	    		return false;
	    	}
    		
	    	doc.LoadXml(levelText.text);
    	} else {
    		doc.Load(filepath);
    	}
    	
    	XmlNode mapNode = FindNode(doc.ChildNodes, "map");
    	
    	//get width in tiles
    	numCols = int.Parse(GetAttribute(mapNode, "width"));
    	numRows = int.Parse(GetAttribute(mapNode, "height"));
    		
    	//get properties
    	XmlNode properties = FindNode(mapNode.ChildNodes, "properties");
    		
    	XmlNodeList allProps = properties.ChildNodes;
    	
    	XmlNode tileLayer = FindNode(mapNode.ChildNodes, "layer", "Tiles");
    	XmlNode specialLayer = FindNode(mapNode.ChildNodes, "layer", "Specials");
    	XmlNode slotLayer = FindNode(mapNode.ChildNodes, "layer", "Slots");

		// Layers are parsed before the property loop because several Target cases count cells in
		// these grids.
		slotData = GetLayerData(slotLayer);
		tileData = GetLayerData(tileLayer);
		specialTileData = GetLayerData(specialLayer);

		for(int propIndex = 0; propIndex < allProps.Count; propIndex++) {
    		XmlNode singleProp = allProps[propIndex];
    		// Each map property needs both a name and a value attribute.
    		string propName = singleProp.Attributes.GetNamedItem("name").InnerText;
    		string propValue = singleProp.Attributes.GetNamedItem("value").InnerText;

			switch(propName) {
				case "TileSpawnRule":
					// Reset keeps the same spawner between loads, so its pool is cleared before
					// being rebuilt from this rule and the column count.
					tileSpawner.clearTilePool();
					tileSpawner.generateTilePool(numCols, propValue);
				break;
				
				case "TargetScore":
		    		targetScore = int.Parse(propValue);
		    		winConditionScore = new WinConditionScore(targetScore);
				break;
				
				case "NumTiles":
		    		maxTileTypes = int.Parse(propValue);
				break;
				
				case "TimeLimit":
					loseConditionTime.Init(float.Parse(propValue));
				break;
				
				case "NumMoves":
					totalMoves = int.Parse(propValue);
					loseConditionMoves.Init(totalMoves);
				break;
				
				case "BoardVisuals":
					boardVisualsIndex = propValue;
				break;
				
				case "CharacterIndex":
					characterIndex = propValue;
				break;
				
				case "EnvironmentIndex":
					environmentIndex = int.Parse(propValue);
				break;
				
				case "LevelGoalString":
					levelGoal = propValue;
					if(levelGoal != null) {
						// The level goal text is wrapped at 36 characters.
						levelGoal = Locale.GetWrappedString(levelGoal, 36);
					}
				break;
				
				case "LevelTitleString":
					levelTitle = propValue;
					// A title containing "Level" has that word replaced by the localized
					// LEVEL_NAME; otherwise the localized word is prefixed, so "12" becomes
					// LEVEL_NAME followed by " 12".
					if(levelTitle.Contains("Level")) {
						levelTitle = levelTitle.Replace("Level", Locale.GetString("LEVEL_NAME"));
					} else {
						levelTitle = Locale.GetString("LEVEL_NAME") + " " + levelTitle;
					}
				break;
				
				// Goal, blinking and link targets take their count from the value and are skipped
				// when it is 0 or less. Slot, trapped, paw and blocker targets ignore the value
				// and count matching layer cells, adding a condition even when the count is 0.
				case "TargetGoalTiles":
						int target = int.Parse(propValue);
			    		if(target > 0) {
			    			winConditionsTiles.Add(new WinConditionTiles(typeof(GoalTile), TileColors.None, target));
			    		}
				break;
				
				case "TargetSlotBreaks":
			    		// A Slots layer with three cells of code 19, for example, gives a required
			    		// amount of 3.
			    		winConditionsTiles.Add(new WinConditionTiles(typeof(BreakableSlot), TileColors.None, ItemCount(slotData, LevelData.SLOT_BREAKABLE)));
				break;
				
				case "TargetMagicSlots":
			    		winConditionsTiles.Add(new WinConditionTiles(typeof(ColorSlot), TileColors.None, ItemCount(slotData, LevelData.SLOT_COLOR_START, LevelData.SLOT_COLOR_END)));
				break;
				
				case "TargetSewSlots":
			    		winConditionsTiles.Add(new WinConditionTiles(typeof(LinkSlot), TileColors.None, ItemCount(slotData, LevelData.SLOT_LINK)));
				break;
				
				case "TargetTrappedTiles":			    		
			    		// Trapped tiles are counted in the Specials grid, not the Tiles grid.
			    		winConditionsTiles.Add(new WinConditionTiles(typeof(TrappedTile), TileColors.None, ItemCount(specialTileData, LevelData.TRAPPED_FIRST, LevelData.TRAPPED_LAST)));
				break;
				
				case "TargetPawTiles":
			    		winConditionsTiles.Add(new WinConditionTiles(typeof(SpreaderTile), TileColors.None, ItemCount(tileData, LevelData.SPREADER)));
				break;
				
				case "TargetBreakBlockers":
			    		winConditionsTiles.Add(new WinConditionTiles(typeof(BlockerBreakTile), TileColors.None, ItemCount(tileData, LevelData.BLOCKER_BREAKABLE_FIRST, LevelData.BLOCKER_BREAKABLE_LAST)));
				break;
				
				case "TargetBlinkingTiles":
						target = int.Parse(propValue);
			    		if(target > 0) {
							winConditionsTiles.Add(new WinConditionTiles(typeof(BlinkingTile), TileColors.None, target));
						}
				break;
				
				case "TargetLinkTiles":
			    		target = int.Parse(propValue);
			    		if(target > 0) {
							winConditionsTiles.Add(new WinConditionTiles(typeof(LinkTile), TileColors.None, target));
						}
				break;
				
				case "StarMilestone1":
					// Each milestone overwrites one default entry, so any of the three may be
					// omitted.
					starMilestones[0] = int.Parse(propValue);
				break;
				
				case "StarMilestone2":
					starMilestones[1] = int.Parse(propValue);
				break;
				
				case "StarMilestone3":
					starMilestones[2] = int.Parse(propValue);
				break;
				
				case "TargetColors":
					// The value is a flat list of name,count pairs, so "Red,10,Blue,5" adds
					// conditions for 10 red and 5 blue normal tiles. An unrecognized name stays
					// TileColors.None, and a count of 0 or less adds nothing; the list needs an
					// even number of entries.
					string [] colorsAndCounts = propValue.Split(',');
					for(int goal = 0; goal < colorsAndCounts.Length; goal += 2) {
						
						string colName = colorsAndCounts[goal];
						int colTarget = int.Parse(colorsAndCounts[goal + 1]);
						TileColors val = TileColors.None;
						
						switch(colName) {
							case "Red":
								val = TileColors.Red;
							break;
				
							case "Green":
								val = TileColors.Green;
							break;
				
							case "Blue":
								val = TileColors.Blue;
							break;
			
							case "Orange":
								val = TileColors.Orange;
							break;
							
							case "Purple":
								val = TileColors.Purple;
							break;
						}
			    		
			    		if(colTarget > 0) {
			    			winConditionsTiles.Add(new WinConditionTiles(typeof(NormalTile), val, colTarget));
			    		}
					}
				break;
				
				case "DisabledPowerups":
					disabledPowerups = new List<string>(propValue.Split(','));
				break;
				
				case "ForcePowerup":
					fixedMousePowerup = propValue;	
				break;
				
				case "TutorialSteps":
					// Only the array length is set here; each step is filled in after the loop
					// from the layers Tutorial0 to Tutorial(N-1).
					tutorialSteps = new TutorialStepData[int.Parse(propValue)];
				break;
				
				case "PowerupRewards":
					powerupRewards = propValue.Split(',');
				break;
				
				case "WishMagicMax":
					wishMagicMax = int.Parse(propValue);
				break;
				
				case "DisableLasso":
					// The property's presence alone disables the lasso; its value is ignored.
					enableLasso = false;
				break;
				
				case "TestFlags":
					attempts = int.Parse(propValue);
				break;
				
				case "DefaultPowerup":
					defaultMousePowerup = propValue;
				break;

				default:
					// Unknown properties are only logged, so loading continues.
					Debug.LogWarning("Unsupported level property: " + propName);
				break;
			}
    	}
    	
    	// Lists are built in a fixed order, with null in place of disabled names, so each powerup
    	// keeps its position in the arrays given to PowerupManager.
    	List<string> gamePlayPowerups = new List<string>(4);
	    TryAddPowerup(gamePlayPowerups, "ButterflyTile");
	    TryAddPowerup(gamePlayPowerups, "WishMagicTile");
	    PowerupManager.Instance.SetFixedPowerups(gamePlayPowerups.ToArray());
	
	    // Levels without an active move limit get the add-time powerup instead.
	    if (loseConditionMoves.Active) {
	    	PowerupManager.Instance.SetLoseConditionPowerUp(Powerup.Types.AddMoves);
	    } else {
	    	PowerupManager.Instance.SetLoseConditionPowerUp(Powerup.Types.AddTime);
	    }
	
	    // load selectable powerups
	    gamePlayPowerups.Clear();
	    TryAddPowerup(gamePlayPowerups, "Gus");
	    TryAddPowerup(gamePlayPowerups, "Matilda");
	    TryAddPowerup(gamePlayPowerups, "Jacqueline");
	    TryAddPowerup(gamePlayPowerups, "Teddy");
	    PowerupManager.Instance.SetSelectablePowerups(gamePlayPowerups.ToArray());
	    PowerupManager.Instance.EnforcePowerupSelection(fixedMousePowerup);
	    PowerupManager.Instance.SetPreferredPowerupSelection(defaultMousePowerup);
	
	    // forced mouse powerup is overriden, disabled if we need to
	    if (fixedMousePowerup != string.Empty) {
	    	PowerupManager.Instance.SetSelectedPowerup(PowerupManager.Instance.GetTypeByString(fixedMousePowerup));
	    }

		// order winconditions using priority
		winConditionsTiles.Sort(delegate(WinConditionTiles a, WinConditionTiles b) {
			return b.displayPriority - a.displayPriority;	
		});
		
		if(tutorialSteps != null) {
			for(int step = 0; step < tutorialSteps.Length; step++) {
				// Step 0 reads the layer named Tutorial0, and so on; each of these layers must
				// exist.
				XmlNode layer = FindNode(mapNode.ChildNodes, "layer", "Tutorial" + step);
				tutorialSteps[step] = new TutorialStepData();
				tutorialSteps[step].layerData = GetLayerData(layer);
				tutorialSteps[step].text = GetLayerProperty(layer, "Text");
				if(tutorialSteps[step].text != null) {
					tutorialSteps[step].text = Locale.GetWrappedString(tutorialSteps[step].text, 45);	
				}
				// MagicShape, TapToSkip and Rainbow are flags: the property being present with any
				// value means true.
				tutorialSteps[step].needsMagicShape = GetLayerProperty(layer, "MagicShape") != null;
				string powerType = GetLayerProperty(layer, "Powerup");
				if(powerType == null) {
					tutorialSteps[step].forcePowerup = false;
				} else {
					tutorialSteps[step].forcePowerup = true;
					tutorialSteps[step].forcePowerupType = PowerupManager.Instance.GetTypeByString(powerType);
				}
				tutorialSteps[step].skipByTap = GetLayerProperty(layer, "TapToSkip") != null;
				tutorialSteps[step].rainbow = GetLayerProperty(layer, "Rainbow") != null;
				string tutMask = GetLayerProperty(layer, "TutorialMask");
				// An unrecognized mask name and a missing one both give -1.
				if(tutMask != null) {
					tutorialSteps[step].mask = -1;
					if(tutMask == "Moves"){
						tutorialSteps[step].mask = TutorialStepData.MOVES_MASK;
					}
					if(tutMask == "Objectives") {
						tutorialSteps[step].mask = TutorialStepData.OBJECTIVES_MASK;
					}
					if(tutMask == "PowerUp1") {
						tutorialSteps[step].mask = TutorialStepData.POWER1_MASK;
					}
					if(tutMask == "PowerUp2") {
						tutorialSteps[step].mask = TutorialStepData.POWER2_MASK;
					}
					if(tutMask == "PowerUp3") {
						tutorialSteps[step].mask = TutorialStepData.POWER3_MASK;
					}
				} else {
					tutorialSteps[step].mask = -1;
				}
			}
		}
    	return true;
    }
    
    /// <summary>
    /// Adds either the name or null, so the list grows by exactly one per call and positions stay
    /// aligned.
    /// </summary>
    public void TryAddPowerup(List<string> powerupList, string name) {
		if (!disabledPowerups.Contains(name))
			powerupList.Add(name);
		else
			powerupList.Add(null);
	}
    
    /// <summary>
    /// Returns required minus current for the first GoalTile condition, or 0 when the level has
    /// none.
    /// </summary>
    public int DropTilesNeeded() {
    	for(int win = 0; win < winConditionsTiles.Count; win++) {
    		WinConditionTiles wct = winConditionsTiles[win];
    		if(wct.tileType == typeof(GoalTile)) {
    			return wct.amountRequired - wct.currentAmount;
    		}
    	}
    	return 0;
    }
    
    /// <summary>
    /// Every tile condition must be complete before the score condition is consulted; with no tile
    /// conditions, the score alone decides.
    /// </summary>
    public bool CheckWinCondition() {
    	for(int wct = 0; wct < winConditionsTiles.Count; wct++) {
    		if(winConditionsTiles[wct].IsComplete() == false) {
    			return false;
    		}
    	}
    	return winConditionScore.IsComplete();
    }
    
    /// <summary>
    /// Sums the amounts of unfinished tile conditions only and returns their rounded percentage
    /// when it is above 0. For example, 20 required with 5 done gives "25". Otherwise the score
    /// condition is added and the combined percentage returned. With no unfinished conditions, 0/0f
    /// is NaN, which fails the &gt; 0 test.
    /// </summary>
    public string PercentageCompleted() {
    	float ret_val = 0f;
    	int amountRequired = 0, amountCompleted = 0;

    	for(int wct = 0; wct < winConditionsTiles.Count; wct++) {
    		if(winConditionsTiles[wct].IsComplete() == false) {
				amountRequired += winConditionsTiles[wct].AmountRequired();
				amountCompleted += winConditionsTiles[wct].AmountCompleted();
    		}
    	}

    	ret_val = (amountCompleted * 100) / (float)amountRequired;

    	if(ret_val > 0f)
			return "" + Math.Round(ret_val) + "";

		amountRequired += winConditionScore.AmountRequired();
		amountCompleted += winConditionScore.AmountCompleted();

		return "" + Math.Round((amountCompleted * 100) / (float)amountRequired) + "";
    }

    public string GetTimeInLevel()
    {
        // Uses TimeSpan's default format, so 75.5 seconds becomes 00:01:15.5000000.
        TimeSpan diff = TimeSpan.FromSeconds(timeInLevel);
    	return diff.ToString();
    }

    /// <summary>
    /// Counts milestones reached, so a score of 2500 with milestones 1000, 2000 and 3000 gives 2.
    /// </summary>
    public int NumStars() {
    	int ret = 0;
    	for(int i = 0; i < 3; i++) {
    		if(totalScore >= starMilestones[i]) {
    			ret++;
    		}
    	}
    	return ret;
    }

    /// <summary>
    /// Points still missing for a zero-based milestone index: index 2 with score 2500 against 3000
    /// gives 500. Returns 0 once reached, or for index 3 and above.
    /// </summary>
    public int PointsShort(int milestone) {
    	if(milestone < 3 && totalScore < starMilestones[milestone]) {
    		return starMilestones[milestone] - totalScore;
    	}
    	return 0;
    }

    /// <summary>
    /// Returns a localization key for the first condition, in sorted order, with a nonzero
    /// requirement and a tile type listed below; other types are passed over. Failing that, an
    /// active time limit picks the timed score key.
    /// </summary>
    public string GetLevelType() {
    	if(winConditionsTiles.Count > 0) {
			
			foreach(WinConditionTiles wct in winConditionsTiles) {
				if(wct.amountRequired == 0)
					continue;
					
				if(wct.tileType == typeof(GoalTile)) {
	    			return "MAP_OBJECTIVE_DROP_TILES";	
	    		}
	    		
	    		if(wct.tileType == typeof(BreakableSlot)) {
	    			return "MAP_OBJECTIVE_SOOT";
	    		}
				if(wct.tileType == typeof(ColorSlot)) {
					return "MAP_OBJECTIVE_MATCH";
				}
				
				if(wct.tileType == typeof(LinkSlot)) {
					return "MAP_OBJECTIVE_SEW_SPACE";
				}
				
				if(wct.tileType == typeof(TrappedTile)) {
					return "MAP_OBJECTIVE_TRAPPED";
				}
				
				if(wct.tileType == typeof(SpreaderTile)) {
					return "MAP_OBJECTIVE_PAWPRINT";
				}
				
				if(wct.tileType == typeof(BlockerBreakTile)) {
					return "MAP_OBJECTIVE_CINDER";
				}

	    		if(wct.tileType == typeof(NormalTile)) {
	    			return "MAP_OBJECTIVE_TARGET_TILES";	
	    		}
    		}
    	} 
    	
    	if(this.loseConditionTime.Active) {
    		return "MAP_OBJECTIVE_SCORE_TIME";
    	}
    	
    	return "MAP_OBJECTIVE_SCORE";
    }
    
    public TutorialStepData CurrentTutorialData() {
    	// Requires tutorialSteps to be set and currentTutorialStep to be within its length.
    	return tutorialSteps[currentTutorialStep];
    }
    
    public int NumTutorialSteps() {
    	if(tutorialSteps == null) return 0;
    	return tutorialSteps.Length;
    }
}
