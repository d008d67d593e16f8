/*
 * Grants rewards from a fixed table, either when the player reaches a given level or when the
 * stars earned across unlocked levels pass a threshold. RewardCheck sums the stars and picks one
 * unclaimed reward whose condition holds. It marks that reward Unlocked, stores it in ActiveReward
 * and passes it to ActivateReward, which adds lives through UserData or power-ups through
 * PowerupManager. getNextButterflyReward uses the same star sum to find the next star reward still
 * ahead.
 */
using UnityEngine;

public class RewardManager {


	public static RewardManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new RewardManager();
			}
			return instance;
		}
	}
	private static RewardManager instance;
	public Reward ActiveReward;
	
	public Reward getNextButterflyReward()
	{
		int stars = 0;
		
		// Stars are summed over levels 0 to lastLevelUnlocked − 1.
		for (int levelCount=0; levelCount < UserData.Instance.lastLevelUnlocked; levelCount++)
		{
			stars += UserData.Instance.GetLevelStars(levelCount);
		}
		
		
		// Returns the first star reward whose threshold is above the sum; with 130 stars that is
		// the 180 entry. Once every threshold has been reached, the last table entry is returned.
		for (int i = 0; i < this.Rewards.Length; i++)
		{
			if (Rewards[i].Type == RewardType.Butterfly && Rewards[i].Threshold > stars)
			{
				return Rewards[i];
			}
		}
		
		return Rewards[this.Rewards.Length-1];
	}
	
	public bool RewardCheck()
	{
		int stars = 0;
		for (int levelCount=0; levelCount < UserData.Instance.lastLevelUnlocked; levelCount++)
		{
			stars += UserData.Instance.GetLevelStars(levelCount);
		}
		
		// Scans from the end, so the eligible reward with the highest threshold is granted first,
		// and only one per call. Example: with 130 stars and neither star reward claimed, the 120
		// entry is granted now and the 60 entry on a later call.
		for (int i = this.Rewards.Length-1; i >= 0; i--)
		{
			if (Rewards[i].Unlocked == false)
			{
				if (Rewards[i].Type == RewardType.Level)
				{
					// Needs an exact match, so a level reward is granted only while
					// lastLevelUnlocked equals its threshold.
					if (Rewards[i].Threshold == UserData.Instance.lastLevelUnlocked)
					{
						ActiveReward = Rewards[i];
						Rewards[i].Unlocked = true;
						ActivateReward(ActiveReward);
						return true;
					}
				}
				else if (Rewards[i].Type == RewardType.Butterfly)
				{
					if (Rewards[i].Threshold <= stars)
					{
						ActiveReward = Rewards[i];
						Rewards[i].Unlocked = true;
						ActivateReward(ActiveReward);
						return true;
					}
				}
				else
				{
					Debug.LogError("Bad Reward Type!");
				}
			}
		}
		return false;
	}
	
	public void ActivateReward(Reward reward){
		// Items without a case, such as Count, grant nothing.
		switch(reward.Item)
		{
			
		//Add Life with Count param amount to save file
		case RewardItem.Life:
			UserData.Instance.AddLives(reward.Count, true);
			break;
		
		//Add X amount of Butterflies
		case RewardItem.ButterflyPowerup:
			PowerupManager.Instance.AddPowerup(Powerup.Types.ButterflyTile, reward.Count);
			break;
			
		//Add X amount of Mice Powerups, mice
		case RewardItem.MousePowerup:
			// Adding Gus raises all four mouse power-up counts in PowerupManager.
			PowerupManager.Instance.AddPowerup(Powerup.Types.Gus, reward.Count);
			break;
		    
		//Add X amount of Plus 5 Moves powerups
		case RewardItem.MovesPowerup:
			PowerupManager.Instance.AddPowerup(Powerup.Types.AddMoves, reward.Count);
			break;
			
		//Add X amount in Time Powerupts
		case RewardItem.TimePowerup:
			PowerupManager.Instance.AddPowerup(Powerup.Types.AddTime, reward.Count);
			break;
		    
		//Add X amount WandMagic pieces
		case RewardItem.WandPowerup:
			PowerupManager.Instance.AddPowerup(Powerup.Types.WishMagicTile, reward.Count);
			break;
		
		}
	}
	
	/// <summary>
	/// Entries without Type set get RewardType.Level, the enum default, so the first eight are
	/// level rewards whose threshold is a level number. Star thresholds rise through the table, so
	/// the reverse scan in RewardCheck and the forward search in getNextButterflyReward meet them
	/// in threshold order.
	/// </summary>
	public Reward[] Rewards = new Reward[]
	{
		new Reward()
		{
			Threshold = 8,
			Item = RewardItem.MovesPowerup,
			Count = 2,
			TopString = "UNLOCK_PLUS_5_MOVES",
			BotString = "TUTORIAL_ITEM_TOKENS"
		},
		new Reward()
		{
			Threshold = 11,
			Item = RewardItem.WandPowerup,
			Count = 2,
			TopString = "UNLOCK_WAND",
			BotString = "TUTORIAL_ITEM_TOKENS"
		},
		new Reward()
		{
			Threshold = 13,
			Item = RewardItem.ButterflyPowerup,
			Count = 2,
			TopString = "UNLOCK_BUTTERFLY",
			BotString = "TUTORIAL_ITEM_TOKENS"
		},
		new Reward()
		{
			Threshold = 16,
			Item = RewardItem.MousePowerup,
			Count = 1,
			TopString = "UNLOCK_TEDDY",
			BotString = "TUTORIAL_ITEM_MICE"
		},
		new Reward()
		{
			Threshold = 24,
			Item = RewardItem.MousePowerup,
			Count = 1,
			TopString = "UNLOCK_JACQUELINE",
			BotString = "TUTORIAL_ITEM_MICE"
		},
		new Reward()
		{
			Threshold = 26,
			Item = RewardItem.MousePowerup,
			Count = 1,
			TopString = "UNLOCK_MATILDA",
			BotString = "TUTORIAL_ITEM_MICE"
		},
		new Reward()
		{
			Threshold = 28,
			Item = RewardItem.MousePowerup,
			Count = 1,
			TopString = "UNLOCK_GUS",
			BotString = "TUTORIAL_ITEM_MICE"
		},
		new Reward()
		{
			Threshold = 44,
			Item = RewardItem.TimePowerup,
			Count = 2,
			TopString = "UNLOCK_CLOCK",
			BotString = "TUTORIAL_ITEM_TOKENS"
		},
		new Reward()
		{
			Type = RewardType.Butterfly,
			Threshold = 60,
			Item = RewardItem.WandPowerup,
			Count = 1,
			TopString = "STARS_REWARD_INFO_ONE",
			BotString = "POWERUP_WAND"
		},
		new Reward()
		{
			Type = RewardType.Butterfly,
			Threshold = 120,
			Item = RewardItem.ButterflyPowerup,
			Count = 1,
			TopString = "STARS_REWARD_INFO_ONE",
			BotString = "BUTTERFLY_POWERUP"
		},
		new Reward()
		{
			Type = RewardType.Butterfly,
			Threshold = 180,
			Item = RewardItem.MovesPowerup,
			Count = 1,
			TopString = "STARS_REWARD_INFO_ONE",
			BotString = "POWERUP_MOVES"
		},
		new Reward()
		{
			Type = RewardType.Butterfly,
			Threshold = 240,
			Item = RewardItem.MovesPowerup,
			Count = 1,
			TopString = "STARS_REWARD_INFO_ONE",
			BotString = "POWERUP_MOVES"
		}
	};
	
	public enum RewardItem
	{
		Life,
		MousePowerup,
		TimePowerup,
		MovesPowerup,
		ButterflyPowerup,
		WandPowerup,
		Count
	}
	public enum RewardType
	{
		Level,
		Butterfly
	}
	/// <summary>
	/// Threshold is a level number for Level rewards and a star total for Butterfly rewards;
	/// Unlocked marks a reward that RewardCheck has already granted.
	/// </summary>
	public class Reward
	{
		public RewardType Type;
		public int Threshold;
		public RewardItem Item;
		public int Count;
		public string TopString;
		public string BotString;
		public bool Unlocked;
	}
}
