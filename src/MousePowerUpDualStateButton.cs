/*
 * Drives a power-up slot button that reacts to input only after SetAvailable enables it; until
 * then a press just shows a locked or unavailable message. In the Up state, touching it enlarges
 * the icon by 0.1 and lights two glow children, and release or cancel undoes both. SetState
 * switches between Up and Down: Down applies the same enlargement and glow, shows a Circle
 * background and sets the animator's Start_Power_Up flag, and Up reverses all of that.
 * SetAvailable swaps the colored icon for a gray one and freezes or resumes the animator.
 * SetObjects resolves the child objects lazily and runs at the start of each of these methods.
 */
using UnityEngine;

public class MousePowerUpDualStateButton : UIDualStateButton 
{
	/// <summary>
	/// Gates every input and state method; while false, SetState is ignored and a press only shows
	/// a message.
	/// </summary>
	public bool available = false;
	public State state = State.Up;
	/// <summary>
	/// Chooses the message an unavailable press shows: POWERUP_LOCKED when true,
	/// COMPANION_UNAVAILABLE otherwise.
	/// </summary>
	public bool locked = true;
	Animator animator;
	GameObject icon;
	GameObject gray_icon;
	SpriteRenderer fond;
	/// <summary>
	/// Does not call the base press logic: it scales only the icon rather than the whole button,
	/// then plays the click sound and fires OnPress.
	/// </summary>
	public override void OnPressed()
	{
		if(!available){
			if(locked){
				Singleton<UIManager>.Instance.ShowTimedMessage(Locale.GetWrappedString("POWERUP_LOCKED", 24), null, "Numbers", 0, -1f);
			}else{
				Singleton<UIManager>.Instance.ShowTimedMessage(Locale.GetWrappedString("COMPANION_UNAVAILABLE", 24), null, "Numbers", 0, -1f);
			}
			return;
		}
		
		SetObjects();
		
		// Undoes the enlargement only if OnDown set down in the Up state; when a window calls
		// OnCancel before OnPressed, down is already false and this block is skipped.
		if(state == State.Up && down){
			down = false;
			// Both axes are derived from the x scale, taking back the 0.1 that OnDown added.
			icon.transform.localScale = new Vector3(icon.transform.localScale.x -0.1f,icon.transform.localScale.x -0.1f, 1);
			//setting the glow off
			GameObject glowTop = transform.Find("PoweupGlow").gameObject;
			GameObject glowBottom = transform.Find("PoweupGlow1").gameObject;
			glowTop.SetActive(false);
			glowBottom.SetActive(false);
		}
		
		Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.button_sfx, false);
		
		if(OnPress != null){
			OnPress();
		}
	}
	
	public override void OnDown()
	{
		if(!available){
			return;
		}
		
		SetObjects();
		
		// In the Down state the icon already carries SetState's enlargement and glow, so press
		// feedback is skipped to keep it from stacking.
		if(state == State.Up && !down){
			down = true;
			icon.transform.localScale = new Vector3(icon.transform.localScale.x +0.1f,icon.transform.localScale.x +0.1f, 1);
			//setting the glo on
			GameObject glowTop = transform.Find("PoweupGlow").gameObject;
			GameObject glowBottom = transform.Find("PoweupGlow1").gameObject;
			glowTop.SetActive(true);
			glowBottom.SetActive(true);
		}
	}
	
	public override void OnCancel()
	{
		if(!available){
			return;
		}
		
		SetObjects();
		
		if(state == State.Up && down){
			down = false;
			icon.transform.localScale = new Vector3(icon.transform.localScale.x -0.1f,icon.transform.localScale.x -0.1f, 1);
			//setting the glo off
			GameObject glowTop = transform.Find("PoweupGlow").gameObject;
			GameObject glowBottom = transform.Find("PoweupGlow1").gameObject;
			glowTop.SetActive(false);
			glowBottom.SetActive(false);
		}
	}
	
	protected override void Awake ()
	{
		base.Awake();
		SetObjects();
	}
	
	/// <summary>
	/// Returns before recording the state when unavailable, so the next SetState after enabling
	/// compares against the older state.
	/// </summary>
	public override void SetState(State state)
	{
		if(!available){
			return;
		}
		
		SetObjects();
		
		// The +0.1 and -0.1 scale changes balance only because they apply on real transitions: Up
		// to Down to Up returns the icon to its original scale, while repeated Down calls change
		// nothing.
		if(this.state != state){
			
			GameObject glowTop = transform.Find("PoweupGlow").gameObject;
			GameObject glowBottom = transform.Find("PoweupGlow1").gameObject;
			
			switch(state){
			case State.Down:
				icon.transform.localScale = new Vector3(icon.transform.localScale.x +0.1f,icon.transform.localScale.x +0.1f, 1);
				//setting the glo on
				glowTop.SetActive(true);
				glowBottom.SetActive(true);
				//setting the bg 
				transform.FindChild("Circle").gameObject.SetActive(true);
				//starting the animation
				if(animator != null){
					animator.SetBool("Start_Power_Up",true);
					animator.SetBool("End_Power_Up",false);
				}
				break;
			case State.Up:
				icon.transform.localScale = new Vector3(icon.transform.localScale.x -0.1f,icon.transform.localScale.x -0.1f, 1);
				//setting the glo off
				glowTop.SetActive(false);
				glowBottom.SetActive(false);
				//setting the bg 
				transform.FindChild("Circle").gameObject.SetActive(false);
				//stopping the animation
				if(animator != null){
					animator.SetBool("Start_Power_Up",false);
					animator.SetBool("End_Power_Up",true);
				}
				
				break;
			}
			
		}
		this.state = state; 
	}
	
	/// <summary>
	/// isLocked defaults to false, so disabling without passing it makes a press show the
	/// unavailable message rather than the locked one.
	/// </summary>
	public void SetAvailable(bool isAvailable, bool isLocked = false){
		
		SetObjects();
		
		available = isAvailable;
		locked = isLocked;
		
		
		if(available){
			gray_icon.SetActive(false);
			icon.SetActive(true);
			
			SpriteRenderer[] srs = icon.GetComponentsInChildren<SpriteRenderer>();
			for(int i=0; i<srs.Length; i++){
				srs[i].color = Color.white;
			}
			
			SkinnedMeshRenderer[] skms = icon.GetComponentsInChildren<SkinnedMeshRenderer>();
			for(int i=0; i<skms.Length; i++){
				skms[i].renderer.material.color = Color.white;
			}
			
			MeshRenderer[] mrs = icon.GetComponentsInChildren<MeshRenderer>();
			for(int i=0; i<mrs.Length; i++){
				mrs[i].renderer.material.color = Color.white;
			}
			
			// Resumes animation that the unavailable branch froze by setting speed to 0.
			animator.speed = 1;
		}else{
			gray_icon.SetActive(true);
			icon.SetActive(false);
			
			SpriteRenderer[] srs = icon.GetComponentsInChildren<SpriteRenderer>();
			for(int i=0; i<srs.Length; i++){
				srs[i].color = new Color(0.25f, 0.25f, 0.25f, 1.0f);
			}
			
			SkinnedMeshRenderer[] skms = icon.GetComponentsInChildren<SkinnedMeshRenderer>();
			for(int i=0; i<skms.Length; i++){
				skms[i].renderer.material.color = new Color(0.25f, 0.25f, 0.25f, 1.0f);
			}
			
			MeshRenderer[] mrs = icon.GetComponentsInChildren<MeshRenderer>();
			for(int i=0; i<mrs.Length; i++){
				mrs[i].renderer.material.color = new Color(0.25f, 0.25f, 0.25f, 1.0f);
			}
			
			animator.speed = 0;
			
		}
	}
	
	/// <summary>
	/// Caches the animator and icon children on first use, while gray_icon is reassigned to
	/// PowerupIcon on every call. Awake and each method call it first, so the references exist
	/// whichever of them runs first.
	/// </summary>
	void SetObjects(){
		if(animator == null){
			animator = GetComponentInChildren<Animator>();
		}
		if(icon == null){
			icon = transform.FindChild("MouseIcon").gameObject;
		}
		if(fond == null){
			fond = transform.Find("MouseIcon/PowerFond").GetComponent<SpriteRenderer>();
		}
		// If MouseIcon is inactive at the first lookup, icon falls back to PowerupIcon, so icon and
		// gray_icon can then be the same object.
		if(gray_icon == null && (icon == null || !icon.active)){
			icon = transform.FindChild("PowerupIcon").gameObject;
		}
		gray_icon = transform.FindChild("PowerupIcon").gameObject;
	}
}
