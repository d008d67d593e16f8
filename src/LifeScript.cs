/*
 * Switches a heart sprite between full and empty each frame to match isFilled.
 */
using UnityEngine;

public class LifeScript : MonoBehaviour {

	private const string FULL_HEART = "full_heart";
	private const string EMPTY_HEART = "empty_heart";

	public Sprite FullHeart;
	public Sprite EmptyHeart;

	public bool isFilled = true;

	void Start () {}
	
	// Update is called once per frame
	void Update () 
	{
		// The name check skips reassignment only when the current sprite's name equals the
		// constant.
		if (isFilled && GetComponent<SpriteRenderer>().sprite.name != FULL_HEART)
		{
			GetComponent<SpriteRenderer>().sprite = FullHeart;
		}
		
		if (!isFilled && GetComponent<SpriteRenderer>().sprite.name != EMPTY_HEART)
		{
			GetComponent<SpriteRenderer>().sprite = EmptyHeart;
		}
	} 
}
