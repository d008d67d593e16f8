/*
 * Builds and runs a match-tile game board: it reads the current level's slot, tile and special
 * layers into a grid of spawned objects, lays out the background, and loads the visuals,
 * environment, character, light and object pools. Play then flows through this class. BreakTile
 * queues attached effects, breaks neighbouring blockers, releases butterflies and adds score.
 * SpawnNewTiles refills empty top cells. IsBoardStable reports whether anything is still falling
 * or breaking. Tutorial steps fade unselectable tiles, draw a pointer path and mask UI parts. A
 * lock counter, the timer flag and menu_active are shared state that other callers read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public abstract class BaseBoard : MonoBehaviour 
{
	/// <summary>
	/// BreakTile adds each color bomb it breaks here; nothing in this class removes entries.
	/// </summary>
	protected List<ColorBombTile> lateColorBombs = new List<ColorBombTile>(4);
	[NonSerialized]
	public Board board;
	[NonSerialized]
	public BoardVisuals boardVisuals;
	public int defaultLevelIndex = 1;
	public bool defaultLevelFGM;
	public LevelData levelData;
	
	public bool tutorialActive;
	public GameObject tutorialPointerPrefab;
	public TutorialPointer tutorialPointer;
	protected int tutorialPointerStep;
	protected int tutorialPointerTarget;
	
	public GameObject tutorialTextPrefab;
	public GameObject tutorialText;
	public GameObject floatingTextPrefab;
	public GameObject normalTileBreakEffect;
	public TutorialMask tutorialMask;
	
	[NonSerialized]
	public CinderellaCharacter cinderellaCharacter;
	
	/// <summary>
	/// Maps a zero-based color index, from a level layer or the tile spawner, to a tile color;
	/// index 0 gives Orange and index 2 gives Red, while index 1 maps to None.
	/// </summary>
	private TileColors[] tileTranslate = {
		TileColors.Orange,
		TileColors.None,
		TileColors.Red,
		TileColors.Purple,
		TileColors.Green,
		TileColors.Blue
	};
	
	/// <summary>
	/// Set in Awake; while true, Update returns at once and handles neither input nor tile visuals.
	/// </summary>
	protected bool isLoading;
	/// <summary>
	/// Starts paused; PauseTimer and ResumeTimer are the only methods here that change it.
	/// </summary>
	protected bool timerPaused = true;

	
	//--
	
	[NonSerialized]
	public bool userInputBlocked;
	/// <summary>
	/// Effects queued by AddEffectToTrigger; being a set, an effect queued twice is held once.
	/// </summary>
	protected HashSet<TileEffect> effectsToTrigger;
	/// <summary>
	/// Set by OnBoardObjectDestroyed whenever a SpreaderTile is destroyed.
	/// </summary>
	protected bool spreaderDestroyedThisTurn;
	
	
	///////////////////////////
	
	public int[] scoreValues = {
		100, 100, 100, 110, 120, 130, 140, 150, 160, 170, 200, 300, 400, 500, 600, 700, 800, 900, 1000, 1100
	};
	public int lineDestroyScore = 500;
	public int crossDestroyScore = 1000;
	public int butterflyDestroyScore = 1500;
	
	/////////////////////////
	
	protected int lockCount;
	
	/// <summary>
	/// Lock and Unlock keep a nesting count, so each Lock needs a matching Unlock before
	/// WaitForUnlock can finish.
	/// </summary>
	public void Lock()
	{
		lockCount++;
	}
	
	public void Unlock()
	{
		if(lockCount == 0)
		{
			Debug.LogError("unlock fail, lock count already 0");				
		}
		
		lockCount--;			
	}
	
	/// <summary>
	/// The do-while yields one end-of-frame before the first check, so callers always wait at least
	/// one frame even when nothing is locked.
	/// </summary>
	public IEnumerator WaitForUnlock()
	{
		var wait = new WaitForEndOfFrame();
		
		do
		{
			yield return wait;
		}
		while(lockCount != 0);
	}

	[NonSerialized]
	public Transform tileContainer;
	public Transform backgroundContainer;
	public Transform environmentContainer;
	
	public GameObject butterflyEffect;
	public Transform butterflyContainer;
	
	/// <summary>
	/// Rebuilds the grid cell by cell from the level layers, then the background, music and the
	/// spawn rule chance, and leaves the timer paused.
	/// </summary>
	public virtual void LoadLevel()
	{
		//init board
		board.Clear();
		// The board is cleared and sized from the level first, because every spawn below writes
		// into board cells by row and column.
		board.Init(levelData.numRows, levelData.numCols);
		
		for(int row = 0; row < board.Rows; row++)
		{
			for(int col = 0; col < board.Cols; col++)
			{
				var tilenum = levelData.tileData[row, col];
				var special = levelData.specialTileData[row, col];
				// A slot value of 0 makes the cell a blocker, and the tile and special layers of
				// that cell are then not read at all.
				var slotnum = levelData.slotData[row, col];
				//special slots go before tiles cause they recieve hit when tile is spawning
				//special tiles go after tiles cause they want to overwrite the tiles
				
				if(slotnum == 0)
				{
					//blocker
					SpawnTile<BlockerTile>(row, col, TileColors.None);
				}
				else
				{
					//spawn slot
					if(slotnum == LevelData.SLOT_NORMAL)
					{
						SpawnTileSlot<NormalSlot>(row, col, TileColors.None);
					}
					else if(slotnum == LevelData.SLOT_BREAKABLE)
					{
						SpawnTileSlot<BreakableSlot>(row, col, TileColors.None);			
					}
					else if(slotnum >= LevelData.SLOT_COLOR_START && slotnum <= LevelData.SLOT_COLOR_END)
					{
						// Color slots take their color from the offset past SLOT_COLOR_START, so
						// SLOT_COLOR_START + 2 gives a Red slot.
						SpawnTileSlot<ColorSlot>(row, col, tileTranslate[slotnum - LevelData.SLOT_COLOR_START]);
					}
					else if(slotnum == LevelData.SLOT_LINK)
					{
						SpawnTileSlot<LinkSlot>(row, col, TileColors.None);
					}
					else
					{
						throw new Exception("Invalid value on slot layer at " + row + ", " + col);
					}
					
					//spawn normal tiles
					if(tilenum >= LevelData.TILE_NORMAL_FIRST && tilenum <= LevelData.TILE_NORMAL_LAST)
					{
						// Normal tile codes are offsets into tileTranslate, so TILE_NORMAL_FIRST
						// itself gives an Orange tile.
						SpawnTile<NormalTile>(row, col, tileTranslate[tilenum - LevelData.TILE_NORMAL_FIRST]);
					}
					else if (tilenum == LevelData.RANDOM_COLOR) {
						// A random-color cell takes its color from the level's tile spawner for
						// this column, so the spawner's sequence sets the opening colors.
						SpawnTile<NormalTile>(row, col, tileTranslate[(int)levelData.tileSpawner.getNormalTileAt(col)]);
						
					}
					//blocker
					else if(tilenum >= LevelData.BLOCKER_BREAKABLE_FIRST && tilenum <= LevelData.BLOCKER_BREAKABLE_LAST)
					{
						var blocker = SpawnTile<BlockerBreakTile>(row, col, TileColors.None);
						// Hit points count from 1: BLOCKER_BREAKABLE_FIRST gives 1 and
						// BLOCKER_BREAKABLE_FIRST + 2 gives 3.
						blocker.hitPoints = tilenum - LevelData.BLOCKER_BREAKABLE_FIRST + 1;
						blocker.UpdateSprite();
					}
					//spreader
					else if(tilenum == LevelData.SPREADER)
					{
						SpawnTile<SpreaderTile>(row, col, TileColors.None);
					}
					//goal
					else if(tilenum == LevelData.GOAL)
					{
						SpawnTile<GoalTile>(row, col, TileColors.None);
					}
					//color bomb
					else if(tilenum == 11)
					{
						// Tile code 11 spawns a color bomb directly, with no color.
						SpawnTile<ColorBombTile>(row, col, TileColors.None);
					}
					else if(tilenum == LevelData.BLINKINGTILE)
					{
						var blinking = SpawnTile<BlinkingTile>(row, col, TileColors.None);
						blinking.setBlinkColors(TileColors.Red, TileColors.Blue);
					}
					else if(tilenum != 0)
					{
						throw new Exception("Invalid value on tile layer at " + row + ", " + col);						
					}
					
					//spawn special tiles
					//trapped
					if(special == LevelData.TRAPPED_OBSOLETE)
					{
						throw new Exception("Obsolete trapped tile on special layer at " + row + ", " + col);
					}
					// A trapped tile replaces the tile already spawned in this cell and keeps its
					// color, so the tile layer must hold a tile here.
					if(special >= LevelData.TRAPPED_FIRST && special <= LevelData.TRAPPED_LAST)
					{
						var oldTile = board.TileAt(row, col);
						
						// SpawnTile overwrites the board cell with the new tile before the old
						// object is destroyed, so the grid never points at the destroyed tile.
						var trapped = SpawnTile<TrappedTile>(row, col, oldTile.TileColor);
						GameObject.DestroyImmediate(oldTile.gameObject);
						
						// Trap count counts from 1 in the same way as blocker hit points:
						// TRAPPED_FIRST gives 1.
						trapped.trapCount = special - LevelData.TRAPPED_FIRST + 1;
						trapped.UpdateSprite();
					}
					//link tile
					else if(special == LevelData.LINKTILE)
					{
						// Uses tilenum-1 as the index, so this only works when the tile layer
						// holds a color code 1..6 in the same cell. The link tile replaces that
						// tile, which is destroyed as in the trapped branch.
						var oldTile = board.TileAt(row, col);
						SpawnTile<LinkTile>(row, col, tileTranslate[tilenum - LevelData.TILE_NORMAL_FIRST]);
						GameObject.DestroyImmediate(oldTile.gameObject);
					}
					//line destroyer
					else if(special == LevelData.LDESTROYV || special == LevelData.LDESTROYH || special == LevelData.LDESTROYCROSS)
					{
						var oldTile = board.TileAt(row, col);
						if(oldTile == null)
						{
							throw new Exception("Attepmt to spawn line destroy effect over empty tile at " + row + ", " + col);
						}
						
						// The effect is spawned from the pool and attached to the existing tile,
						// not placed in the grid. The first direction flag is set for vertical and
						// cross codes, the second for horizontal and cross codes.
						var le = SpawnLineDestroyEffect(row, col);
						le.SetDirections(special == LevelData.LDESTROYCROSS || special == LevelData.LDESTROYV, special == LevelData.LDESTROYCROSS || special == LevelData.LDESTROYH);
						
						// Once attached, BreakTile queues this effect with the tile's color when
						// the tile breaks.
						oldTile.attachedEffect = le;
						
					}
					else if(special != 0)
					{
						throw new Exception("Invalid value on special layer at " + row + ", " + col);
					}
				}
			}
		}
		
		SpawnBackGround();
		
		Singleton<AudioManager>.Instance.SetMusic("game_music");
		Singleton<AudioManager>.Instance.PlayMusic();
		
		// ruleChance falls linearly as the player uses up the level's attempts. With 10 level
		// attempts and 4 used it is (10 - 4) / 10 = 0.6. It is 0 once used attempts exceed the
		// level's count, or when the level sets no attempts.
		float userLevelAttempts = UserData.Instance.GetLevelAttempts(LevelManager.CurrentLevelIndex() - 1);
		float levelAttempts = levelData.attempts;
		ruleChance = 0;
		
		if(levelAttempts > 0 && userLevelAttempts <= levelAttempts)
		{
			ruleChance = (levelAttempts - userLevelAttempts) / levelAttempts;			
		}
		
		// Loading ends with the timer paused; it runs only after ResumeTimer.
		PauseTimer();
	}
	
	/// <summary>
	/// Chance in 0..1 that SpawnTile(row, col) applies the color rule, set by LoadLevel.
	/// </summary>
	float ruleChance = 0;

	/// <summary>
	/// Fills the background grid. Even dimensions use plain tiles flipped in a checker pattern,
	/// while odd ones put edge and corner sprites on index 0 and index 8 rows and columns.
	/// </summary>
	void SpawnBackGround()
	{
		// Parity of the play grid, not of the background grid, picks which edges get border
		// sprites and is passed on to the spawn call.
		bool isRowEven = board.Rows % 2 == 0;
		bool isColEven = board.Cols % 2 == 0;

		for (int i = 0; i < board.BackRows; i++) {
			for (int j = 0; j < board.BackCols; j++) {
				
				var newBackObject = TilePrefabs.SpawnBoardBackObject(backgroundContainer, typeof(BackObject), i, j, isRowEven, isColEven, 3f) as BackObject;
				
				newBackObject.board = board;
				newBackObject.baseBoard = this;
				newBackObject.GridPos = new GridCoord(i, j);
				
				newBackObject.mainSprite = newBackObject.GetComponent<SpriteRenderer>();
				
				// With both dimensions even only the checker flips apply; with one odd, only that
				// axis gets border sprites.
				if(isRowEven)
				{
					if(isColEven)
					{
						//regular
						SetBackObjectScale(newBackObject, i, j);
					}
					else
					{
						// Edge pieces are scaled as if they were in column 0, so all pieces of one
						// edge share the same horizontal flip and only alternate vertically.
						if(j == 0)//left side
						{
							newBackObject.mainSprite.sprite = boardVisuals.backSpriteLeft;
							SetBackObjectScale(newBackObject, i, 0);
						}
						else if(j == 8)
						{
							newBackObject.mainSprite.sprite = boardVisuals.backSpriteRight;
							SetBackObjectScale(newBackObject, i, 0);						
						}
						else
						{
							SetBackObjectScale(newBackObject, i, j);
						}
					}
				}
				else
				{
					if(isColEven)
					{
						if (i == 0) {
							newBackObject.mainSprite.sprite = boardVisuals.backSpriteUp;
							SetBackObjectScale(newBackObject, 0, j);
						}
						else if(i == 8) {							
							newBackObject.mainSprite.sprite = boardVisuals.backSpriteDown;
							SetBackObjectScale(newBackObject, 0, j);
						}
						else
						{
							SetBackObjectScale(newBackObject, i, j);
						}
					}
					else
					{
						if (i == 0) {
							if(j == 0)
							{
								newBackObject.mainSprite.sprite = boardVisuals.backSpriteLeftUp;
							}
							else if(j == 8) {
								newBackObject.mainSprite.sprite = boardVisuals.backSpriteRightUp;
							}
							else {
								newBackObject.mainSprite.sprite = boardVisuals.backSpriteUp;
								SetBackObjectScale(newBackObject, 0, j);
							}
						}
						else if(i == 8) {
							
							if(j == 0)
							{
								newBackObject.mainSprite.sprite = boardVisuals.backSpriteLeftDown;

							}
							else if(j == 8) {
								newBackObject.mainSprite.sprite = boardVisuals.backSpriteRightDown;
							}
							else {
								newBackObject.mainSprite.sprite = boardVisuals.backSpriteDown;
								SetBackObjectScale(newBackObject, 0, j);
							}
							
						}
						else if(j == 0)//left side
						{
							newBackObject.mainSprite.sprite = boardVisuals.backSpriteLeft;
							SetBackObjectScale(newBackObject, i, 0);
						}
						else if(j == 8)
						{
							newBackObject.mainSprite.sprite = boardVisuals.backSpriteRight;
							SetBackObjectScale(newBackObject, i, 0);						
						}
						else {
							SetBackObjectScale(newBackObject, i, j);
						}
						
					}
				}
				
				// Each background object is registered with the board at its grid position after
				// its sprite and scale are final.
				board.SetBackground(i, j, newBackObject);
			}
		}
		
	}
	
	/// <summary>
	/// Negates the vertical scale on odd rows and the horizontal scale on odd columns, keeping
	/// magnitude and z. For example, i = 3 and j = 2 flips only vertically, and i = 1 and j = 1
	/// flips both.
	/// </summary>
	private void SetBackObjectScale(BackObject b, int i, int j, float sx = 1f, float sy = 1f)
	{
		float HorizontalScale = b.gameObject.transform.localScale.x;
		float VerticalScale = b.gameObject.transform.localScale.y;
		
		if(i % 2 != 0) {
			VerticalScale = VerticalScale * -1f;
		}
		
		if(j % 2 != 0) {
			HorizontalScale = HorizontalScale * -1f;
		}
		
		b.gameObject.transform.localScale = new Vector3(HorizontalScale, VerticalScale, b.gameObject.transform.localScale.z);
	}
	
	
	/// <summary>
	/// Sets up the loading flag, the effect set and the Board reference before any Start runs, so
	/// other components may use board from their own Start.
	/// </summary>
	public virtual void Awake()
	{
		isLoading = true;
		
		effectsToTrigger = new HashSet<TileEffect>();
		board = GetComponent<Board>();
	}
	
	/// <summary>
	/// Loads the level, falling back to defaultLevelIndex when none is set. It then instantiates
	/// visuals, environment, character and light from Resources, and wires their roots and cameras
	/// into boardVisuals for both orientations.
	/// </summary>
	public virtual void Start()
	{
		Application.targetFrameRate = GlobalVars.fpsLimit;
		
		levelData = LevelManager.GetCurrentLevel();
		
		
		
		
		if(levelData == null)
		{
			LevelManager.SetCurrentLevel(defaultLevelIndex, defaultLevelFGM);
			levelData = LevelManager.GetCurrentLevel();

		}
		
		
		//load interface
		
			string visualsUrl = "BoardVisuals/BoardVisualsGold";
			
			// Only the exact string "Wood" selects the wood visuals; any other value keeps the
			// gold ones.
			if(levelData.boardVisualsIndex == "Wood")
			{
				visualsUrl = "BoardVisuals/BoardVisualsWood";
			}

		var visuals = (GameObject)Instantiate(Resources.Load<GameObject>(visualsUrl), Vector3.zero, Quaternion.identity);
		boardVisuals = visuals.GetComponent<BoardVisuals>();
		boardVisuals.board = board;
		boardVisuals.InitWithLevelData(levelData);
		boardVisuals.PlaceScoreStars();
		
		
		// The environment index is zero-padded to two digits, so index 3 loads
		// "Environments/Environment03"; the light prefab below uses the same number.
		string environmentUrl = "Environments/Environment" + levelData.environmentIndex.ToString("D2");
		var environmentPref = Resources.Load<GameObject>(environmentUrl);

		GameObject newObj = (GameObject)Instantiate(environmentPref, Vector3.zero, Quaternion.identity);
		newObj.transform.parent = environmentContainer;
		newObj.transform.localPosition = Vector3.zero;
		
		// compo
		var environment = newObj.GetComponent<Environment>();
		
		string characterUrl = "Characters/" + levelData.characterIndex;
		var characterPref = Resources.Load<GameObject>(characterUrl);
		
		newObj = (GameObject)Instantiate(characterPref, Vector3.zero, Quaternion.identity);
		
		// compo
		newObj.transform.parent = environment.characterRoot;
		
		newObj.transform.localPosition = Vector3.zero;
		
		// The character prefab must have a child named "model" that carries the
		// CinderellaCharacter component.
		cinderellaCharacter = newObj.transform.FindChild("model").GetComponent<CinderellaCharacter>();
		
		// compo
		boardVisuals.cinderellaCharacter = cinderellaCharacter;
		
		boardVisuals.characterRoot = newObj.transform;
		
		boardVisuals.characterRootLandscape = environment.characterRoot;
		
		boardVisuals.characterRootPortrait = environment.characterRootPortrait;
		
			string lightUrl = "Environments/Light" + levelData.environmentIndex.ToString("D2");
			var lightPref = Resources.Load<GameObject>(lightUrl);
		
		newObj = (GameObject)Instantiate(lightPref, Vector3.zero, Quaternion.identity);

		// compo
		newObj.transform.parent = environment.lightRoot;
		
		newObj.transform.localPosition = Vector3.zero;
		newObj.transform.localRotation = Quaternion.identity;
		
		// Replaces the light's shader by name through Shader.Find, so that shader must be present
		// in the build.
		newObj.renderer.material.shader = Shader.Find("Particles/Alpha Blended");
		
		boardVisuals.lightRoot = newObj.transform;
		
		boardVisuals.lightRootLandscape = environment.lightRoot;
		
		boardVisuals.lightRootPortrait = environment.lightPortrait;
		
		
		//init tile prefs
		
		tileContainer = boardVisuals.transform.Find("rama/BoardCenter");
		// tileContainer must be found before InitObjectPools, because the line destroyer pools are
		// parented to it.
		TilePrefabs.Instance.SetTileRoot(tileContainer, Vector2.one);
		TilePrefabs.Instance.SetBoard(board);

		InitObjectPools();
		
		// Background objects share the tile container transform, so background and tiles move and
		// scale together.
		backgroundContainer = boardVisuals.transform.Find("rama/BoardCenter");		
		
		// compo
		boardVisuals.landscapeCamera = environment.landscapeCamera;
		
		boardVisuals.portraitCamera = environment.portraitCamera;
		
		// The first scaling pass is run here with true; later screen changes call it with false
		// from OnScreenSizeChanged.
		boardVisuals.ScaleToScreen(true);

		// The handler is removed again in OnDestroy.
		Singleton<ScreenSizeListener>.Instance.OnScreenSizeChanged += OnScreenSizeChanged;
		
		pauseButton = null;
	}

	
	/// <summary>
	/// Each pool is created with 64 objects. The two line destroyer pools are parented to
	/// tileContainer, so their spawned objects use local board positions.
	/// </summary>
	void InitObjectPools()
	{
		ObjectPoolManager.Instance.CreatePool(PoolId.FloatingText, floatingTextPrefab, 64);
		ObjectPoolManager.Instance.CreatePool(PoolId.ButterflyTrail, butterflyEffect, 64);
		ObjectPoolManager.Instance.CreatePool(PoolId.NormalTileExplosion, normalTileBreakEffect, 64);
		
		ObjectPoolManager.Instance.CreatePool(PoolId.LineDestroyer, TilePrefabs.Instance.GetBoardObjectPrefab(typeof(LineDestroyEffect), TileColors.None), tileContainer.gameObject, 64);
		ObjectPoolManager.Instance.CreatePool(PoolId.SelectionSegment, segmentPrefab, 64);
		ObjectPoolManager.Instance.CreatePool(PoolId.ColorBombArrow, colorBombArrowPrefab, 64);
		
		ObjectPoolManager.Instance.CreatePool(PoolId.LineDestroyerEffect, lineDestroySmokePrefab, tileContainer.gameObject, 64);
	}
	
	
	/// <summary>
	/// Queues a line destroyer to fire with the color of the tile that carried it; an effect
	/// already triggered is ignored.
	/// </summary>
	public void AddEffectToTrigger(TileEffect t, TileColors color)
	{
		if((t as LineDestroyEffect).isTriggered)
		{
			return;
		}
		
		if(color == TileColors.None)
		{
			Debug.LogError("Line destroyer triggered without color info");
		}
		
		// Prepare runs before the color is set, and the HashSet keeps a single entry even if the
		// same effect is queued twice.
		t.Prepare();
		t.tileColor = color;
		effectsToTrigger.Add(t);
	}	
	
	/// <summary>
	/// Pulls a floating text from the pool at z = -5 and copies the board's scale so the text
	/// matches the board size.
	/// </summary>
	public void SpawnTileScoreText(Vector3 tilePos, int score)
	{
		var pos = new Vector3(tilePos.x, tilePos.y, -5f);
		
		var fgo = ObjectPoolManager.Instance.Spawn(PoolId.FloatingText, pos, Quaternion.identity);
		var fText = fgo.GetComponent<FloatingText>();
		
		fText.transform.localScale = transform.localScale;
		fText.StartAnim("+" + score);
	}

	/// <summary>
	/// Score goes both to the level total and to the score win condition, and the star display is
	/// refreshed each time.
	/// </summary>
	public void AddTileScore(int score)
	{
		levelData.totalScore += score;
		levelData.winConditionScore.AddScore(score);
		boardVisuals.UpdateScoreStars();
	}
	
	/// <summary>
	/// Does nothing for levels with no tutorial steps; otherwise it restarts at step 0.
	/// </summary>
	public void ActivateTutorial()
	{
		if(levelData.NumTutorialSteps() == 0)
		{
			return;
		}
		
		levelData.currentTutorialStep = 0;
		tutorialActive = true;
		cinderellaCharacter.SetTutorialMode(true);
	}
	
	/// <summary>
	/// Visuals are cleared before tutorialActive is reset, because SetTutorialVisuals returns early
	/// when the tutorial is inactive.
	/// </summary>
	public void DeactivateTutorial()
	{
		SetTutorialVisuals(false);
		cinderellaCharacter.SetTutorialMode(false);
		tutorialActive = false;
		tutorialMask.InActivate();
	}
	
	//fade and unfade tiles depending on tutorial situation
	public void UpdateTutorialTileFade()
	{
		if(!tutorialActive)
		{
			return;
		}
		
		var tutData = levelData.CurrentTutorialData();			
		
		// A tile fades when the step forbids selecting it, or when the step forces a powerup and
		// none is active yet, so every tile fades until that powerup is chosen.
		board.RunOnAllTiles( t => {
			if(!tutData.CanSelectTile(t.GridPos) || 
				(tutData.forcePowerup && currentPowerup == null)
				)
			{
				t.Fade();
			}
			else
			{
				t.UnFade();
			}
		});
	}
	
	/// <summary>
	/// Builds or tears down one tutorial step: the text bubble, tile fading, the pointer path and
	/// the UI mask. Calling it with true twice without false in between creates a second text and
	/// pointer.
	/// </summary>
	public void SetTutorialVisuals(bool active)
	{
		if(!tutorialActive)
		{
			return;
		}
		
		if(active)
		{
			var tutData = levelData.CurrentTutorialData();
			
			// The text is placed at tutorialPosition here, and Update keeps it there each frame.
			tutorialText = (GameObject)GameObject.Instantiate(tutorialTextPrefab, boardVisuals.tutorialPosition.position, Quaternion.identity);

			// While the in-game menu is open, the text and its children move to the "Powers"
			// layer.
			if(menu_active) {
				
				Transform[] components = tutorialText.GetComponentsInChildren<Transform>(true);
				
				foreach (Transform trans in components) {
					trans.gameObject.layer = LayerMask.NameToLayer("Powers");
				}	
			} 
			
			tutorialText.GetComponent<TextMesh>().text = tutData.text;
			
			SpriteRenderer sprren = tutorialText.GetComponentInChildren<SpriteRenderer>();
			
			Bounds textBounds = tutorialText.GetComponent<TextMesh>().renderer.bounds;
			
			Bounds bubbleBounds =  sprren.renderer.bounds;
			
			float delta_x, delta_y;
			
			// The bubble is scaled by the ratio of text size to bubble size plus margin. For text
			// 4 units wide and a bubble 2 wide, delta_x = 2, so the bubble's x scale grows by 2 ×
			// 1.2 = 2.4.
			delta_x = textBounds.size.x / bubbleBounds.size.x;
			
			delta_y = textBounds.size.y / bubbleBounds.size.y;
			
			sprren.transform.localScale = new Vector3(sprren.transform.localScale.x * delta_x * 1.2f, sprren.transform.localScale.y * delta_y * 1.3f,1f);
			
			
			//rainbow
			if(tutData.rainbow)
			{
				ColorBombTile cbt = null;
				board.RunOnAllTiles(t => {
					if(t is ColorBombTile)
					{
						cbt = t as ColorBombTile;
					}
				});
				
				if(cbt != null)
				{
					// Marks the last color bomb found and the cell above it with codes 37 and 38
					// (Path1, Path2): the pointer path, and cells the chain must hold. The bomb
					// must not be in row 0, or the row-1 index goes out of range.
					tutData.layerData[cbt.GridPos.row, cbt.GridPos.col] = (int)TileLayerType.Path1;
					tutData.layerData[cbt.GridPos.row - 1, cbt.GridPos.col] = (int)TileLayerType.Path2;
				}
			}

			// Unlike UpdateTutorialTileFade, this pass only fades and never unfades, since all
			// tiles start unfaded after the false branch.
			board.RunOnAllTiles( t => {
				if(!tutData.CanSelectTile(t.GridPos) ||
					(tutData.forcePowerup && currentPowerup == null)
					)
				{
					t.Fade();
				}
			});

			// No pointer is made when the step has no path.
			var pathLen = tutData.GetMaxPath();
			
			if(pathLen > 0)
			{
				tutorialPointer = ((GameObject)Instantiate(tutorialPointerPrefab)).GetComponent<TutorialPointer>();
				
				if(menu_active == true) {
					
					Transform[] point_components = tutorialPointer.GetComponentsInChildren<Transform>(true);
					
					foreach (Transform trans in point_components) {
						trans.gameObject.layer = LayerMask.NameToLayer("Powers");
					}	
				} 
				tutorialPointer.transform.parent = tileContainer;
				
				// A magic shape gets one extra point, which repeats the first path cell so the
				// pointer closes the loop.
				if(tutData.needsMagicShape)
				{
					tutorialPointer.Init(pathLen + 1);					
				}
				else
				{
					tutorialPointer.Init(pathLen);
				}
				
				int i = 0;
				
				
				for(; i < pathLen; i++)
				{					
					tutorialPointer.SetPoint(i, GetBoardPosition(tutData.GetPathCoord(i)));
				}
				
				if(tutData.needsMagicShape)
				{					
					tutorialPointer.SetPoint(i, GetBoardPosition(tutData.GetPathCoord(0)));
				}
				
				
				if(tutData.forcePowerup)
				{
					UIPowerup uipw = null;
					
					// The powerup icon is taken from the landscape or portrait menu by screen
					// shape, matching the menu that is on screen.
					if (Screen.width > Screen.height)
					{
						uipw = boardVisuals.powerupMenuLandscape.GetUiPowerUp(tutData.forcePowerupType);
					}
					else
					{
						uipw = boardVisuals.powerupMenuPortrait.GetUiPowerUp(tutData.forcePowerupType);
					}
					
					if(uipw != null)
					{
						// The pointer is held on the icon, moved 20 units along negative z so it
						// draws in front of the menu; with no icon found it is disabled.
						tutorialPointer.Freeze(uipw.gameObject.transform.position + Vector3.back * 20f);
					}
					else
					{
						tutorialPointer.Disable();
					}
				}
			}
			
			//mask
			if(tutData.mask >= 0)
			{
				// Each known mask code cuts holes over the matching UI in both orientations before
				// fading in. Unknown codes or a negative mask clear all holes and fade out.
				if(tutData.mask == TutorialStepData.MOVES_MASK)
				{
					GameObject Maskportrait = boardVisuals.moveDisplayPortrait.gameObject;
					GameObject Masklandscape = boardVisuals.moveDisplayLandscape.gameObject;
					tutorialMask.AddHole(Maskportrait.transform.parent.gameObject);
					tutorialMask.AddHole(Masklandscape.transform.parent.gameObject);
					tutorialMask.FadeIn();
				}
				else if(tutData.mask == TutorialStepData.OBJECTIVES_MASK)
				{
					tutorialMask.AddHole(boardVisuals.goalIcon[0].transform.parent.gameObject);
					tutorialMask.FadeIn();
				}
				else if(tutData.mask == TutorialStepData.POWER1_MASK)
				{
					GameObject powerupFirstLandscape = boardVisuals.powerupMenuLandscape.transform.Find("PowerupMenuContainer/Powerup1").gameObject;
					GameObject powerupFirstPortrait = boardVisuals.powerupMenuPortrait.transform.Find("PowerupMenuContainer/Powerup1").gameObject;
					tutorialMask.AddHole(powerupFirstLandscape);
					tutorialMask.AddHole(powerupFirstPortrait);
					tutorialMask.FadeIn();
				}
				else if(tutData.mask == TutorialStepData.POWER2_MASK)
				{
					GameObject powerupSecondLandscape = boardVisuals.powerupMenuLandscape.transform.Find("PowerupMenuContainer/Powerup2").gameObject;
					GameObject powerupSecondPortrait = boardVisuals.powerupMenuPortrait.transform.Find("PowerupMenuContainer/Powerup2").gameObject;
					tutorialMask.AddHole(powerupSecondLandscape);
					tutorialMask.AddHole(powerupSecondPortrait);
					tutorialMask.FadeIn();
				}
				else if(tutData.mask == TutorialStepData.POWER3_MASK)
				{
					GameObject powerupThirdLandscape = boardVisuals.powerupMenuLandscape.transform.Find("PowerupMenuContainer/Powerup3").gameObject;
					GameObject powerupThirdPortrait = boardVisuals.powerupMenuPortrait.transform.Find("PowerupMenuContainer/Powerup3").gameObject;
					tutorialMask.AddHole(powerupThirdLandscape);
					tutorialMask.AddHole(powerupThirdPortrait);
					tutorialMask.FadeIn();
				}
				else
				{
					tutorialMask.RemoveAllHoles();
					tutorialMask.FadeOut();
				}					
			}
			else
			{
				tutorialMask.RemoveAllHoles();
				tutorialMask.FadeOut();
			}
			
		}
		else
		{
			// The pointer exists only for steps with a path, so it is checked before destroying,
			// while the text is destroyed directly.
			if(tutorialPointer != null)
			{
				Destroy(tutorialPointer.gameObject);				
			}
		
			board.RunOnAllTiles(t => {t.UnFade();} );
			
			Destroy(tutorialText);
			
			tutorialMask.RemoveAllHoles();
			tutorialMask.FadeOut();
		}
	}
	
	/// <summary>
	/// Board-local position at z = -5 for pointer points.
	/// </summary>
	public Vector3 GetBoardPosition(GridCoord coord)
	{
		return board.GetLocalPos(coord.row, coord.col, -5f);
	}

	
	/// <summary>
	/// Fills every empty cell in row 0. At most one goal tile drops per call, and only when none is
	/// on the board and the level still needs some.
	/// </summary>
	public void SpawnNewTiles()
	{		
		//spawn new tiles
		//goal tiles take priority
		
		int topDropTiles = levelData.DropTilesNeeded();
		
		int boardDropTileCount = 0;
		
		board.RunOnAllTiles(t => {if(t is GoalTile){boardDropTileCount++;}});
		
		// Goals are counted on the board, not in the level data, so while any goal tile is still
		// on the board no new one spawns.
		bool spawnGoals = boardDropTileCount == 0 && topDropTiles > 0;

		int goalSpawnPos = 0;
		
		if(spawnGoals)
		{
			var emptyPoss = new List<int>(8);
			
			for(int i = 0; i < board.Cols; i++)
			{
				if(board[0, i] == null)
				{
					emptyPoss.Add(i);
				}
			}

			// The goal column is picked at random among the empty top cells. If none is empty,
			// goalSpawnPos stays 0, but then cell (0, 0) is filled and the loop below spawns
			// nothing.
			if(emptyPoss.Count > 0)
			{
				goalSpawnPos = emptyPoss[UnityEngine.Random.Range(0, emptyPoss.Count)];						
			}
		}

		for(int i = 0; i < board.Cols; i++)
		{
			if(board[0, i] == null)		
			{
				BaseTile newTile;
				
				if(spawnGoals && goalSpawnPos == i)
				{
					// Passing false spawns the tile one row above its cell, so it falls in.
					newTile = SpawnTile<GoalTile>(0, i, TileColors.None, false);
				}
				else
				{
					newTile = SpawnTile(0, i);
				}
				
				//disable physics to run the drop animation first.
				newTile.StartFalling();
				
				//inherit speed from the normal tile above
				BaseTile upTile = board[1, i];
				
				// A new tile takes the speed of the tile in row 1, so it falls in step with the
				// column below; with no tile there it keeps its default speed.
				if(upTile != null)
				{
					newTile.Speed = upTile.Speed;
				}
			}
		}
		
	}
	
	//unsafeish access
	public void UpdateTilePhysics()
	{
		board.RunOnAllTiles(t=>t.UpdatePhysics());
	}
	
	public void UpdateTileVisuals()
	{
		board.RunOnAllTiles(t=>t.UpdateTileVisuals());
	}
	
	/// <summary>
	/// Rescales the board, rebuilds any open tutorial step for the new layout, and moves the active
	/// powerup to the menu of the new orientation.
	/// </summary>
	public void OnScreenSizeChanged(int w, int h)
	{		
		boardVisuals.ScaleToScreen(false);
				
		//update the TutorialTexts
		if(tutorialPointer != null || tutorialText != null)
		{
			// The mask is frozen while the step is rebuilt, so the false-then-true call pair does
			// not fade it out and back in.
			tutorialMask.freeze = true;
			SetTutorialVisuals(false);
			SetTutorialVisuals(true);
			tutorialMask.freeze = false;
		}
		
		//update the powerup menus - should be exactly the same as ScreenSizeListener
		
		if (Screen.width > Screen.height)
		{
			boardVisuals.powerupMenuLandscape.UpdatePowerupCount();
			if(currentPowerup != null )
			{
				currentPowerup = boardVisuals.powerupMenuLandscape.GetUiPowerUp(currentPowerup.powerupId);
				// The active powerup is looked up again by id in the new menu and activated; this
				// cast requires the board to be a ConnectGame.
				currentPowerup.Activate((ConnectGame)this);
			}
		}
		else
		{
			boardVisuals.powerupMenuPortrait.UpdatePowerupCount();
			if(currentPowerup != null )
			{
				currentPowerup = boardVisuals.powerupMenuPortrait.GetUiPowerUp(currentPowerup.powerupId);
				currentPowerup.Activate((ConnectGame)this);
			}
		}
		Debug.Log("change screen size to " + w + ", " + h);
	}
	
	/// <summary>
	/// Skips all work while loading or while a UI window is open. A menu press pauses the timer and
	/// hides the touched powerup icon; closing the menu restores both.
	/// </summary>
	public virtual void Update()
	{
		if(isLoading || Singleton<UIManager>.Instance.HasActiveWindow())
		{
			return;
		}

		// Checked before tile visuals, so the frame that opens the menu returns without updating
		// tiles.
		if(InGameMenuPressed())
		{
			if(touchedPowerup != null)
			{
				touchedPowerup.ActivateIcon(false);
			}
			
			PauseTimer();
			
			menu_active = true;
			
			// The callback runs when the menu closes; ResumeTimer also clears menu_active.
			Singleton<UIManager>.Instance.ShowInGameMenu(() => {
				
				if(touchedPowerup != null)
				{
					touchedPowerup.ActivateIcon(true);
				}

				ResumeTimer();
			});
			
			return;
		}
		
		UpdateTileVisuals();
		
		if(tutorialText != null)
		{
			tutorialText.transform.position = boardVisuals.tutorialPosition.position;
		}
	}

	public void ReturnToSagaScreen()
	{
		MainController.Instance.StartSceneTransition("saga");
	}
	
	public UIPowerup currentPowerup;
	public UIPowerup touchedPowerup;
	public UIButton pauseButton;
	
	
	/// <summary>
	/// Triggers destruction of the tile at this cell if it is a breakable blocker and breakers is
	/// set, or a spreader and spreaders is set; an empty cell is ignored.
	/// </summary>
	protected void DestroyNearBlockers(int row, int col, bool breakers, bool spreaders)
	{
		var t = board.TileAt(row, col);
		
		if(t != null)
		{
			if(breakers && t is BlockerBreakTile)
			{
				t.TriggerDestroy();
			}
			
			if(spreaders && t is SpreaderTile)
			{
				t.TriggerDestroy();
			}
		}
	}
	
	/// <summary>
	/// A color slot breaks when a tile of the same color stops on it.
	/// </summary>
	public void OnTileStoppedMoving(BaseTile t)
	{	
		var pos = t.GridPos;

		var cslot = board.SlotAt(pos) as ColorSlot;
		
		if(cslot != null && cslot.TileColor == t.TileColor)
		{
			cslot.Break();
		}
	}

	/// <summary>
	/// Forwards every destroyed object to each tile win condition, after noting spreaders and
	/// playing the goal animation.
	/// </summary>
	public void OnBoardObjectDestroyed(BoardObject t)
	{
		if(t is SpreaderTile)
		{
			spreaderDestroyedThisTurn = true;
		}
		
		if(t is GoalTile)
		{
			cinderellaCharacter.PlayAnim("open_hand");
		}
		
		for(int i = 0; i < levelData.winConditionsTiles.Count; i++)
		{
			levelData.winConditionsTiles[i].OnTileDestroyed(t);
		}
	}
	
	
	/// <summary>
	/// Spawned objects are forwarded to the same win conditions as destroyed ones.
	/// </summary>
	public void OnBoardObjectSpawned(BoardObject t)
	{
		for(int i = 0; i < levelData.winConditionsTiles.Count; i++)
		{
			levelData.winConditionsTiles[i].OnTileSpawned(t);
		}
	}
	
	/// <summary>
	/// Raycasts at the touch point with a zero direction and distance, which hits only colliders
	/// under the point.
	/// </summary>
	public T GetTouchedObject<T> (UIInputEvent e) where T : MonoBehaviour
	{
		var hits = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(e.position), Vector2.zero, 0f);
		
		if (hits.collider != null && hits.collider.gameObject != null) 
		{
			var oc = hits.collider.gameObject.GetComponent<T>();
			
			// The event is consumed only when the hit object has a T component, so other handlers
			// still get touches that miss.
			if(oc != null)
			{
				Singleton<UIInputManager>.Instance.ConsumeEvent(e);					
			}
			
			return oc;
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns the tile clicked this frame, or null if there was no click, no tile, or a tile the
	/// current tutorial step forbids.
	/// </summary>
	public BaseTile GetValidPowerupTile()
	{
		UIInputEvent e = Singleton<UIInputManager>.Instance.GetClickEvent();
		
		if(e == null)
		{
			return null;
		}
		
		BaseTile t = GetTouchedObject<BaseTile>(e);
		
		// A forbidden tile returns null even though GetTouchedObject has already consumed the
		// click.
		if(t != null && tutorialActive && !levelData.CurrentTutorialData().CanSelectTile(t.GridPos))
		{
			return null;
		}
		
		return t;
	}
	
	/// <summary>
	/// Tracks the pause button across down, drag, up and click events and returns true on a click
	/// on it or on Escape. It always returns false while the menu is open.
	/// </summary>
	public bool InGameMenuPressed()
	{
		if(menu_active) {
			return false;
		}
		
		// A press on either pause button, landscape or portrait, shows it pressed and remembers
		// it.
		UIInputEvent e = Singleton<UIInputManager>.Instance.GetDownEvent();
		
		if(e != null)
		{
			var hits = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(e.position), Vector2.zero, 0f);
		
			if (hits.collider != null && hits.collider.gameObject != null) 
			{					
				if (hits.collider.gameObject.name == "UI_PauseLandscape" || 
				    hits.collider.gameObject.name == "UI_PausePortrait") 
				{
					Singleton<UIInputManager>.Instance.ConsumeEvent(e);

					pauseButton = hits.collider.gameObject.GetComponent<UIButton>();
					pauseButton.OnDown();
				}
			}
		}
		
		// Dragging off the button, onto nothing or onto another object, cancels its pressed look.
		e = Singleton<UIInputManager>.Instance.GetDragEvent();
		
		if(e != null)
		{
			var hits = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(e.position), Vector2.zero, 0f);
			
			if (hits.collider != null && hits.collider.gameObject != null) 
			{					
				if (hits.collider.gameObject.name != "UI_PauseLandscape" && 
				    hits.collider.gameObject.name != "UI_PausePortrait") 
				{
					if ( pauseButton != null)
					{
						pauseButton.OnCancel();
					}
				}
			}
			else
			{
				if ( pauseButton != null)
				{
					pauseButton.OnCancel();
				}
			}
		}
		
		// Any release cancels and forgets the remembered button; the menu opens only through the
		// click check below.
		e = Singleton<UIInputManager>.Instance.GetUpEvent();
		
		if(e != null)
		{	
			if(pauseButton != null)
			{
				pauseButton.OnCancel();
			}
			
			pauseButton = null;

		}
		
		// A click on a pause button opens the menu, even without an earlier down event on it.
		e = Singleton<UIInputManager>.Instance.GetClickEvent();
		
		if(e != null)
		{
			var hits = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(e.position), Vector2.zero, 0f);
			
			if (hits.collider != null && hits.collider.gameObject != null) {
				if (hits.collider.gameObject.name == "UI_PauseLandscape" || hits.collider.gameObject.name == "UI_PausePortrait") {
					hits.collider.gameObject.GetComponent<UIButton>().OnCancel();
					Singleton<UIInputManager>.Instance.ConsumeEvent(e);
					pauseButton = null;
					return true;
				}
			}
		}

		// Escape opens the menu on key-down, whatever the pointer events were.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Spawns a refill tile for a column. Blinking tiles come straight from the spawner; otherwise,
	/// with chance ruleChance, the colour of the top-most coloured tile in the column is avoided.
	/// </summary>
	public BaseTile SpawnTile(int row, int col)
	{
		var nextType = levelData.tileSpawner.getTileAt(col);
		
		if(nextType == TileSpawner.TileTypes.Blink)
		{
			var t = SpawnTile<BlinkingTile>(row, col, TileColors.None, false);
			t.setBlinkColors(TileColors.Red, TileColors.Blue);
			return t;
		}

		// Example: with ruleChance 0.6, a roll of 0.3 applies the rule and a roll of 0.8 keeps the
		// spawner's first choice.
		float baseRnd = UnityEngine.Random.Range(0f, 1f);
		
		if(baseRnd < ruleChance)
		{
			
			TileColors ruledColor = TileColors.None;
			
			// The scan runs from row 0 down, so the first coloured tile found is the highest in
			// the column.
			for(int i = 0; i < board.Rows; i++)
			{
				var t = board.TileAt(i, col);
				
				if(t != null && t.TileColor != TileColors.None)
				{
					ruledColor = t.TileColor;
					break;
				}
			}
			
			//if there is already a tile of this color then spawn anything but this color
			if(ruledColor != TileColors.None && levelData.tileSpawner.GetTileCount(col) > 1)
			{
				// The spawner is drawn again until it yields a non-blinking tile of another
				// colour. This is done only when the spawner reports more than one tile type for
				// the column.
				while(nextType == TileSpawner.TileTypes.Blink || tileTranslate[(int)nextType] == ruledColor)
				{
					nextType = levelData.tileSpawner.getTileAt(col);
				}
			}
		}
		
		// Passing false makes the tile start one row above its cell and fall in.
		return SpawnTile<NormalTile>(row, col, tileTranslate[(int)nextType], false);
	}
	
	/// <summary>
	/// Creates a tile, puts it into the board cell and links it to both boards. With snaptogrid
	/// false it is placed one row higher, so row 0 starts at row -1.
	/// </summary>
	public T SpawnTile<T>(int row, int col, TileColors color, bool snaptogrid = true) where T  : BaseTile
	{
		int spawnRow = row;
		
		if(!snaptogrid)
		{
			// Only the starting position is shifted; GridPos and the board cell always use the
			// real row.
			spawnRow--;
		}
		
		var newtile = TilePrefabs.SpawnBoardObject(typeof(T), spawnRow, col, 0f, color) as T;
		newtile.GridPos = new GridCoord(row, col);
		
		// The cell is overwritten without destroying any tile already there, so callers that
		// replace a tile destroy the old one themselves.
		board[row, col] = newtile;
		newtile.board = board;
		newtile.baseBoard = this;
		
		// Runs after GridPos is set, since it targets that position.
		newtile.TargetGridPos();
		
		return newtile;
	}

	/// <summary>
	/// Slots are kept in their own board layer through SetSlot, apart from the tile cells.
	/// </summary>
	public T SpawnTileSlot<T>(int row, int col, TileColors color = TileColors.None) where T : NormalSlot
	{
		var newTile = TilePrefabs.SpawnBoardObject(typeof(T), row, col, 0.6f, color) as T;
		
		newTile.board = board;
		newTile.baseBoard = this;
		
		newTile.GridPos = new GridCoord(row, col);
		board.SetSlot(row, col, newTile);

		return newTile;
	}
	
	public LineDestroyEffect SpawnLineDestroyEffect(GridCoord coord)
	{
		return SpawnLineDestroyEffect(coord.row, coord.col);
	}

	/// <summary>
	/// Takes a line destroyer from the pool and places it on the cell.
	/// </summary>
	public LineDestroyEffect SpawnLineDestroyEffect(int row, int col)
	{
		var newPos = board.GetLocalPos(row, col, 0f);
		
		// Spawned at the origin and then given a local position, because the pool parents these
		// objects to tileContainer.
		var go = ObjectPoolManager.Instance.Spawn(PoolId.LineDestroyer, Vector3.zero, Quaternion.identity);
		go.transform.localPosition = newPos;
		
		var le = go.GetComponent<LineDestroyEffect>();
		le.GridPos = new GridCoord(row, col);
		
		le.board = board;
		le.baseBoard = this;
		
		return le;
	}

	/// <summary>
	/// The board is stable only when no top cell is empty, no empty cell has a movable tile above
	/// it, and every tile is active and not being destroyed.
	/// </summary>
	protected bool IsBoardStable()
	{
		for(int i = 0; i < board.Rows; i++ )
		{
			for(int j = 0; j < board.Cols; j++)
			{
				if(board[i, j] == null)
				{
					// An empty top cell is still waiting for a refill tile, so the board is not
					// stable yet.
					if(i == 0)
					{
						return false;
					}
					
					// The three cells above, diagonals included, are checked, because a movable
					// tile may slide into the gap from either side.
					for(int k = j - 1; k <= j + 1; k++)
					{
						var upperTile = board.TileAt(i - 1, k);
						
						if(upperTile != null && upperTile.canBeMoved)
						{
							return false;
						}
					}	
				}
				else
				{
					// A tile in any state other than active, such as falling, also makes the board
					// unstable.
					if(board[i, j].State != BaseTile.STATE_ACTIVE)
					{
						return false;
					}

					if(board[i, j].isBeingDestroyed)
					{
						return false;
					}
				}
			}
		}
		
		return true;
	}
	
	
	
	//destroys tiles regardless of state
	public void BreakTile(BaseTile t, bool destroyBlockers = true, bool destroyPaws = true, bool fake = false)
	{
		// With fake set, only the deselect, neighbour-blocker breaking and color-bomb handling
		// run; effects, destruction and butterflies are skipped.
		if(t == null)
		{
			return;
		}
		
		// The attached effect is queued with the tile's colour before anything else and then
		// detached, so breaking the same tile again does not queue it twice.
		if(!fake && t.attachedEffect != null)
		{
			AddEffectToTrigger(t.attachedEffect, t.TileColor);
			t.attachedEffect = null;
		}
		
		var pos = t.GridPos;
		
		t.Selected = false;
		
		if(t is EggTile)
		{
			Debug.LogError("aznavem oo");
		}
		
		// Exact type checks mean subclasses of these two do not break neighbours; only the four
		// orthogonal cells are hit.
		if(t.GetType() == typeof(NormalTile) || t.GetType() == typeof(BlinkingTile))
		{
			DestroyNearBlockers(pos.row - 1, pos.col, destroyBlockers, destroyPaws);
			DestroyNearBlockers(pos.row + 1, pos.col, destroyBlockers, destroyPaws);
			DestroyNearBlockers(pos.row, pos.col - 1, destroyBlockers, destroyPaws);
			DestroyNearBlockers(pos.row, pos.col + 1, destroyBlockers, destroyPaws);
		}
		
		// A color bomb is activated and kept in lateColorBombs, then the method returns: it is not
		// destroyed here and no sound is played.
		if(t is ColorBombTile)
		{
			lateColorBombs.Add(t as ColorBombTile);
			//process each color bomb on special event...
			(t as ColorBombTile).Activate();
			return;
		}
		
		// The tile's own destruction is started only for a real break.
		if(!fake)
		{
			t.TriggerDestroy();			
		}


		if(!fake)
		{
			// A butterfly carried by the tile is moved to butterflyContainer, made visible and
			// sent to the target. Its tile score is added only in this case.
			var butterfly = t.DetachButterfly();
			
			if(butterfly != null)
			{
				butterfly.transform.parent = butterflyContainer;
				butterfly.GetComponent<SpriteRenderer>().enabled = true;
				
				DestroyButterfly(butterfly, !destroyBlockers);
				
				//scoring
				AddTileScore(t.tileScore);
			}
		}
		
		
		///////////////////////////
		//play sound of tile destroy
		int soundCount = AudioManager.SoundList.tile_removed_sfx.Length;
		// A random clip from the removal list; Range with ints excludes the upper bound, so every
		// index is valid.
		Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.tile_removed_sfx[UnityEngine.Random.Range(0, soundCount)], false);  
		//////////////////////////
	}

	/// <summary>
	/// Takes a pooled trail, puts the butterfly inside it at half size and full white, and starts
	/// it towards the butterfly target, 2 units along negative z.
	/// </summary>
	protected void DestroyButterfly(GameObject butterfly, bool lowParticleCount = true)
	{
		//pool it!
		
		var go = ObjectPoolManager.Instance.Spawn(PoolId.ButterflyTrail, butterfly.transform.position, Quaternion.identity);
		var butterflyTrail = go.GetComponent<ButterflyTrail>();
		
		butterflyTrail.cachedTransform.position = butterfly.transform.position;
		
		butterfly.transform.parent = butterflyTrail.butterflyContainer;
		// Scale is halved on every call, so a butterfly passed in twice ends at a quarter size.
		butterfly.transform.localScale = butterfly.transform.localScale * 0.5f;
		butterfly.GetComponent<SpriteRenderer>().color = Color.white;
		
		butterflyTrail.butterfly = butterfly;
		
		butterflyTrail.StartMoving(boardVisuals.butterflyTargetCurrentPos.position + Vector3.back * 2f, lowParticleCount);
		// The trail is turned so its up axis points from the butterfly to the target.
		butterflyTrail.transform.localRotation = Quaternion.FromToRotation(Vector3.up, boardVisuals.butterflyTargetCurrentPos.position - butterfly.transform.position);
	}
	
	
	/// <summary>
	/// Draws a normal tile colour from the spawner for a random column, so it follows the level's
	/// colour set.
	/// </summary>
	public TileColors GetSomeValidColor()
	{
		return tileTranslate[(int)levelData.tileSpawner.getNormalTileAt(UnityEngine.Random.Range(0, board.Cols))];
	}
	
	
	public void PauseTimer()
	{
		timerPaused = true;
	}
	
	/// <summary>
	/// Resuming also ends the menu state, which lets InGameMenuPressed react to input again.
	/// </summary>
	public void ResumeTimer()
	{
		menu_active = false;
		timerPaused = false;
	}

	/// <summary>
	/// The handler is removed only when a listener instance exists.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if(Singleton<ScreenSizeListener>.HasInstance())
		{
			Singleton<ScreenSizeListener>.Instance.OnScreenSizeChanged -= OnScreenSizeChanged;
		}
	}

	protected List<SelectionSegment> selectionSegments;
	
	public GameObject segmentPrefab;
	public GameObject colorBombArrowPrefab;
	public GameObject lineDestroySmokePrefab;
	/// <summary>
	/// Set when the in-game menu opens and cleared by ResumeTimer; it blocks menu input and moves
	/// tutorial visuals to the "Powers" layer.
	/// </summary>
	protected bool menu_active = false;
}
