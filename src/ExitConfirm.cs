/*
 * Confirms leaving the current level, using level data taken from the ConnectGame component on the
 * object named Board. On FGM levels it shows the powerup for the current star count; on other
 * levels it shows a lose-life warning. Confirming grants that powerup on FGM levels, then closes
 * the window and returns to the saga screen once closing finishes.
 */
using UnityEngine;
using Prime31;

public class ExitConfirm : UIInteractiveWindow
{
	public UITextButton confirmButton;
	public SpriteRenderer powerupIcon;
	public TextMesh levelText;
	public TextMesh sureText;
	public TextMesh loseLifeText;

	protected override void Start()
	{
		base.Start ();

		confirmButton.OnPress += OnConfirm;

		LevelData levelData = GameObject.Find("Board").GetComponent<ConnectGame>().levelData;
		if(LevelManager.CurrentLevelIsFGM())
		{
			int numStars = levelData.NumStars();

			// powerupRewards is indexed by star count, so it needs an entry for every value
			// NumStars can return.
			string power = levelData.powerupRewards[numStars];
			powerupIcon.sprite = PowerupManager.Instance.GetPowerupSprite( PowerupManager.Instance.GetTypeByString(power) );
			loseLifeText.text = string.Empty;
		}
		else
		{
			powerupIcon.sprite = null;
			loseLifeText.text = Locale.GetString("LOSE_LIFE");
		}

		levelText.text = Locale.GetString(levelData.levelTitle);
		sureText.text = Locale.GetString("ARE_YOU_SURE");
		confirmButton.SetText( Locale.GetString("EXIT") );
	}

	void OnConfirm()
	{
		if ( LevelManager.CurrentLevelIsFGM() )
		{
			LevelData levelData = GameObject.Find("Board").GetComponent<ConnectGame>().levelData;
			int numStars = levelData.NumStars();
			
			string power = levelData.powerupRewards[numStars];
			PowerupManager.Instance.AddPowerup ( PowerupManager.Instance.GetTypeByString( power ) );
		}

		StartClosing(()=>{ GameObject.Find("Board").GetComponent<ConnectGame>().ReturnToSagaScreen(); } );
	}
}
