/*
 * Loss window. Start sets the overlay flags before base.Start, fills the labels and refreshes
 * lives. Retry refreshes lives again. If any remain, the window closes and the level restarts
 * after closing. Otherwise showBuyLives is set and the player goes straight to the saga screen.
 */
using UnityEngine;

public class LevelFailed : UIInteractiveWindow {
	public UITextButton retryButton;

	public TextMesh levelTitle;
	public TextMesh lifeLost;

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start () {

		close_overlay = false;
		
		open_overlay = true;
		close_overlay_on_default = false;

		base.Start ();

		retryButton.OnPress += RetryLevel;
		retryButton.SetText (Locale.GetString ("RETRY"));

		lifeLost.text = Locale.GetString ("LIFE_LOST");

		if (LevelManager.CurrentLevelIsFGM()) {
			levelTitle.text = Locale.GetString("FAIRY_GODMOTHER");
		} else {
			levelTitle.text = Locale.GetString("LEVEL_NAME") + " " + LevelManager.CurrentLevelIndex();
		}
		UserData.Instance.UpdateLives ();
	}


	private void RetryLevel ()
	{
		UserData.Instance.UpdateLives ();
		
		if (UserData.Instance.GetLives () > 0) {	
			StartClosing (() => {
				
				// The restart runs in the callback handed to StartClosing, after the window has
				// closed.
				GameObject.Find ("Board").GetComponent<ConnectGame> ().RestartLevel ();
				return;
				
			});
			
		} else {
			
			GlobalVars.showBuyLives = true;
			// This branch leaves without calling StartClosing.
			ReturnToSagaScreen ();
		}
		
		
	}
	public void ReturnToSagaScreen(){
		ConnectGame cg = GameObject.Find ("Board").GetComponent<ConnectGame>();


		cg.ReturnToSagaScreen();
	}
}
