/*
 * Animates a tutorial pointer sprite along a list of local points in a loop. Each pass fades in at
 * the first point, glides to each later point at a fixed step, fades out and repeats. Init sizes
 * the path and SetPoint fills it before Start or Restart run. Freeze parks the pointer at a world
 * position with sparks on. If freezed is set when the loop starts, as when Freeze comes before
 * Start, the loop only fades in and out in place.
 */
using UnityEngine;
using System.Collections;

public class TutorialPointer : MonoBehaviour 
{
	public float speed = 0.02f;
	public float fadeTime = 0.5f;

	/// <summary>
	/// Every animation frame waits this long, so a fade takes fadeTime / timeStep steps, for
	/// example 0.5 / 0.01 = 50.
	/// </summary>
	private const float timeStep = 0.01f;
	
	protected Vector3 [] path;
	protected bool circular;
	protected int currentPoint;

	public ParticleSystem sparks;

	public bool freezed;

	/// <summary>
	/// Must come before SetPoint, Restart and Start, since all of them index path.
	/// </summary>
	public void Init ( int count )
	{		
		path = new Vector3[count];

		sparks.enableEmission = false;
		sparks.Stop ();
	}
	
	public void SetPoint ( int idx, Vector3 point )
	{
		path [idx] = point;
	}

	/// <summary>
	/// Stopping coroutines first keeps two movement loops from running at once.
	/// </summary>
	public void Restart ()
	{
		freezed = false;
		StopAllCoroutines ();
		gameObject.SetActive (true);
		currentPoint = 0;
		transform.localPosition = path[currentPoint];

		StartCoroutine (UpdateMovement ());

		sparks.enableEmission = true;
	}

	public void Disable ()
	{
		StopAllCoroutines ();
		gameObject.SetActive (false);
		
		sparks.enableEmission = false;
		
		freezed = false;
	}

	public void Freeze ( Vector3 position )
	{
		StopAllCoroutines ();
		transform.position = position;
		sparks.enableEmission = true;
		sparks.Play ();
		
		freezed = true;
	}

	void Start () 
	{
		StopAllCoroutines ();

		gameObject.SetActive (true);
		currentPoint = 0;

		if ( freezed == false )
		{
			transform.localPosition = path[currentPoint];
		}

		StartCoroutine (UpdateMovement ());

		sparks.enableEmission = true;
	}

	IEnumerator UpdateMovement ()
	{
		SpriteRenderer sr = GetComponent<SpriteRenderer> ();
		WaitForSeconds wait = new WaitForSeconds (timeStep);

		while ( true ) 
		{
			currentPoint = 0;

			if ( freezed == false )
			{
				transform.localPosition = path[currentPoint];
			}

			sparks.enableEmission = true;
			sparks.Play ();

			int steps = (int)(fadeTime / timeStep);

			Color c = Color.white;
			for ( int i = 0; i < steps; ++i )
			{
				// Alpha rises from 0 to (steps-1)/steps; the fade-out below falls from 1 to
				// 1/steps.
				c.a = (float)i / (float)steps;
				sr.renderer.material.color = c;
				
				yield return wait;
			}

			if ( freezed == false )
			{
				for ( int i = 1; i < path.Length; ++i )
				{
					Vector3 target = path[i];
					Vector3 dir = target - transform.localPosition;

					// Turns the sparks so that their up axis points along the segment.
					sparks.transform.localRotation = Quaternion.FromToRotation (Vector3.up, dir);
					
					// The step count is truncated, so a segment can end short of its target. The
					// next segment measures its direction from the actual position and absorbs the
					// gap. Example: distance 0.25 at speed 0.02 gives 12 steps, covering 0.24.
					steps = (int)(dir.magnitude / speed);
					for ( int j = 0; j < steps; ++j )
					{
						transform.localPosition = transform.localPosition + dir.normalized * speed;
						
						yield return wait;
					}
				}
			}

			sparks.enableEmission = false;
			sparks.Stop ();

			steps = (int)(fadeTime / timeStep);
			for ( int i = 0; i < steps; ++i )
			{
				c.a = (float)(steps - i) / (float)steps;
				sr.renderer.material.color = c;
				
				yield return wait;
			}

			if ( freezed == false )
			{
				currentPoint = 0;
				transform.localPosition = path[currentPoint];
			}
		}
	}
}
