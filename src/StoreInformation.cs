/*
 * Holds the store's product details as an array of records keyed by InAppPurchase.Product, with
 * one getter per field. Each getter scans the whole array, so when two entries share a product the
 * last one wins. A product with no entry yields an empty string.
 */
using UnityEngine;

public class StoreInformation 
{
	public class ProductInformation
	{
		public InAppPurchase.Product eProduct;
		public string sProductId;
		public string sProductName;
		public string sProductDesc;
		public string sProductFormattedPrice;
		public string sPrice;
		public string sCurrencySymbol;
		public string sCurrencyCode;
		public string sCountryCode;
	}

	/// <summary>
	/// The constructor does not create this array, so it is null until assigned, and every getter
	/// iterates it.
	/// </summary>
	public ProductInformation [] productInformation;

	/// <summary>
	/// Starts false after construction.
	/// </summary>
	public bool IsStoreInfoPresent;

	public StoreInformation()
	{
		IsStoreInfoPresent=false;
	}



	public string getProductId(InAppPurchase.Product product)
	{
		string sProductId=string.Empty;

		// The loop does not stop at a match, so every call walks the full array.
		foreach(ProductInformation p in productInformation)
		{
			if (p.eProduct==product)
			{
				sProductId=p.sProductId;
			}
		}


		return sProductId;

	}

	public string getProductName(InAppPurchase.Product product)
	{
		string sProductName=string.Empty;
		
		foreach(ProductInformation p in productInformation)
		{
			if (p.eProduct==product)
			{
				sProductName=p.sProductName;
			}
		}
		
		
		return sProductName;
		
	}

	public string getProductDescription(InAppPurchase.Product product)
	{
		string sProductDesc=string.Empty;
		
		foreach(ProductInformation p in productInformation)
		{
			if (p.eProduct==product)
			{
				sProductDesc=p.sProductDesc;
			}
		}
		
		
		return sProductDesc;
		
	}

	public string getProductFormattedPrice(InAppPurchase.Product product)
	{
		string sFormattedProductPrice=string.Empty;
		
		foreach(ProductInformation p in productInformation)
		{
			if (p.eProduct==product)
			{
				sFormattedProductPrice=p.sProductFormattedPrice;
			}
		}
		
		
		return sFormattedProductPrice;		
	}

	/// <summary>
	/// Returns sPrice, which is kept apart from the sProductFormattedPrice read by
	/// getProductFormattedPrice.
	/// </summary>
	public string getProductPrice(InAppPurchase.Product product)
	{
		string sProductPrice=string.Empty;
		
		foreach(ProductInformation p in productInformation)
		{
			if (p.eProduct==product)
			{
				sProductPrice=p.sPrice;
			}
		}
		
		
		return sProductPrice;		
	}

	public string getProductCurrencySymbol(InAppPurchase.Product product)
	{
		string sCurrencySymbol=string.Empty;
		
		foreach(ProductInformation p in productInformation)
		{
			if (p.eProduct==product)
			{
				sCurrencySymbol=p.sCurrencySymbol;
			}
		}
		
		
		return sCurrencySymbol;		
	}

	public string getProductCurrencyCode(InAppPurchase.Product product)
	{
		string sCurrencyCode=string.Empty;
		
		foreach(ProductInformation p in productInformation)
		{
			if (p.eProduct==product)
			{
				sCurrencyCode=p.sCurrencyCode;
			}
		}
		
		
		return sCurrencyCode;		
	}

	/// <summary>
	/// Same scan as the other getters, returning the country code of the last matching entry.
	/// </summary>
	public string getProductCountryCode(InAppPurchase.Product product)
	{
		string sCountryCode=string.Empty;
		
		foreach(ProductInformation p in productInformation)
		{
			if (p.eProduct==product)
			{
				sCountryCode=p.sCountryCode;
			}
		}
		
		
		return sCountryCode;		
	}

}
