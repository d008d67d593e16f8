/*
 * Asks whether to restart the level. Start fills the texts from the level data of the Board
 * object's ConnectGame, and confirming closes the window and then restarts the level.
 */
using UnityEngine;

public class RetryConfirm : UIInteractiveWindow {
	public UITextButton confirmButton;
	public TextMesh levelText;
	public TextMesh sureText;
	public TextMesh loseLifeText;

	protected override void Start() {
		close_overlay = false;
		open_overlay = true;
		close_overlay_on_default = false;
		
		base.Start();

		confirmButton.OnPress += OnConfirm;

		LevelData data = GameObject.Find("Board").GetComponent<ConnectGame>().levelData;
			
		levelText.text = Locale.GetString(data.levelTitle);

		sureText.text = Locale.GetString("ARE_YOU_SURE");
		loseLifeText.text = Locale.GetString("LOSE_LIFE");
		confirmButton.SetText(Locale.GetString("RETRY"));
	}

	private void OnConfirm() {
		StartClosing(() => {
			// The restart runs in the close callback, so it happens after the closing transition.
			GameObject.Find("Board").GetComponent<ConnectGame>().RestartLevel();
		});
	}
}
