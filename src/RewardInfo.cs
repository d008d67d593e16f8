/*
 * Shows the next star reward: its sprite, the objective text with the star threshold, and the
 * player's current star total. The continue button closes the window.
 */
using UnityEngine;

public class RewardInfo : UIInteractiveWindow {
	public UITextButton continueButton;
	public TextMesh textRewardTitle;
	public TextMesh textRewardObjective;
	public TextMesh textRewardProgress;

	public Sprite addMovesSprite;
	public Sprite addButterflySprite;
	public Sprite addMouseSprite;
	public Sprite addWandSprite;

	protected override void Start() {
		base.Start();
		
		continueButton.OnPress += StartClosing;
		continueButton.SetText(Locale.GetString("CONTINUE"));
		
		DisplayPowerup();
		DisplayText();
	}

	private void DisplayText() {

		textRewardTitle.text = string.Empty;
		textRewardObjective.text = string.Empty;

		string objectiveText = Locale.GetWrappedString("STARS_REWARD_OBJECTIVE", 28);
		// "%1" in the wrapped text is replaced with the next reward's threshold, so a threshold of
		// 30 puts "30" in its place.
		textRewardObjective.text = objectiveText.Replace("%1",RewardManager.Instance.getNextButterflyReward().Threshold.ToString());


		textRewardTitle.text = Locale.GetWrappedString("STARS_REWARD_TITLE", 28);
		int totalStars = 0;

		// Stars are summed over level entries 0 to lastLevelUnlocked - 1, so with
		// lastLevelUnlocked 3 and stars 3, 2 and 1 the total shown is 6.
		for(int i = 0; i < UserData.Instance.lastLevelUnlocked; i++) {
			totalStars += UserData.Instance.GetLevelStars(i);
		}

		textRewardProgress.text = totalStars.ToString();
	}

	private void DisplayPowerup()
	{
		// An unknown reward item logs an error and leaves the sprite unchanged.
		switch (RewardManager.Instance.getNextButterflyReward().Item)
		{
		case RewardManager.RewardItem.MovesPowerup:
			transform.FindChild("PowerupSprite").GetComponent<SpriteRenderer>().sprite = addMovesSprite;
			break;
		case RewardManager.RewardItem.ButterflyPowerup:
			transform.FindChild("PowerupSprite").GetComponent<SpriteRenderer>().sprite = addButterflySprite;
			break;
		case RewardManager.RewardItem.MousePowerup:
			transform.FindChild("PowerupSprite").GetComponent<SpriteRenderer>().sprite = addMouseSprite;
			break;
		case RewardManager.RewardItem.WandPowerup:
			transform.FindChild("PowerupSprite").GetComponent<SpriteRenderer>().sprite = addWandSprite;
			break;
		default:
			Debug.LogError("Incorrect Powerup Type!");
			break;
		}
	}

	private void onContinueButton() {
		
	}
}
