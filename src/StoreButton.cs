/*
 * A store entry button: a press closes the current window, shows a waiting message and asks
 * InAppPurchase to buy the product that SetProduct stored.
 */
using UnityEngine;

public class StoreButton : UITextButton {

	protected InAppPurchase.Product product;
	
	public override void OnPressed ()
	{
		// The base press runs first, giving the press visuals, the sound and any OnPress listeners
		// before the purchase starts.
		base.OnPressed ();
		
		BuyProduct(product);
		
	}
	
	public void SetPopular(bool popular)
	{
		GameObject textMesh = transform.Find("popular").gameObject;
		textMesh.SetActive(popular);
	}
	

	public void SetValue(bool value)
	{
		GameObject textMesh = transform.Find("value").gameObject;
		textMesh.SetActive(value);
	}
	

	
	public void SetProduct(InAppPurchase.Product p)
	{
		product = p;
	}
	
	void BuyProduct(InAppPurchase.Product product)
	{
	
		Singleton<UIManager>.Instance.CloseCurrentWindow();
		
		Singleton<UIManager>.Instance.ShowTimedMessage(Locale.GetWrappedString("STORE_WAITING_TEXT", 22), null, "Default", 0, 4f);
		
		
		InAppPurchase.Instance.PurchaseProduct(product);
		
	}
	
}
