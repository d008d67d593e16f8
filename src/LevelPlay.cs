/*
 * Builds the pre-level window: it fills in the level title, the objective text, up to three goal
 * counters with icons, the best score, the stars and a row of four powerup buttons, then after a
 * delay turns on per-button cameras and selects a starting powerup. Awake hides the cameras before
 * anything is shown. Start fills the static content and schedules ShowCameras, and StartClosing
 * cancels that schedule and hides the cameras again. ShowCameras saves the culling masks of the
 * main and numbers cameras and HideCameras restores them, so the two must run in that order. Every
 * selection goes through SelectPowerupButton, which updates the manager and the button states
 * together.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelPlay : UIInteractiveWindow {
	/// <summary>
	/// There are three display slots for goal counters, and goalIcon holds the matching icon slots;
	/// DisplayTargetScore fills at most this many.
	/// </summary>
	public TextMesh[] goalDisplay = new TextMesh[3];
	public SpriteRenderer[] goalIcon = new SpriteRenderer[3];
	public Sprite fullStar;
	public Sprite emptyStar;
	/// <summary>
	/// Indexed by tile color minus one when a goal targets NormalTile tiles.
	/// </summary>
	public Sprite[] goalIconColors;
	public Sprite goalIconGoal;
	public Sprite goalIconBreak;
	public Sprite goalIconColorSlot;
	public Sprite goalIconLinkSlot;
	public Sprite goalIconTrap;
	public Sprite goalIconBreakBlocker;
	public Sprite goalIconSpreader;
	/// <summary>
	/// Four buttons are expected, because every loop over them runs to index 3.
	/// </summary>
	public MousePowerUpDualStateButton[] powerupButtons;
	/// <summary>
	/// Filled in Start from the manager; a null entry marks an empty button slot.
	/// </summary>
	private List<Powerup> selectablePowerups;

	/// <summary>
	/// Holds the clones of the scene's PowersCamera that ShowCameras makes, one per button;
	/// HideCameras destroys them and clears the list.
	/// </summary>
	private List<Camera> powersCameras;
	/// <summary>
	/// ShowCameras saves these culling masks before changing them and HideCameras restores them, so
	/// they hold meaningful values only after ShowCameras has run.
	/// </summary>
	private int mainCameraDefaultMask;
	private int numbersCameraDefaultMask;

	protected override void Awake() {
		// The list must exist before HideCameras runs, because HideCameras reads its Count.
		powersCameras = new List<Camera>();
		HideCameras();
		
		base.Awake();
	}

	protected override void  Start() {
		close_overlay = true;
		open_overlay = true;
		close_overlay_on_default = false;

		DisplayLevel();
	
		DisplayTargetScore();
		
		DisplayScore();
		
		DisplayStars();
		
		// Fetched before DisplayPowerups, which reads this list.
		selectablePowerups = PowerupManager.Instance.GetSelectablePowerups();
		DisplayPowerups();
		
		((UITextButton)defaultButton).SetText(Locale.GetString("MENU_PLAY"));

		// ShowCameras runs at 1.8 times the opening transition, so a 0.5 s transition gives a 0.9
		// s delay; StartClosing cancels the call if the window closes first.
		Invoke("ShowCameras", this.transitionInTime * 1.8f);

		base.Start();
	}

	/// <summary>
	/// The index must be valid for both selectablePowerups and powerupButtons. The chosen button
	/// goes Down and the other three go Up and get OnCancel, so exactly one button stays pressed.
	/// </summary>
	private void SelectPowerupButton(int index){
		SelectPowerup( selectablePowerups[index].Type );

		for (int i = 0; i < 4; i++) {
			if (i == index) {
				// The description message appears only when the button was Up, so pressing an
				// already selected button does not show it again.
				if(powerupButtons[i].state == UIDualStateButton.State.Up)
					Singleton<UIManager>.Instance.ShowTimedMessage(GetPowerupDescription(selectablePowerups[index].Type), null, "Numbers", 0, 3.0f);
				powerupButtons[i].SetState(UIDualStateButton.State.Down);
				powerupButtons[i].OnDown();
			} else {
				powerupButtons[i].SetState(UIDualStateButton.State.Up);
				powerupButtons[i].OnCancel();
			}
		}
	}

	private void SelectPowerup1() {
		SelectPowerupButton(0);
	}

	private void SelectPowerup2() {
		SelectPowerupButton(1);
	}
	
	private void SelectPowerup3() {
		SelectPowerupButton(2);
	}
	
	private void SelectPowerup4() {
		SelectPowerupButton(3);
	}
	
	private void SelectPowerup(Powerup.Types type) {
		PowerupManager.Instance.SetSelectedPowerup(type);
	}
	
	private void DisplayPowerups() {
		bool hasPowerups = false;
		// A value of -1 means no choice is enforced; any other value means only the button at that
		// index is offered.
		int enforcedPowerup = PowerupManager.Instance.GetEnforcedPowerupSelection();
		for (int i = 0; i < 4; i++) {
			// A slot is active when it holds a non-null powerup and either nothing is enforced or
			// it is the enforced index; with enforced 2, buttons 0, 1 and 3 take the else branch
			// even if their slots are filled.
			if (selectablePowerups.Count > i && selectablePowerups[i] != null && (enforcedPowerup == -1 || enforcedPowerup == i)) {
				powerupButtons[i].SetText(selectablePowerups[i].Count.ToString());
				GameObject powerupLabel = powerupButtons[i].transform.FindChild("TextName").gameObject;
				string powerupName = GetPowerupName(selectablePowerups[i].Type);
				powerupLabel.GetComponent<TextMesh>().text = powerupName;
				// Names are wrapped at 6 characters per line, so a two-line name is moved down 0.2
				// to keep it in place.
				if(powerupName.Contains("\n")) {
					powerupLabel.transform.localPosition += new Vector3(0f, -0.2f, 0f);
				}
					
				powerupButtons[i].SetAvailable(true);
				powerupButtons[i].transform.FindChild("Circle").gameObject.SetActive(false);
				
				hasPowerups = true;
				
			} else {
				powerupButtons[i].SetText(0.ToString());
				// An inactive slot still gets the name of powerup type 2 + i, but the label is
				// hidden on the next line.
				powerupButtons[i].transform.FindChild("TextName").GetComponent<TextMesh>().text = GetPowerupName((Powerup.Types)(2 + i));
				powerupButtons[i].transform.FindChild("TextName").gameObject.SetActive(false);
				powerupButtons[i].transform.FindChild("Circle").gameObject.SetActive(false);
				
				// The second SetAvailable argument separates an empty slot (true) from a filled
				// slot that is blocked by an enforced choice (false).
				if (selectablePowerups.Count <= i || selectablePowerups[i] == null ) {
					powerupButtons[i].SetAvailable(false, true);
				} else {
					powerupButtons[i].SetAvailable(false, false);
				}
			}
		}
		
		TextMesh buttonsSelectionText = transform.FindChild("SelectPowerup").GetComponent<TextMesh>();
		buttonsSelectionText.text = Locale.GetString("LEVEL_CHOOSE_COMPANION");


		// With no usable powerup, the button row and its caption are hidden, and the title,
		// ornament, objective text and goal icons move down by 1, 1.5, 2.2 and 2.2 units to fill
		// the space.
		if(!hasPowerups) {
			buttonsSelectionText.gameObject.renderer.material.color = new Color(buttonsSelectionText.gameObject.renderer.material.color.r, buttonsSelectionText.gameObject.renderer.material.color.g, buttonsSelectionText.gameObject.renderer.material.color.b , buttonsSelectionText.gameObject.renderer.material.color.a/4f);
			buttonsSelectionText.gameObject.SetActive( false );
			for (int i = 0; i < 4; i++) {
				powerupButtons[i].gameObject.SetActive( false );
			}
			
			TextMesh levelNameText = transform.FindChild("TextLevelName").GetComponent<TextMesh>();
			levelNameText.gameObject.transform.position += Vector3.down * 1.0f;

			GameObject ornament = transform.FindChild("Ornament").gameObject;
			ornament.transform.position += Vector3.down * 1.5f;

			TextMesh targetScore = transform.FindChild("TextTargetScore").GetComponent<TextMesh>();
			targetScore.gameObject.transform.position += Vector3.down * 2.2f;
			
			for (int i = 0; i < 3; i++) {
				goalIcon[i].gameObject.transform.position += Vector3.down * 2.2f;
			}
		}
	}
	
	/// <summary>
	/// Maps each powerup type to its localized name wrapped at 6 characters; any other type logs an
	/// error and returns the literal text "null", which DisplayPowerups then shows.
	/// </summary>
	protected string GetPowerupName(Powerup.Types type) {
		string powerupName;
		switch (type) {
		case Powerup.Types.AddMoves:
			powerupName = Locale.GetWrappedString("PLUS_5_MOVES", 6);
			break;
		case Powerup.Types.AddTime:
			powerupName = Locale.GetWrappedString("PLUS_15_SECONDS", 6);
			break;
		case Powerup.Types.Gus:
			powerupName = Locale.GetWrappedString("MOUSE_GUS", 6);
			break;
		case Powerup.Types.Jacqueline:
			powerupName = Locale.GetWrappedString("MOUSE_JACQUELINE", 6);
			break;
		case Powerup.Types.Matilda:
			powerupName = Locale.GetWrappedString("MOUSE_MATILDA", 6);
			break;
		case Powerup.Types.Teddy:
			powerupName = Locale.GetWrappedString("MOUSE_TEDDY", 6);
			break;
		case Powerup.Types.WishMagicTile:
			powerupName = Locale.GetWrappedString("POWERUP_WAND", 6);
			break;
		case Powerup.Types.ButterflyTile:
			powerupName = Locale.GetWrappedString("BUTTERFLY_POWERUP", 6);
			break;
		default:
			Debug.LogError("The powerup type \"" + type + "\" is not a valid one");
			powerupName = "null";
			break;
		}
		
		return powerupName;
	}

	/// <summary>
	/// Uses the same mapping as GetPowerupName, but returns the description shown by
	/// SelectPowerupButton, wrapped at 24 characters.
	/// </summary>
	protected string GetPowerupDescription(Powerup.Types type) {
		string s;
		switch (type) {
		case Powerup.Types.AddMoves:
			s = Locale.GetWrappedString("PLUS_5_MOVES_DESCRIPTION", 24);
			break;
		case Powerup.Types.AddTime:
			s = Locale.GetWrappedString("PLUS_15_SECONDS_DESCRIPTION", 24);
			break;
		case Powerup.Types.Gus:
			s = Locale.GetWrappedString("GUS_DESCRIPTION", 24);
			break;
		case Powerup.Types.Jacqueline:
			s = Locale.GetWrappedString("JACQUELINE_DESCRIPTION", 24);
			break;
		case Powerup.Types.Matilda:
			s = Locale.GetWrappedString("MATILDA_DESCRIPTION", 24);
			break;
		case Powerup.Types.Teddy:
			s = Locale.GetWrappedString("ESAU_DESCRIPTION", 24);
			break;
		case Powerup.Types.WishMagicTile:
			s = Locale.GetWrappedString("POWERUP_WAND", 24);
			break;
		case Powerup.Types.ButterflyTile:
			s = Locale.GetWrappedString("BUTTERFLY_DESCRIPTION", 24);
			break;
		default:
			Debug.LogError("The powerup type \"" + type + "\" is not a valid one");
			s = "null";
			break;
		}
		
		return s;
	}
	
	private void DisplayLevel() {
		TextMesh levelNameText = transform.FindChild("TextLevelName").GetComponent<TextMesh>();
		// FGM levels use a fixed title instead of a numbered one.
		if(LevelManager.CurrentLevelIsFGM()) {
			levelNameText.text = Locale.GetString("FAIRY_GODMOTHER");
		} else {
			levelNameText.text = Locale.GetString("LEVEL_NAME") + " " + LevelManager.CurrentLevelIndex();
		}
	}
	
	private void DisplayScore() {
		TextMesh bestScoreText = transform.FindChild("TextBestScore").GetComponent<TextMesh>();
		int LevelIndex = LevelManager.CurrentLevelIndex();		
		// Saved scores are read at CurrentLevelIndex() - 1, so level 5 reads entry 4; DisplayStars
		// uses the same offset.
		int levelBestScore = UserData.Instance.GetLevelScore(LevelManager.CurrentLevelIsFGM(),LevelIndex - 1);
		// A best score of zero or less hides the line entirely.
		if (levelBestScore > 0) {
			bestScoreText.text = Locale.GetString("BEST_SCORE") + " " + UserData.Instance.GetLevelScore(LevelManager.CurrentLevelIsFGM(),LevelIndex - 1);
		} else {
			bestScoreText.text = string.Empty;
			bestScoreText.gameObject.SetActive(false);
		}
	}
	
	private void DisplayStars() {
		Transform starContainer = transform.FindChild("StarContainer");
		// FGM levels show no stars: every star sprite is cleared and the method returns before
		// reading any saved stars.
		if(LevelManager.CurrentLevelIsFGM()) {
			for(int i = 0; i < starContainer.childCount; i++) {
				SpriteRenderer sprite = starContainer.GetChild(i).GetComponent<SpriteRenderer>();
				sprite.sprite = null;
			}
			return;
		}
		int levelStarCount = UserData.Instance.GetLevelStars(LevelManager.CurrentLevelIndex() - 1);
		for (int i = 0; i < starContainer.childCount; i++) {
			SpriteRenderer sprite = starContainer.GetChild(i).GetComponent<SpriteRenderer>();
			// With 2 saved stars and three children, children 0 and 1 get fullStar and child 2
			// gets emptyStar.
			if (i + 1 <= levelStarCount) {
				sprite.sprite = fullStar;
			} else {
				sprite.sprite = emptyStar;
			}
		}
	}
	
	/// <summary>
	/// Takes the objective text from the first win condition that has a non-zero requirement and a
	/// known tile type. It then fills the goal slots with the remaining counts of up to three
	/// unfinished goals, and falls back to the score target when none are left.
	/// </summary>
	private void DisplayTargetScore() {
		TextMesh targetScoreText = transform.FindChild("TextTargetScore").GetComponent<TextMesh>();
		LevelData data = LevelManager.GetCurrentLevel();

		// Add translations for all the goals that have a display text on the play menu
		bool foundMainGoal = false;
		if(data.winConditionsTiles.Count > 0) {
			foreach(WinConditionTiles cond in data.winConditionsTiles) {
				// Conditions that need zero tiles are skipped, and conditions of an unlisted tile
				// type are passed over while the scan continues.
				if(cond.amountRequired == 0)
					continue;
				if(cond.tileType == typeof(GoalTile)) {
					targetScoreText.text = Locale.GetString("MAP_OBJECTIVE_DROP_TILES");
					foundMainGoal = true;
					break;
				} else if(cond.tileType == typeof(BreakableSlot)) {
					targetScoreText.text = Locale.GetString("MAP_OBJECTIVE_SOOT");
					foundMainGoal = true;
					break;
				} else if(cond.tileType == typeof(ColorSlot)) {
					targetScoreText.text = Locale.GetString("MAP_OBJECTIVE_MATCH");
					foundMainGoal = true;
					break;
				} else if(cond.tileType == typeof(LinkSlot)) {
					targetScoreText.text = Locale.GetString("MAP_OBJECTIVE_SEW_SPACE");
					foundMainGoal = true;
					break;
				} else if(cond.tileType == typeof(TrappedTile)) {
					targetScoreText.text = Locale.GetString("MAP_OBJECTIVE_TRAPPED");
					foundMainGoal = true;
					break;
				} else if(cond.tileType == typeof(SpreaderTile)) {
					targetScoreText.text = Locale.GetString("MAP_OBJECTIVE_PAWPRINT");
					foundMainGoal = true;
					break;
				} else if(cond.tileType == typeof(BlockerBreakTile)) {
					targetScoreText.text = Locale.GetString("MAP_OBJECTIVE_CINDER");
					foundMainGoal = true;
					break;
				} else if(cond.tileType == typeof(NormalTile)) {
					targetScoreText.text = Locale.GetString("MAP_OBJECTIVE_TARGET_TILES");
					foundMainGoal = true;
					break;
				}
			}
		}
		// When there is no tile goal, the text depends on whether a time limit is active.
		if(!foundMainGoal) {
			if(data.loseConditionTime.Active) {
				targetScoreText.text = Locale.GetString("MAP_OBJECTIVE_SCORE_TIME");
			} else {
				targetScoreText.text = Locale.GetString("MAP_OBJECTIVE_SCORE");
			}
		}

		// Display icons for each goal till we ran out of display spots
		int displayCount = 0;
		for(int i = 0; i < data.winConditionsTiles.Count; i++) {
			WinConditionTiles goal = data.winConditionsTiles[i];

			// Completed goals take no slot, so the next unfinished goal reuses the same slot.
			if(!goal.IsComplete()) {
				// Shows how many are still needed: 20 required with 7 collected gives "13".
				goalDisplay[displayCount].text = "" + (goal.amountRequired - goal.currentAmount);

				if(goal.tileType == typeof(NormalTile)) {
					// Color values are offset by one from the array, so color value 1 uses
					// goalIconColors[0].
					goalIcon[displayCount].sprite = goalIconColors[((int)goal.tileColor)-1];
				} else if(goal.tileType == typeof(GoalTile)) {
					goalIcon[displayCount].sprite = goalIconGoal;
				} else if(goal.tileType == typeof(BreakableSlot)) {
					goalIcon[displayCount].sprite = goalIconBreak;
				} else if(goal.tileType == typeof(ColorSlot)) {
					goalIcon[displayCount].sprite = goalIconColorSlot;
				} else if(goal.tileType == typeof(LinkSlot)) {
					goalIcon[displayCount].sprite = goalIconLinkSlot;
				} else if(goal.tileType == typeof(TrappedTile)) {
					goalIcon[displayCount].sprite = goalIconTrap;
				} else if(goal.tileType == typeof(BlockerBreakTile)) {
					goalIcon[displayCount].sprite = goalIconBreakBlocker;
				} else if(goal.tileType == typeof(SpreaderTile)) {
					goalIcon[displayCount].sprite = goalIconSpreader;
				}

				displayCount++;
			}

			// This check comes after the increment, so the loop stops right after the third slot
			// is filled.
			if(displayCount >= 3)
				break;
		}

		// Otherwise if all the goals are complete and there is still space, show the main score goal
		if(displayCount == 0) {
			// The score target goes in slot 0 with no icon, moved to x = 0 and anchored at the
			// center.
			WinConditionScore goalScore = data.winConditionScore;
			goalIcon[0].sprite = null;
			goalDisplay[0].text = "" + goalScore.targetScore;
			goalDisplay[0].gameObject.transform.position = new Vector3(0f, goalDisplay[0].gameObject.transform.position.y, goalDisplay[0].gameObject.transform.position.z);
			goalDisplay[0].alignment = TextAlignment.Center;
			goalDisplay[0].anchor = TextAnchor.MiddleCenter;
			displayCount++;
		} else if(displayCount == 1) {
			// With one goal its icon moves to x = 0.4, and with two goals the icons go to x = -0.7
			// and 1.4; every position reuses the y and z of goalDisplay[0].
			goalIcon[0].gameObject.transform.position = new Vector3(0.4f, goalDisplay[0].gameObject.transform.position.y, goalDisplay[0].gameObject.transform.position.z);
		} else if(displayCount == 2) {
			goalIcon[0].gameObject.transform.position = new Vector3(-0.7f, goalDisplay[0].gameObject.transform.position.y, goalDisplay[0].gameObject.transform.position.z);
			goalIcon[1].gameObject.transform.position = new Vector3(1.4f, goalDisplay[0].gameObject.transform.position.y, goalDisplay[0].gameObject.transform.position.z);
		}

		// Clear the left spots
		if(displayCount < 3) {
			// Unused slots are blanked so that no earlier text or sprite stays visible in them.
			for(int i = displayCount; i < 3; i++) {
				goalDisplay[i].text = string.Empty;
				goalIcon[i].sprite = null;
			}
		}


		return;
	}

	protected override void OnDestroy() {
		// Drops the references to the goal icon renderers and to four of the icon sprites before
		// the base teardown runs.
		for(int i = 0; i < goalIcon.Length; i++) {
			goalIcon[i] = null;
		}

		goalIconBreak = null;
		goalIconColorSlot = null;
		goalIconLinkSlot = null;
		goalIconSpreader = null;
		
		base.OnDestroy();
	}

	public override void StartClosing() {
		// Cameras are hidden and the helper buttons disabled before the base close runs, so
		// per-button camera views do not linger over the closing transition; a ShowCameras still
		// waiting from Start is dropped.
		CancelInvoke("ShowCameras");
		HideCameras();

		powerupButtons[0].gameObject.SetActive(false);
		powerupButtons[1].gameObject.SetActive(false);
		powerupButtons[2].gameObject.SetActive(false);
		powerupButtons[3].gameObject.SetActive(false);
		
		base.StartClosing();
	}

	/// <summary>
	/// Disables the scene's numbers and powers cameras when they exist. Any clones made by
	/// ShowCameras are destroyed and the saved masks are written back; when the list is empty, as
	/// it is in Awake, the masks are left alone.
	/// </summary>
	public void HideCameras(){

		Camera powersCamera = null;
		GameObject powersCameraObject = GameObject.Find("PowersCamera");
		if(powersCameraObject != null) powersCamera = powersCameraObject.camera;


		Camera numbersCamera = null;
		GameObject numbersCameraObject = GameObject.Find("NumbersCamera");
		if(numbersCameraObject != null) numbersCamera = numbersCameraObject.camera;
		
		if(numbersCamera != null) numbersCamera.enabled = false;
		if(powersCamera != null) powersCamera.enabled = false;
		
		if( powersCameras.Count > 0 ){
			foreach(Camera c in powersCameras){
				c.enabled = false;
				DestroyObject(c.gameObject);
			}

			Camera mainCamera = GameObject.Find("Main Camera").camera;

			if(mainCamera != null) mainCamera.cullingMask = mainCameraDefaultMask;
			if(numbersCamera != null) numbersCamera.cullingMask = numbersCameraDefaultMask;
			
			powersCameras.Clear();
		}

	}

	/// <summary>
	/// Gives each powerup button's icons their own camera. After saving the old masks, it flips
	/// bits 28 to 31 of the culling masks of the main and numbers cameras. It then makes four
	/// clones of PowersCamera, where clone i renders only layer 31 - i, and moves button i's
	/// MouseIcon and PowerupIcon subtrees to that layer, so button 0 uses layer 31 and button 3
	/// uses layer 28.
	/// </summary>
	public void ShowCameras(){

		Camera powersCamera = null;
		GameObject powersCameraObject = GameObject.Find("PowersCamera");
		if(powersCameraObject != null) powersCamera = powersCameraObject.camera;


		Camera numbersCamera = null;
		GameObject numbersCameraObject = GameObject.Find("NumbersCamera");
		if(numbersCameraObject != null) numbersCamera = numbersCameraObject.camera;
		Camera mainCamera = GameObject.Find("Main Camera").camera;

		if(mainCamera != null) {
			mainCameraDefaultMask = mainCamera.cullingMask;	
			// XOR flips each bit, so a set bit is cleared and a clear bit is set; HideCameras
			// writes back the saved mask rather than flipping the bits again.
			mainCamera.cullingMask ^= 1 << 31; 
			mainCamera.cullingMask ^= 1 << 30; 
			mainCamera.cullingMask ^= 1 << 29; 
			mainCamera.cullingMask ^= 1 << 28; 
		}
		if(numbersCamera != null) {
			numbersCameraDefaultMask = numbersCamera.cullingMask;
			numbersCamera.cullingMask ^= 1 << 31;
			numbersCamera.cullingMask ^= 1 << 30; 
			numbersCamera.cullingMask ^= 1 << 29; 
			numbersCamera.cullingMask ^= 1 << 28; 
		}
		
		if(powersCamera != null){				
			// The source camera is limited to layer 31 and disabled while it is cloned; it is
			// enabled again further down.
			powersCamera.cullingMask = 1 << 31; 		
			powersCamera.enabled = false;
			Camera c = null;
			for(int i = 0; i < 4; i++) {
				c = Instantiate(powersCamera) as Camera;
				if(c != null){
					c.cullingMask = 1 << (31-i);
					c.enabled = true;

					powersCameras.Add(c);
				}
				
				// Every button needs children named MouseIcon and PowerupIcon, because
				// ChangeLayersRecursively needs a non-null transform.
				ChangeLayersRecursively(powerupButtons[i].transform.FindChild("MouseIcon"), (31-i));
				ChangeLayersRecursively(powerupButtons[i].transform.FindChild("PowerupIcon"), (31-i));
			}
		}
		
		if(numbersCamera != null) numbersCamera.enabled = true;
		if(powersCamera != null) powersCamera.enabled = true;

		// Press handlers are attached only when the list has entries. The first selection follows
		// the enforced index, otherwise the preferred index, otherwise the first non-null entry
		// among the four slots.
		if ( selectablePowerups.Count > 0 ){
			powerupButtons[0].OnPress += SelectPowerup1;
			powerupButtons[1].OnPress += SelectPowerup2;
			powerupButtons[2].OnPress += SelectPowerup3;
			powerupButtons[3].OnPress += SelectPowerup4;

			int enforced = PowerupManager.Instance.GetEnforcedPowerupSelection();
			int preferred = PowerupManager.Instance.GetPreferredPowerupSelection();
			
			if(enforced != -1){
				SelectPowerupButton(enforced);
			} else if(preferred != -1){
				SelectPowerupButton(preferred);
			} else {
				for (int i = 0; i < 4; i++) {
					if( null != selectablePowerups[i]) {
						SelectPowerupButton(i);
						break;
					}
				}
			}
		}   		
	}
	
	/// <summary>
	/// The layer is applied to the transform and all of its descendants.
	/// </summary>
	public void ChangeLayersRecursively(Transform trans, int layer){			
		trans.gameObject.layer = layer;
				
		// Enumerating a Transform yields only its direct children, and the recursion reaches the
		// deeper levels.
		foreach ( Transform child in trans ){
			ChangeLayersRecursively(child, layer);
		}	
	}
}
