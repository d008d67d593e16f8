/*
 * Shows a yes/no confirmation dialog. The default button must be a UITextButton labelled "yes",
 * and the close button one labelled "no".
 */
using UnityEngine;

public class SureExit : UIInteractiveWindow
{
	public TextMesh sureText;
	
	protected override void Start()
	{
		base.Start();
		
		this.sureText.text = Locale.GetWrappedString("LINK_CONFIRMATION", 24);
		(this.defaultButton as UITextButton).SetText(Locale.GetString("YES"));
		(this.closeButton as UITextButton).SetText(Locale.GetString("NO"));
	}
}
