/*
 * Runs the saga map screen: it builds the active chapter's level list, centres the map on the
 * newest level, wires the saga menu buttons and turns taps on level icons into level prompts. The
 * shared isLoading flag, together with GlobalVars.unlockNextLevelAnim, decides whether Update
 * processes map input. Windows and the chapter transition set isLoading and clear it from their
 * close callbacks or when they finish. Start must run its setup before input is accepted, so
 * isLoading starts true and is cleared only once the loading overlay has been removed.
 */
using System.Collections;
using UnityEngine;

public class SagaScreen : MonoBehaviour {
	public Levels levels;
	public SagaMap sagaMap;
	/// <summary>
	/// While true, Update skips map input and music checks; each window opened here sets it and
	/// clears it from its close callback.
	/// </summary>
	public bool isLoading;
	private UITextButton buttonPrevChapter;
	private UITextButton buttonNextChapter;
	/// <summary>
	/// The level icon currently held down, or null; handleLevelTap keeps it in step with down,
	/// drag, up and click events.
	/// </summary>
	private LevelIcon currentIcon;
	
	void Awake() {
		Application.targetFrameRate = GlobalVars.fpsLimit;
		isLoading = true;
		currentIcon = null;
	}
	
	void Start() {
		// On a first launch lastLevelUnlocked is 0, so level 1 is unlocked and saved, and the
		// unlock animation flag is raised.
		if (UserData.Instance.lastLevelUnlocked == 0) {
			UserData.Instance.lastLevelUnlocked = 1;
			UserData.Instance.Save ();
			GlobalVars.unlockNextLevelAnim = true;
			Singleton<UIManager>.Instance.teaiInchisDinIcs = true;
		}
		levels.SelectActiveChapter();
		levels.GetLevelList().PopulateLevelList();
		levels.GetLevelList().UpdateLevelListVisuals();
		CenterOnLastLevel();
		levels.GetLevelList().UnlockLevel();
		ShowSagaMenu();
		levels.GetLevelList().StartSagaChapterAnimation();
		// The rating prompt is only offered once more than ten levels are unlocked, for example
		// from level 11 onward.
		if (UserData.Instance.lastLevelUnlocked > 10) {
			RateThisApp.instance.TryShowAppRater(Locale.GetString("APP_RATE_TITLE"), Locale.GetString("APP_RATE_MESSAGE_GENERIC"), Locale.GetString("APP_RATE_BUTTON_RATE"), Locale.GetString("APP_RATE_BUTTON_NEVER"), Locale.GetString("APP_RATE_BUTTON_CANCEL"), false, 0);
		}
		// A pending lives shop request is handled here, after the overlay is gone; clearing
		// isLoading then lets Update start processing map input.
		MainController.Instance.RemoveLoadingOverlay(delegate() {
			if (GlobalVars.showBuyLives) {
				GlobalVars.showBuyLives = false;
				ShowLivesShopWindow();
			}
			isLoading = false;
		});
	}

	protected void CenterOnLastLevel() {
		sagaMap.CenterOnPoint( levels.GetLastLevelPosition() );
	}

	protected void ShowSagaMenu() {
		SagaMenu sagaMenu = Singleton<UIManager>.Instance.ShowWindow<SagaMenu>();
		sagaMenu.main_screen = this;
		sagaMenu.buttonStore.OnPress += ShowShopWindow;
		sagaMenu.buttonOptions.OnPress += ShowOptionsMenu;
		sagaMenu.buttonNextChapter.OnPress += OnNextChapter;
		sagaMenu.buttonPrevChapter.OnPress += OnPrevChapter;
		// C# multicast delegates run in subscription order, so ManageChapterButtons runs after
		// OnNextChapter or OnPrevChapter on the same press.
		sagaMenu.buttonNextChapter.OnPress += ManageChapterButtons;
		sagaMenu.buttonPrevChapter.OnPress += ManageChapterButtons;
		sagaMenu.buttonUnlockNext.OnPress += OnUnlockNext;
		sagaMenu.buttonLives.OnPress += ShowLivesShopWindow;
		sagaMenu.buttonButterflies.OnPress += ShowRewardsInfo;
		// The button references must be stored before ManageChapterButtons is called, because it
		// reads them.
		buttonPrevChapter = sagaMenu.buttonPrevChapter;
		buttonNextChapter = sagaMenu.buttonNextChapter;
		ManageChapterButtons();
		levels.GetLevelList().OnNextLevelTransition += OnNextLevelTransition;
	}

	protected void ManageChapterButtons() {
		if (levels.ActiveChapterNo == 0) {
			buttonPrevChapter.gameObject.SetActive(false);
		} else {
			buttonPrevChapter.gameObject.SetActive(true);
		}
		// With four chapters the last index is 3, so on chapter 3 the next button is hidden and on
		// chapter 0 the previous one is hidden.
		if (levels.ActiveChapterNo == levels.ChapterList.Length-1) {
			buttonNextChapter.gameObject.SetActive(false);
		} else {
			buttonNextChapter.gameObject.SetActive(true);
		}
	}

	protected void ShowTimedMessage(string text) {
		Singleton<UIManager>.Instance.ShowTimedMessage(text);
	}

	protected void ShowOptionsMenu() {
		isLoading = true;
		Singleton<UIManager>.Instance.ShowWindow<OptionsMenu2>(delegate() { isLoading = false; });
	}

	public void ShowShopWindow(){
		if (GlobalVars.unlockNextLevelAnim == false) {
			isLoading = true;
			Singleton<UIManager>.Instance.ShowStoreMenu(delegate() { isLoading = false; }, 0, true);
		}
	}

	public void ShowLivesShopWindow(){
		// The lives shop opens only when lives are below the maximum; at full lives the tap does
		// nothing.
		if (UserData.Instance.GetLives() < GlobalVars.maxLives && GlobalVars.unlockNextLevelAnim == false) {
			isLoading = true;

			// Closing the window clears isLoading; the second callback opens the store, whose own
			// close clears isLoading again.
			Singleton<UIManager>.Instance.ShowInteractiveWindow<BuyLifes>(delegate() { isLoading = false; },delegate() {
				Singleton<UIManager>.Instance.ShowStoreMenu(delegate() { isLoading = false; }, 0, true);
			});

		}
		
	}

	public void ShowRewardsInfo(){
		isLoading = true;
		Singleton<UIManager>.Instance.ShowInteractiveWindow<RewardInfo>(delegate() { isLoading = false; }, delegate() { isLoading = false; });
	}

	public void OnNextChapter() {
		// This is normally prevented through button state changes however it's possible to tap the buttons before they have changed
		if ( levels.ActiveChapterNo + 1 > levels.ChapterList.Length-1 ) {
			return;
		}

		if (GlobalVars.unlockNextLevelAnim == false) {
			isLoading = true;
			StartCoroutine(ChapterTransition(false));
		}
	}
	
	public void OnPrevChapter() {
		// This is normally prevented through button state changes however it's possible to tap the buttons before they have changed
		if ( levels.ActiveChapterNo - 1 < 0 ) {
			return;
		}

		if (GlobalVars.unlockNextLevelAnim == false) {
			isLoading = true;
			StartCoroutine(ChapterTransition(true));
		}
	}

	public void OnUnlockNext() { 
		// Raises lastLevelUnlocked by one, up to MAX_LEVELS, and rebuilds the list so the new
		// unlock is shown.
		if (UserData.Instance.lastLevelUnlocked < UserData.MAX_LEVELS && GlobalVars.unlockNextLevelAnim == false) {
			UserData.Instance.lastLevelUnlocked++;
			levels.GetLevelList().PopulateLevelList();
			levels.GetLevelList().UpdateLevelListVisuals();
			levels.GetLevelList().UnlockLevel();
			ManageChapterButtons();
		}
	}


	public void OnNextLevelTransition(){ 
		// start new level here

		int level = UserData.Instance.lastLevelUnlocked;
		// Ignored while the loading overlay is visible, so no prompt appears over it.
		if (MainController.Instance.loadingOverlay.visible)
			return;
		// The current level is set before the range check, so it is set even past MAX_LEVELS.
		LevelManager.SetCurrentLevel( level, false );
		if (level <= UserData.MAX_LEVELS) {
			// The prompt is shown only while this flag is false; Start sets it true on a first
			// launch.
			if (Singleton<UIManager>.Instance.teaiInchisDinIcs == false) { //daca teai inchis dincolo, fara prompt
				Singleton<UIManager>.Instance.teaiInchisDinIcs = false;
				isLoading = true;
				Singleton<UIManager>.Instance.ShowLevelPrompt(delegate() { StartLevel(level); }, 
				                                              delegate() { isLoading = false; }, level);
			}
		}
		// One past the last level means the game is finished; the wrapped ending text is shown for
		// 4 seconds.
		if (level > UserData.MAX_LEVELS) // oprit cand terminam jocul
		{ 
			Singleton<UIManager>.Instance.ShowTimedMessage(Locale.GetWrappedString("ENDING_MESSAGE", 32), 4f);
		}
	}

	protected T GetTappedObject<T>(UIInputEvent e) where T : MonoBehaviour {
		// A zero-length 2D raycast at the tap's world point returns whichever collider lies under
		// that point.
		Vector3 worldPosition = Camera.main.ScreenToWorldPoint( e.position );
		RaycastHit2D hitInfo = Physics2D.Raycast( new Vector2(worldPosition.x, worldPosition.y), Vector2.zero, 0.0f );
		
		T tapped = null;
		if (hitInfo.collider != null && hitInfo.collider.gameObject != null) {
			tapped = hitInfo.collider.gameObject.GetComponent<T>();
		}
		// The event is consumed only when a component of type T was hit, so misses stay available
		// to other input handlers.
		if (tapped != null) {
			Singleton<UIInputManager>.Instance.ConsumeEvent(e);
		}
		
		return tapped;
	}

	public void LateUpdate() {
		// Must be call in LateUpdate or else some input events will get missed
		Singleton<UIInputManager>.Instance.UpdateInput();
	}
	
	void Update() {	
		// Lives are updated every frame, even while loading, so their timers keep running behind
		// windows and transitions.
		UserData.Instance.UpdateLives();
		if (isLoading) { return; }

		Singleton<AudioManager>.Instance.CheckUserMusic();

		// Don't process saga map touches if we're in one of the blocking menus
		if (Singleton<UIManager>.Instance.HasActiveWindow() 
		    && Singleton<UIManager>.Instance.GetCurrentWindow().GetType() != typeof(SagaMenu)) {
			if (!GlobalVars.unlockNextLevelAnim) {
				sagaMap.UpdateZoom();
			}
			return;
		}

		if (GlobalVars.unlockNextLevelAnim == false) {
			sagaMap.UpdateSagaMap();
			handleLevelTap();
		}
	}

	void handleLevelTap() {
		if (isLoading) { return; }
	
		// Each frame polls down, drag, up and click events in that order, and each kind can change
		// currentIcon.
		UIInputEvent downEvent = Singleton<UIInputManager>.Instance.GetDownEvent();
		if ( downEvent != null ) 	
		{
			LevelIcon hit = GetTappedObject<LevelIcon>(downEvent);
			// Locked icons never become pressed; when a different icon was already held, it also
			// receives OnDown and the new hit replaces it.
			if(hit != null && !hit.isLocked)
			{
				hit.OnDown();
				if(currentIcon!=null)
				{
					if(currentIcon != hit)
					{
						currentIcon.OnDown();
						currentIcon = hit;
					}
				}
				else
				{
					currentIcon = hit;
				}
			}
		}

		// Dragging off the held icon cancels its press.
		UIInputEvent dragEvent = Singleton<UIInputManager>.Instance.GetDragEvent();
		if ( dragEvent != null )
		{
			LevelIcon hit = GetTappedObject<LevelIcon>(dragEvent);
			if(currentIcon!=null && currentIcon != hit)
			{
				currentIcon.OnCancel();
				currentIcon = null;
			}
		}

		UIInputEvent upEvent= Singleton<UIInputManager>.Instance.GetUpEvent();
		// Releasing always cancels the held press; a click is then handled on its own below.
		if(upEvent != null && currentIcon != null)
		{
			currentIcon.OnCancel();
			currentIcon = null;
		}

		UIInputEvent clickEvent = Singleton<UIInputManager>.Instance.GetClickEvent();
		if ( clickEvent != null )
		{
			LevelIcon hit = GetTappedObject<LevelIcon>(clickEvent);
			if(currentIcon!=null && currentIcon != hit)
			{
				currentIcon.OnCancel();
				currentIcon = null;
			}
			if (hit != null && !hit.isLocked) {
				// Icons beyond MAX_LEVELS show the ending message instead of a prompt.
				if (hit.levelNum > UserData.MAX_LEVELS) {
					Singleton<UIManager>.Instance.ShowTimedMessage(Locale.GetWrappedString("ENDING_MESSAGE", 32), 4f);
				} else {
					LevelManager.SetCurrentLevel(hit.levelNum, false);
					// With zero lives, the tap opens the lives shop instead of the level prompt.
					if (UserData.Instance.GetLives() > 0) {
						isLoading = true;
						Singleton<UIManager>.Instance.ShowLevelPrompt(delegate() { StartLevel(hit.levelNum); }, 
					          delegate() { isLoading = false; }, hit.levelNum);
					} else {
						ShowLivesShopWindow();
					}				
				}			
			}
		}
	}

	private void StartLevel(int levelNum){
		Singleton<UIManager>.Instance.CloseAllWindows();
		// The zoom is copied into GlobalVars.mapZoom before the scene change; OnDestroy does the
		// same.
		GlobalVars.mapZoom = sagaMap.zoomLevel;
		MainController.Instance.StartSceneTransition("mixedScene");
		Analytics.LogGameActionStart();
		Analytics.LogGameActionFTUE( Analytics.FTUEvent.level_1_play_button_pressed, levelNum);
	}

	private IEnumerator ChapterTransition( bool prev ) {
		// Hide the buttons while transitioning
 		SagaMenu menu = (SagaMenu)FindObjectOfType(typeof(SagaMenu));
		levels.GetLevelList().FadeButtons();
		yield return new WaitForSeconds(0.01f);
		menu.HideButtons();

		// The current background sprites are copied into the overlay images before
		// levels.onPrevButton or onNextButton runs.
		sagaMap.transitionTopImage.sprite = sagaMap.topImage.sprite;
		sagaMap.transitionBottomImage.sprite = sagaMap.bottomImage.sprite;
		
		// We want the icon to fade and the background to swirl

		yield return new WaitForSeconds(0.5f);
		
		// Screen rotation stays disabled while the overlay is shown; it is enabled again once the
		// loop ends.
		Singleton<UIInputManager>.Instance.DisableScreenRotation(true);
		sagaMap.transitionTopImage.enabled = true;
		sagaMap.transitionBottomImage.enabled = true;
		// The overlay's parent is matched to the map's position and scale so it lines up with the
		// backgrounds it covers.
		sagaMap.transitionTopImage.transform.parent.transform.position = sagaMap.transform.position;
		sagaMap.transitionTopImage.transform.parent.transform.localScale = sagaMap.transform.localScale;

		// Update backgrounds
		if (prev) {
			levels.onPrevButton();
			sagaMap.transitionTopImage.materials[0].SetFloat ("_a_factor", 0);
			sagaMap.transitionBottomImage.materials[0].SetFloat ("_a_factor", 0);
			sagaMap.transitionTopImage.materials[0].SetFloat ("_aa_factor", 1);
			sagaMap.transitionBottomImage.materials[0].SetFloat ("_aa_factor", 1);
		} else {
			levels.onNextButton();
			sagaMap.transitionTopImage.materials[0].SetFloat ("_a_factor", 1);
			sagaMap.transitionBottomImage.materials[0].SetFloat ("_a_factor", 1);
			sagaMap.transitionTopImage.materials[0].SetFloat ("_aa_factor", 0);
			sagaMap.transitionBottomImage.materials[0].SetFloat ("_aa_factor", 0);
		}

		sagaMap.transitionTopImage.materials[0].SetFloat ("_dx", (0));
		sagaMap.transitionBottomImage.materials[0].SetFloat ("_dx", (0));
		sagaMap.transitionTopImage.materials[0].SetFloat ("_dy", (1));
		sagaMap.transitionBottomImage.materials[0].SetFloat ("_dy", (0));

		levels.GetLevelList().PopulateLevelList();
		levels.GetLevelList().UpdateLevelListVisuals();
		// Behind the overlay the map is reset to minimum zoom and centred on the last level of the
		// new chapter.
		sagaMap.Zoom(sagaMap.zoomMin);
		CenterOnLastLevel();
		menu.HideButtons();

		float time = 0;
		sagaMap.transitionTopImage.materials[0].SetFloat ("_time", time);
		sagaMap.transitionBottomImage.materials[0].SetFloat ("_time", time);
		// Steps of 1/30 s mean about 30 passes, so the shader's _time rises from 0 to about 2 over
		// roughly one second.
		float timestep = (float)1.0/30;
		while (time < 1) {
			time += timestep;
			sagaMap.transitionTopImage.materials[0].SetFloat ("_time", time*2);
			sagaMap.transitionBottomImage.materials[0].SetFloat ("_time", time*2);
			yield return new WaitForSeconds(timestep);
		}
		
		// Input is allowed again only after the overlay is hidden, rotation is restored and the
		// chapter buttons are refreshed.
		sagaMap.transitionTopImage.enabled = false;
		sagaMap.transitionBottomImage.enabled = false;
		Singleton<UIInputManager>.Instance.EnableScreenRotation(true);
		
		menu.ShowButtons();
		ManageChapterButtons();
		isLoading = false;
	}

	void OnDestroy() {
		// The map may already be destroyed, so the zoom is saved only when it still exists.
		if(sagaMap != null)
		GlobalVars.mapZoom = sagaMap.zoomLevel;
		sagaMap = null;
		levels = null;
	}
}
