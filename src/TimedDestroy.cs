/*
 * Counts timer down by frame time and destroys its own GameObject once it reaches zero or below.
 */
using UnityEngine;

public class TimedDestroy : MonoBehaviour
{
	public float timer;

	void Start ()
	{
	
	}
	
	void Update ()
	{
		timer -= Time.deltaTime;

		if ( timer <= 0f )
		{
			Destroy( gameObject );
		}
	}
}
