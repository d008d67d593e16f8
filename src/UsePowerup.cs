/*
 * Drives the window that appears when a level is lost and offers to continue with the
 * lose-condition powerup, which either adds moves or adds time. Start wires the buttons, fills the
 * texts, and enters the buy state when the player has none of the powerup or the use state when
 * they have some. Update forwards to the current state's update method, but only while the window
 * is on top. In the buy state, yes opens the store, and UpdateBuy polls each frame until the count
 * becomes positive, then closes the window and uses the powerup. In the use state, yes does that
 * at once, while no closes the window and goes to the level-failed screen.
 */
using UnityEngine;

public class UsePowerup : UIInteractiveWindow
{
	public UITextButton yesButton;
	public UITextButton noButton;
	public UITextButton okButton;
	public UITextButton powerButton;
	public TextMesh failText;
	public Sprite addMovesSprite;
	public Sprite addTimeSprite;
	
	private Powerup usablePowerup;
	
	public GameObject noSprite;
	public TextMesh noText;
	public GameObject fx;
	
	/// <summary>
	/// State codes for SetState; -1 means no state, so leaving it runs no Exit method.
	/// </summary>
	public const int STATE_BUY	= 0;
	public const int STATE_FX	= 1;
	public const int STATE_USE	= 2;
	
	private int power_count;
	private int state = -1;
	
	protected override void Start()
	{
		base.Start();
		
		// The OK and power buttons share the yes handler, so they act the same way as yes in the
		// current state.
		yesButton.OnPress	+= onYesButton;
		noButton.OnPress	+= onNoButton;
		okButton.OnPress	+= onYesButton;
		powerButton.OnPress	+= onYesButton;
		
		DisplayPowerup();
		DisplayScores();
		
		LevelData currentLevel = LevelManager.GetCurrentLevel ();
		// A level with an active time lose condition shows the time message; every other level
		// shows the moves message.
		if(currentLevel.loseConditionTime.Active)
		{
			failText.text = Locale.GetString("LOSE_TIME");
		}
		else
		{
			failText.text = Locale.GetString("LOSE_MOVES");
		}
		
		yesButton.SetText(Locale.GetString ("CONTINUE"));
		noButton.SetText(Locale.GetString ("NO"));
		okButton.SetText(Locale.GetString ("BUTTON_OK"));
		noText.text = Locale.GetString ("NO");
		
		usablePowerup = PowerupManager.Instance.GetLoseConditionPowerup();
		// Reset so that SetState always sees a change and always runs the Enter method of the
		// chosen state.
		state = -1;
		if( usablePowerup.Count <= 0 )
		{
			SetState(STATE_BUY);
		}
		else
		{
			SetState(STATE_USE);
		}
	}
	
	protected override void Update()
	{
		base.Update();
		// While another window is on top, no state update runs.
		if( !onTop ) return;
		
		switch(state)
		{
		case STATE_BUY: UpdateBuy(); break;
		case STATE_FX: UpdateFx(); break;
		case STATE_USE: UpdateUse(); break;
		}
	}
	
	/// <summary>
	/// Text starts as the target score, is then replaced by the message of the first unmet tile
	/// condition whose type is listed below, and otherwise ends as the generic score-loss message,
	/// so the target score string never remains.
	/// </summary>
	private void DisplayScores()
	{
		TextMesh targetScoreText = transform.FindChild("TextTargetScore").GetComponent<TextMesh>();
		LevelData ld = GameObject.Find("Board").GetComponent<ConnectGame>().levelData;
		
		targetScoreText.text = Locale.GetString("LEVEL_TARGET_SCORE")+" "+GameObject.Find("Board").GetComponent<ConnectGame>().levelData.targetScore.ToString();
		
		bool tilesSet = false;
		
		if (ld.winConditionsTiles.Count > 0)
		{
			foreach (WinConditionTiles winCondition in ld.winConditionsTiles)
			{
				// Only unmet conditions count; for example, 10 required with 7 collected is unmet,
				// and an unlisted tile type lets the loop go on to the next condition.
				if (winCondition.amountRequired > winCondition.currentAmount)
				{
					if (winCondition.tileType == typeof(GoalTile))
					{
						targetScoreText.text = Locale.GetString("LOSE_DROP_TILES");
						tilesSet = true;
						break;
					}
					else if (winCondition.tileType == typeof(BreakableSlot))
					{
						targetScoreText.text = Locale.GetString("LOSE_SOOT");
						tilesSet = true;
						break;
					}
					else if (winCondition.tileType == typeof(ColorSlot))
					{
						targetScoreText.text = Locale.GetString("LOSE_MATCH");
						tilesSet = true;
						break;
					}
					else if (winCondition.tileType == typeof(LinkSlot))
					{
						targetScoreText.text = Locale.GetString("LOSE_SEW_SPACE");
						tilesSet = true;
						break;
					}
					else if (winCondition.tileType == typeof(TrappedTile))
					{
						targetScoreText.text = Locale.GetString("LOSE_TRAPPED");
						tilesSet = true;
						break;
					}
					else if (winCondition.tileType == typeof(SpreaderTile))
					{
						targetScoreText.text = Locale.GetString("LOSE_PAWPRINT");
						tilesSet = true;
						break;
					}
					else if (winCondition.tileType == typeof(BlockerBreakTile))
					{
						targetScoreText.text = Locale.GetString("LOSE_CINDERS");
						tilesSet = true;
						break;
					}
					else if (winCondition.tileType == typeof(NormalTile))
					{
						targetScoreText.text = Locale.GetString("LOSE_RECIPE");
						tilesSet = true;
						break;
					}
				}			
			}
		}
		
		if (!tilesSet)
			targetScoreText.text = Locale.GetString("LOSE_SCORE");
	}
	
	/// <summary>
	/// The button shows the owned count, or "+" when there is nothing left to use; every type other
	/// than AddMoves gets the time sprite.
	/// </summary>
	private void DisplayPowerup()
	{
		usablePowerup = PowerupManager.Instance.GetLoseConditionPowerup();
		if(usablePowerup.Count > 0)
		{
			powerButton.SetText(usablePowerup.Count.ToString ());
		}
		else
		{
			powerButton.SetText("+");
		}
		
		if(usablePowerup.Type == Powerup.Types.AddMoves)
		{
			powerButton.GetComponent<SpriteRenderer>().sprite = addMovesSprite;
		}
		else
		{
			powerButton.GetComponent<SpriteRenderer>().sprite = addTimeSprite;
		}
	}
	
	private void onYesButton()
	{
		switch(state)
		{
		case STATE_BUY:
			//open the powerup shop to the one you want to buy (move or time) 
			Singleton<UIManager>.Instance.ShowStoreMenu(null, PowerupManager.Instance.GetLoseConditionPowerup().Type, false);
			break;
		case STATE_USE:
			// After the window closes, music resumes and the active powerup is applied.
			StartClosing( delegate()
			{
				Singleton<AudioManager>.Instance.PlayMusic();
				PowerupManager.Instance.UseActivePowerup(false);
			});
			break;
		}
	}
	
	private void onNoButton()
	{
		close_overlay = false;
		close_overlay_on_default = false;

		//NOPE I give up.
		System.Action end_action;
		// Runs after the closing finishes: shows LevelFailed, whose callback returns the board to
		// the saga screen, then logs the failure and increases the stored attempt count at the
		// current level index minus one.
		end_action = delegate()
		{
			Singleton<UIManager>.Instance.ShowWindow<LevelFailed>( delegate()
			{
				GameObject.Find("Board").GetComponent<ConnectGame>().ReturnToSagaScreen();
			});
			
			Analytics.LogGameActionFail();
			int levelFailed = LevelManager.CurrentLevelIndex();

			UserData.Instance.IncreaseLevelAttempts(levelFailed - 1);
		};
		
		StartClosing(end_action);
	}
	
	/// <summary>
	/// A no-op when the state is unchanged; otherwise the old state's Exit runs before the new
	/// state's Enter.
	/// </summary>
	private void SetState (int new_state)
	{
		if( state != new_state )
		{
			switch(state)
			{
			case STATE_BUY: ExitBuy(); break;
			case STATE_FX: ExitFx(); break;
			case STATE_USE: ExitUse(); break;
			}
			
			state = new_state;
			
			switch(state)
			{
			case STATE_BUY: EnterBuy(); break;
			case STATE_FX: EnterFx(); break;
			case STATE_USE: EnterUse(); break;
			}
		}
	}
	
	/****************************************
	 * 				STATE_BUY				*
	 ***************************************/
	void ExitBuy()
	{
		// Hides all four buttons, including the power button, which EnterBuy does not reactivate.
		okButton.gameObject.SetActive(false);
		yesButton.gameObject.SetActive(false);
		noButton.gameObject.SetActive(false);
		powerButton.gameObject.SetActive(false);
	}
	
	void EnterBuy()
	{
		// Buy mode shows yes and no with the OK button and no-sprite hidden.
		if(usablePowerup.Type == Powerup.Types.AddMoves)
		{
			powerButton.GetComponent<SpriteRenderer>().sprite = addMovesSprite;
		}
		else
		{
			powerButton.GetComponent<SpriteRenderer>().sprite = addTimeSprite;
		}
		
		noSprite.SetActive(false);
		okButton.gameObject.SetActive(false);
		yesButton.gameObject.SetActive(true);
		noButton.gameObject.SetActive(true);
	}
	
	void UpdateBuy()
	{
		// Reads the count again each frame, so a purchase made in the store is seen as soon as it
		// lands.
		if( PowerupManager.Instance.GetLoseConditionPowerup().Count > 0 )
		{
			powerButton.SetText(usablePowerup.Count.ToString ());
			// Leaves the buy state so the next frames do not start the closing again.
			state = -1;

			StartClosing( delegate()
			{
				Singleton<AudioManager>.Instance.PlayMusic();
				PowerupManager.Instance.UseActivePowerup(false);
			});
		}
	}
	
	/****************************************
	 * 				STATE_FX				*
	 ***************************************/
	void ExitFx()
	{
		// Stops the effect and restores yes, no and the power button for the use state that
		// follows.
		fx.SetActive(false);
		
		okButton.gameObject.SetActive(false);
		yesButton.gameObject.SetActive(true);
		noButton.gameObject.SetActive(true);
		
		noSprite.SetActive(false);
		powerButton.gameObject.SetActive(true);
	}
	
	void EnterFx()
	{
		// Starts the particle effect and plays a sound chosen by the powerup type.
		fx.SetActive(true);
		fx.GetComponent<ParticleSystem>().Play();
		
		if( usablePowerup.Type == Powerup.Types.AddMoves )
		{
			Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.power_up_moves_sfx, false);
		}
		else
		{
			Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.power_up_timer_sfx, false);
		}
	}
	
	void UpdateFx()
	{
		// Waits until the particle system has finished, then moves to the use state.
		if( fx.GetComponent<ParticleSystem>().isStopped )
		{
			SetState(STATE_USE);
		}
	}
	
	/****************************************
	 * 				STATE_USE				*
	 ***************************************/
	void ExitUse()
	{
		
	}
	
	void EnterUse()
	{
		// Use mode shows yes, no and the power button, with the OK button and no-sprite hidden.
		okButton.gameObject.SetActive(false);
		yesButton.gameObject.SetActive(true);
		noButton.gameObject.SetActive(true);
		
		noSprite.SetActive(false);
		
		powerButton.gameObject.SetActive(true);
		
		if(usablePowerup.Type == Powerup.Types.AddMoves)
		{
			string txt = Locale.GetWrappedString("LOSE_CONTINUE_MOVES", 32);
			txt = txt.Replace("%1", usablePowerup.Count.ToString());
		}
		else
		{
			string txt = Locale.GetWrappedString("LOSE_CONTINUE_TIME", 32);
			txt = txt.Replace("%1", usablePowerup.Count.ToString ());
		}
	}
	
	void UpdateUse()
	{
		
	}
}
