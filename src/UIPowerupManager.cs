/*
 * Builds the powerup menu on Awake. For each visible powerup it instantiates the matching prefab
 * under the child slot named Powerup1, Powerup2 and so on, sets its count and stores it by slot
 * index. Later calls refresh the counts or find a menu entry by type, skipping empty slots.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPowerupManager : MonoBehaviour
{
	private UIPowerup[] uiPowerups;
	private int powerupsNo = 3;

	void SetVisiblePowerups(List<Powerup> powerupList)
	{
		Transform pmenu = transform.FindChild("PowerupMenuContainer");
		
		
		powerupsNo = powerupList.Count;

		for(int i = 0; i < powerupList.Count; i++)
		{
			// A null entry leaves its slot empty, and the powerups after it keep their own slot
			// numbers.
			if(powerupList[i] == null )
				continue;
			GameObject g = PowerupManager.Instance.GetPowerupPrefab(
                PowerupManager.Instance.GetPowerupType(powerupList[i].Type));
			Transform t = pmenu.FindChild("Powerup" + (i+1));

			if(t != null)
			{
				GameObject o = Instantiate(g,Vector3.zero,Quaternion.identity) as GameObject;
				UIPowerup u =  o.GetComponent<UIPowerup>();
                u.SetAmount(PowerupManager.Instance.GetPowerupCount(powerupList[i].Type));
				u.transform.parent = t;
				u.transform.position = t.position; 
				u.transform.localScale = new Vector3(1,1,1);
				uiPowerups[i] = u;
			}
			
		}
	}
	
	
	void Awake ()
	{

		// The array is sized before the list is read, using the starting value of powerupsNo.
		uiPowerups = new UIPowerup[powerupsNo];

		SetVisiblePowerups(PowerupManager.Instance.GetVisiblePowerups());


	}
	
	public void UpdatePowerupCount()
	{
		for(int i = 0; i < powerupsNo ;i++)
		{
			// Both bounds are checked because powerupsNo follows the list count while the array
			// keeps its Awake size.
			if(i >= uiPowerups.Length || uiPowerups[i] == null)
				continue;
			uiPowerups[i].UpdateCount();
		}
	}
	
	public UIPowerup GetUiPowerUp( Powerup.Types type)
	{
		for(int i = 0 ; i < powerupsNo; i++)
		{
			if(i >= uiPowerups.Length || uiPowerups[i] == null)
				continue;
			if(uiPowerups[i].powerupId == type)
			{
				return uiPowerups[i];
			}
		}
		return null;
	}
	
	public void SetMousePosition()
	{

		float camHeight = Camera.main.orthographicSize * 2.0f;
		float camWidth = camHeight / Screen.height * Screen.width;

		Transform pmenu = transform.FindChild("PowerupMenuContainer");
		Transform t = pmenu.FindChild("Powerup3");

		// Places the third slot relative to the world origin. With orthographic size 5 on a 1920 ×
		// 1080 screen, height is 10 and width about 17.78, giving x ≈ 2.96 and y = 4.
		t.position = new Vector3(camWidth/2 - camWidth/3 , camHeight/2 - camHeight/10,t.position.z);
	}
}
