/*
 * Lays out and refreshes the game board's heads-up display for both screen orientations. Awake
 * finds the landscape and portrait copies of the move, score and title texts under "rama", and
 * Start creates a powerup menu for each orientation. Every update writes both copies, so changing
 * orientation only switches which set is active. InitWithLevelData must run before
 * UpdateScoreDisplay or ScaleToScreen, since both read levelData. ScaleToScreen also uses
 * characterRoot, lightRoot and cinderellaCharacter, so those must be assigned before it runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;

public class BoardVisuals : MonoBehaviour
{
	[System.NonSerialized]
	public Transform boardCenter;
	public GameObject floatingTextPrefab;
	public float floatingTextTimer = 0.6f;
	public Color scoreTextcolor;

	[System.NonSerialized]
	public TextMesh moveDisplayLandscape;
	[System.NonSerialized]
	public TextMesh moveDisplayPortrait;
	private TextMesh scoreDisplayLandscape;
	private TextMesh scoreDisplayPortrait;

	[System.NonSerialized]
	public CinderellaCharacter cinderellaCharacter;
	[System.NonSerialized]
	public Transform characterRoot;
	[System.NonSerialized]
	public Transform characterRootLandscape;
	[System.NonSerialized]
	public Transform characterRootPortrait;
	[System.NonSerialized]
	public Transform lightRoot;
	[System.NonSerialized]
	public Transform lightRootLandscape;
	[System.NonSerialized]
	public Transform lightRootPortrait;

	public TextMesh[] goalDisplay = new TextMesh[3];
	public SpriteRenderer[] goalIcon = new SpriteRenderer[3];
	public Sprite goalIconGoal;
	public Sprite goalIconBreak;
	public Sprite goalIconColorSlot;
	public Sprite goalIconLinkSlot;
	public Sprite goalIconTrap;
	public Sprite goalIconBreakBlocker;
	public Sprite goalIconSpreader;
	public Sprite[] goalIconColors;

	public ProgressBar progressBar;
	protected GameObject[] progressStars;
	protected bool[] starsGained;
	protected LevelData levelData;
	public Sprite FullStar;
	public Sprite EmptyStar;
	public GameObject starEffect;

	public GameObject PowerupMenuPortrait;
	public GameObject PowerupMenuLandscape;
	GameObject powerupPositionPortrait;
	GameObject powerupPositionLandscape;

	[System.NonSerialized]
	public UIPowerupManager powerupMenuLandscape;
	[System.NonSerialized]
	public UIPowerupManager powerupMenuPortrait;

	[System.NonSerialized]
	public TextMesh textScorePortrait;
	[System.NonSerialized]
	public TextMesh textLoseConditionPortrait;
	[System.NonSerialized]
	public TextMesh textScoreLandscape;
	[System.NonSerialized]
	public TextMesh textLoseConditionLandscape;
	
	protected GameObject boardGO;
	public Transform tutorialPosition;
	public float boardTransitionInTime = 1.5f;
	public float boardTransitionOutTime = 1.5f;
	public iTween.EaseType boardTransitionInType;
	public iTween.EaseType boardTransitionOutType;
	public BoardEvolution boardEvolution;

	public float scalePercentLandscape = 1.0f;
	public float scalePercentPortrait = 1.0f;

	public Transform butterflyTarget;
	public Transform butterflyTargetCurrentPos;

	public Vector3 BoardCenter
	{
		get { return boardCenter.position; }
	}

	[System.NonSerialized]
	public Board board;

	/// <summary>
	/// Main camera size captured in Awake before any resizing. The landscape branch resets to it
	/// and the portrait branch derives from it, so repeated layouts never compound.
	/// </summary>
	float initialOrtoSize;
	/// <summary>
	/// Starts at -1 so the first ScaleToScreen call always sees a changed size and runs the layout.
	/// </summary>
	int oldScreenWidth = -1;
	int oldScreenHeight = -1;
	
	public Camera landscapeCamera;
	public Camera portraitCamera;

	public Sprite backSpriteUp;
	public Sprite backSpriteDown;
	public Sprite backSpriteLeft;
	public Sprite backSpriteRight;
	public Sprite backSpriteLeftUp;
	public Sprite backSpriteLeftDown;
	public Sprite backSpriteRightUp;
	public Sprite backSpriteRightDown;

	/// <summary>
	/// 4:3 reference aspect, used only by the portrait sizing math in ScaleToScreen.
	/// </summary>
	float referenceAspectRatio = 4.0f / 3.0f;
	
	/// <summary>
	/// Despite its name, this is read only in the landscape branch, as the largest rightward shift
	/// of the character.
	/// </summary>
	public float x_character_factor_portrait = 30.0f;

	void Awake()
	{
		initialOrtoSize = Camera.main.orthographicSize;
		
		//find board center
		boardCenter = transform.Find("rama/BoardCenter");

		boardGO = transform.FindChild("rama").gameObject;
		iTween.Init(boardGO);

		progressStars = new GameObject[4];
		// Four stars, star0 to star3, are direct siblings of the progress bar. Index 0 marks the
		// start of the bar and indices 1 to 3 match the three score milestones.
		for (int i = 0; i < 4; i++) {
			progressStars[i] = progressBar.transform.parent.FindChild("star" + i).gameObject;
		}

		//find references children
		GameObject goLandscape = transform.Find("rama/Landscape").gameObject;
		GameObject goPortrait = transform.Find("rama/Portrait").gameObject;

		// getChildGameObject returns null when nothing matches, so a missing child makes
		// GetComponent throw here.
		moveDisplayPortrait = BoardVisuals.getChildGameObject(goPortrait, "TextMoves").GetComponent<TextMesh>();
		moveDisplayLandscape = BoardVisuals.getChildGameObject(goLandscape, "TextMoves").GetComponent<TextMesh>();

		scoreDisplayPortrait = BoardVisuals.getChildGameObject(goPortrait, "TextScore").GetComponent<TextMesh>();
		scoreDisplayLandscape = BoardVisuals.getChildGameObject(goLandscape, "TextScore").GetComponent<TextMesh>();

		textScorePortrait = BoardVisuals.getChildGameObject(goPortrait, "TextScoreTitle").GetComponent<TextMesh>();
		textLoseConditionPortrait = BoardVisuals.getChildGameObject(goPortrait, "TextMovesTitle").GetComponent<TextMesh>();
		textScoreLandscape = BoardVisuals.getChildGameObject(goLandscape, "TextScoreTitle").GetComponent<TextMesh>();
		textLoseConditionLandscape = BoardVisuals.getChildGameObject(goLandscape, "TextMovesTitle").GetComponent<TextMesh>();

		powerupPositionLandscape = BoardVisuals.getChildGameObject(goLandscape, "PowerupMenuPosition");
		powerupPositionPortrait = BoardVisuals.getChildGameObject(goPortrait, "PowerupMenuPosition");
	}

	void Start()
	{
		// Each menu is created at its anchor's position, parented to it and given the anchor's
		// local scale.
		powerupMenuLandscape = ((GameObject)Instantiate(PowerupMenuLandscape, powerupPositionLandscape.transform.position, Quaternion.identity)).GetComponent<UIPowerupManager>();
		powerupMenuLandscape.transform.parent = powerupPositionLandscape.transform;
		powerupMenuLandscape.transform.localScale = powerupPositionLandscape.transform.localScale;

		powerupMenuPortrait = ((GameObject)Instantiate(PowerupMenuPortrait, powerupPositionPortrait.transform.position, Quaternion.identity)).GetComponent<UIPowerupManager>();
		powerupMenuPortrait.transform.parent = powerupPositionPortrait.transform;
		powerupMenuPortrait.transform.localScale = powerupPositionPortrait.transform.localScale;
		powerupMenuPortrait.SetMousePosition();
	}
	
	/// <summary>
	/// Stores the level and fills the title texts. A move limit takes precedence over a time limit.
	/// </summary>
	public void InitWithLevelData(LevelData ld)
	{
		levelData = ld;
		Locale.SetFonts(gameObject);
		textScorePortrait.text = Locale.GetString("GAME_SCORE");
		textScoreLandscape.text = Locale.GetString("GAME_SCORE");
		
		if (levelData.loseConditionMoves.Active)
		{
			textLoseConditionPortrait.text = Locale.GetString("GAME_MOVES");
			textLoseConditionLandscape.text = Locale.GetString("GAME_MOVES");
		}
		else if (levelData.loseConditionTime.Active)
		{
			textLoseConditionPortrait.text = Locale.GetString("GAME_TIME");
			textLoseConditionLandscape.text = Locale.GetString("GAME_TIME");
		}
		else
		{
			textLoseConditionPortrait.text = string.Empty;
			textLoseConditionLandscape.text = string.Empty;
			// With no lose condition, the whole parent group of the title is hidden, not just its
			// text.
			textLoseConditionPortrait.transform.parent.gameObject.SetActive(false);
			textLoseConditionLandscape.transform.parent.gameObject.SetActive(false);
		}

		// Four flags to match progressStars, though UpdateScoreStars reads only indices 0 to 2.
		starsGained = new bool[4];
		UpdateScoreDisplay();
	}

	/// <summary>
	/// Runs the callback at once with no animation. A null callback is allowed and does nothing.
	/// </summary>
	public void StartTransitionIn(System.Action action = null)
	{
		if (action != null)
		{
			action();
		}
	}

	/// <summary>
	/// Same as StartTransitionIn: the callback runs immediately when it is not null.
	/// </summary>
	public void StartTransitionOut(System.Action action = null)
	{
		if (action != null)
		{
			action();
		}
	}

	/// <summary>
	/// Converts through the main camera, then replaces the resulting depth with the caller's z.
	/// </summary>
	public Vector3 GetPositionFromScreenCoords(float x, float y, float z)
	{
		Vector3 newPos = Camera.main.ScreenToWorldPoint(new Vector3(x, y));
		newPos.z = z;
		return newPos;
	}
	
	//moves the element to the given screen position, keeping its depth
	public void SnapElementToScreenPos(Transform trans, float x, float y)
	{
		// Passing the element's own z keeps its depth, so only x and y change.
		Vector3 newPos = GetPositionFromScreenCoords(x, y, trans.transform.position.z);
		
		trans.position = newPos;
	}
	
	/// <summary>
	/// Re-lays out the board only when the screen size has changed since the last completed layout,
	/// or when forced is true.
	/// </summary>
	public void ScaleToScreen(bool forced = false)
	{
		if ((oldScreenWidth != Screen.width || oldScreenHeight != Screen.height) || forced)
		{
			Transform transLandscapeMenu = transform.Find("UI_PauseLandscape");
			Transform transPortraitMenu = transform.Find("UI_PausePortrait");

			Transform transLandscape = transform.Find("rama/Landscape");
			Transform transPortrait = transform.Find("rama/Portrait");
			
			Transform _transform = transform.Find("rama");
			
			Camera camPower = null;
			// These optional cameras are looked up by name and kept at the main camera's size so
			// their views line up.
			GameObject goCamPower = GameObject.Find("PowersCamera");
			if (goCamPower != null)
			{
				camPower = goCamPower.camera;
			}
			
			Camera camPersonajeTapa = null;
			GameObject goCamPers = GameObject.Find("DimingMaskCamera");
			if (goCamPers != null)
			{
				camPersonajeTapa = goCamPers.camera;
			}

			//set to landscape
			if (Screen.width > Screen.height)
			{
				// Landscape always uses the original camera size.
				Camera.main.orthographicSize = initialOrtoSize;
				if (camPower != null)
				{
					camPower.orthographicSize = Camera.main.orthographicSize;
				}
				if (camPersonajeTapa != null)
				{
					camPersonajeTapa.orthographicSize = Camera.main.orthographicSize;
				}

				Transform topleft = transform.Find("rama/Landscape/BoardTopLeft");
				Transform bottomright = transform.Find("rama/Landscape/BoardBottomRight");

				// Dividing by the current scale gives the board's unscaled extent, so a second
				// call does not scale an already scaled board.
				float widthGame = (bottomright.position.x - topleft.position.x) / transform.localScale.x;

				float heightGame = (topleft.position.y - bottomright.position.y) / transform.localScale.y;
				float worldHeightKnown = Camera.main.orthographicSize * 2;

				// World width is the world height times the screen aspect.
				float worldWidthKnown = worldHeightKnown / Screen.height * Screen.width;

				float widthRatio = worldWidthKnown / widthGame;
				float heightRatio = worldHeightKnown / heightGame;
				// The smaller ratio lets the board fit both ways. With a 10 by 13.33 world and an
				// 8 by 12 board, the ratios are 1.667 and 0.833, so 0.833 is used.
				float mainRatio = widthRatio > heightRatio ? heightRatio : widthRatio;

				transform.localScale = new Vector3(mainRatio, mainRatio, 1);

				transLandscapeMenu.gameObject.SetActive(true);
				transLandscape.gameObject.SetActive(true);
				transPortraitMenu.gameObject.SetActive(false);
				transPortrait.gameObject.SetActive(false);

				// Screen (0,0) is the bottom left in Unity, so the landscape menu is pinned there.
				SnapElementToScreenPos(transLandscapeMenu, 0, 0);

				// The corners are read after rescaling, so this midpoint reflects the new scale.
				Vector3 middlePoint = (topleft.position + bottomright.position) / 2f;

				Vector3 positionPlus = Vector3.right * worldHeightKnown / 6f;

				// Moving the parent by the difference puts the board's midpoint at the world
				// origin, then shifts it right by a sixth of the world height.
				_transform.position = _transform.position - middlePoint + positionPlus;

				characterRoot.parent = characterRootLandscape;
				lightRoot.parent = lightRootLandscape;
				cinderellaCharacter.transform.localPosition = Vector3.zero;

				// The aspect is clamped to 1.3–1.7 and mapped to 0–1. For example, 1.5 gives 0.5,
				// which moves the character 15 units right with the default factor of 30.
				var minAspect = 1.3f;
				var maxAspect = 1.7f;
				var aspect = worldWidthKnown/ worldHeightKnown;

				if (aspect < minAspect)
					aspect = minAspect;

				if (aspect > maxAspect)
					aspect = maxAspect;

				var aspectFactor = (aspect - minAspect) / (maxAspect - minAspect);

				cinderellaCharacter.transform.localPosition += Vector3.right * aspectFactor * x_character_factor_portrait;

				landscapeCamera.enabled = true;
				portraitCamera.enabled = false;
			}
			else
			{
				// This branch also handles square screens, because the landscape test is strict.
				float ratio = (float)Screen.width / (float)Screen.height;

				float widthratio = Mathf.Min(ratio,  0.625f);

				// Narrow screens get a taller view. For example, at 720×1280 the ratio is 0.5625,
				// so a starting size of 5 becomes 5 × 1.333 / 0.5625 ≈ 11.85. Ratios above 0.625
				// are capped, which keeps the size at 10.67.
				Camera.main.orthographicSize = initialOrtoSize * referenceAspectRatio / widthratio * scalePercentPortrait;
				if (camPower != null)
				{
					camPower.orthographicSize = Camera.main.orthographicSize;
				}
				if (camPersonajeTapa != null)
				{
					camPersonajeTapa.orthographicSize = Camera.main.orthographicSize;
				}

				Transform topleft = transform.Find("rama/Portrait/BoardTopLeft");
				Transform bottomright = transform.Find("rama/Portrait/BoardBottomRight");
				
				float widthGame = (bottomright.position.x - topleft.position.x) / transform.localScale.x;
				float heightGame = (topleft.position.y - bottomright.position.y) / transform.localScale.y;
				
				float worldHeightKnown = Camera.main.orthographicSize * 2;
				float worldWidthKnown = worldHeightKnown / Screen.height * Screen.width;
				
				float widthRatio = worldWidthKnown / widthGame;
				float heightRatio = worldHeightKnown / heightGame;
				
				float mainRatio = widthRatio > heightRatio ? heightRatio : widthRatio;

				// Screens wider than 3:4 shrink the board further. For example, a ratio of 0.9
				// divides the scale by 1.2, and a square screen divides it by 1.333.
				if (ratio > (1.0f / referenceAspectRatio))
				{
					mainRatio /= (ratio * referenceAspectRatio);
				}

				transform.localScale = new Vector3(mainRatio, mainRatio, 1);

				transLandscapeMenu.gameObject.SetActive(false);
				transLandscape.gameObject.SetActive(false);
				transPortraitMenu.gameObject.SetActive(true);
				transPortrait.gameObject.SetActive(true);
				
				// Screen.height is the top edge, so the portrait menu is pinned to the top left.
				SnapElementToScreenPos(transPortraitMenu, 0, Screen.height);

				Debug.Log(Screen.width * bottomright.localPosition.x / worldWidthKnown);
				
				Vector3 middlePoint = (topleft.position + bottomright.position) / 2f;
				// Equals world width × ratio / 5. At 720×1280 that is 13.33 × 0.5625 / 5 = 1.5
				// units down.
				Vector3 positionPlus = Vector3.down *  worldWidthKnown / (5.0f / ratio);
				
				_transform.position = _transform.position - middlePoint + positionPlus;

				characterRoot.parent = characterRootPortrait;
				lightRoot.parent = lightRootPortrait;
				cinderellaCharacter.transform.localPosition = Vector3.zero;
				// The "Child" character sits 55 units up instead of 30.
				if (levelData.characterIndex == "Child") {
					cinderellaCharacter.transform.localPosition = Vector3.up * 55f;
				} else {
					cinderellaCharacter.transform.localPosition = Vector3.up * 30f;
				}

				// powerupMenuPortrait is set only in Start, so a call made before Start skips this
				// step.
				if (powerupMenuPortrait != null) {
					powerupMenuPortrait.SetMousePosition();
				}

				landscapeCamera.enabled = false;
				portraitCamera.enabled = true;
			}

			// Needs an object named "Board" with a ConnectGame component; without one, this line
			// throws.
			ConnectGame boardScript = GameObject.Find("Board").GetComponent<ConnectGame>();

			boardScript.tutorialMask.ScaleToScreen();

			// The size is saved only after a full layout, so a call that throws partway through is
			// retried on the next call.
			oldScreenWidth = Screen.width;
			oldScreenHeight = Screen.height;

			MainController.Instance.loadingOverlay.ScaleToScreen();
		}
	}
	
	/// <summary>
	/// Refreshes the limit counter, score, goal slots, progress bar and stars. Both orientation
	/// copies are updated each time.
	/// </summary>
	public void UpdateScoreDisplay()
	{

		if (levelData.loseConditionMoves.Active)
		{
			moveDisplayPortrait.text = string.Empty + levelData.loseConditionMoves.GetAmountRemaining();
			moveDisplayLandscape.text = string.Empty + levelData.loseConditionMoves.GetAmountRemaining();

			// magnified_time counts down by frame time, so this only animates when called every
			// frame. Above 0.7 the scale is (1.7 - t) x 1.5, for example 1.05 at t = 1, reaching
			// 1.5 at 0.7. It holds at 1.5 down to 0.3, and below that it is (0.7 + t) x 1.5, back
			// to 1.05 at 0.
			if (levelData.loseConditionMoves.magnified_time > 0 && !levelData.CheckWinCondition()) {

				float magnifyVar = 1.5f;

				if (levelData.loseConditionMoves.magnified_time > (0.7)) {
					magnifyVar = (1 + (0.7f - levelData.loseConditionMoves.magnified_time)) * (1.5f);
				}

				if (levelData.loseConditionMoves.magnified_time < (0.3f)) {
					magnifyVar = (1 - (0.3f - levelData.loseConditionMoves.magnified_time)) * (1.5f);
				}

				moveDisplayPortrait.gameObject.transform.localScale = Vector3.one * magnifyVar;
				moveDisplayLandscape.gameObject.transform.localScale = Vector3.one * magnifyVar;

				levelData.loseConditionMoves.magnified_time -= Time.deltaTime;

				if (levelData.loseConditionMoves.magnified_time <= 0) {
					levelData.loseConditionMoves.magnified_time = 0;
				}
			} else {
				moveDisplayPortrait.gameObject.transform.localScale = Vector3.one;
				moveDisplayLandscape.gameObject.transform.localScale = Vector3.one;
			}

			// The counter turns red when moves are short, but only while the level is not yet won.
			// Otherwise it uses the normal brown.
			if (levelData.loseConditionMoves.few_moves && !levelData.CheckWinCondition()) {
				moveDisplayPortrait.color = new Color(1, 0, 0);
				moveDisplayLandscape.color = new Color(1, 0, 0);
			} else {
				moveDisplayPortrait.color = new Color(0.29f, 0.18f, 0.13f);
				moveDisplayLandscape.color = new Color(0.29f, 0.18f, 0.13f);
			}
		}
		else if (levelData.loseConditionTime.Active)
		{
			moveDisplayPortrait.text = string.Empty + levelData.loseConditionTime.GetAmountRemaining();
			moveDisplayLandscape.text = string.Empty + levelData.loseConditionTime.GetAmountRemaining();
		}
		else
		{
			moveDisplayPortrait.text = string.Empty;
			moveDisplayLandscape.text = string.Empty;
		}

		scoreDisplayPortrait.text = string.Empty + levelData.totalScore;
		scoreDisplayLandscape.text = string.Empty + levelData.totalScore;

		// Each incomplete tile goal takes the next free slot, and the loop stops once three are
		// filled. Completed goals are skipped, so the remaining ones shift left. For example, if
		// goal A is done and B and C are not, B goes in slot 0 and C in slot 1.
		int ind = 0;
		for (int i = 0; i < levelData.winConditionsTiles.Count; i++)
		{
			WinConditionTiles cond = levelData.winConditionsTiles[i];
			if (!cond.IsComplete())
			{
				goalDisplay[ind].text = string.Empty + (cond.amountRequired - cond.currentAmount);
				goalDisplay[ind].alignment = TextAlignment.Right;
				goalDisplay[ind].anchor = TextAnchor.MiddleRight;
				
				if (cond.tileType == typeof(NormalTile))
				{
					// Tile colours are numbered from 1, so a colour value of 1 uses
					// goalIconColors[0].
					goalIcon[ind].sprite = goalIconColors[((int)cond.tileColor - 1)];
				}
				else if (cond.tileType == typeof(GoalTile))
				{
					goalIcon[ind].sprite = goalIconGoal;
				}
				else if (cond.tileType == typeof(BreakableSlot))
				{
					goalIcon[ind].sprite = goalIconBreak;
				}
				else if (cond.tileType == typeof(ColorSlot))
				{
					goalIcon[ind].sprite = goalIconColorSlot;
				}
				else if (cond.tileType == typeof(LinkSlot))
				{
					goalIcon[ind].sprite = goalIconLinkSlot;
				}
				else if (cond.tileType == typeof(TrappedTile))
				{
					goalIcon[ind].sprite = goalIconTrap;
				}
				else if (cond.tileType == typeof(BlockerBreakTile))
				{
					goalIcon[ind].sprite = goalIconBreakBlocker;
				}
				else if (cond.tileType == typeof(SpreaderTile))
				{
					goalIcon[ind].sprite = goalIconSpreader;
				}
				
				ind++;
			}
			
			if (ind >= 3)
			{
				break;
			}
		}

		// When no tile goal is pending, slot 0 shows the remaining target score, left-aligned and
		// with no icon.
		if (ind == 0)
		{
			WinConditionScore cond = levelData.winConditionScore;
			if (!cond.IsComplete())
			{
				goalIcon[0].sprite = null;
				goalDisplay[0].text = Locale.GetString("LEVEL_TARGET") + " " + (cond.targetScore - cond.currentScore);
				goalDisplay[0].alignment = TextAlignment.Left;
				goalDisplay[0].anchor = TextAnchor.MiddleLeft;
				ind++;
			}
		}

		// Any unused slots are blanked so stale goals don't remain.
		if (ind < 3)
		{
			for (int i = ind; i < 3; i++)
			{
				goalDisplay[i].text = string.Empty;
				goalIcon[i].sprite = null;
			}
		}

		// The bar is split into three parts: 0–50% up to the first milestone, 50–75% up to the
		// second and 75–100% up to the third. For example, with milestones 1000, 2000 and 4000, a
		// score of 3000 gives 0.75 + 0.5 × 0.25 = 0.875.
		float progressPercent = 0f;
		if (levelData.totalScore < (levelData.starMilestones [0])) {
			progressPercent = ((float)levelData.totalScore / (float)levelData.starMilestones [0]) * (0.5f);
		} else if (levelData.totalScore < (levelData.starMilestones [1])) {
			progressPercent = (0.5f) + (((float)(levelData.totalScore - levelData.starMilestones [0])) / ((float)(levelData.starMilestones [1] - levelData.starMilestones [0]))) * (0.25f);
		} else {
			progressPercent = (0.75f) + (((float)(levelData.totalScore - levelData.starMilestones [1])) / ((float)(levelData.starMilestones [2] - levelData.starMilestones [1]))) * (0.25f);
		}

		if (progressPercent > 1) {
			progressPercent = 1;
		}

		progressBar.SetPercent(progressPercent);

		SpriteRenderer progressSprite = progressBar.GetComponent<SpriteRenderer>();
		Transform progressTransform = progressBar.transform;
		// Places the moving butterfly target along the bar, offset from butterflyTarget by the
		// progress fraction of the bar's width.
		float progressBarWidth = progressSprite.bounds.size.x / progressTransform.localScale.x;

		butterflyTargetCurrentPos.position = butterflyTarget.position + Vector3.right * progressBarWidth * progressPercent;

		UpdateScoreStars();
	}

	public void OnFreeFall()
	{
		boardGO.transform.FindChild ("BoardFrame/ShinyBoardGlitter").GetComponent<ParticleSystem>().enableEmission = true;
	}

	/// <summary>
	/// Fills the star for each milestone reached and returns true only if one was first reached
	/// during this call.
	/// </summary>
	public bool UpdateScoreStars()
	{
		bool rewardedNow = false;
		int numStars = 0;

		for (int i = 0; i < 3; i++) {
			SpriteRenderer starSprite = progressStars [i + 1].GetComponent<SpriteRenderer> ();

			if (levelData.totalScore >= levelData.starMilestones [i]) {
				//star is filled
				numStars += 1;
				// starsGained ensures the sound, effect and animation play only once per star.
				if (starsGained [i] == false) {
					rewardedNow = true;
					// The sound is chosen by how many stars are filled so far, so the first,
					// second and third stars play clips 0, 1 and 2.
					Singleton<AudioManager>.Instance.PlaySfx (AudioManager.SoundList.rating_star_sfx [numStars - 1], false);
					starSprite.sprite = FullStar;

					// Evento en el momento de llenar una estrella
					Vector3 starPos = starSprite.transform.position;
					// A fixed depth of -5 keeps the effect in front. Each clone is destroyed after
					// 6 seconds.
					starPos.z = -5;
					var clone = (GameObject)Instantiate (starEffect, starPos, Quaternion.identity);
					Destroy (clone, 6f);
					cinderellaCharacter.PlayAnim ("surprised");

					starsGained [i] = true;
				}
			} else {
			
				starSprite.sprite = EmptyStar;
			}
		}
		
		return rewardedNow;
	}

	/// <summary>
	/// Resets the stars to empty and spaces them along the bar at the same 0, 50, 75 and 100%
	/// points used by UpdateScoreDisplay.
	/// </summary>
	public void PlaceScoreStars()
	{
		progressStars [0].GetComponent<SpriteRenderer> ().sprite = null;

		for (int i = 1; i < 4; i++) {
			progressStars [i].GetComponent<SpriteRenderer> ().sprite = EmptyStar;
		}
		
		SpriteRenderer progressSprite = progressBar.GetComponent<SpriteRenderer>();
		Transform progressTransform = progressBar.transform;
		// Here the width is divided by lossyScale, while UpdateScoreDisplay divides by localScale.
		float progressBarWidth = progressSprite.bounds.size.x / progressTransform.lossyScale.x;
		Vector3 newLocalPos = new Vector3(progressTransform.localPosition.x, progressTransform.localPosition.y, progressTransform.localPosition.z - 0.1f);

		// Each star's local z ends 2.1 behind the bar's local z (minus 0.1, then minus 2).
		float[] targetPercents = { 0, 0.5f, .75f , 1 }; //amount of progress bar before the star is reached
		for (int i = 0; i < 4; i++) {
			progressStars [i].transform.localPosition = new Vector3(targetPercents[i] * progressBarWidth, 0, newLocalPos.z - 2);

		}
	}

	public void SpawnFloatingText(string text, Vector2 pos)
	{
	}

	/// <summary>
	/// Searches depth-first, starting with the object itself, and returns the first name match or
	/// null. The default GetComponentsInChildren overload skips inactive children.
	/// </summary>
	public static GameObject getChildGameObject(GameObject fromGameObject, string withName) {
		Transform[] ts = fromGameObject.transform.GetComponentsInChildren<Transform>();
		foreach (Transform t in ts) if (t.gameObject.name == withName) return t.gameObject;
		return null;
	}

	public GameObject puffPrefab;
	/// <summary>
	/// Picks the counter for the current orientation, then spawns the puff 5 units along -z from
	/// it, in front of it.
	/// </summary>
	public void HighLightMoves() {
		GameObject activeMove = moveDisplayPortrait.gameObject;

		if (Screen.width > Screen.height) {
			activeMove = moveDisplayLandscape.gameObject;
		}

		// The coroutine destroys the puff, so nothing else needs to clean it up.
		GameObject puff = (GameObject)Instantiate(puffPrefab, activeMove.transform.position + Vector3.back * 5.0f, Quaternion.identity);

		StartCoroutine(HighLightMoves(puff));
	}

	/// <summary>
	/// Both counters grow to 1.5× over 0.5 s and the puff fires after 0.05 s. After a further 0.5
	/// s, both shrink back to normal size.
	/// </summary>
	protected IEnumerator HighLightMoves(GameObject puff) {
		iTween.ScaleTo(moveDisplayPortrait.gameObject, Vector3.one * 1.5f,  0.5f);
		iTween.ScaleTo(moveDisplayLandscape.gameObject, Vector3.one * 1.5f,  0.5f);

		yield return new WaitForSeconds(0.05f);

		puff.GetComponent<ParticleSystem>().Play();

		yield return new WaitForSeconds(0.5f);

		iTween.ScaleTo(moveDisplayPortrait.gameObject, Vector3.one,  0.5f);
		iTween.ScaleTo(moveDisplayLandscape.gameObject, Vector3.one,  0.5f);

		Destroy(puff);
	}

	/// <summary>
	/// Clears the sprite, icon and prefab references when the component is destroyed.
	/// </summary>
	void OnDestroy()
	{
		FullStar = null;
		EmptyStar = null;
		for (int i = 0; i < goalIcon.Length; i++) {
			goalIcon[i] = null;
		}
		goalIconBreak = null;
		goalIconColorSlot = null;
		goalIconLinkSlot = null;
		goalIconSpreader = null;
		puffPrefab = null;
	}
}
