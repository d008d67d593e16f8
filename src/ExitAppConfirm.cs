/*
 * A yes/no prompt with localized labels that quits the application on yes and closes itself on no.
 */
using UnityEngine;

public class ExitAppConfirm : UIInteractiveWindow 
{
	public TextMesh quitText;
	public UITextButton yesButton;
	public UITextButton noButton;
	
	protected override void Start()
	{
		base.Start();
		quitText.text = Locale.GetString("EXIT_CONFIRMATION");

		yesButton.SetText( Locale.GetString("YES") );
		noButton.SetText( Locale.GetString("NO") );
		
		yesButton.OnPress += OnConfirm;
		noButton.OnPress += StartClosing;
	}

	void OnConfirm()
	{
		Application.Quit();
	}
}
