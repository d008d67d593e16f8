using UnityEngine;

public class ScaleToScreenOnEvent : MonoBehaviour {
	// This script is supposed to scale an object to always have base size regardless what is the screen size
	// Baze size for SagaScreen display is 20,48 x 15,36
	// If the device uses landscape mode we can simply use baze size, if it's portrait we need to swap them
	// This quick and dirty solution works only if the object is moved via transform scale 
	//(transform x and y needs to be equal with z set to 1 of course)
	public ScreenSizeListener.RescaleLevel rescaleLevel;
	private int oldScreenWidth = -1;
	private int oldScreenHeight = -1;
	
	void Start () {
		DoScale();
	}
	
	public void DoScale() {
		// Same fit as ScaleToScreen, but always follows the orientation and runs only on start and
		// on size events, not every frame.
		if (oldScreenWidth != Screen.width || oldScreenHeight != Screen.height) {
			float width, height;
			if(Screen.width > Screen.height) {
				width = 20.48f;
				height = 15.36f;
			} else {
				width = 15.36f;
				height = 20.48f;
			}
			
			float realHeight = Camera.main.orthographicSize * 2;
			float realWidth = realHeight / Screen.height * Screen.width;
			
			float scaleWidth = (realWidth / width);
			float scaleHeight = realHeight/height;
			float scale = scaleWidth<scaleHeight?scaleWidth:scaleHeight;
			
			transform.localScale = new Vector3(scale, scale, 1);
			
			oldScreenWidth = Screen.width;
			oldScreenHeight = Screen.height;
		}
	}
	
	void OnScreenSizeChanged(int w, int h) {
		DoScale();
	}
	
	void Awake() {
		// The listener is chosen by rescaleLevel, and OnDestroy must unsubscribe from that same
		// event.
		if(rescaleLevel == ScreenSizeListener.RescaleLevel.RESCALE_LEVEL_EPHEMERAL) {
			Singleton<ScreenSizeListener>.Instance.OnScreenSizeChanged += OnScreenSizeChanged;
		} else {
			Singleton<ScreenSizeListener>.Instance.OnScreenSizeChangedSecondary += OnScreenSizeChanged;
		}
	}
	
	void OnDestroy() {
		// Checks HasInstance so that unsubscribing during teardown does not create the listener
		// again.
		if(Singleton<ScreenSizeListener>.HasInstance()) {
			if(rescaleLevel == ScreenSizeListener.RescaleLevel.RESCALE_LEVEL_EPHEMERAL) {
				Singleton<ScreenSizeListener>.Instance.OnScreenSizeChanged -= OnScreenSizeChanged;
			} else {
				Singleton<ScreenSizeListener>.Instance.OnScreenSizeChangedSecondary -= OnScreenSizeChanged;
			}
		}
	}
}
