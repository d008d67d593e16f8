/*
 * Fills in a store item's visuals: quantity text on a child TextMesh, a child badge shown or
 * hidden, and the sprite on its own SpriteRenderer.
 */
using UnityEngine;

public class StoreIcon : MonoBehaviour 
{
	public void SetQuantity(int quantity)
	{
		
		GameObject textMesh = transform.Find("quantity").gameObject;
		textMesh.GetComponent<TextMesh>().text = quantity.ToString();
	}
	
	public void SetReduced(bool reduced)
	{
		GameObject textMesh = transform.Find("reduced").gameObject;
		textMesh.SetActive(reduced);
	}
	
	public void SetSprite(Sprite sprite)
	{
		GetComponent<SpriteRenderer>().sprite = sprite;
	}
	
	
}
