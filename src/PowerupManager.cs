/*
 * Keeps the player's stock of each power-up type, the per-level lists of shown and selectable
 * power-ups, and the prefab for each power-up behaviour. The singleton is created lazily and
 * builds one Powerup for each type from AddMoves to ButterflyTile, loads their counts from
 * UserData, and indexes the prefabs under Resources/Powerups by their UIPowerup component type.
 * Every add or remove writes the whole count array back to UserData. Level setup passes name
 * strings, which GetTypeByString turns into types; the lists hold references to the same Powerup
 * objects, so counts seen through them stay current. UseActivePowerup spends the lose-condition
 * power-up to extend a failing level and resume play.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class should be the only interface to the generic powerups.
/// Singleton owning the power-up stock; every change is written back to UserData at once.
/// </summary>
public class PowerupManager
{
    private const int activePowerupNo = 3;
    private const int selectablePowerupsNo = 4;

    private static PowerupManager instance;

    /// <summary>
    /// Keyed by the concrete UIPowerup subclass, which matches what GetPowerupType returns.
    /// </summary>
    protected Dictionary<System.Type, GameObject> powerupPrefabs;
    
    /// <summary>
    /// One entry per type, stored at the index equal to the type's enum value.
    /// </summary>
    private List<Powerup> powerupsList = null;
    private List<Powerup> activePowerupList = null;
    private Powerup selectedPowerup = null;
    private List<Powerup> selectablePowerups = null;
	/// <summary>
	/// Set by SetLoseConditionPowerUp and cleared by SetFixedPowerups; UseActivePowerup needs it to
	/// be set.
	/// </summary>
	private Powerup loseConditionPowerup;
	
    private int forcedPowerupSelection = -1; // to enforce a defined powerup powerup 0 - 5
    private int preferredPowerupSelection = -1; // to favor a given powerup 0 - 5
    public PowerupManager()
    {
        powerupsList = new List<Powerup>();
        activePowerupList = new List<Powerup>();
        selectablePowerups = new List<Powerup>();
        // Builds the entries before LoadPowerupList runs, because that method only overwrites
        // their counts.
        for (int i = 0; i < (int)Powerup.Types.Count; ++i)
        {
            Powerup powerup = new Powerup();
            powerup.Type = (Powerup.Types)i;
            powerup.Count = 0;
            powerupsList.Add(powerup);
        }
        this.LoadPowerupList();
        this.LoadPrefabs();
    }

    public static PowerupManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PowerupManager();
            }
            return instance;
        }
    }

    private void LoadPowerupList()
    {
        // The stored array must hold at least Count values, one for each type in enum order.
        int[] powerups = UserData.Instance.GetPowerups();
        
        for (int i = 0; i < (int)Powerup.Types.Count; ++i)
        {
            powerupsList[i].Count = powerups[i];
        }
    }
    
    private void UpdateUserData()
    {
        int[] powerups = new int[(int)Powerup.Types.Count];
        for (int i = 0; i < (int)Powerup.Types.Count; ++i)
        {
            powerups[i] = powerupsList[i].Count;	
        }
        UserData.Instance.SetPowerups(powerups);	
    }

    public void AddPowerup(Powerup.Types _type)
    {
        // Gus, Jacqueline, Matilda and Teddy share one stock, so adding any of them adds to all
        // four and their counts move together. Example: AddPowerup(Teddy) with all four at 2
        // leaves each at 3.
        if(_type == Powerup.Types.Gus || _type == Powerup.Types.Jacqueline || _type == Powerup.Types.Matilda || _type == Powerup.Types.Teddy)
        {
            powerupsList[(int)Powerup.Types.Gus].Count += 1;
            powerupsList[(int)Powerup.Types.Jacqueline].Count += 1;
            powerupsList[(int)Powerup.Types.Matilda].Count += 1;
            powerupsList[(int)Powerup.Types.Teddy].Count += 1;
        }
        else
            powerupsList[(int)_type].Count += 1;
        this.UpdateUserData();
    }

    public void AddPowerup(Powerup.Types _type, int count)
    {
        if(_type == Powerup.Types.Gus || _type == Powerup.Types.Jacqueline || _type == Powerup.Types.Matilda || _type == Powerup.Types.Teddy)
        {
            powerupsList[(int)Powerup.Types.Gus].Count += count;
            powerupsList[(int)Powerup.Types.Jacqueline].Count += count;
            powerupsList[(int)Powerup.Types.Matilda].Count += count;
            powerupsList[(int)Powerup.Types.Teddy].Count += count;
        }
        else
            powerupsList[(int)_type].Count += count;
        this.UpdateUserData();
    }
	
    public void RemovePowerup(Powerup.Types _type)
    {
        // Uses the same shared stock as AddPowerup, so spending one mouse power-up lowers all four
        // counts.
        if(_type == Powerup.Types.Gus || _type == Powerup.Types.Jacqueline || _type == Powerup.Types.Matilda || _type == Powerup.Types.Teddy)
        {
            powerupsList[(int)Powerup.Types.Gus].Count -= 1;
            powerupsList[(int)Powerup.Types.Jacqueline].Count -= 1;
            powerupsList[(int)Powerup.Types.Matilda].Count -= 1;
            powerupsList[(int)Powerup.Types.Teddy].Count -= 1;
        }
        else
            powerupsList[(int)_type].Count -= 1;

        this.UpdateUserData();
    }

    public void RemovePowerup(Powerup.Types _type, int count)
    {
        if(_type == Powerup.Types.Gus || _type == Powerup.Types.Jacqueline || _type == Powerup.Types.Matilda || _type == Powerup.Types.Teddy)
        {
            powerupsList[(int)Powerup.Types.Gus].Count -= count;
            powerupsList[(int)Powerup.Types.Jacqueline].Count -= count;
            powerupsList[(int)Powerup.Types.Matilda].Count -= count;
            powerupsList[(int)Powerup.Types.Teddy].Count -= count;
        }
        else
            powerupsList[(int)_type].Count -= count;

        this.UpdateUserData();
    }

	public int GetPowerupCount(Powerup.Types type)
	{
		return powerupsList[(int)type].Count;
	}
    public List<Powerup> GetSelectablePowerups()
    {
        return selectablePowerups;
    }
	
	/// <summary>
	/// Stores a reference to the shared entry; GetVisiblePowerups later appends it to the active
	/// list.
	/// </summary>
	public void SetSelectedPowerup(Powerup.Types type)
	{
		this.selectedPowerup = powerupsList[(int)type];
	}
	
    public Powerup.Types GetSelectedPowerup()
    {
        // None is returned when nothing is selected.
        if(selectedPowerup != null)
            return this.selectedPowerup.Type;
        else
            return Powerup.Types.None;
    }

    /// <summary>
    /// Rebuilds the shown set for a level and drops the previous selection and lose-condition
    /// power-up. A null name keeps an empty slot, so positions match the input array.
    /// </summary>
    public void SetFixedPowerups(string[] powerups)
	{
		this.selectedPowerup = null;
		this.loseConditionPowerup = null;
		activePowerupList.Clear();
        for(int i = 0; i < powerups.Length;i++)
        {
            if(powerups[i] != null)
            {
                Powerup.Types type = this.GetTypeByString(powerups[i]);
                activePowerupList.Add(powerupsList[(int)type]);
            }
            else 
            {
                activePowerupList.Add(null);
            }
        }
	}
    
	public void SetLoseConditionPowerUp(Powerup.Types type)
	{
		this.loseConditionPowerup = powerupsList[(int)type];
	}
	
    public void EnforcePowerupSelection(string name)
    {
        // An empty name clears the forced index. A name that is not among the selectable entries
        // leaves the previous value in place. SetSelectablePowerups resets this to -1, so call
        // this method after that one.
        if(name == string.Empty)
        {
            forcedPowerupSelection = -1;
        }
        else
        {
            for (int i = 0; i < selectablePowerups.Count; i++)
            {
                if (selectablePowerups[i] != null && selectablePowerups[i].Type == GetTypeByString(name))
                {
                    forcedPowerupSelection = i;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Works like EnforcePowerupSelection but sets the preferred index, and must also be called
    /// after SetSelectablePowerups.
    /// </summary>
    public void SetPreferredPowerupSelection(string name)
    {
        if (name == string.Empty)
        {
            preferredPowerupSelection = -1;
        }
        else
        {
            for(int i = 0; i < selectablePowerups.Count; i++)
            {
                if (selectablePowerups[i] != null && selectablePowerups[i].Type == GetTypeByString(name))
                {
                    preferredPowerupSelection = i;
                    break;
                }
            }
        }
    }

    public int GetEnforcedPowerupSelection()
    {
        return forcedPowerupSelection;
    }

    public int GetPreferredPowerupSelection()
    {
        return preferredPowerupSelection;
    }
	
	/// <summary>
	/// Null entries keep their slots, so the forced and preferred indices refer to positions in
	/// this array.
	/// </summary>
	public void SetSelectablePowerups(string[] powerups)
	{
		selectablePowerups.Clear();
        for(int i = 0; i < powerups.Length;i++)
        {
            if(powerups[i] != null)
            {
                Powerup.Types type = this.GetTypeByString(powerups[i]);
                selectablePowerups.Add(powerupsList[(int)type]);
			}
            else
			{
				selectablePowerups.Add(null);
			}
		}

        forcedPowerupSelection = -1;
        preferredPowerupSelection = -1;
    }
	
    /// <summary>
    /// Jacob and Esau are extra names for Matilda and Teddy. An unknown name logs an error and
    /// returns Count, which is one past the last powerupsList index, so callers that index with the
    /// result must pass known names.
    /// </summary>
    public Powerup.Types GetTypeByString(string str)
    {
        switch (str) {
        case "Moves":
            return Powerup.Types.AddMoves;
        case "Time":
            return Powerup.Types.AddTime;
        case "Gus":
            return Powerup.Types.Gus;
        case "Jacqueline":
            return Powerup.Types.Jacqueline;
        case "Matilda":
            return Powerup.Types.Matilda;
        case "Jacob":
            return Powerup.Types.Matilda;
        case "Teddy":
            return Powerup.Types.Teddy;
        case "Esau":
            return Powerup.Types.Teddy;      
        case "WishMagicTile":
            return Powerup.Types.WishMagicTile;
        case "ButterflyTile":
            return Powerup.Types.ButterflyTile;
        default:
            Debug.LogError("The powerup type \"" + str + "\" is not a valid one");
            return Powerup.Types.Count;
        }
    }


    public System.Type GetPowerupType(Powerup.Types type)
    {
        switch (type)
        {
            case Powerup.Types.AddMoves:
                return typeof(ExtraMoves);

            case Powerup.Types.AddTime:
                return typeof(ExtraTime);

            case Powerup.Types.Gus:
                return typeof(Gus);

            case Powerup.Types.Jacqueline:
                return typeof(Jacqueline);

            case Powerup.Types.Matilda:
                return typeof(Mathilda);

            case Powerup.Types.Teddy:
                return typeof(Teddy);
				
            case Powerup.Types.WishMagicTile:
                return typeof(WishMagic);

            case Powerup.Types.ButterflyTile:
                return typeof(Butterfly);

            default:
                Debug.LogError("The powerup type \"" + type + "\" is not a valid one");
                return null;
        }
    }

    /// <summary>
    /// Needs a loaded prefab for the type, and that prefab must carry a SpriteRenderer.
    /// </summary>
    public Sprite GetPowerupSprite(Powerup.Types type)
    {
        GameObject go = GetPowerupPrefab(GetPowerupType(type));
        return go.GetComponent<SpriteRenderer>().sprite;
    }

    protected void LoadPrefabs()
    {
        // Every prefab under Resources/Powerups must carry a UIPowerup component; if two prefabs
        // share a subclass, only the one loaded later is kept.
        GameObject[] prefabs = Resources.LoadAll<GameObject>("Powerups");
        powerupPrefabs = new Dictionary<System.Type, GameObject>();
        foreach (GameObject go in prefabs)
        {
            System.Type t = go.GetComponent<UIPowerup>().GetType();
            powerupPrefabs[t] = go;
        }
    }

    public GameObject GetPowerupPrefab(System.Type type)
    {
        if (powerupPrefabs.ContainsKey(type))
        {
            return powerupPrefabs[type];
        }
        return null;
    }

    public List<Powerup> GetVisiblePowerups()
    {
        // The selection is added once, however many menus ask, until SetFixedPowerups clears the
        // list.
        if (selectedPowerup != null && !activePowerupList.Contains(selectedPowerup))
        {
            activePowerupList.Add(selectedPowerup);
        }
        
        return activePowerupList;
    }
	public Powerup GetLoseConditionPowerup()
	{
		return this.loseConditionPowerup;
	}
    /// <summary>
    /// Spends the lose-condition power-up to continue a level: AddMoves adds 5 to the moves
    /// condition, and any other type adds 15 to the time condition. SetLoseConditionPowerUp must
    /// have been called, and a GameObject named Board with a ConnectGame component must exist. When
    /// free is set, the stock is left unchanged.
    /// </summary>
    public void UseActivePowerup(bool free=false)
    {
        ConnectGame gameLogic = GameObject.Find("Board").GetComponent<ConnectGame>();
		if (Instance.GetLoseConditionPowerup().Type == Powerup.Types.AddMoves)
		{
			gameLogic.levelData.loseConditionMoves.AddAmount(5);
			gameLogic.boardVisuals.HighLightMoves();
		}
		else
		{
			gameLogic.levelData.loseConditionTime.AddAmount(15);
			gameLogic.boardVisuals.HighLightMoves();
		}
        if (free == false)
		{
			Instance.RemovePowerup(Instance.GetLoseConditionPowerup().Type);
		}
        // Hands control back to the player: the board transitions in, input is unblocked and the
        // end sequence is marked as over.
        gameLogic.boardVisuals.StartTransitionIn();
        gameLogic.userInputBlocked = false;
        gameLogic.endSequenceRunning = false;
        gameLogic.cinderellaCharacter.PlayAnim("disappointed_exit");
		// A screen wider than it is tall counts as landscape; only that orientation's menu count
		// is refreshed.
		if (Screen.width > Screen.height)
		{
			gameLogic.boardVisuals.powerupMenuLandscape.UpdatePowerupCount();
		}
		else
		{
			gameLogic.boardVisuals.powerupMenuPortrait.UpdatePowerupCount();
		}
        gameLogic.levelData.powerupsUsed++;
        //Analytics event call
        Analytics.LogGameActionSoftFail();
        Analytics.LogGameActionUsePowerup(Instance.GetLoseConditionPowerup().Type);
    }
}
