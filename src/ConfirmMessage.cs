/*
 * A single-button message window: SetText fills the title and body, and the continue button closes
 * it. Japanese, Chinese and Korean locales get wider body line spacing, 1.3 instead of 0.9.
 */
using System;
using UnityEngine;

public class ConfirmMessage : UIInteractiveWindow
{
	public UITextButton continueButton;
	public TextMesh messageText;
	public TextMesh titleText;

	protected override void Start()
	{
		base.Start ();

		continueButton.OnPress += this.StartClosing;
		continueButton.SetText( Locale.GetString("CONTINUE") );

		string currentLanguage = Locale.DetectLocale();
		if ( currentLanguage.StartsWith("ja") || currentLanguage.StartsWith("zh") || currentLanguage.StartsWith("ko") )
		{
			messageText.lineSpacing = 1.3f;
		}
		else
		{
			messageText.lineSpacing = 0.9f;
		}
	}

	public void SetText( string title, string message )
	{
		titleText.text = title;
		messageText.text = message;
	}
}
