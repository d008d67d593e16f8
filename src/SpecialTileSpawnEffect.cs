/*
 * Animates two child circles by spinning them in opposite directions about Y and growing or
 * shrinking both together. The motion switches between growing and shrinking every scaleInterval +
 * 1 frames. setOuterCircleActive shows exactly one of the two circles.
 */
using UnityEngine;

public class SpecialTileSpawnEffect : MonoBehaviour
{

	private Transform outerCircle;
	private Transform innerCircle;
	public float scaleDelta;
	public int scaleInterval;
	private int scaleFrameTick;
	private bool expanding;
	// Use this for initialization
	void Start ()
	{
		outerCircle = transform.Find("OuterCircle");
		innerCircle = transform.Find("InnerCircle");
		scaleFrameTick = 0;
		expanding = true;
	}

	public void setOuterCircleActive(bool active)
	{
		if(active)
		{
			transform.FindChild("OuterCircle").gameObject.SetActive(true);
			transform.FindChild("InnerCircle").gameObject.SetActive(false);
		}
		else
		{
			transform.FindChild("OuterCircle").gameObject.SetActive(false);
			transform.FindChild("InnerCircle").gameObject.SetActive(true);
		}
	}

	// Update is called once per frame
	void Update () {
		//rotating
		innerCircle.Rotate(new Vector3(0,1,0),Time.deltaTime * 1000);
		// Each circle turns at 1000 degrees per second, the outer one opposite to the inner one.
		outerCircle.Rotate(new Vector3(0,-1,0),Time.deltaTime * 1000);
		//expanding or shrinking;
		if(scaleFrameTick < scaleInterval)
			scaleFrameTick++;
		else 
		{
			// With scaleInterval 10, the tick counts up from 0 to 10 over ten frames and flips on
			// the eleventh. The scale changes once per frame, so the pulse speed follows the frame
			// rate.
			scaleFrameTick = 0;
			expanding = !expanding;
		}
		
		if(expanding)
			outerCircle.localScale += new Vector3(scaleDelta, scaleDelta, scaleDelta);
		else
			outerCircle.localScale -= new Vector3(scaleDelta, scaleDelta, scaleDelta);
		
		if(expanding)
			innerCircle.localScale += new Vector3(scaleDelta, scaleDelta, scaleDelta);
		else
			innerCircle.localScale -= new Vector3(scaleDelta, scaleDelta, scaleDelta);
		
	}
}
