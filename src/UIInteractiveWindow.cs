/*
 * A window that routes touch input to its own buttons and can dim the game with the pause overlay.
 * Each Update, while the window is on top, it reads the down, drag and up events from
 * UIInputManager. It holds at most one pressed button in currentDownButton and fires OnPressed
 * only when the release lands on that same button. Start wires closeButton to StartClosing and
 * defaultButton to OnDefaultButtonPressed. Closing fades the overlay out if this window opened it,
 * runs OnWindowClosed and destroys the object.
 */
using UnityEngine;

public class UIInteractiveWindow : UIWindow {

	public UIButton closeButton;
	public UIButton defaultButton;
	
	public System.Action OnDefaultButton;
	
	protected UIButton currentDownButton;
	
	protected bool use_pause_overlay = true;
	/// <summary>
	/// True only while this window owns the overlay it opened in Start; the close paths check it to
	/// decide whether to fade the overlay out.
	/// </summary>
	protected bool pause_overlay = false;
	
	public bool close_overlay = true;
	public bool force_close_overlay = false;
	public bool open_overlay = true;
	public bool close_overlay_on_default = true;
	
	
	protected override void Start ()
	{
		base.Start();
		
		if(closeButton != null){
			closeButton.OnPress += StartClosing; 
		}
		
		if(defaultButton != null){
			defaultButton.OnPress += OnDefaultButtonPressed;
		}
		
		currentDownButton = null;
		
		// No overlay is opened over a visible loading overlay, and pause_overlay then stays false,
		// so closing leaves the overlay alone.
		if(use_pause_overlay && open_overlay && !MainController.Instance.loadingOverlay.visible){
			MainController.Instance.loadingOverlay.StartPauseTransitionIn(null);
			pause_overlay = true;
		}
		
	}
	
	/// <summary>
	/// Resetting the stored size to -1 forces ScaleToScreen to recompute and, when scale is set,
	/// replay the opening zoom.
	/// </summary>
	public void ForceScale(){
		oldScreenWidth = -1;
		oldScreenHeight = -1;
		ScaleToScreen();
	}
	
	public override void ScaleToScreen ()
	{
		if(oldScreenWidth != Screen.width || oldScreenHeight != Screen.height){
			float gameWidth;
			float gameHeight;
			if(Screen.width > Screen.height){
				gameWidth = referenceWidth;
				gameHeight = referenceHeight;
				if(particles != null){
					gameWidth = 16.588799f;
					gameHeight = 12.441599f;
				}
				
								
			}else{
				gameWidth = referenceHeight;
				gameHeight = referenceWidth;
				if(particles != null){
					gameWidth = 11.059199f;
					gameHeight = 14.7456f;
				}
			}
			// Landscape with particles, orthographic size 5 on a 1920x1080 screen: camHeight 10
			// and camWidth about 17.78 give xRatio about 1.07 and yRatio about 0.80, and 0.80 is
			// used.
			float camHeight = Camera.main.orthographicSize*2f;
			float camWidth = camHeight/Screen.height*Screen.width;
			
			
			float xRatio = camWidth/gameWidth;
			float yRatio = camHeight/gameHeight;
			
			
			//We use the smaller ratio so that the container never gets bigger than the screen in any direction
			float combinedRatio = xRatio < yRatio ? xRatio : yRatio;
			
			
			transform.localScale = new Vector3(combinedRatio, combinedRatio, 1.0f);
			x_scale = transform.localScale.x;
			y_scale = transform.localScale.y;
			
			//animate opening:
			if(oldScreenWidth == -1 && oldScreenHeight == -1 && scale){
				transform.localScale = new Vector3(x_scale/10f, y_scale/10f,1f);
				iTween.ScaleTo(gameObject,new Vector3(x_scale, y_scale,1f),transitionInTime);
			}
			
			oldScreenWidth = Screen.width;
			oldScreenHeight = Screen.height;
		}
	}
	
	
	public UIButton GetPressedButton(UIInputEvent e)
	{
		
		
		Vector3 screen_pos = Camera.main.ScreenToWorldPoint(e.position);
		
		// A zero-length ray at the touch point returns the collider under that point.
		RaycastHit2D hit = Physics2D.Raycast(new Vector2(screen_pos.x, screen_pos.y), Vector2.zero, 0f);
		
		UIButton button = null;
		if(hit.collider != null && hit.collider.gameObject != null){
			button = hit.collider.gameObject.GetComponent<UIButton>();
		}
		// Buttons outside this window's hierarchy are ignored, and a hit on one of its own buttons
		// consumes the event so other listeners do not handle it as well.
		if(button != null && !button.gameObject.transform.IsChildOf(gameObject.transform)){
			button = null;
		}
		if(button != null){
			Singleton<UIInputManager>.Instance.ConsumeEvent(e);
		}
		return button;
	}
	
	protected override void Update ()
	{
		base.Update ();
		if(!onTop){
			return;
		}
		
		UIInputEvent event_down = Singleton<UIInputManager>.Instance.GetDownEvent();
		if(event_down != null){
			UIButton button = GetPressedButton(event_down);
			if(button != null){
				Singleton<UIManager>.Instance.LastButtonPressed = button.name;
				button.OnDown();
				// Pressing a different button cancels the previous one, so only one button shows
				// the pressed look.
				if(currentDownButton != null){
					if(currentDownButton != button){
						currentDownButton.OnCancel();
						currentDownButton = button;
					}
				}else{
					currentDownButton = button;
				}
			}
		}
		
		UIInputEvent event_drag = Singleton<UIInputManager>.Instance.GetDragEvent();
		if(event_drag != null){
			UIButton button = GetPressedButton(event_drag);
			// Dragging off the held button, onto empty space or another button, cancels it, and
			// dragging back does not re-arm it.
			if(currentDownButton != null && currentDownButton != button){
				currentDownButton.OnCancel();
				currentDownButton = null;
			}
		}
		
		UIInputEvent event_up = Singleton<UIInputManager>.Instance.GetUpEvent();
		if(event_up != null){
			UIButton button = GetPressedButton(event_up);
			if(currentDownButton != null){
				// OnCancel runs before OnPressed, so it restores the visuals; OnPressed then finds
				// down already false and only plays the sound and fires OnPress.
				currentDownButton.OnCancel();
				if(button == currentDownButton){
					currentDownButton = null;
					button.OnPressed();
				}else{
					currentDownButton = null;
				}
			}
		}
	}
	
	protected virtual void OnDefaultButtonPressed()
	{		
		// The default button's callback replaces OnWindowClosed so it runs after the window
		// closes, and close_overlay_on_default decides whether the overlay fades.
		OnWindowClosed = OnDefaultButton;
		close_overlay = close_overlay_on_default;
		StartClosing();
	}
	
	public override void StartClosing ()
	{
		if((use_pause_overlay && pause_overlay && close_overlay) || force_close_overlay){
			if(MainController.Instance.loadingOverlay.pause){
				MainController.Instance.loadingOverlay.StartPauseTransitionOut(null);
			}
			pause_overlay = false;
		}
		base.StartClosing ();
	}
	
	public override void Close ()
	{
		if(currentDownButton != null){
			currentDownButton.OnCancel();
			currentDownButton = null;
		}
		
		Singleton<UIManager>.Instance.OnWindowClosed(this);
		
		
		// If StartClosing ran first it has already cleared pause_overlay, so this branch is then
		// reached only through force_close_overlay. While the overlay is still paused,
		// OnWindowClosed becomes the fade-out's completion callback instead of running at once.
		if((use_pause_overlay && pause_overlay && close_overlay) || force_close_overlay){
			if(MainController.Instance.loadingOverlay.pause){
				MainController.Instance.loadingOverlay.StartPauseTransitionOut(OnWindowClosed);
			}else if(OnWindowClosed != null){
				OnWindowClosed();
			}
			pause_overlay = false;
		}else{
			if(OnWindowClosed != null){
				OnWindowClosed();
			}
		}
		
		
		
		Destroy(gameObject);
	}
}
