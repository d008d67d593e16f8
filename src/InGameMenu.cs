/*
 * Pause menu for a running level. Start sets the level title, wires the three buttons and labels
 * them. Continue only closes the window. Retry and Exit close with close_overlay cleared and pass
 * StartClosing a callback that runs afterwards. The callback refreshes lives, then checks the
 * board's moved flag to decide whether to go through the lost-life popup first.
 */
using UnityEngine;

public class InGameMenu : BaseOptionsMenu {

	public UITextButton buttonExitGame;
	public UITextButton buttonContinue;
	public UITextButton buttonRetryLevel;
	public TextMesh title;

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start () {
		base.Start ();
		
		TextMesh txt = transform.FindChild ("TextLevelName").GetComponent<TextMesh>();

		// A fairy godmother level shows its own name instead of "LEVEL_NAME" plus the level index.
		if (LevelManager.CurrentLevelIsFGM()) {
			txt.text = Locale.GetString("FAIRY_GODMOTHER");
		} else {
			txt.text = Locale.GetString("LEVEL_NAME") + " " + LevelManager.CurrentLevelIndex();
		}
		
		buttonExitGame.OnPress += ExitToMainMenu;
		buttonContinue.OnPress += Continue;
		buttonRetryLevel.OnPress += RetryLevel;

		buttonExitGame.SetText( Locale.GetString("EXIT"));
		buttonContinue.SetText (Locale.GetString("CONTINUE"));
		buttonRetryLevel.SetText (Locale.GetString("RETRY"));


		// Needs a scene object named "Board" with a ConnectGame; it is looked up even when title
		// is null.
		LevelData levelData = GameObject.Find ("Board").GetComponent<ConnectGame> ().levelData;
		if (title != null) {
			title.text = levelData.levelTitle;
		}

		menuType="InGameMenu";
	}

	protected void Continue(){
		StartClosing();
	}

	protected void RetryLevel(){
		close_overlay=false;
		System.Action callback = () => {
			UserData.Instance.UpdateLives();

			ConnectGame cg = GameObject.Find ("Board").GetComponent<ConnectGame>();

			// An unmoved board restarts straight away; only a moved board goes through
			// ShowLostLife.
			if (cg.moved) {
				// Lives are read after UpdateLives. With none left, showBuyLives is set and the
				// player goes to the saga screen instead of restarting.
				if (UserData.Instance.GetLives() > 0) {					
					Singleton<UIManager>.Instance.ShowLostLife(() => {	
						cg.RestartLevel();
						return;
					}, -1);

				} else {

					GlobalVars.showBuyLives = true;
					ReturnToSagaScreen();
				}
			} else {
				cg.RestartLevel();
			}

			return;
		};

		StartClosing (callback);
	}

	protected void ExitToMainMenu(){
		close_overlay=false;
		System.Action callback = () => {
			UserData.Instance.UpdateLives();

			ConnectGame cg = GameObject.Find ("Board").GetComponent<ConnectGame>();

			if (cg.moved) {
				// Unlike RetryLevel, exit shows the lost-life popup whenever the board has moved,
				// whatever the lives count.
				Singleton<UIManager>.Instance.ShowLostLife(() => {	
					
					cg.ReturnToSagaScreen();
					return;
					
				}, -1);
				
			} else {
				cg.ReturnToSagaScreen();
			}
			
			return;
		};

		StartClosing (callback);
	}

	/// <summary>
	/// Also used by RetryLevel's no-lives branch.
	/// </summary>
	public void ReturnToSagaScreen(){
		ConnectGame cg = GameObject.Find ("Board").GetComponent<ConnectGame>();
		cg.ReturnToSagaScreen();
	}
}
