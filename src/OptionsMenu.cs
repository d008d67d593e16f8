/*
 * Adds how-to-play and about buttons to the shared options window, and each opens its window only
 * for the two known menuType names. Subclasses set menuType after base.Start, so the handlers read
 * it at press time.
 */
using UnityEngine;

public class OptionsMenu : BaseOptionsMenu {
	public UITextButton buttonHowToPlay;
	public UITextButton buttonAbout;

	protected override void Start() {
		base.Start();

		buttonHowToPlay.OnPress += onHowToPlay;
		buttonAbout.OnPress += onAbout;

		buttonHowToPlay.SetText(Locale.GetString("HOW_TO_PLAY"));
		buttonAbout.SetText(Locale.GetString("ABOUT"));
	}

	private void onHowToPlay() {
		// Any other menuType value, including an unset one, makes the press do nothing.
		switch (menuType) {
			case "OptionsMenu1": {
				Singleton<UIManager>.Instance.ShowInteractiveWindow<HowToPlay>(null, null);
			} break;
			case "OptionsMenu2": {
				Singleton<UIManager>.Instance.ShowInteractiveWindow<HowToPlay>(null, null);
			} break;
		}
	}

	private void onAbout() {
		switch (menuType) {
			case "OptionsMenu1": {
				Singleton<UIManager>.Instance.ShowInteractiveWindow<About>(null, null);
			} break;
			case "OptionsMenu2": {
				Singleton<UIManager>.Instance.ShowInteractiveWindow<About>(null, null);
			} break;
		}
	}
}
