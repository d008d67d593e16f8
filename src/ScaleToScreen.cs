using UnityEngine;

public class ScaleToScreen : MonoBehaviour {
	// This script is supposed to scale an object to always have base size regardless what is the screen size
	// Baze size for SagaScreen display is 20,48 x 15,36
	// If the device uses landscape mode we can simply use baze size, if it's portrait we need to swap them
	// This quick and dirty solution works only if the object is moved via transform scale 
	//(transform x and y needs to be equal with z set to 1 of course)

	public bool landscapeOnly;
	private int oldScreenWidth = -1;
	private int oldScreenHeight = -1;
	
	void Start () {
		DoScale();
	}
	
	public void DoScale() {
		// Recomputes only when the screen size changes, so polling from Update costs nothing on
		// frames where the size is unchanged.
		if (oldScreenWidth != Screen.width || oldScreenHeight != Screen.height) {
			float width, height;
			// Example: with an orthographic size of 5, realHeight is 10. At 1024x768, realWidth is
			// about 13.33, so scale is min(0.651, 0.651), about 0.65.
			if((Screen.width > Screen.height) || landscapeOnly == true) {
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
	
	void Update () {
		DoScale();
	}
}
