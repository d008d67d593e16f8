/*
 * Shows a pulsing hint around a selected item: the horizontal arrows, the vertical arrows or a
 * circle. SetLine, SetCircle and SetDisabled pick the mode and turn the sprite renderers on or
 * off. Update animates only while a mode is active, moving the arrows and scaling the circle along
 * one sine wave.
 */
using UnityEngine;

public class SelectionHint : MonoBehaviour 
{
	bool horizontal = false;
	bool vertical = false;
	bool circle = false;

	public GameObject[] arrowMarkers;
	public GameObject circleMarkers;

	float t = 0.0f;

	// Use this for initialization
	void Start ()
	{
		SetDisabled();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(!circle && !horizontal && !vertical)
			return;
		t += Time.deltaTime;

		Color fadeColor = Color.white;

		// The arrow distance d swings between 1.5 and 2.5, so the circle scale 0.7 * d ranges from
		// 1.05 to 1.75.
		float d = 2.0f+Mathf.Sin(t*3.0f)*0.5f;
		float zOver = 2.1f;
		arrowMarkers[0].transform.localPosition = Vector3.back*zOver + Vector3.left*d;
		arrowMarkers[1].transform.localPosition = Vector3.back*zOver + Vector3.right*d;
		arrowMarkers[2].transform.localPosition = Vector3.back*zOver + Vector3.down*d;
		arrowMarkers[3].transform.localPosition = Vector3.back*zOver + Vector3.up*d;

		circleMarkers.transform.localScale = Vector3.one*0.7f*d;

		// Alpha runs opposite to d, from 1.0 when the markers are closest to 0.6 when they are
		// farthest.
		fadeColor.a = 0.8f - Mathf.Sin (t*3.0f)*0.2f;
		for(int i=0;i<4;i++) {
			arrowMarkers[i].renderer.material.color = fadeColor;
		}
		circleMarkers.renderer.material.color = fadeColor;
	}

	public void SetLine(bool v, bool h)
	{
		horizontal = h;
		vertical = v;
		circle = false;
		InitVisuals();
	}

	public void SetCircle()
	{
		circle = true;
		horizontal = vertical = false;
		InitVisuals();
	}

	public void SetDisabled()
	{
		circle = horizontal = vertical = false;
		InitVisuals();
	}

	private void InitVisuals()
	{
		// Elements 0 and 1 are the left and right arrows and 2 and 3 the down and up arrows,
		// matching the positions set in Update.
		arrowMarkers[0].GetComponent<SpriteRenderer>().enabled = horizontal;
		arrowMarkers[1].GetComponent<SpriteRenderer>().enabled = horizontal;

		arrowMarkers[2].GetComponent<SpriteRenderer>().enabled = vertical;
		arrowMarkers[3].GetComponent<SpriteRenderer>().enabled = vertical;

		circleMarkers.GetComponent<SpriteRenderer>().enabled = circle;
	}
}
