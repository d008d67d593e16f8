/*
 * Options variant that adds a home button, which turns off the close overlay and moves to the
 * intro scene after the window closes.
 */
using UnityEngine;

public class OptionsMenu2 : OptionsMenu {
	public UITextButton buttonHome;

	protected override void Start() {
		base.Start();

		buttonHome.OnPress += onButtonHome;
		buttonHome.SetText(Locale.GetString("HOME"));

		menuType = "OptionsMenu2";
	}

	private void onButtonHome() {
		close_overlay = false;

		StartClosing (() => {
			MainController.Instance.StartSceneTransition ("intro");
		});
	}
}
