/*
 * Keeps a highlight hole and its surrounding mask over a target object. Every frame, Update shows
 * both and refits them when the target exists and is active in the hierarchy, and hides them
 * otherwise. The fit takes the combined world bounds of the target's non-empty text meshes and
 * sprites. It centers both parts on that box and scales them to 1.75 times its size.
 */
using UnityEngine;

public class TutorialMaskHole : MonoBehaviour
{
	public GameObject maskedObject;
	public GameObject mask;
	public GameObject hole;

	public void SetMaskedObject ( GameObject mObject )
	{
		maskedObject = mObject;

		if (maskedObject != null && maskedObject.activeInHierarchy)
		{
			Activate (true);
			FollowMaskedObject ();
		}
		else
		{
			Activate (false);
		}
	}

	void FollowMaskedObject ()
	{
		// Scale is reset to one first, so the mask bounds read below give the unscaled size that
		// the ratios divide by.
		mask.gameObject.transform.localScale = Vector3.one;
		hole.gameObject.transform.localScale = Vector3.one;
		
		// The box starts at the target's pivot, so it always contains that point even when no
		// child is visible.
		Vector3 minV = maskedObject.transform.position;
		Vector3 maxV = maskedObject.transform.position;
		
		// Text objects
		TextMesh[] textComponents = maskedObject.GetComponentsInChildren<TextMesh> ();
		for (int j = 0; j < textComponents.Length; ++j) 
		{
			// Empty text and renderers without a sprite are skipped so they do not stretch the
			// box.
			if ( textComponents[j].text == string.Empty )
			{
				continue;
			}

			// Bounds
			Bounds b = textComponents[j].renderer.bounds;
			
			if (b.min.y < minV.y) {
				minV.y = b.min.y;
			}
			
			if (b.min.x < minV.x) {
				minV.x = b.min.x;
			}
			
			if (b.max.y > maxV.y) {
				maxV.y = b.max.y;
			}
			
			if (b.max.x > maxV.x) {
				maxV.x = b.max.x;
			}
		}

		// Sprite object
		SpriteRenderer[] sprites = maskedObject.GetComponentsInChildren<SpriteRenderer> ();
		for (int j = 0; j < sprites.Length; ++j) 
		{
			if ( sprites[j].sprite == null )
			{
				continue;
			}

			// Bounds
			Bounds b = sprites[j].renderer.bounds;
			
			if (b.min.y < minV.y) {
				minV.y = b.min.y;
			}
			
			if (b.min.x < minV.x) {
				minV.x = b.min.x;
			}
			
			if (b.max.y > maxV.y) {
				maxV.y = b.max.y;
			}
			
			if (b.max.x > maxV.x) {
				maxV.x = b.max.x;
			}
		}

		// Set objects position
		Vector3 pos = new Vector3 ((maxV.x + minV.x) / 2.0f, (maxV.y + minV.y) / 2.0f, hole.transform.position.z);
		
		hole.transform.position = pos;
		mask.transform.position = pos;
		
		// Scale
		Bounds maskBounds = mask.renderer.bounds;
		// Example: a box 2 wide over a mask 1 wide gives scaleX 2, which padding makes 3.5. A box
		// of zero width gives zero scale on that axis.
		float scaleX = (maxV.x - minV.x) / maskBounds.size.x;
		float scaleY = (maxV.y - minV.y) / maskBounds.size.y;

		Vector3 paddedScale = new Vector3 (scaleX * 1.75f, scaleY * 1.75f, 1.0f);
		
		mask.gameObject.transform.localScale = paddedScale;
		hole.gameObject.transform.localScale = paddedScale;
	}

	void Activate ( bool active )
	{
		mask.gameObject.SetActive (active);
		hole.gameObject.SetActive (active);
	}

	void Update ()
	{
		if (maskedObject != null && maskedObject.activeInHierarchy)
		{
			Activate (true);
			FollowMaskedObject ();
		}
		else
		{
			Activate (false);
		}
	}
}
