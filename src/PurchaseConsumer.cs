/*
 * Maps each in-app purchase product to the game items it grants and adds those items to the
 * player's stock when a purchase is consumed. A lazily created shared instance holds a table
 * indexed by the product's integer value. AddProductsToGame first checks that the row at that
 * index names the same product. It then passes each item and count to AddGameItem, which routes
 * them to PowerupManager or UserData. Afterwards it refreshes the power-up counts on the board
 * menu for the current screen orientation, when an object named "Board" is found.
 */
using UnityEngine;
using SmartLocalization;

public class PurchaseConsumer
{
	[System.Serializable]
	public class ItemCount
	{
		public GameItem item;
		public int count;
	}
	
	[System.Serializable]
	public class Product2GameItems
	{
		public InAppPurchase.Product eProduct;
		public ItemCount[] itemsCount;
	}
	
	/// <summary>
	/// Every member has its own case in AddGameItem, so that method's default branch is reached
	/// only for values cast from integers outside these ten names.
	/// </summary>
	public enum GameItem
	{
		FGMTicket,
		Live,
		Move,
		Time,
		Butterfly,
		Gus,
		Jacquelyn,
		Matilda,
		Teddy,
		Wand
	}
	
	/// <summary>
	/// Backing field for Instance; stays null until the first read of Instance.
	/// </summary>
	private static PurchaseConsumer instance;
	
	// Please make sure that this array is aligned with the InAppPurchase.Product enum!
	public Product2GameItems[] product2GameItems = new Product2GameItems[] 
	{ 
		new Product2GameItems() 
		{
			// This first row sets no eProduct, so it holds the enum's zero value. The check in
			// AddProductsToGame for index 0 compares against (Product)0 and therefore always
			// passes.
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					item = GameItem.Live,
					count = 5
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.livesMedium, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					item = GameItem.Live,
					count = 16
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.livesLarge, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					item = GameItem.Live,
					count = 27
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.livesXLarge, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					item = GameItem.Live,
					count = 55
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.movesSmall, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					item = GameItem.Move,
					count = 1
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.movesMedium, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					item = GameItem.Move,
					count = 3
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.movesLarge, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					item = GameItem.Move,
					count = 6
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.movesXLarge, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					item = GameItem.Move,
					count = 12
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.timeSmall, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					item = GameItem.Time,
					count = 1
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.timeMedium, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					item = GameItem.Time,
					count = 4
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.timeLarge, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					item = GameItem.Time,
					count = 7
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.timeXLarge, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					item = GameItem.Time,
					count = 28
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.butterflySmall, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					item = GameItem.Butterfly,
					count = 1
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.butterflyMedium, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					item = GameItem.Butterfly,
					count = 4
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.butterflyLarge, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					item = GameItem.Butterfly,
					count = 8
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.butterflyXLarge, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					item = GameItem.Butterfly,
					count = 16
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.miceSmall, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					item = GameItem.Gus,
					count = 2
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.miceMedium, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					item = GameItem.Gus,
					count = 7
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.miceLarge, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					item = GameItem.Gus,
					count = 12
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.miceXLarge, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					item = GameItem.Gus,
					count = 24
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.ticketSmall, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					// Ticket rows set no item, so it defaults to FGMTicket, the first GameItem
					// member. AddGameItem accepts FGMTicket without calling any manager, so these
					// rows grant nothing through this class yet still report success.
					count = 1
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.ticketMedium, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					count = 3
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.ticketLarge, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					count = 7
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.ticketXLarge, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					count = 14
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.bundleStarter, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					// Bundle rows list several items, granted in array order; for example,
					// bundleStarter adds 1 life, then 2 moves, then 3 butterfly tiles through
					// three AddGameItem calls.
					item = GameItem.Live,
					count = 1
				},
				
				new ItemCount() 
				{
					item = GameItem.Move,
					count = 2
				},
				
				new ItemCount() 
				{
					item = GameItem.Butterfly,
					count = 3
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.bundlePro, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					item = GameItem.Live,
					count = 13
				},
				
				new ItemCount() 
				{
					item = GameItem.Move,
					count = 15
				},
				
				new ItemCount() 
				{
					item = GameItem.Butterfly,
					count = 12
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.wandSmall, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					item = GameItem.Wand,
					count = 2
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.wandMedium, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					item = GameItem.Wand,
					count = 7
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.wandLarge, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					item = GameItem.Wand,
					count = 12
				}
			}
		},
		
		new Product2GameItems() 
		{
			eProduct = InAppPurchase.Product.wandXLarge, 
			itemsCount = new ItemCount[]
			{
				new ItemCount() 
				{
					item = GameItem.Wand,
					count = 24
				}
			}
		}
	};
	
	/// <summary>
	/// Creates the shared instance on first read and returns the same object on every later read.
	/// </summary>
	public static PurchaseConsumer Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new PurchaseConsumer();
			}
			
			return instance;
		}
	}
	
	/// <summary>
	/// Grants everything listed for product and returns true only if the table row matched and
	/// every item was recognized.
	/// </summary>
	public bool AddProductsToGame( InAppPurchase.Product product)
	{
		bool bAdded = false;
		
		// The table is looked up by position, not searched. If livesMedium has integer value 1,
		// row 1 must carry livesMedium, or the error is logged and nothing is granted. A value
		// past the array's end throws IndexOutOfRangeException instead of reaching this log.
		if (product2GameItems[(int)product].eProduct != product)
		{
			Debug.LogError("The product2GameItems structure is misaligned!");
		}
		else
		{
			// Assumes success until an item is rejected.
			bAdded = true;
			
			foreach (var item in product2GameItems[(int)product].itemsCount)
			{
				// Stops at the first unrecognized item. Items already granted from the same row
				// stay granted, and the method returns false.
				if ( AddGameItem(item.item, item.count) == false)
				{
					bAdded = false;
					break;
				}
			}
			
			// The refresh runs whenever the alignment check passed, even after a rejected item.
			// GameObject.Find returns null when no active object is named "Board", and the refresh
			// is then skipped.
			GameObject objectBoard = GameObject.Find("Board");
			if (objectBoard != null)
			{
				ConnectGame connectGame = objectBoard.GetComponent<ConnectGame>();
				if (connectGame != null)
				{
					// Width greater than height selects the landscape menu; a square screen falls
					// through to the portrait menu.
					if (Screen.width > Screen.height)
					{
						connectGame.boardVisuals.powerupMenuLandscape.UpdatePowerupCount();
					}
					else
					{
						connectGame.boardVisuals.powerupMenuPortrait.UpdatePowerupCount();
					}
				}
			}
		}
		
		return bAdded;
	}
	
	/// <summary>
	/// Routes one item type to the system that stores it and returns whether the type was handled;
	/// every named GameItem, FGMTicket included, yields true.
	/// </summary>
	bool AddGameItem( GameItem item, int count )
	{
		bool bItemRecognized = true;
		
		switch (item)
		{
		case GameItem.FGMTicket:
			break;
			
		case GameItem.Butterfly:
			PowerupManager.Instance.AddPowerup( Powerup.Types.ButterflyTile, count);
			break;			
			
		case GameItem.Gus:
			PowerupManager.Instance.AddPowerup( Powerup.Types.Gus, count);
			break;
			
		case GameItem.Jacquelyn:
			PowerupManager.Instance.AddPowerup( Powerup.Types.Jacqueline, count);
			break;
			
		case GameItem.Matilda:
			PowerupManager.Instance.AddPowerup( Powerup.Types.Matilda, count);
			break;
			
		case GameItem.Teddy:
			PowerupManager.Instance.AddPowerup( Powerup.Types.Teddy, count);
			break;
			
		case GameItem.Move:
			PowerupManager.Instance.AddPowerup( Powerup.Types.AddMoves, count);
			break;
			
		case GameItem.Time:
			PowerupManager.Instance.AddPowerup( Powerup.Types.AddTime, count);
			break;	
		
		case GameItem.Live:
			// Lives are the only item stored through UserData rather than PowerupManager.
			UserData.Instance.AddLives(count, true);
			break;
		
		case GameItem.Wand:
			PowerupManager.Instance.AddPowerup(Powerup.Types.WishMagicTile, count);
			break;
			
		default:
			// Logs the unhandled value and returns false, which makes AddProductsToGame stop
			// granting the rest of the row.
			Debug.LogError("Cannot consume item of type"+item.ToString());
			bItemRecognized = false;
			break;
		}
		
		return bItemRecognized;
	}
}
