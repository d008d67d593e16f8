/*
 * Adds a two-state icon to a text button. Awake caches the PowerupIcon child's SpriteRenderer.
 * SetState shows activeSprite for Down and inactiveSprite for Up, and falls back to a gray or
 * white material tint when that sprite is unset.
 */
using UnityEngine;

public class UIDualStateButton : UITextButton {

	public enum State {
		Down,
		Up
	}

	
	protected SpriteRenderer iconSR;
	
	public Sprite activeSprite;
	public Sprite inactiveSprite;
	

	protected override void Awake ()
	{
		base.Awake();
		iconSR = transform.FindChild("PowerupIcon").GetComponent<SpriteRenderer>();
		
	}
	public virtual void SetState(State state){
		
		switch(state){
		case State.Down:
			if(activeSprite != null){
				iconSR.sprite = activeSprite;
			}else{
				iconSR.renderer.material.color = Color.gray;
			}
			
			
			break;
		case State.Up:
			if(inactiveSprite != null){
				iconSR.sprite = inactiveSprite;
			}else{
				iconSR.renderer.material.color = Color.white;
			}
			break;
		}
	}
}
