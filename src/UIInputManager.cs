/*
 * Turns raw mouse and touch input into a per-frame list of pointer and zoom events. UpdateInput
 * must run before anything reads events, because it discards the previous frame's list, rebuilds
 * it from Input, and then appends zoom events through UpdateZoom. Each event type has a static
 * flag that says whether at least one event of that type is in the list. Readers either copy the
 * whole list with GetAllEvents or take the first event of a type with a Get accessor, then call
 * ConsumeEvent so the list and its flag stay in agreement. Touch presses and drags turn off screen
 * autorotation, and touch releases turn it back on, unless a forced priority lock is active.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIInputEvent
{
	/// <summary>
	/// Type codes shared by the constructor, the Get accessors and the ConsumeEvent switch.
	/// </summary>
	public const int POINTER_DOWN_EVENT		= 0;
	public const int POINTER_UP_EVENT		= 1;
	public const int POINTER_CLICK_EVENT	= 2;
	public const int POINTER_DRAG_EVENT		= 3;
	
	public const int ZOOM_EVENT				= 4;
	
	
	public int type;
	public Vector3 position;
	public Vector2 touchDelta; // only valid on touch pointer events and zoom events 
	
	
	
	public UIInputEvent( int t, float x, float y, Vector2 td)
	{
		type = t;
		// The z component is always 0; only screen x and y are carried.
		position = new Vector3(x, y, 0);
		touchDelta = td;
	}
}

/**
 * A MonoBehavior singleton to manage the user input for the UI and report the events for the different UI systems that may process the events.
 */
public class UIInputManager : Singleton<UIInputManager>
{	
	/// <summary>
	/// While true, non-forced calls to DisableScreenRotation and EnableScreenRotation leave
	/// autorotation unchanged; only the forced variants set or clear it.
	/// </summary>
	private bool PriorityRotationLock = false;
	
	/// <summary>
	/// Release must be closer than this to the press position, in screen pixels, to count as a
	/// click: a press at (100,100) released at (140,130) is 50 away and clicks, while a release at
	/// (160,150) is about 78 away and does not.
	/// </summary>
	public static float CLICK_TOLERANCE = 64;
	/// <summary>
	/// At 0 the check dif.magnitude &gt;= 0 always passes, so every frame the mouse button is held
	/// emits a drag, even without movement.
	/// </summary>
	public static float DRAG_TOLERANCE = 0;

	/// <summary>
	/// Static, so the list and the flags are shared by every instance of the class.
	/// </summary>
	private static List<UIInputEvent> events = new List<UIInputEvent>();
	private static bool upEvent = false, downEvent = false, clickEvent = false, dragEvent = false, zoomEvent = false;
	
	/// <summary>
	/// Both default to true; Awake turns mouse off for iPhone and WP8 and leaves both on for every
	/// other platform.
	/// </summary>
	private static bool useMouse = true, useTouch = true;
	

	/// <summary>
	/// Reference point for mouse drag deltas, updated on down, up, and each emitted drag; (-1,-1)
	/// until the first press.
	/// </summary>
	private static Vector2 last_touch_position = new Vector2(-1,-1);
	/// <summary>
	/// Press position that the release is measured against when deciding on a click.
	/// </summary>
	private static Vector2 first_touch_position = new Vector2(-1,-1);
	
	/// <summary>
	/// Remember whether the previous update already saw touch 0 in the Began or Ended phase, so
	/// that phase reported across consecutive updates emits only one down or up event.
	/// </summary>
	private static bool down = false, up = false;
	
	void Awake () 
	{
		// Keeps this object alive across scene loads.
		Object.DontDestroyOnLoad(gameObject);
		
		// Let's setup the default input settings for each platform
		
		if(Application.platform == RuntimePlatform.Android)
		{
			useMouse = true;
			useTouch = true;
			PriorityRotationLock = false;
		}
		else if(Application.platform == RuntimePlatform	.IPhonePlayer)
		{
			useMouse = false;
			useTouch = true;
			PriorityRotationLock = false;
		}
		else if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
		{
			useMouse = true;
			useTouch = true; 
			PriorityRotationLock = false;
		}
		else if(Application.platform == RuntimePlatform.WP8Player)
		{
			useMouse = false;
			useTouch = true;
			PriorityRotationLock = false;
		}
		else if(Application.platform == RuntimePlatform.MetroPlayerARM || Application.platform == RuntimePlatform.MetroPlayerX64 || Application.platform == RuntimePlatform.MetroPlayerX86)
		{
			useMouse = true;
			useTouch = true; 
			PriorityRotationLock = false;
		}
	}
	
	/**
	 * the game is supposed to call this update at the start of the frame to make sure the events are up to date
	 */
	public void UpdateInput () 
	{
		while(events.Count > 0)
		{
			events.RemoveAt(0);
		}
		events.Clear ();
		
		// Flags are recomputed from scratch, so events not consumed last frame are never reported
		// again.
		upEvent = downEvent = clickEvent = dragEvent = zoomEvent = false;
		
		// check mouse
		if( useMouse )
		{	
			// The else-if chain allows at most one of down, up or held to be reported for the
			// mouse per frame.
			if( Input.GetMouseButtonDown ( 0 ) )
			{
				first_touch_position.x = Input.mousePosition.x;
				first_touch_position.y = Input.mousePosition.y;
				
				downEvent = true;
				UIInputEvent newEvent = new UIInputEvent( UIInputEvent.POINTER_DOWN_EVENT, Input.mousePosition.x, Input.mousePosition.y, Vector2.zero);
				last_touch_position.x = Input.mousePosition.x;
				last_touch_position.y = Input.mousePosition.y;
				
				events.Add( newEvent);
			}
			else if( Input.GetMouseButtonUp ( 0 ) )
			{
				upEvent = true;
				UIInputEvent newEvent = new UIInputEvent( UIInputEvent.POINTER_UP_EVENT, Input.mousePosition.x, Input.mousePosition.y, Vector2.zero);
				events.Add( newEvent);
				
				Vector2 dif = new Vector2();
				dif.x = Input.mousePosition.x;
				dif.y = Input.mousePosition.y;
				// Distance from the press point to the release point, compared with
				// CLICK_TOLERANCE below.
				dif -= first_touch_position;
				if(dif.magnitude < CLICK_TOLERANCE )
				{
					clickEvent = true;
					UIInputEvent newClickEvent = new UIInputEvent( UIInputEvent.POINTER_CLICK_EVENT, Input.mousePosition.x, Input.mousePosition.y, Vector2.zero);
					events.Add( newClickEvent);
				}
				
				last_touch_position.x = Input.mousePosition.x;
				last_touch_position.y = Input.mousePosition.y;
				
			}
			else if( Input.GetMouseButton(0) && Input.touchCount == 0)
			{
				Vector2 dif = new Vector2();
				dif.x = Input.mousePosition.x;
				dif.y = Input.mousePosition.y;
				// Delta from the last recorded position; that position only advances when a drag
				// is emitted.
				dif -= last_touch_position;
				if(dif.magnitude >= DRAG_TOLERANCE)
				{
					dragEvent = true;
					UIInputEvent newDragEvent = new UIInputEvent( UIInputEvent.POINTER_DRAG_EVENT, Input.mousePosition.x, Input.mousePosition.y, dif);
					events.Add( newDragEvent);
					
					last_touch_position.x = Input.mousePosition.x;
					last_touch_position.y = Input.mousePosition.y;
				}
			}
		}
		
		if( useTouch )
		{
			// check touches
			if( Input.touchCount == 1 )
			{
				// A down event is emitted only when exactly one finger is on screen.
				if( Input.GetTouch( 0 ).phase == TouchPhase.Began )
				{
					if(!down)
					{
						first_touch_position.x = Input.GetTouch ( 0 ).position.x;
						first_touch_position.y = Input.GetTouch ( 0 ).position.y;
						
						last_touch_position.x = Input.GetTouch ( 0 ).position.x;
						last_touch_position.y = Input.GetTouch ( 0 ).position.y;
						
						downEvent = true;
						UIInputEvent newEvent = new UIInputEvent( UIInputEvent.POINTER_DOWN_EVENT, Input.GetTouch ( 0 ).position.x, Input.GetTouch ( 0 ).position.y, Vector3.zero);
						events.Add( newEvent);
						
						// Non-forced, so an active priority lock keeps its own rotation setting.
						DisableScreenRotation(false);
					}
					down = true;
				}
				else
				{
					// Any phase other than Began, or a touch count other than one, re-arms the
					// down guard.
					down = false;
				}
			}
			else
			{
				down = false;
			}
			
			if( Input.touchCount >= 1 )
			{
				// Only touch 0 is checked, but this runs for any number of touches, so releasing
				// the first of several fingers also produces an up.
				if( Input.GetTouch( 0 ).phase == TouchPhase.Ended )
				{
					if(!up)
					{
						upEvent = true;
						UIInputEvent newEvent = new UIInputEvent( UIInputEvent.POINTER_UP_EVENT, Input.GetTouch ( 0 ).position.x, Input.GetTouch ( 0 ).position.y, Vector3.zero);
						events.Add( newEvent);
						
						Vector2 dif = new Vector2();
						dif.x = Input.GetTouch ( 0 ).position.x;
						dif.y = Input.GetTouch ( 0 ).position.y;
						dif -= first_touch_position;
						// Same click rule as the mouse path, measured from the press recorded when
						// the touch began.
						if(dif.magnitude < CLICK_TOLERANCE )
						{
							clickEvent = true;
							UIInputEvent newClickEvent = new UIInputEvent( UIInputEvent.POINTER_CLICK_EVENT, Input.GetTouch ( 0 ).position.x, Input.GetTouch ( 0 ).position.y, Vector2.zero);
							events.Add( newClickEvent);
						}
						
						last_touch_position.x = Input.GetTouch ( 0 ).position.x;
						last_touch_position.y = Input.GetTouch ( 0 ).position.y;
						
						EnableScreenRotation(false);
					}
					up = true;
				}
				else
				{
					up = false;
				}
			}
			else
			{
				up = false;
			}
			
			if( Input.touchCount == 1 )
			{
				// Stationary touches also emit a drag every frame; Unity reports a zero
				// deltaPosition for them.
				if( Input.GetTouch( 0 ).phase == TouchPhase.Moved || Input.GetTouch( 0 ).phase == TouchPhase.Stationary )
				{
					dragEvent = true;
					UIInputEvent newEvent = new UIInputEvent( UIInputEvent.POINTER_DRAG_EVENT, Input.GetTouch ( 0 ).position.x, Input.GetTouch ( 0 ).position.y,  Input.GetTouch( 0 ).deltaPosition);
					events.Add( newEvent);
					
					last_touch_position.x = Input.GetTouch ( 0 ).position.x;
					last_touch_position.y = Input.GetTouch ( 0 ).position.y;
					
					DisableScreenRotation(false);
				}
			}
			
			if ( Input.touchCount >= 1 )
			{
				// A cancelled touch gives an up event but never a click, and it is not guarded by
				// the up flag.
				if( Input.GetTouch( 0 ).phase == TouchPhase.Canceled )
				{
					upEvent = true;
					UIInputEvent newEvent = new UIInputEvent( UIInputEvent.POINTER_UP_EVENT, Input.GetTouch ( 0 ).position.x, Input.GetTouch ( 0 ).position.y, Vector3.zero);
					events.Add( newEvent);
					
					last_touch_position.x = Input.GetTouch ( 0 ).position.x;
					last_touch_position.y = Input.GetTouch ( 0 ).position.y;
					
					EnableScreenRotation(false);
				}
			}
		}
		
		// check zooming
		UpdateZoom();
	}
	
	/// <summary>
	/// Appends to the same list after the pointer events, so zoom events always come last in a
	/// frame.
	/// </summary>
	private void UpdateZoom()
	{
		// check mouse
		if( useMouse )
		{	
			if( Mathf.Abs(Input.GetAxis("Mouse ScrollWheel")) > 0 )
			{
				zoomEvent = true;
				// The scroll axis value is copied into both components of touchDelta.
				UIInputEvent newEvent = new UIInputEvent( UIInputEvent.ZOOM_EVENT, Input.mousePosition.x, Input.mousePosition.y, new Vector2(Input.GetAxis("Mouse ScrollWheel"),Input.GetAxis("Mouse ScrollWheel")));
				events.Add( newEvent);
			}
		}
		
		if( useTouch )
		{
			if( Input.touchCount == 2 )
			{
				if(Input.GetTouch(0).phase == TouchPhase.Moved)
				{
					if(Input.GetTouch(1).phase == TouchPhase.Moved)
					{
						// currentPos is the separation between the two fingers now; removing this
						// frame's relative movement gives the previous separation.
						Vector2 currentPos = Input.GetTouch(0).position - Input.GetTouch(1).position;
						Vector2 prevPos = currentPos - ( Input.GetTouch(0).deltaPosition - Input.GetTouch(1).deltaPosition );
						// For example, a separation growing from 100 to 120 pixels at deltaTime
						// 0.02 gives 20 × 0.02 × 0.1 = 0.04; spreading the fingers is positive and
						// pinching them is negative.
						float zoom = (currentPos.magnitude - prevPos.magnitude) * Time.deltaTime * 0.1f;
						
						// The event is placed at the midpoint between the two fingers.
						Vector2 pos = Vector2.Lerp(Input.GetTouch(0).position,Input.GetTouch(1).position,.5f);
						
						zoomEvent = true;
						UIInputEvent newEvent = new UIInputEvent( UIInputEvent.ZOOM_EVENT, pos.x, pos.y, new Vector2(zoom,zoom));
						events.Add( newEvent);
					}
				}
			}
		}
	}
	
	public UIInputEvent[] GetAllEvents()
	{
		// ToArray returns a new array, so callers can consume events while iterating it; the event
		// objects inside are the same ones held in the list.
		return events.ToArray();
	}
	
	/// <summary>
	/// Removes one event and clears its flag; the flag is set again if another event of that type
	/// is left.
	/// </summary>
	public void ConsumeEvent( UIInputEvent e )
	{
		int event_type = e.type; 
		// UIInputEvent does not override Equals, so removal matches by reference; an event that is
		// not in the list leaves the list as it is, but its flag is still recomputed.
		events.Remove(e);
		
		switch(event_type)
		{
			case UIInputEvent.POINTER_UP_EVENT:
				upEvent = false;
				// The anonymous method captures event_type, so the flag is set again whenever an
				// event of that type remains.
				if( events.Find( delegate(UIInputEvent ev) {return ev.type == event_type;}) != null)
				{
					upEvent = true;
				}
				
				break;
			case UIInputEvent.POINTER_DOWN_EVENT:
				downEvent = false;
				if( events.Find( delegate(UIInputEvent ev) {return ev.type == event_type;}) != null)
				{
					downEvent = true;
				}
				break;
				
			case UIInputEvent.POINTER_CLICK_EVENT:
				clickEvent = false;
				if( events.Find( delegate(UIInputEvent ev) {return ev.type == event_type;}) != null)
				{
					clickEvent = true;
				}
				break;
				
			case UIInputEvent.POINTER_DRAG_EVENT:
				dragEvent = false;
				if( events.Find( delegate(UIInputEvent ev) {return ev.type == event_type;}) != null)
				{
					dragEvent = true;
				}
				break;
			
			case UIInputEvent.ZOOM_EVENT:
				zoomEvent = false;
				if( events.Find( delegate(UIInputEvent ev) {return ev.type == event_type;}) != null)
				{
					zoomEvent = true;
				}
				break;
		}
		
	}
	
	/// <summary>
	/// Each Get accessor returns the first event of its type in list order, or null when its flag
	/// is clear; it does not remove the event, so ConsumeEvent is needed before a second event of
	/// the same type can be reached.
	/// </summary>
	public UIInputEvent GetUpEvent()
	{
		if( upEvent )
		{
			return( events.Find( delegate(UIInputEvent e) {return e.type == UIInputEvent.POINTER_UP_EVENT;} ) );
		}
		
		return null;
	}
	
	public UIInputEvent GetDownEvent()
	{
		if( downEvent )
		{
			return( events.Find( delegate(UIInputEvent e) {return e.type == UIInputEvent.POINTER_DOWN_EVENT;} ) );
		}
		
		return null;
	}
	
	public UIInputEvent GetClickEvent()
	{
		if( clickEvent )
		{
			return( events.Find( delegate(UIInputEvent e) {return e.type == UIInputEvent.POINTER_CLICK_EVENT;} ) );
		}
		
		return null;
	}
	
	public UIInputEvent GetDragEvent()
	{
		if( dragEvent )
		{
			return( events.Find( delegate(UIInputEvent e) {return e.type == UIInputEvent.POINTER_DRAG_EVENT;} ) );
		}
		
		return null;
	}
	
	public UIInputEvent GetZoomEvent()
	{
		if( zoomEvent )
		{
			return( events.Find( delegate(UIInputEvent e) {return e.type == UIInputEvent.ZOOM_EVENT;} ) );
		}
		
		return null;
	}
	
	/// <summary>
	/// A forced call turns off all four orientations and sets the priority lock; a non-forced call
	/// does the same only while no lock is held.
	/// </summary>
	public void DisableScreenRotation(bool forcePriorityLock = false)
	{
		if(forcePriorityLock)
		{
			Screen.autorotateToLandscapeLeft = false;
			Screen.autorotateToLandscapeRight = false;
			Screen.autorotateToPortrait = false;
			Screen.autorotateToPortraitUpsideDown = false;
			PriorityRotationLock = true;
		}
		else
		{
			if(!PriorityRotationLock)
			{
				Screen.autorotateToLandscapeLeft = false;
				Screen.autorotateToLandscapeRight = false;
				Screen.autorotateToPortrait = false;
				Screen.autorotateToPortraitUpsideDown = false;
			}
		}
	}
	
	/// <summary>
	/// A forced call turns on all four orientations and clears the lock, so only a forced enable
	/// can undo a forced disable.
	/// </summary>
	public void EnableScreenRotation(bool forcePriorityLock = false)
	{
		if(forcePriorityLock)
		{
			Screen.autorotateToLandscapeLeft = true;
			Screen.autorotateToLandscapeRight = true;
			Screen.autorotateToPortrait = true;
			Screen.autorotateToPortraitUpsideDown = true;
			PriorityRotationLock = false;
		}
		else
		{
			if(!PriorityRotationLock)
			{
				Screen.autorotateToLandscapeLeft = true;
				Screen.autorotateToLandscapeRight = true;
				Screen.autorotateToPortrait = true;
				Screen.autorotateToPortraitUpsideDown = true;
			}
		}
	}
}
