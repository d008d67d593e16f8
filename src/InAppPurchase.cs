/*
 * Maps the game's purchasable products to store product ids and handles purchase results by
 * showing a localized message and granting the goods. The purchaseInfo table is indexed directly
 * by the Product enum value, so its order must match the enum. On Awake, a component of exactly
 * the base type adds an InAppPurchaseAndroid component in its place and removes itself. A subclass
 * instance builds placeholder store data from the table, registers as the singleton and then
 * requests the real product list. Store-facing methods are virtual no-ops here, for a platform
 * subclass to override.
 */
using System;
using UnityEngine;

public class InAppPurchase : MonoBehaviour
{
	/// <summary>
	/// Only reported by IsProductListReceived; nothing in this class ever sets it to true.
	/// </summary>
	protected bool productListReceived;
	public StoreInformation storeInformation;
	
	protected InAppPurchase()
	{
		productListReceived = false;	
	}

	/// <summary>
	/// Prefix joined to every table id to form the full store product id.
	/// </summary>
	protected static string applicationId = BuildSettings.ApplicationId;
	protected static string[] productExtraIds = null;
	
	#region Public Methods
	public class PurchaseInfo
	{
		public string sProductId;
		public bool bIsConsumable;
		public Product eProduct;
		public string defaultPrice;
	}
	
	/// <summary>
	/// Position in this array must equal the Product value, because GetProductId and IsConsumable
	/// index it with (int)product. The first entry omits eProduct, so it takes the enum default
	/// livesSmall (0), which matches its position.
	/// </summary>
	public static PurchaseInfo[] purchaseInfo = 
	{
		new PurchaseInfo(){ sProductId = "lives.small", 			bIsConsumable = true, defaultPrice = "0.99 $" },
		new PurchaseInfo(){ sProductId = "lives.medium", 			bIsConsumable = true, eProduct = Product.livesMedium, defaultPrice = "1.99 $" },
		new PurchaseInfo(){ sProductId = "lives.large", 			bIsConsumable = true, eProduct = Product.livesLarge, defaultPrice = "2.99 $" },
		new PurchaseInfo(){ sProductId = "lives.xlarge",			bIsConsumable = true,  eProduct = Product.livesXLarge, defaultPrice = "4.99 $" },		
			
		new PurchaseInfo(){ sProductId = "moves.small", 			bIsConsumable = true, eProduct = Product.movesSmall, defaultPrice = "0.99 $" },
		new PurchaseInfo(){ sProductId = "moves.medium", 			bIsConsumable = true, eProduct = Product.movesMedium, defaultPrice = "1.99 $" },
		new PurchaseInfo(){ sProductId = "moves.large1", 			bIsConsumable = true, eProduct = Product.movesLarge, defaultPrice = "2.99 $" },
		new PurchaseInfo(){ sProductId = "moves.xlarge", 			bIsConsumable = true, eProduct = Product.movesXLarge, defaultPrice = "4.99 $" },		
			
		new PurchaseInfo(){ sProductId = "time.xmall", 				bIsConsumable = true, eProduct = Product.timeSmall, defaultPrice = "0.99 $" },
		new PurchaseInfo(){ sProductId = "time.medium", 			bIsConsumable = true, eProduct = Product.timeMedium, defaultPrice = "1.99 $" },
		new PurchaseInfo(){ sProductId = "time.large", 				bIsConsumable = true, eProduct = Product.timeLarge, defaultPrice = "2.99 $" },
		new PurchaseInfo(){ sProductId = "time.xlarge", 			bIsConsumable = true, eProduct = Product.timeXLarge, defaultPrice = "4.99 $" },		
			
		new PurchaseInfo(){ sProductId = "butterfly.small", 		bIsConsumable = true, eProduct = Product.butterflySmall, defaultPrice = "0.99 $" },
		new PurchaseInfo(){ sProductId = "butterfly.medium", 		bIsConsumable = true, eProduct = Product.butterflyMedium, defaultPrice = "1.99 $" },
		new PurchaseInfo(){ sProductId = "butterfly.large", 		bIsConsumable = true, eProduct = Product.butterflyLarge, defaultPrice = "2.99 $" },
		new PurchaseInfo(){ sProductId = "butterfly.xlarge", 		bIsConsumable = true, eProduct = Product.butterflyXLarge, defaultPrice = "4.99 $" },		
			
		new PurchaseInfo(){ sProductId = "mice.small", 				bIsConsumable = true, eProduct = Product.miceSmall, defaultPrice = "0.99 $" },
		new PurchaseInfo(){ sProductId = "mice.medium", 			bIsConsumable = true, eProduct = Product.miceMedium, defaultPrice = "1.99 $" },
		new PurchaseInfo(){ sProductId = "mice.large", 				bIsConsumable = true, eProduct = Product.miceLarge, defaultPrice = "2.99 $" },
		new PurchaseInfo(){ sProductId = "mice.xlarge", 			bIsConsumable = true, eProduct = Product.miceXLarge, defaultPrice = "4.99 $" },
			
		new PurchaseInfo(){ sProductId = "fgmticket.small", 		bIsConsumable = true, eProduct = Product.ticketSmall, defaultPrice = "0.99 $" },
		new PurchaseInfo(){ sProductId = "fgmticket.medium", 		bIsConsumable = true, eProduct = Product.ticketMedium, defaultPrice = "1.99 $" },
		new PurchaseInfo(){ sProductId = "fgmticket.large", 		bIsConsumable = true, eProduct = Product.ticketLarge, defaultPrice = "2.99 $" },
		new PurchaseInfo(){ sProductId = "fgmticket.xlarge", 		bIsConsumable = true, eProduct = Product.ticketXLarge, defaultPrice = "4.99 $" },		
			
		new PurchaseInfo(){ sProductId = "bundle.starter", 			bIsConsumable = true, eProduct = Product.bundleStarter, defaultPrice = "1.99 $" },
		new PurchaseInfo(){ sProductId = "bundle.pro", 				bIsConsumable = true, eProduct = Product.bundlePro, defaultPrice = "9.99 $" },
			
		new PurchaseInfo(){ sProductId = "fairydust.small", 		bIsConsumable = true, eProduct = Product.wandSmall, defaultPrice = "0.99 $" },
		new PurchaseInfo(){ sProductId = "fairydust.medium", 		bIsConsumable = true, eProduct = Product.wandMedium, defaultPrice = "1.99 $" },
		new PurchaseInfo(){ sProductId = "fairydust.large", 		bIsConsumable = true, eProduct = Product.wandLarge, defaultPrice = "2.99 $" },
		new PurchaseInfo(){ sProductId = "fairydust.xlarge", 		bIsConsumable = true, eProduct = Product.wandXLarge, defaultPrice = "4.99 $" }
	};

	public enum Product
	{
		livesSmall,		// 0
		livesMedium,	// 1
		livesLarge,	    // 2
		livesXLarge,    // 3

		movesSmall,		// 4
		movesMedium,	// 5
		movesLarge,		// 6
		movesXLarge,	// 7

		timeSmall,	    // 8
		timeMedium,     // 9
		timeLarge,		// 10
		timeXLarge,		// 11

		butterflySmall,	// 12
		butterflyMedium,// 13
		butterflyLarge,	// 14
		butterflyXLarge,// 15

		miceSmall,	    // 16
		miceMedium,     // 17
		miceLarge,	    // 18
		miceXLarge,	    // 19

		ticketSmall,    // 20
		ticketMedium,   // 21
		ticketLarge,    // 22
		ticketXLarge,   // 23

		bundleStarter,  // 24
		bundlePro,      // 25

		wandSmall,      // 26
		wandMedium,     // 27
		wandLarge,      // 28
		wandXLarge,      // 29

		invalid
	}
	
	// Unity APIs.
	static protected InAppPurchase instance = null;

	/// <summary>
	/// Lazily attaches the component to the scene object named "InAppPurchase" and keeps that
	/// object alive across scene loads.
	/// </summary>
	static public InAppPurchase Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject obj = GameObject.Find ("InAppPurchase");
				instance = obj.AddComponent<InAppPurchase>();
				DontDestroyOnLoad(obj);
			}
			
			return instance;
		}
	}

	/// <summary>
	/// A second instance destroys its whole GameObject. A base-type instance swaps itself for the
	/// Android subclass, whose own Awake then runs this method again down the subclass branch.
	/// </summary>
	protected virtual void Awake()
	{		
		if (instance != null) {
			// To protect SingleTon.
			GameObject.Destroy (gameObject);
			return;
		}
		
		if (this.GetType () == typeof(InAppPurchase)) {
			gameObject.AddComponent<InAppPurchaseAndroid> ();
			Destroy (this);
			return;
		} else {
            BuildDefaultIAP();

			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		
		// Reached only by subclass instances, so placeholder data exists before the store query
		// runs.
		this.RetrieveProductList ();
	}

    /// <summary>
    /// Initializes the IAB with the default values based on the product list.
    /// </summary>
    private void BuildDefaultIAP()
    {
        // Placeholder store data so prices can be shown before the store replies. Name and
        // description are the raw table id, and the price is the table's default string, for
        // example "0.99 $".
        storeInformation = new StoreInformation();

        storeInformation.productInformation = new StoreInformation.ProductInformation[purchaseInfo.Length];
        for (int i = 0; i < purchaseInfo.Length; i++) {
            StoreInformation.ProductInformation prodInfo = new StoreInformation.ProductInformation();

            prodInfo.eProduct = purchaseInfo[i].eProduct;
            prodInfo.sProductId = purchaseInfo[i].sProductId;
            prodInfo.sProductName = purchaseInfo[i].sProductId;
            prodInfo.sProductDesc = purchaseInfo[i].sProductId;
            prodInfo.sProductFormattedPrice = purchaseInfo[i].defaultPrice;
            prodInfo.sPrice = purchaseInfo[i].defaultPrice;

            prodInfo.sCurrencySymbol = "$";
            prodInfo.sCurrencyCode = "USD";
            prodInfo.sCurrencyCode = "en_US";

            storeInformation.productInformation[i] = prodInfo;
        }
    }

	public InAppPurchase.Product GetProductForId(string storeProductId) {
		Product ret = Product.invalid;
		
		// The loop bound is the enum count, so the table must hold at least that many entries. The
		// comparison uses the full prefixed id: applicationId + "moves.small" returns movesSmall,
		// and an unmatched id returns invalid.
		for (int i = 0; i < (int)InAppPurchase.Product.invalid; ++i)
		{
			if (GetProductId(purchaseInfo[i].eProduct) == storeProductId)
			{
				ret = purchaseInfo[i].eProduct;
				break;
			}
		}
		
		return ret;
	}

	/// <summary>
	/// product must be a real product, not invalid, because it is used as a table index. If the
	/// entry at that index holds a different product, this logs an error and returns null.
	/// </summary>
	public virtual string GetProductId(Product product)
	{
		if (purchaseInfo[(int)product].eProduct == product)
		{
			return applicationId + purchaseInfo[(int)product].sProductId;
		}
		
		Debug.LogError ("The product structures are misaligned! Check the purchaseInfo declaration!");
		return null;
	}

	public string[] GetProductIds()
	{
		// Each index is cast to a Product, so the result follows enum order, and any misaligned
		// entry comes out as null.
		string[] prodIds = new string[purchaseInfo.Length];
		
		for (int i = 0; i < purchaseInfo.Length; ++i)
		{
			prodIds[i] = GetProductId((InAppPurchase.Product)i);
		}
		
		return prodIds;
	}

	/// <summary>
	/// Returns false when the table entry at this index does not hold the given product.
	/// </summary>
	public virtual bool IsConsumable(Product product)
	{
		if (purchaseInfo[(int)product].eProduct == product)
		{
			return purchaseInfo[(int)product].bIsConsumable;
		}
		
		return false;
	}
	
	public virtual bool IsProductListReceived()
	{
		return this.productListReceived;
	}

	public virtual void PurchaseDisabled()
	{
        Singleton<UIManager>.Instance.ShowTimedMessage(Locale.GetWrappedString("GPLAY_P_UNAVAILABLE"), null);
	}

	public virtual void PurchaseFailed(Product product)
	{	
		Singleton<UIManager>.Instance.ShowTimedMessage(Locale.GetWrappedString("STORE_FAILED_TEXT"), null);	
	}

	public virtual void PurchaseCancelled(Product product)
	{
        Singleton<UIManager>.Instance.ShowTimedMessage(Locale.GetWrappedString("TRANSACTION_CANCELED"), null);
	}

	/// <summary>
	/// Shows the success message first and then grants the goods through AddProductSilent.
	/// </summary>
	public virtual void PurchaseSuccessful(Product product, string transactionId)
	{
        Singleton<UIManager>.Instance.ShowTimedMessage(Locale.GetWrappedString("STORE_PURCHASED_TEXT"), null);

		AddProductSilent (product, transactionId);
	}
	
	/// <summary>
	/// The transaction is consumed only when PurchaseConsumer reports that it added the goods, so a
	/// failed grant leaves it unconsumed. Analytics is logged in both cases.
	/// </summary>
	public virtual void AddProductSilent(Product product, string transactionId)
	{
		if (PurchaseConsumer.Instance.AddProductsToGame (product)) {
			Debug.Log("consuming transaction");
			ConsumeTransaction (transactionId);
		}

		// Log this event to analytics.
		Analytics.LogEventPaymentAction(product);
	}

	public virtual void RestorePurchasesSuccess()
	{
	}
	
	public virtual void RestorePurchasesFail()
	{
	}
	
	public virtual void RestorePurchasesNone()
	{
	}
	
	/// <summary>
	/// The base class reports purchases as unavailable; a platform subclass must override this and
	/// the no-op store methods below.
	/// </summary>
	public virtual bool IsInAppPurchaseEnabled()
	{
		return false;
	}
	
	public virtual void RetrieveProductList() 
	{}

	public virtual void PurchaseProduct(Product product) 
	{}

	public virtual void ConsumeTransaction(string transactionId) 
	{}

	public virtual void RestorePurchases()
	{}
	#endregion
}
