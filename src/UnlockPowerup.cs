/*
 * Shows a challenge reward popup. Start turns off the overlay flags before the base setup runs,
 * makes the continue button close the window and sets the localized headings. It then reads the
 * reward from RewardManager's active reward, once for its sprite and once for its top and bottom
 * texts.
 */
using UnityEngine;

public class UnlockPowerup : UIInteractiveWindow 
{
	public UITextButton continueButton;
	public TextMesh textTitle, textReward, textRewardTop, textRewardBot;
	
	public Sprite addMovesSprite;
	public Sprite addTimeSprite;
	public Sprite addButterflySprite;
	public Sprite addMouseSprite;
	public Sprite addWandsSprite;
	private Powerup usablePowerup;
	
	protected override void Start () 
	{
		close_overlay = false;
		open_overlay = false;
		close_overlay_on_default = false;
		base.Start ();

		// The handler is added with += to any existing OnPress handlers. Pressing continue starts
		// closing the window.
		continueButton.OnPress += StartClosing;
		textTitle.text 	= Locale.GetString("CHALLENGE_REWARD");
		textReward.text = Locale.GetString("CONGRATULATIONS");
		continueButton.SetText (Locale.GetString("CONTINUE"));
		
		DisplayPowerup();
		DisplayText();
	}
	
	private void DisplayText()
	{
		//Setting default values for text
		textRewardTop.text = string.Empty;
		// Both lines are cleared first, so they stay blank if a lookup below throws.
		textRewardBot.text = string.Empty;
		UnityEngine.Debug.Log("RewardManager Manager Text: " + RewardManager.Instance.ActiveReward.TopString);
		UnityEngine.Debug.Log("RewardManager Manager Text: " + RewardManager.Instance.ActiveReward.BotString);
		
		// The text is wrapped at width 30 before "%1" is replaced with the reward threshold, so
		// the inserted number's length is not counted in the wrapping.
		string wrapRewardTopString = Locale.GetWrappedString(RewardManager.Instance.ActiveReward.TopString, 30);
		wrapRewardTopString = wrapRewardTopString.Replace("%1", RewardManager.Instance.ActiveReward.Threshold.ToString());
		textRewardTop.text = wrapRewardTopString;
		textRewardBot.text = Locale.GetWrappedString(RewardManager.Instance.ActiveReward.BotString, 30);
	}
	
	private void DisplayPowerup()
	{
		// The sprite goes on the child named "PowerupSprite". An unknown reward item only logs an
		// error and leaves the existing sprite.
		switch(RewardManager.Instance.ActiveReward.Item)
		{
			case(RewardManager.RewardItem.MovesPowerup):
			
				transform.FindChild("PowerupSprite").GetComponent<SpriteRenderer>().sprite = addMovesSprite;
			break;
			case(RewardManager.RewardItem.TimePowerup):
				
				transform.FindChild("PowerupSprite").GetComponent<SpriteRenderer>().sprite = addTimeSprite;
			break;
			case(RewardManager.RewardItem.ButterflyPowerup):
				
				transform.FindChild("PowerupSprite").GetComponent<SpriteRenderer>().sprite = addButterflySprite;
			break;
			case(RewardManager.RewardItem.MousePowerup):
				
				transform.FindChild("PowerupSprite").GetComponent<SpriteRenderer>().sprite = addMouseSprite;
			break;
			case(RewardManager.RewardItem.WandPowerup):
			
				transform.FindChild("PowerupSprite").GetComponent<SpriteRenderer>().sprite = addWandsSprite;
			break;
			default:
				Debug.LogError("Incorrect Powerup Type!");
			break;
		}
	}
	
	private void onContinueButton()
	{

	}
}
