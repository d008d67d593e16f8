/*
 * A timed message window: Start schedules StartClosing after transitionInTime plus duration, and
 * SetText grows the backdrop sprites to fit the text.
 */
using UnityEngine;

public class UIFreeFallMessage : UIWindow {

	public TextMesh messageText;
	public float duration = 0f;
	
	protected override void Start ()
	{
		base.Start();
		Invoke("StartClosing", duration + transitionInTime);
	}
	
	public void SetText(string text){
		messageText.text = text;
		
		SpriteRenderer[] dialogSprites = GetComponentsInChildren<SpriteRenderer>();
		
		Bounds textBounds = messageText.GetComponentInChildren<TextMesh>().renderer.bounds;
		
		Bounds dialogBounds = dialogSprites[0].renderer.bounds;
		// Each ratio compares the text with twice the first sprite's size and is clamped to at
		// least 0.6; the larger ratio times 1.5 multiplies every sprite's current scale. For text
		// 4 by 1 over a 2 by 2 sprite, x gives 1 and y gives 0.25, which is raised to 0.6, so each
		// sprite grows by 1.5.
		float xResize = textBounds.size.x / (dialogBounds.size.x*2f);
		float yResize = textBounds.size.y / (dialogBounds.size.y*2f);
		if(xResize < 0.6f){
			xResize = 0.6f;
		}
		if(yResize < 0.6f){
			yResize = 0.6f;
		}
		for(int i =0; i<dialogSprites.Length; i++){
			if(yResize < xResize){
				dialogSprites[i].transform.localScale = new Vector3(dialogSprites[i].transform.localScale.x*xResize*1.5f, dialogSprites[i].transform.localScale.y*xResize*1.5f, 1);
				continue;
			}else{
				dialogSprites[i].transform.localScale = new Vector3(dialogSprites[i].transform.localScale.x*yResize*1.5f, dialogSprites[i].transform.localScale.y*yResize*1.5f, 1);
			}
			
		}
	}	

}
