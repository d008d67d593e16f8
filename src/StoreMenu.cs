/*
 * Builds the in-app store window, with tabs as a column on one side and a list of purchase slots.
 * Awake loads the localized tab descriptions, builds the product table, shifts the window right
 * and lays out the tabs. Each tab's press handler calls SetTab. SetTab highlights that tab, shows
 * its description and fills the purchase buttons, icons and separator lines, in order, with that
 * tab's products that have a store id. Every TAB_ constant is used as an index into tab_buttons,
 * tab_descriptions, products and productIcons, so all four must follow the same order. Update
 * refreshes the lives count on its tab every frame.
 */
using UnityEngine;

public class StoreMenu : UIInteractiveWindow
{
	public TextMesh titleText = null;

	/// <summary>
	/// One row per tab, indexed by the TAB_ constants. Each row lists the products offered on that
	/// tab. InitProducts fills it.
	/// </summary>
	private InAppPurchase.Product[][] products = null;

	/// <summary>
	/// The tab constants cover 0 to 6 and NR_TABS is their count. Arrays indexed by them need at
	/// least NR_TABS entries.
	/// </summary>
	public const int NR_TABS = 7;
	public const int TAB_LIVES = 0;
	public const int TAB_MOVES = 4;
	public const int TAB_MICE = 1;
	public const int TAB_TIME = 5;
	public const int TAB_BUTTERFLY = 3;
	public const int TAB_WISH_MAGIC = 2;
	public const int TAB_BUNDLES = 6;

	/// <summary>
	/// Indexed by tab constant through GetProductIcon. Bundle products read index 6, so the array
	/// needs seven entries for them.
	/// </summary>
	public Sprite[] productIcons;

	/// <summary>
	/// The first and last entries also set the two ends of the tab column in InitTabs.
	/// </summary>
	public UIDualStateButton[] tab_buttons;
	public string[] tab_descriptions;
	
	/// <summary>
	/// store_buttons, store_icons and store_lines are filled in parallel by slot index in SetTab.
	/// Each array needs as many entries as the longest row of available products, which is four.
	/// </summary>
	public StoreButton[] store_buttons;			// buttons used to buy
	public StoreIcon[] store_icons;				// icons displayed left of buttons
	public SpriteRenderer[] store_lines;		// separation lines between icons and buttons
	
	public TextMesh store_text;					// title test on top
	public TextMesh description_text;			// desciption on bottom

	protected override void Awake ()
	{
		base.Awake();
		this.store_text.text = Locale.GetString("STORE");
		
		// Descriptions and products must exist before InitTabs wires the handlers, because SetTab
		// reads both.
		InitStrings();
		InitProducts();
		// The shift is along x only, so the world y positions that InitTabs reads for the column
		// layout are unchanged.
		this.transform.position += Vector3.right*0.6f;
		InitTabs();
	}

	public Sprite GetProductIcon(InAppPurchase.Product product)
	{
		switch(product)
		{
			case InAppPurchase.Product.livesSmall:
			case InAppPurchase.Product.livesMedium:
			case InAppPurchase.Product.livesLarge:
			case InAppPurchase.Product.livesXLarge:
				return productIcons[TAB_LIVES];
			case InAppPurchase.Product.movesSmall:
			case InAppPurchase.Product.movesMedium:
			case InAppPurchase.Product.movesLarge:
			case InAppPurchase.Product.movesXLarge:
				return productIcons[TAB_MOVES];
			case InAppPurchase.Product.timeSmall:
			case InAppPurchase.Product.timeMedium:
			case InAppPurchase.Product.timeLarge:
			case InAppPurchase.Product.timeXLarge:
				return productIcons[TAB_TIME];
			case InAppPurchase.Product.butterflySmall:
			case InAppPurchase.Product.butterflyMedium:
			case InAppPurchase.Product.butterflyLarge:
			case InAppPurchase.Product.butterflyXLarge:
				return productIcons[TAB_BUTTERFLY];
			case InAppPurchase.Product.miceSmall:
			case InAppPurchase.Product.miceMedium:
			case InAppPurchase.Product.miceLarge:
			case InAppPurchase.Product.miceXLarge:
				return productIcons[TAB_MICE];
			case InAppPurchase.Product.bundleStarter:
			case InAppPurchase.Product.bundlePro:
				return productIcons[TAB_BUNDLES];
			case InAppPurchase.Product.wandSmall:
			case InAppPurchase.Product.wandMedium:
			case InAppPurchase.Product.wandLarge:
			case InAppPurchase.Product.wandXLarge:
				return productIcons[TAB_WISH_MAGIC];
		}
		return productIcons[TAB_LIVES];
	}
	
	public bool IsPopular(InAppPurchase.Product product)
	{
		// Returns false for every product, so SetTab always passes false to SetPopular. The two
		// checks below do the same for SetValue and SetReduced.
		return false;
	}

	public bool IsBestValue(InAppPurchase.Product product)
	{
		return false;
	}

	public bool IsReduced(InAppPurchase.Product product)
	{
		return false;
	}
	
	public string GetProductPrice(InAppPurchase.Product product)
	{
		return InAppPurchase.Instance.storeInformation.getProductFormattedPrice(product);
	}
	
	public int GetProductQuantity(InAppPurchase.Product product)
	{
		// Uses the product's integer enum value as the index into PurchaseConsumer's mapping, and
		// shows only the count of the first item granted.
		return PurchaseConsumer.Instance.product2GameItems[(int)product].itemsCount[0].count;
	}
	
	public bool IsAvailable(InAppPurchase.Product product)
	{
		// Only an id equal to the empty string marks the product unavailable. Any other value,
		// including null, counts as available.
		string productId = InAppPurchase.Instance.storeInformation.getProductId(product);
		if(productId == string.Empty)
		{
			return false;
		}
		
		return true;
	}

	public bool IsAvailable(int tab)
	{
		// Every tab except bundles is available, so the bundle tab is hidden and gets no slot in
		// the column layout.
		if( tab == TAB_BUNDLES )
			return false;

		return true;
	}
	
	private void InitTabs()
	{
		// Each handler captures its own tab constant. Each tab except bundles also shows the
		// player's current stock in a child object named "quantity", which must have a TextMesh.
		tab_buttons[TAB_LIVES].OnPress = delegate
		{
			this.SetTab(TAB_LIVES);
		};
		tab_buttons[TAB_LIVES].transform.FindChild("quantity").gameObject.GetComponent<TextMesh>().text = UserData.Instance.GetLives().ToString();

		tab_buttons[TAB_MOVES].OnPress = delegate
		{
			this.SetTab(TAB_MOVES);
		};
		tab_buttons[TAB_MOVES].transform.FindChild("quantity").gameObject.GetComponent<TextMesh>().text = PowerupManager.Instance.GetPowerupCount(Powerup.Types.AddMoves).ToString();

		tab_buttons[TAB_MICE].OnPress = delegate
		{
			this.SetTab(TAB_MICE);
		};
		tab_buttons[TAB_MICE].transform.FindChild("quantity").gameObject.GetComponent<TextMesh>().text = PowerupManager.Instance.GetPowerupCount(Powerup.Types.Gus).ToString();

		tab_buttons[TAB_TIME].OnPress = delegate
		{
			this.SetTab(TAB_TIME);
		};
		tab_buttons[TAB_TIME].transform.FindChild("quantity").gameObject.GetComponent<TextMesh>().text = PowerupManager.Instance.GetPowerupCount(Powerup.Types.AddTime).ToString();
		
		tab_buttons[TAB_BUTTERFLY].OnPress = delegate
		{
			this.SetTab(TAB_BUTTERFLY);
		};
		tab_buttons[TAB_BUTTERFLY].transform.FindChild("quantity").gameObject.GetComponent<TextMesh>().text = PowerupManager.Instance.GetPowerupCount(Powerup.Types.ButterflyTile).ToString();
		
		tab_buttons[TAB_WISH_MAGIC].OnPress = delegate
		{
			this.SetTab(TAB_WISH_MAGIC);
		};
		tab_buttons[TAB_WISH_MAGIC].transform.FindChild("quantity").gameObject.GetComponent<TextMesh>().text = PowerupManager.Instance.GetPowerupCount(Powerup.Types.WishMagicTile).ToString();
		
		tab_buttons[TAB_BUNDLES].OnPress = delegate
		{
			this.SetTab(TAB_BUNDLES);
		};

		// place tabs accordingly
		float x_start = tab_buttons[0].transform.localPosition.x;
		// Stored so that SetTab can move the selected tab relative to this resting x.
		x_tab_position = x_start;

		// World y positions of the first and last tab buttons give the top and bottom of the
		// column.
		float y_tabs_start = tab_buttons[0].transform.position.y;
		float y_tabs_end = tab_buttons[tab_buttons.Length - 1].transform.position.y;

		int available_tab_counter = 0;
		for(int i=0; i<tab_buttons.Length; i++) {
			if(IsAvailable(i)) available_tab_counter++;
		}

		float y_step = y_tabs_end - y_tabs_start;
		// Spreads the slots over the span between the first and last buttons. For example, with y
		// from 3 to -3 and seven buttons, the step is -1. The six available tabs then sit at 3, 2,
		// 1, 0, -1 and -2, and the last slot stays empty because bundles are hidden.
		y_step /= (tab_buttons.Length -1); // spread them on the whole available area

		int actual_tab_index = 0;
		for(int i=0; i<tab_buttons.Length; i++) 
		{
			if(IsAvailable(i))
			{
				tab_buttons[i].gameObject.SetActive(true);

				// actual_tab_index counts only the available tabs, so a hidden tab leaves no gap
				// in the column.
				float tabPosition = y_tabs_start + actual_tab_index*y_step; 

				tab_buttons[i].transform.position = new Vector3(tab_buttons[i].transform.position.x, tabPosition, tab_buttons[i].transform.position.z);

				// Set font size.
				if(tab_buttons[i].transform.FindChild("quantity").gameObject.GetComponent<TextMesh>().text.Length > 2) {
					tab_buttons[i].transform.FindChild("quantity").gameObject.GetComponent<TextMesh>().fontSize = 25;
				} else {
					tab_buttons[i].transform.FindChild("quantity").gameObject.GetComponent<TextMesh>().fontSize = 40;
				}

				actual_tab_index++;
			}
			else
			{
				tab_buttons[i].gameObject.SetActive(false);
			}
		}
	}
	
	private void InitProducts()
	{
		// The row order must match the TAB_ constant values: lives, mice, wish magic, butterfly,
		// moves, time and then bundles.
		this.products = new InAppPurchase.Product[][]{ new InAppPurchase.Product[]{InAppPurchase.Product.livesSmall, InAppPurchase.Product.livesMedium, InAppPurchase.Product.livesLarge, InAppPurchase.Product.livesXLarge},
													  new InAppPurchase.Product[]{InAppPurchase.Product.miceSmall, InAppPurchase.Product.miceMedium, InAppPurchase.Product.miceLarge, InAppPurchase.Product.miceXLarge},
													  new InAppPurchase.Product[]{InAppPurchase.Product.wandSmall, InAppPurchase.Product.wandMedium, InAppPurchase.Product.wandLarge, InAppPurchase.Product.wandXLarge},
													  new InAppPurchase.Product[]{InAppPurchase.Product.butterflySmall, InAppPurchase.Product.butterflyMedium, InAppPurchase.Product.butterflyLarge, InAppPurchase.Product.butterflyXLarge},
													  new InAppPurchase.Product[]{InAppPurchase.Product.movesSmall, InAppPurchase.Product.movesMedium, InAppPurchase.Product.movesLarge, InAppPurchase.Product.movesXLarge},
													  new InAppPurchase.Product[]{InAppPurchase.Product.timeSmall, InAppPurchase.Product.timeMedium, InAppPurchase.Product.timeLarge, InAppPurchase.Product.timeXLarge},
													  new InAppPurchase.Product[]{InAppPurchase.Product.bundleStarter, InAppPurchase.Product.bundlePro}
		};
	}

	private void InitStrings()
	{
		// The array is rebuilt at NR_TABS entries, replacing whatever was assigned to the field
		// before. Each description is wrapped with width 32.
		this.tab_descriptions = new string[NR_TABS];
		this.tab_descriptions[TAB_LIVES] = Locale.GetWrappedString("STORE_DESCRIPTION_HEARTS", 32);
		this.tab_descriptions[TAB_MOVES] = Locale.GetWrappedString("STORE_DESCRIPTION_PLUS_5_MOVES", 32);
		this.tab_descriptions[TAB_MICE] = Locale.GetWrappedString("STORE_DESCRIPTION_MICE", 32);
		this.tab_descriptions[TAB_TIME] = Locale.GetWrappedString("STORE_DESCRIPTION_CLOCK", 32);
		this.tab_descriptions[TAB_BUTTERFLY] = Locale.GetWrappedString("STORE_DESCRIPTION_BUTTERFLY", 32);
		this.tab_descriptions[TAB_WISH_MAGIC] = Locale.GetWrappedString("STORE_DESCRIPTION_WAND", 32);
		this.tab_descriptions[TAB_BUNDLES] = Locale.GetWrappedString("STORE_DESCRIPTION_BUNDLE", 32);
	}
	
	public void SetTab(int tab)
	{
		// The selected tab is set to Down and moved 0.3 left of the resting x. Other available
		// tabs are set to Up at the resting x. Unavailable tabs are not touched.
		for(int i = 0; i < tab_buttons.Length; i++)
		{
			if(IsAvailable(i))
			{
				if(i == tab)
				{
					tab_buttons[i].SetState(UIDualStateButton.State.Down);
					tab_buttons[i].transform.localPosition = new Vector3(x_tab_position - 0.3f, tab_buttons[i].transform.localPosition.y, tab_buttons[i].transform.localPosition.z);
				}
				else
				{
					tab_buttons[i].SetState(UIDualStateButton.State.Up);
					tab_buttons[i].transform.localPosition = new Vector3(x_tab_position, tab_buttons[i].transform.localPosition.y, tab_buttons[i].transform.localPosition.z);
				}
			}
		}
		
		// tab must be between 0 and NR_TABS - 1, or indexing products and tab_descriptions throws.
		InAppPurchase.Product[] list = this.products[tab];
		description_text.text = tab_descriptions[tab];
		// Korean and Japanese text gets wider line spacing, 1.1, than other locales, which get
		// 0.7.
		if(Locale.currentLocale == "ko_KR" || Locale.currentLocale == "ja_JP")
		{
			description_text.lineSpacing = 1.1f;
		}
		else
		{
			description_text.lineSpacing = 0.7f;
		}
		// Every slot is hidden first, so slots left over from the previously shown tab do not stay
		// visible.
		for(int i = 0; i < store_buttons.Length; i++)
		{
			store_buttons[i].gameObject.SetActive(false);
		}
		
		for(int i = 0; i < store_icons.Length; i++)
		{
			store_icons[i].gameObject.SetActive(false);
		}
		
		for(int i = 0; i < store_lines.Length; ++i)
		{
			store_lines[i].gameObject.SetActive(false);
		}

		bool isAnyItemAvailable = false;
		// index counts only available products, so slots fill from 0 without gaps. For example, if
		// the medium lives product has no id, small, large and XL take slots 0 to 2 and slot 3
		// stays hidden.
		int index = 0;
		for(int i = 0; i < list.Length; ++i)
		{
			InAppPurchase.Product prod = list[i];
			
			if(IsAvailable(prod))
			{
				store_buttons[index].gameObject.SetActive(true);
				store_buttons[index].SetProduct(prod);
				store_buttons[index].SetText(GetProductPrice(prod));
				store_buttons[index].SetPopular(IsPopular(prod));
				store_buttons[index].SetValue(IsBestValue(prod));
				
				store_icons[index].gameObject.SetActive(true);
				store_icons[index].SetSprite(GetProductIcon(prod));
				store_icons[index].SetReduced(IsReduced(prod));
				store_icons[index].SetQuantity(GetProductQuantity(prod));

				store_lines[index].gameObject.SetActive(true);
				
				isAnyItemAvailable = true;
				index++;
			}
		}

		if(!isAnyItemAvailable)
		{
			description_text.text = Locale.GetWrappedString("STORE_DISABLED_TITLE", 32);
		}
	}
	
	public int GetPowerUpTab(Powerup.Types powerupId)
	{
		// All four mouse powerup types open the mice tab. Any type not listed opens the bundles
		// tab.
		switch(powerupId)
		{
			case Powerup.Types.AddMoves:
				return TAB_MOVES;
			case Powerup.Types.AddTime:
				return TAB_TIME;
			case Powerup.Types.Gus:
			case Powerup.Types.Jacqueline:
			case Powerup.Types.Matilda:
			case Powerup.Types.Teddy:
				return TAB_MICE;
			case Powerup.Types.WishMagicTile:
				return TAB_WISH_MAGIC;
			case Powerup.Types.ButterflyTile:
				return TAB_BUTTERFLY;
		}
		return TAB_BUNDLES;
	}
	
	public override void ScaleToScreen()
	{
		// The scale is recomputed only when the screen size changed since the last call. The
		// stored size starts at -1, which marks the first call.
		if(oldScreenWidth != Screen.width || oldScreenHeight != Screen.height)
		{
			float originalWidth;
			float originalHeight;
			
			// The reference size used to fit the window depends on orientation. Portrait uses the
			// base class's referenceHeight.
			if(Screen.width > Screen.height) // landscape mode
			{
				originalWidth = 16.588799f;
				originalHeight = 12.441599f;
			}
			else
			{
				originalWidth = 10.368f;
				originalHeight = referenceHeight;
			}
			
			// The visible world height is twice orthographicSize, and the width follows from the
			// aspect ratio. For example, size 5 at 1920x1080 gives 10 by 17.78. In landscape the
			// ratios are 17.78/16.59 = 1.07 and 10/12.44 = 0.80, so the window scales by 0.80, the
			// smaller ratio, and fits both ways.
			float newScreenHeight = Camera.main.orthographicSize * 2;
			float newScreenWidth = newScreenHeight / Screen.height * Screen.width;
			
			float width_percent = newScreenWidth / originalWidth;
			float height_percent = newScreenHeight / originalHeight;
			
			float scaleValue = width_percent < height_percent ? width_percent : height_percent;
			
			this.transform.localScale = new Vector3(scaleValue, scaleValue, 1);
			x_scale = this.transform.localScale.x;
			y_scale = this.transform.localScale.y;
			
			// On the first sizing, and only when scale is enabled, the window starts at a tenth of
			// its size and tweens up to full scale over transitionInTime.
			if(oldScreenWidth == -1 && oldScreenHeight == -1 && scale)
			{
				this.transform.localScale = new Vector3(x_scale / 10, y_scale / 10, 1);
				iTween.ScaleTo(this.gameObject, new Vector3(x_scale, y_scale, 1), transitionInTime);
			}
			
			oldScreenWidth = Screen.width;
			oldScreenHeight = Screen.height;
		}
	}

	protected override void OnDestroy ()
	{
		// Drops the icon references before the base teardown runs.
		for(int i = 0; i < productIcons.Length;++i)
		{
			productIcons[i] = null;
		}
		base.OnDestroy ();
	}
	
	/// <summary>
	/// The local x of the first tab, recorded in InitTabs. It is the resting column position that
	/// SetTab offsets from.
	/// </summary>
	private float x_tab_position;

	protected override void Update ()
	{
		base.Update();
		
		// The lives count can change while the store is open, so the tab text and font size are
		// refreshed every frame.
		if(IsAvailable(TAB_LIVES))
		{
			int lives = UserData.Instance.GetLives();

			tab_buttons[TAB_LIVES].transform.FindChild("quantity").gameObject.GetComponent<TextMesh>().text = lives.ToString();

			// Set font size.
			if(tab_buttons[TAB_LIVES].transform.FindChild("quantity").gameObject.GetComponent<TextMesh>().text.Length > 2) {
				tab_buttons[TAB_LIVES].transform.FindChild("quantity").gameObject.GetComponent<TextMesh>().fontSize = 25;
			} else {
				tab_buttons[TAB_LIVES].transform.FindChild("quantity").gameObject.GetComponent<TextMesh>().fontSize = 40;
			}
		}
	}
}
