/*
 * Activates every GameObject listed in objectsToEnable, in array order, when Exec is called.
 */
using UnityEngine;

public class GameObjEnabler : MonoBehaviour {
	
	public GameObject[] objectsToEnable;
	
	public void Exec ()
	{
		foreach( GameObject o in objectsToEnable )
		{
			o.SetActive(true);
			o.gameObject.SetActive(true);
		}
	}
	
}
