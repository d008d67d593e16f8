/*
 * Dims the screen for tutorial steps and cuts highlight holes over chosen objects. dimMask and
 * each hole's mask share one alpha, 0.75 while active and 0 while not, and FadeIn and FadeOut
 * tween between them over 0.2 seconds. Holes are TutorialMaskHole instances made from holePrefab
 * and kept in the holes list. They are looked up by masked object, so each object gets at most
 * one. freeze blocks both fades and leaves the current state in place.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TutorialMask : MonoBehaviour
{
	public GameObject dimMask;
	public GameObject holePrefab;
	public bool freeze;

	/// <summary>
	/// Set by FadeIn and cleared by FadeOut; it decides which alpha a new or reused hole starts
	/// with.
	/// </summary>
	bool isActive;

	List<TutorialMaskHole> holes = new List<TutorialMaskHole> ();

	/// <summary>
	/// -1 makes the first ScaleToScreen call always rescale.
	/// </summary>
	protected int oldScreenWidth = -1;
	protected int oldScreenHeight = -1;

	void Awake ()
	{
		isActive = false;
		dimMask.renderer.material.color = new Color (1, 1, 1, 0);

	}

	public void AddHole ( GameObject maskedObject )
	{
		// A hole that already exists for the same object is reused, and only its alpha is reset to
		// match the current state.
		TutorialMaskHole foundHole = holes.Find( (TutorialMaskHole hole) => { return hole.maskedObject == maskedObject; });

		if ( foundHole == null )
		{
			// Spawned at the world origin with z -1; SetMaskedObject then places its parts over
			// the object.
			GameObject newHole = Instantiate ( holePrefab, new Vector3 (0, 0, -1), Quaternion.identity ) as GameObject;

			TutorialMaskHole holeScript = newHole.GetComponent<TutorialMaskHole>();
			holeScript.SetMaskedObject( maskedObject );

			if ( isActive )
			{
				holeScript.mask.renderer.material.color = new Color (1, 1, 1, 0.75f);
			}
			else
			{
				holeScript.mask.renderer.material.color = new Color (1, 1, 1, 0);
			}

			holes.Add( newHole.GetComponent<TutorialMaskHole>() );
		}
		else
		{
			if ( isActive )
			{
				foundHole.mask.renderer.material.color = new Color (1, 1, 1, 0.75f);
			}
			else
			{
				foundHole.mask.renderer.material.color = new Color (1, 1, 1, 0);
			}
		}
	}

	public void RemoveHole( GameObject maskedObject )
	{
		TutorialMaskHole hole = holes.Find( (TutorialMaskHole h) => { return h.maskedObject == maskedObject; });

		// Remove runs before the null check; List.Remove returns false for null or for an item not
		// in the list.
		holes.Remove( hole );

		if ( hole != null )
		{
			Destroy(hole.gameObject);
			hole = null;
		}

	}

	public void RemoveAllHoles ()
	{
		// Takes the head on each pass until the list is empty; Destroy takes effect at the end of
		// the frame.
		while( holes.Count > 0)
		{
			TutorialMaskHole hole = holes[0];
			holes.Remove( hole );
			
			if ( hole != null )
			{
				Destroy(hole.gameObject);
				hole = null;
			}
		}
	}

	public void FadeIn ()
	{
		if ( isActive == false && freeze == false )
		{
			dimMask.renderer.material.color = new Color (1, 1, 1, 0);
			iTween.FadeTo ( dimMask.gameObject, 0.75f, 0.2f);

			for ( int idx = 0; idx < holes.Count; idx++ )
			{

				// A mask hidden because its object is inactive gets its final alpha at once
				// instead of a tween. It is switched on only for that assignment and then off
				// again.
				if ( holes[idx].mask.gameObject.activeInHierarchy )
				{
					holes[idx].mask.renderer.material.color = new Color (1, 1, 1, 0);
					iTween.FadeTo ( holes[idx].mask.gameObject, 0.75f, 0.2f);
				}
				else
				{
					holes[idx].mask.gameObject.SetActive(true);
					holes[idx].mask.renderer.material.color = new Color (1, 1, 1, 0.75f);
					holes[idx].mask.gameObject.SetActive(false);
				}
			}

			isActive = true;
		}
	}

	public void FadeOut (  )
	{
		if ( isActive && freeze == false )
		{

			// The alpha is reset to 0.75 first, so the fade always starts from full dim.
			dimMask.renderer.material.color = new Color (1, 1, 1, 0.75f);
			iTween.FadeTo ( dimMask.gameObject, 0, 0.2f);
		
			for ( int idx = 0; idx < holes.Count; idx++ )
			{
				if ( holes[idx].mask.gameObject.activeInHierarchy )
				{
					holes[idx].mask.renderer.material.color = new Color (1, 1, 1, 0.75f);
					iTween.FadeTo ( holes[idx].mask.gameObject, 0, 0.2f);
				}
				else
				{
					holes[idx].mask.gameObject.SetActive(true);
					holes[idx].mask.renderer.material.color = new Color (1, 1, 1, 0);
					holes[idx].mask.gameObject.SetActive(false);
				}
			}

			isActive = false;
		}
	}

	public void Activate ( GameObject maskedObject )
	{
		// Clearing isActive lets FadeIn run even if the mask was already up. It also makes AddHole
		// give the hole alpha 0, so the hole fades in with the dim mask.
		isActive = false;
		AddHole (maskedObject);
		FadeIn ();
	}

	public void InActivate ( )
	{
		FadeOut ();
		
		// Holes are destroyed only after the 0.2 s fade has finished, so they fade out with the
		// dim mask. They leave the list now, so a step activated meanwhile keeps its own holes.
		List<TutorialMaskHole> fadingHoles = holes;
		holes = new List<TutorialMaskHole> ();
		StartCoroutine(CallActionDelayed(() => { fadingHoles.ForEach(hole => { if ( hole != null ) Destroy(hole.gameObject); }); }, 0.2f));
	}

	/// <summary>
	/// Waits the given seconds in scaled time, then runs the action if there is one.
	/// </summary>
	private System.Collections.IEnumerator CallActionDelayed(Action action, float time)
	{
		yield return new WaitForSeconds (time);
		if (action != null)
			action ();
	}

	/// <summary>
	/// Holes are instantiated without a parent, so they are not children of this object and are
	/// destroyed here explicitly.
	/// </summary>
	void OnDestroy ()
	{
		RemoveAllHoles();
		holePrefab = null;
		isActive = false;;
	}

	/// <summary>
	/// Recomputes only when the screen size has changed. The visible world height is twice the
	/// orthographic size, and the width follows the aspect ratio. Example: size 5 on 1920x1080
	/// gives 10 by about 17.78. The mask is reset to unit scale before its bounds are read, then
	/// stretched separately on each axis.
	/// </summary>
	public void ScaleToScreen ()
	{
		if ( oldScreenWidth != Screen.width || oldScreenHeight != Screen.height )
		{
			float verticalSize = Camera.main.orthographicSize * 2;
			float horizontalSize = verticalSize / Screen.height * Screen.width;
			
			dimMask.transform.localScale = new Vector3(1, 1, 1);
			float scaleX = horizontalSize / dimMask.renderer.bounds.size.x;
			float scaleY = verticalSize / dimMask.renderer.bounds.size.y;
			
			float scale = scaleX < scaleY ? scaleY : scaleX;
			dimMask.transform.localScale = new Vector3(scaleX, scaleY, 1);

			oldScreenWidth = Screen.width;
			oldScreenHeight = Screen.height;
		}
	}
}
