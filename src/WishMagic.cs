/*
 * Breaks any one destroyable tile the player picks, after a short wand animation. The pick is
 * accepted once per activation. UpdateWand plays the wand particles, breaks the tile through the
 * game logic and shows a puff. It then fades and removes the wand and puff before calling
 * Finished.
 */
using UnityEngine;
using System.Collections;


public class WishMagic : UIPowerup
{
	
	// Properties you can edit

	public GameObject wandPrefab;
	public GameObject puffPrefab;
	
	protected override void OnActivate()
	{
		base.OnActivate();
	}
	
	public override void UpdatePowerup()
	{
		if(inputDone )
			return;
		
		BaseTile t = gameLogic.GetValidPowerupTile();
		
		if(t != null && t.canBeDestroyed)
		{
			inputDone = true;
			Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.power_up_wishmagictile_sfx, false);
			GameObject toSpawn = Instantiate(wandPrefab,t.transform.position + Vector3.back * 5, Quaternion.identity) as GameObject;
			ActionStarted();	
			StartCoroutine(UpdateWand(toSpawn,t));
		}
	}
	
	protected IEnumerator UpdateWand(GameObject wand,BaseTile t)
	{
		
		yield return new WaitForSeconds(0.05f);
		
		wand.GetComponentInChildren<ParticleSystem>().Play();
		
		
		yield return new WaitForSeconds(0.65f);

		gameLogic.BreakTile( t ,false,true,false);
		
		GameObject puff = Instantiate(puffPrefab,wand.transform.position,Quaternion.identity) as GameObject;
		puff.GetComponent<ParticleSystem>().Play();
		
		// Fades the wand to transparent over the same 0.5 s the coroutine waits before destroying
		// it.
		iTween.ColorTo(wand,new Color(1,1,1,0),0.5f);
		
		
		
		yield return new WaitForSeconds(0.5f);
		
		Destroy(wand);

		yield return new WaitForSeconds(0.1f);

		Destroy(puff);
		
		
		// Finished hands the board back (it settles the fall and ends the turn once), as for the
		// other powerups.
		Finished();
	}
	
}
