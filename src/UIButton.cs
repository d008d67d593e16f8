/*
 * A base touch button. The owning window calls OnDown when a touch lands, then OnCancel or
 * OnPressed. Pressing grows the object by 0.1 and shows downSprite, or a gray tint if it is unset;
 * releasing restores upSprite or white. The down flag pairs each grow with exactly one shrink, so
 * repeated calls cannot make the scale drift.
 */
using UnityEngine;

public class UIButton : MonoBehaviour {
	
	/// <summary>
	/// Listeners fire after the click sound on every OnPressed call, whether or not down was set.
	/// </summary>
	public System.Action OnPress;
	
	public bool down = false;
	
	public Sprite downSprite;
	public Sprite upSprite;
	
	
	
	
	protected virtual void Awake()
	{
		SpriteRenderer sr = GetComponentInChildren<SpriteRenderer>();
		if(sr != null && upSprite != null){
			sr.sprite = upSprite;
		}		
	}

	public virtual void OnPressed()
	{
		if(down)
		{
			down = false;
			gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x -0.1f,gameObject.transform.localScale.y -0.1f, 1);
			SpriteRenderer sr = GetComponentInChildren<SpriteRenderer>();
			if(sr != null){
				if(upSprite != null){
					sr.sprite = upSprite;
				}else{
					sr.color = Color.white;
				}
			}
		}
		
		Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.button_sfx, false);
		
		if(OnPress != null){
			OnPress();
		}
	}
	
	public virtual void OnDown()
	{
		if(!down){
			down = true;
			gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x +0.1f,gameObject.transform.localScale.y +0.1f, 1);
			SpriteRenderer sr = GetComponentInChildren<SpriteRenderer>();
			if(sr != null){
				if(downSprite != null){
					sr.sprite = downSprite;
				}else{
					sr.color = Color.gray;
				}
			}
		}
		
	}
	
	public virtual void OnCancel()
	{
		if(down){
			down = false;
			gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x -0.1f,gameObject.transform.localScale.y -0.1f, 1);
			SpriteRenderer sr = GetComponentInChildren<SpriteRenderer>();
			if(sr != null){
				if(upSprite != null){
					sr.sprite = upSprite;
				}else{
					sr.color = Color.white;
				}
			}
		}
	}
}
