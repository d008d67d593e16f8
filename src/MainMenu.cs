/*
 * Runs the title menu. Start wires four buttons, sets their localized labels and logs that the
 * menu was shown. Play starts a scene transition, options opens a window, and back asks the player
 * to confirm leaving the app.
 */
using UnityEngine;
using System.Collections;

public class MainMenu : UIInteractiveWindow {
	public UITextButton buttonPlay;
	public UITextButton buttonFacebook;
	public UITextButton buttonMoreCytera;
	public UITextButton buttonOptions;
	
	protected bool menu_active;

	protected override void Start() {
		// These flags are set before base.Start so that the base setup sees them.
		scale = false; //don't scale it again
		use_pause_overlay = false;
		base.Start();

		buttonPlay.OnPress += onButtonPlay;
		buttonFacebook.OnPress += onButtonFacebook;
		buttonMoreCytera.OnPress += onButtonCytera;
		buttonOptions.OnPress += onButtonOptions;

		buttonPlay.SetText(Locale.GetString("MENU_PLAY"));
		buttonFacebook.SetText(Locale.GetString("FACEBOOK_LOGIN"));

		Analytics.LogGameActionFTUE(Analytics.FTUEvent.main_menu_displayed,0);
		ScaleToScreen();
	}
	
	private void onButtonPlay() {
		// menu_active is set by both play and options, but only the options close callback resets
		// it.
		menu_active = true;
		StartCoroutine(WaitAndLoadNextScene(0.0f));
		
		Analytics.LogGameActionFTUE(Analytics.FTUEvent.play_button_pressed,0);
	}

	private void onButtonFacebook() {
		StartClosing(() => {

		});
	}

	private void onButtonCytera() {

		// With no network connection, a message is shown with duration -1 instead of calling
		// ReferralStoreManager.Show.
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			Singleton<UIManager>.Instance.ShowTimedMessage(Locale.GetWrappedString("LOGIN_FAILED_TEXT", 32), null, "Default", 0, -1.0f);
		} else {
			Debug.Log ("[ButtonCytera] Call native MoreCytera...");
			ReferralStoreManager.Show ();
		}
	}

	private void onButtonOptions() {
		menu_active = true;
		Singleton<UIManager>.Instance.ShowWindow<OptionsMenu1>(() => {
			menu_active = false;
		});
	}

	protected override void OnBackButton() {
		Singleton<UIManager>.Instance.ShowWindow<ExitAppConfirm>(null);
	}

	/// <summary>
	/// The scene change waits for the given delay inside a coroutine; onButtonPlay passes zero.
	/// </summary>
	private IEnumerator WaitAndLoadNextScene(float time) {
		yield return new WaitForSeconds(time);
		MainController.Instance.StartSceneTransition("saga");
	}

	protected override void Update() {
		base.Update();
	}
}
