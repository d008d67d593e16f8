/*
 * Runs the saga map overlay window. Start hides the unlock button and turns off the pause overlay
 * and scaling before the base setup runs. It then shows the total stars over all unlocked levels,
 * labels the store button and logs an analytics event. While the attached screen is loading,
 * Update only rescales the window. HideButtons and ShowButtons switch the map's navigation buttons
 * off and on.
 */
using UnityEngine;

public class SagaMenu : UIInteractiveWindow {
	public UITextButton buttonPrevChapter;
	public UITextButton buttonNextChapter;
	public UITextButton buttonStore;
	public UITextButton buttonOptions;
	public UITextButton buttonUnlockNext;
	public UIButton buttonButterflies;
	public UIButton buttonLives;
	
	public TextMesh starsText;

	public SagaScreen main_screen = null;
	
	protected override void Start () {
		buttonUnlockNext.gameObject.SetActive(false);

		// These fields are set before base.Start() so that the base setup already sees the new
		// values.
		use_pause_overlay = false;
		scale = false;
		
		base.Start ();

		int levelStars = 0;
		// Sums stars for levels 0 to lastLevelUnlocked - 1. For example, three unlocked levels
		// with 3, 2 and 0 stars show "5", and no unlocked levels show "0".
		for(int i = 0; i < UserData.Instance.lastLevelUnlocked; ++i)
		{
			levelStars += UserData.Instance.GetLevelStars(i);
		}
		starsText.text = "" + levelStars;

		buttonStore.SetText(Locale.GetString("STORE"));

		Analytics.LogGameActionFTUE(Analytics.FTUEvent.saga_map_displayed, 0);
	}
	
	protected override void OnBackButton () {
		// The back button does exactly what pressing the options button does.
		buttonOptions.OnPressed();
	}
	
	protected override void Update () {
		if(main_screen != null)
		{
			if(main_screen.isLoading) // resize while loading
			{
				// While loading, only the window's scale is refreshed and base.Update() is skipped
				// for that frame.
				ScaleToScreen();
			}
			else
			{
				base.Update();
			}
		}
		else
		{
			base.Update();
		}
	}
	
	public void HideButtons()
	{
		buttonPrevChapter.gameObject.SetActive(false);
		buttonNextChapter.gameObject.SetActive(false);
		buttonStore.gameObject.SetActive(false);
		buttonUnlockNext.gameObject.SetActive(false);
		buttonButterflies.gameObject.SetActive(false);
		buttonLives.gameObject.SetActive(false);
	}

	public void ShowButtons()
	{
		Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.panel_in_sfx, false);
		buttonPrevChapter.gameObject.SetActive(true);
		buttonNextChapter.gameObject.SetActive(true);
		buttonStore.gameObject.SetActive(true);
		// The unlock button stays hidden even when the other buttons come back.
		buttonUnlockNext.gameObject.SetActive(false);
		buttonButterflies.gameObject.SetActive(true);
		buttonLives.gameObject.SetActive(true);
	}
}
