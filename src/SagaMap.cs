/*
 * Fits the scrolling map sprite to the screen and moves it under touch. DoScale sizes the map to
 * cover the screen times zoomLevel and works out how far it may move, and Reposition clamps every
 * move to those limits. UpdateSagaMap, called from outside, applies pinch zoom first, then drag
 * with decaying inertia. DoScale only recomputes when the screen size or orientation differs from
 * its cached values, so Zoom, UpdateZoom and the secondary size event clear that cache to force a
 * recompute.
 */
using UnityEngine;

public class SagaMap : MonoBehaviour
{
	private const float mapWidth = 20.48f;
	private const float mapHeight = 40.96f;
	
	public float zoomSensitivity = 1f;
	public float zoomMin = 1f;
	public float zoomMax = 2f;
	public float zoomLevel;
	private int oldScreenWidth = -1;
	private int oldScreenHeight = -1;
	
	private ScreenOrientation oldOrientation;
	
	private Vector3 lastTouchPos;
	
	private Vector2 camTopLeft;
	private Vector2 camBottomRight;
	private Vector2 screenCenter;
	
	private Vector3 inertia = Vector3.zero;
	
	public SpriteRenderer topImage;
	public SpriteRenderer bottomImage;
	
	public SpriteRenderer transitionTopImage;
	public SpriteRenderer transitionBottomImage;	
	
	public void DoScale()
	{
		if(oldOrientation != Screen.orientation || oldScreenWidth != Screen.width || oldScreenHeight != Screen.height) {
			float worldScreenHeight = Camera.main.orthographicSize * 2.0f;
			float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;
			
			// The larger ratio makes the map cover the screen on both axes. For example,
			// orthographic size 5 on a 1080 by 1920 screen gives 0.275 from width against 0.244
			// from height.
			float scale = Mathf.Max(worldScreenWidth / mapWidth, worldScreenHeight / mapHeight);
			
			if(oldScreenWidth > 0 && oldScreenHeight > 0) {
				float oldAspect	= (float)oldScreenWidth/(float)oldScreenHeight;
				float newAspect = (float) Screen.width / (float) Screen.height;
				if(oldAspect != newAspect)
					zoomLevel = zoomMin;
			}
			
			transform.localScale = new Vector3(scale * zoomLevel, scale * zoomLevel, 1.0f);
			
			Vector2 shrinkage = (Vector2.Scale(new Vector2(mapWidth, mapHeight), transform.lossyScale) / 2.0f);
			Vector2 screenBounds = new Vector2(Screen.width, Screen.height);
			
			// These are the limits for the map centre: half the scaled map size in from each
			// screen edge, so the map's edges stay outside the view.
			camTopLeft = (Vector2)Camera.main.ScreenToWorldPoint(Vector3.zero) + shrinkage;
			camBottomRight = (Vector2)Camera.main.ScreenToWorldPoint(screenBounds) - shrinkage;
			screenCenter = (Vector2)Camera.main.ScreenToWorldPoint(screenBounds / 2.0f);
			
			oldScreenWidth = Screen.width;
			oldScreenHeight = Screen.height;
			oldOrientation = Screen.orientation;
			
			Reposition(transform.position);
		}
	}
	
	public void OnScreenSizeChanged(int w, int h)
	{
		DoScale();
	}
	
	public void OnScreenSizeChangedSecondary(int w, int h)
	{
		oldScreenWidth = oldScreenHeight = -1;
		DoScale();
	}
	
	void Awake ()
	{
		zoomSensitivity *= 3f;
		zoomLevel = GlobalVars.mapZoom;
		DoScale();
		Reposition(Vector3.zero);

		Singleton<ScreenSizeListener>.Instance.OnScreenSizeChanged += this.OnScreenSizeChanged;
		Singleton<ScreenSizeListener>.Instance.OnScreenSizeChangedSecondary += this.OnScreenSizeChangedSecondary;
	}

	void Start () {
		Locale.SetFonts(gameObject);
	}
	
	public void UpdateSagaMap ()
	{
		UpdateZoom();
		UpdateDrag();
	}
	
	private void UpdateDrag()
	{
		UIInputEvent downevt = Singleton<UIInputManager>.Instance.GetDownEvent();
		if(downevt != null)
		{
			lastTouchPos = Camera.main.ScreenToWorldPoint(downevt.position);
		}
		else
		{
			UIInputEvent dragevt = Singleton<UIInputManager>.Instance.GetDragEvent();
			if(dragevt != null)
			{
				Vector3 targetPos = Camera.main.ScreenToWorldPoint(dragevt.position);
				// Movement is measured in world units between successive touch points, so the map
				// follows the finger.
				Vector3 movement = targetPos - lastTouchPos;
				lastTouchPos = Camera.main.ScreenToWorldPoint(dragevt.position);
				
				inertia = movement;
				Reposition(transform.position + movement);
				Singleton<UIInputManager>.Instance.ConsumeEvent(dragevt);
			}
			else
			{
				// Without input, the last drag delta decays by a tenth per call: 1.0, 0.9, 0.81
				// and so on.
				inertia = inertia * 0.9f;
				
				if(inertia != Vector3.zero)
				{
					Reposition(transform.position + inertia);
				}
			}
		}
	}
	
	public void UpdateZoom ()
	{
		UIInputEvent zoomevt = Singleton<UIInputManager>.Instance.GetZoomEvent();
		if(zoomevt != null) {
			float delta = zoomevt.touchDelta.x;
			Vector2 prevScreenMid = zoomevt.position;
			Vector2 prevMid = Camera.main.ScreenToWorldPoint(prevScreenMid) - (Vector3)screenCenter;
			
			float oldZoomLevel = zoomLevel;
			zoomLevel = Mathf.Clamp(zoomLevel + (delta * zoomSensitivity), zoomMin, zoomMax);
			oldScreenWidth = oldScreenHeight = -1;
			oldOrientation = 0;
			DoScale();
			
			float diffZoomLevel = zoomLevel / oldZoomLevel;
			
			// Scaling the map's offset from the pinch point by the zoom ratio keeps that point in
			// place. A zoom from 1 to 1.5 with the pinch at 0 moves a map at x 2 to x 3.
			Vector2 newPos = ((Vector2)transform.position - prevMid) * diffZoomLevel + prevMid;
			
			Reposition(newPos);
			Singleton<UIInputManager>.Instance.ConsumeEvent(zoomevt);
		}
	}
	
	private void Reposition(Vector3 newPos)
	{
		newPos.x = Mathf.Clamp(newPos.x, camBottomRight.x, camTopLeft.x);
		newPos.y = Mathf.Clamp(newPos.y, camBottomRight.y, camTopLeft.y);
		newPos.z = 0;
		
		transform.position = newPos;
	}
	
	public void CenterOnPoint(Vector3 target)
	{
		// Shifts the map by screen centre minus target, so the target world point lands at the
		// centre before clamping. For example, target (1,2) with the centre and map at the origin
		// gives (-1,-2).
		Vector3 newPos = (Vector3)screenCenter + transform.position - target;
		
		Reposition(newPos);
	}

	public void Zoom (float new_zoomLevel) {
		zoomLevel = new_zoomLevel;
		// Clearing the cache forces DoScale to apply the new zoom.
		oldScreenWidth = oldScreenHeight = -1;
		oldOrientation = 0;
		DoScale();
	}

	void OnDestroy(){
		// Unsubscribes from both screen events only if the listener still exists.
		if(Singleton<ScreenSizeListener>.HasInstance()){
			Singleton<ScreenSizeListener>.Instance.OnScreenSizeChanged -= this.OnScreenSizeChanged;
			Singleton<ScreenSizeListener>.Instance.OnScreenSizeChangedSecondary -= this.OnScreenSizeChangedSecondary;
		}

		topImage = null;
		bottomImage = null;
	}
}
