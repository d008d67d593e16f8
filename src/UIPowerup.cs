/*
 * Base for menu powerups. Activate stores the game, raises the icon and resets inputDone.
 * Subclasses then use UpdatePowerup to wait for a tile, and call ActionStarted and Finished around
 * their effect. Finished spends one charge, refreshes the count label and hands control back to
 * the game.
 */
using UnityEngine;

public abstract class UIPowerup : MonoBehaviour
{
	protected ConnectGame gameLogic;

	public Sprite activeSprite;
	public Sprite inactiveSprite;

	/// <summary>
	/// Subclasses set this once a tile is accepted, so further UpdatePowerup calls do nothing until
	/// the next Activate.
	/// </summary>
	protected bool inputDone;

	/// <summary>
	/// True while the icon is raised; it guards the 0.1 scale change so the change is applied and
	/// undone only once.
	/// </summary>
	public bool down;

	public Powerup.Types powerupId;

	public void SetAmount( int value )
	{
		if(value != 0 )
		{
			transform.FindChild("PowerupCount").GetComponent<TextMesh>().text = value.ToString();
		}else
		{
			// A count of zero shows a plus sign instead of a number.
			transform.FindChild("PowerupCount").GetComponent<TextMesh>().text = "+";
		}
	}

	public virtual void DarkenIcon( bool value )
	{
		if(value)
		{
			GetComponent<SpriteRenderer>().color = Color.gray;
		}else
		{
			GetComponent<SpriteRenderer>().color = Color.white;
		}
	}
	
	protected virtual void OnActivate()
	{
		inputDone = false;	
	}
	
	public void Activate( ConnectGame caller )
	{
		gameLogic = caller;
		// ActivateIcon runs before OnActivate, so overrides of OnActivate see the icon already
		// raised.
		ActivateIcon(true);
		OnActivate();
	}

	public virtual void UpdatePowerup()
	{
	}

	public void UpdateCount()
	{
		SetAmount(PowerupManager.Instance.GetPowerupCount(powerupId));
	}


	public void ActionStarted()
	{
		Singleton<UIInputManager>.Instance.DisableScreenRotation(true);
		ActivateIcon(false);
		gameLogic.OnPowerupActionStarted();
	}
	
	public void Finished()
	{
		ActivateIcon(false);
		bool removable = true;
		ConnectGame gl = GameObject.Find("Board").GetComponent<ConnectGame>();
		// During a tutorial step that forces this powerup type, the charge is not spent.
		if(gl.tutorialActive)
		{
			TutorialStepData t = gl.levelData.CurrentTutorialData();
			if(t.forcePowerup && t.forcePowerupType == powerupId)
			{
				removable = false;
			}
		}
		if(removable)
		{
			PowerupManager.Instance.RemovePowerup(powerupId);
		}

		SetAmount(PowerupManager.Instance.GetPowerupCount(powerupId));

		gameLogic.OnPowerupFinished();
		Singleton<UIInputManager>.Instance.EnableScreenRotation(true);
	}

	public virtual void ActivateIcon(bool activate)
	{
		if(activate)
		{
			if (!down)
				gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x + 0.1f ,gameObject.transform.localScale.x + 0.1f,1);
			down = true;
			GameObject glow = transform.Find("PoweupGlow").gameObject;
			glow.SetActive(true);
			if(activeSprite != null)
			{
				GetComponent<SpriteRenderer>().sprite = activeSprite;
			}
		}
		else
		{
			if (down)
				gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x - 0.1f,gameObject.transform.localScale.x - 0.1f,1);
			down = false;
			GameObject glow = transform.Find("PoweupGlow").gameObject;
			glow.SetActive(false);
			if(inactiveSprite != null)
			{
				GetComponent<SpriteRenderer>().sprite = inactiveSprite;
			}
			
		}
	}
}
