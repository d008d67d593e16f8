/*
 * Runs a tutorial popup shown after losing a level. It offers the powerup the lose condition calls
 * for, using the moves sprite and text for AddMoves and the time versions otherwise. The OK button
 * and the powerup button do the same thing: both close the window, then resume music, use the
 * active powerup and log an analytics event.
 */
using System;
using UnityEngine;

public class UsePowerUpTutorial : UIInteractiveWindow
{
	public UITextButton okButton;
	public UITextButton powerButton;
	
	public TextMesh failText;
	public TextMesh warryText;
	public TextMesh powerText;
	public TextMesh tryText;
	
	public Sprite addMovesSprite;
	public Sprite addTimeSprite;
	private Powerup usablePowerup;
	
	protected override void Start()
	{
		base.Start();
		
		okButton.OnPress += onYesButton;
		powerButton.OnPress += onYesButton;
		
		DisplayPowerup();
		
		failText.text = Locale.GetString("END_SHORT_LOSE");
		warryText.text = Locale.GetWrappedString("NO_WORRY", 16);
		tryText.text = Locale.GetWrappedString("TRY_FOR_FREE", 24);
		okButton.SetText(Locale.GetString("BUTTON_OK"));

		usablePowerup = PowerupManager.Instance.GetLoseConditionPowerup();

		// Any powerup type other than AddMoves gets the time sprite and tutorial text.
		if(usablePowerup.Type == Powerup.Types.AddMoves)
		{
			powerButton.GetComponent<SpriteRenderer>().sprite = addMovesSprite;
			powerText.text = Locale.GetWrappedString("TUTORIAL_MENU_MOVES_1", 24);
		}
		else
		{
			powerButton.GetComponent<SpriteRenderer>().sprite = addTimeSprite;
			powerText.text = Locale.GetWrappedString("TUTORIAL_MENU_TIME_1", 24);
		}
		
		okButton.gameObject.SetActive(true);
	}
	
	private void DisplayPowerup()
	{
		usablePowerup = PowerupManager.Instance.GetLoseConditionPowerup();
		
		if(usablePowerup.Type == Powerup.Types.AddMoves)
		{
			powerButton.GetComponent<SpriteRenderer>().sprite = addMovesSprite;
		}
		else
		{
			powerButton.GetComponent<SpriteRenderer>().sprite = addTimeSprite;
		}
	}
	
	private void onYesButton()
	{
		// The music and powerup actions are passed to StartClosing as a callback. The analytics
		// event below is logged right away when the button is pressed, not inside that callback.
		StartClosing(delegate {
			Singleton<AudioManager>.Instance.PlayMusic();
			PowerupManager.Instance.UseActivePowerup(true);
		} );
		Analytics.LogGameActionFTUE(Analytics.FTUEvent.level_7_fail_ok_button_pressed, 0);
	}
}
