/*
 * A window for buying hearts that finds its message text on the child named BuyMore. It shows the
 * out-of-hearts message when the user has zero lives and the store description otherwise. Update
 * repeats that choice every frame while the window is on top, so the text follows purchases.
 */
using UnityEngine;

public class BuyLifes : UIInteractiveWindow
{
	public TextMesh livesText;
	
	protected override void Start()
	{
		close_overlay = true;
		open_overlay = true;

		close_overlay_on_default = false;
		base.Start ();

		livesText = base.gameObject.transform.FindChild("BuyMore").GetComponent<TextMesh>();
		
		int lives = UserData.Instance.GetLives();
		if(lives == 0)
		{
			livesText.text = Locale.GetWrappedString("NO_MORE_HEARTS", 32);
		}
		else
		{
			livesText.text = Locale.GetString("STORE_DESCRIPTION_HEARTS");
		}

		((UITextButton)defaultButton).SetText( Locale.GetString("OUT_OF_HEARTS") );
	}

	protected override void Update()
	{
		base.Update();

		if ( onTop == false )
		{
			return;
		}

		int lives = UserData.Instance.GetLives();
		if(lives == 0)
		{
			livesText.text = Locale.GetWrappedString("NO_MORE_HEARTS", 32);
		}
		else
		{
			livesText.text = Locale.GetString("STORE_DESCRIPTION_HEARTS");
		}
	}
}
