/*
 * Deactivates every GameObject listed in objectsToDisable, in array order, when Exec is called.
 */
using UnityEngine;

public class GameObjDisabler : MonoBehaviour {
	
	public GameObject[] objectsToDisable;
	
	public void Exec ()
	{
		foreach( GameObject o in objectsToDisable )
		{
			o.SetActive(false);
			o.gameObject.SetActive(false);
		}
	}
}
