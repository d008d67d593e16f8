/*
 * Options variant that sets menuType after the shared Start; its restore handler shows a success
 * message with duration -1.
 */
using UnityEngine;

public class OptionsMenu1 : OptionsMenu {
	public UITextButton buttonRestorePurchases;
	public UITextButton buttonToggleNotifications;

	protected override void Start() {
		base.Start();

		menuType = "OptionsMenu1";
	}

	private void onRestorePurchase() {
		Singleton<UIManager>.Instance.ShowTimedMessage(Locale.GetString("RESTORE_SUCCESS_TEXT"), null, "Default", 0, -1.0f);
	}

	private void onToggleNotifications() {
	}
}
