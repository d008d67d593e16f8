/*
 * Sets a button's label on its child named "Text", and when tapped tints its sprite gray for half
 * a second before restoring white.
 */
using UnityEngine;
using System.Collections;

public class DialogButton : MonoBehaviour 
{
	public void SetText(string text)
	{
		transform.FindChild("Text").GetComponent<TextMesh>().text = text;
	}
	
	public void OnTapped()
	{
		StartCoroutine(UpdateTappedVisual());
	}
	
	private IEnumerator UpdateTappedVisual()
	{
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		sr.renderer.material.color = Color.gray;
		yield return new WaitForSeconds(0.5f);
		sr.renderer.material.color = Color.white;
	}
}
