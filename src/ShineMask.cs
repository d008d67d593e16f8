/*
 * Sweeps a shine texture across the sprite by stepping its _ShineTex offset in a coroutine, while
 * the started flag keeps StartShine and StopShine idempotent.
 */
using UnityEngine;
using System.Collections;

public class ShineMask : MonoBehaviour {
	public float totalTime = 0.5f;
	public int timeSteps = 10;
	public float loopTime = 0.1f;
	private Vector2 offset = Vector2.zero;

	private bool started = false;

	void Awake()
	{
		GetComponent<SpriteRenderer>().enabled = false;
		started = false;
		
	}
	
	public void StartShine()
	{
		// Repeated starts are ignored, so a running sweep is not restarted from the beginning.
		if (started) return;
		started = true;

		GetComponent<SpriteRenderer>().enabled = true;
		// The coroutine is started by name, so it can be stopped by name here and in StopShine.
		StopCoroutine("UpdateShine");
		StartCoroutine("UpdateShine");
	}
	
	public void StopShine()
	{
		if (!started) return;
		started = false;
		
		GetComponent<SpriteRenderer>().enabled = false;
		StopCoroutine("UpdateShine");
	}
	
	IEnumerator UpdateShine()
	{
		// With the defaults, each step waits 0.5 / 10 = 0.05 s.
		float timeSlice = totalTime/timeSteps;
		// Each pass moves the offset by (-1,1)/timeSteps from (0.6,-0.6) to (-0.4,0.4) over
		// totalTime.
		Vector2 speed = (Vector2.up - Vector2.right)/timeSteps;
		while (true)
		{
			offset = new Vector2(0.6f,-0.6f);
			for (int i=0; i<timeSteps; i++)
			{
				offset += speed;
				GetComponent<SpriteRenderer>().renderer.materials[0].SetTextureOffset("_ShineTex", offset);
				yield return new WaitForSeconds(timeSlice);
			}
			yield return new WaitForSeconds(loopTime-totalTime);
		}
	}
}
