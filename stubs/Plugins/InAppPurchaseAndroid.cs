// Stand-in for the Android billing back end (the billing stand-in): billing is on with the default prices, and a
// purchase answers unpaid (cancelled) unless a test has called PayNext(true).
using UnityEngine;

public class InAppPurchaseAndroid : InAppPurchase
{
	static bool payNext;
	static int transactions;

	/// <summary>For tests only: the next purchase pays (once), or not.</summary>
	public static void PayNext(bool pay)
	{
		payNext = pay;
	}

	public override bool IsInAppPurchaseEnabled()
	{
		return true;
	}

	/// <summary>Answers at once with the product list the base built from the default prices.</summary>
	public override void RetrieveProductList()
	{
		productListReceived = true;
		storeInformation.IsStoreInfoPresent = true;
	}

	public override void PurchaseProduct(Product product)
	{
		bool pay = payNext;
		payNext = false;
		Debug.Log("[Billing] purchase " + GetProductId(product) + (pay ? ": paid" : ": not paid"));
		if (pay)
		{
			PurchaseSuccessful(product, "stand-in-" + ++transactions);
		}
		else
		{
			PurchaseCancelled(product);
		}
	}

	public override void ConsumeTransaction(string transactionId)
	{
		Debug.Log("[Billing] consumed " + transactionId);
	}
}
