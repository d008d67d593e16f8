/*
 * Clears a 3x3 block of tiles centred on a chosen tile. UpdatePowerup waits for the game logic to
 * offer a valid tile, marks it and its destroyable neighbours as selected, spawns the Gus object
 * there and starts UpdateGus. That coroutine shrinks the mouse icon and plays the trail. About
 * 0.45 seconds later it spawns a puff and breaks each destroyable tile in the block. After 2.75
 * more seconds it removes both objects, restores the icon and calls Finished. ActivateIcon
 * switches the icon between an enlarged, glowing state and its normal state.
 */
using UnityEngine;
using System.Collections;

public class Gus : UIPowerup {

	public GameObject gusPrefab;
	public GameObject puffPrefab;
	
    void Awake()
    {
    }

    protected override void OnActivate()
    {
        base.OnActivate();
    }

	public override void ActivateIcon(bool activate)
	{
		if(activate) {
			// The down flag stops the 0.1 growth or shrink from being applied twice when the same
			// state is requested again; y is derived from x, so both end up equal.
			if(!down)
				gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x + 0.1f, gameObject.transform.localScale.x + 0.1f, 1f);
			down = true;
			
			GameObject glow = transform.Find("PoweupGlow").gameObject;
			GameObject glow1 = transform.Find("PoweupGlow1").gameObject;
			glow.SetActive(true);
			glow1.SetActive(true);
		}
		else {
			if(down)
				gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x - 0.1f, gameObject.transform.localScale.x - 0.1f, 1f);
			down = false;
			
			GameObject glow = transform.Find("PoweupGlow").gameObject;
			GameObject glow1 = transform.Find("PoweupGlow1").gameObject;
			glow.SetActive(false);
			glow1.SetActive(false);
		}
		
		Animator anim = GetComponentInChildren<Animator>();
		
		// Without a child Animator, the base class handles the icon's activation instead.
		if(anim != null)
		{
			anim.SetBool("Start_Power_Up", activate);
			anim.SetBool("End_Power_Up", !activate);
		}
		else
			base.ActivateIcon(activate);
	}

    public override void UpdatePowerup()
    {
        if(inputDone)
        	return;
        BaseTile target = gameLogic.GetValidPowerupTile();
        if(target != null) {
        	inputDone = true;
			target.Selected = true;
        	GridCoord coord = target.GridPos;
        	// Cells where TileAt gives null, and tiles that cannot be destroyed, are left
        	// unselected.
        	for(int r = coord.row - 1; r <= coord.row + 1; r++) {
        		for(int c = coord.col - 1; c <= coord.col + 1; c++) {
        			BaseTile t = gameLogic.board.TileAt(r, c);
        			if(t != null && t.canBeDestroyed) {
						t.Selected = true;
					}
        		}
        	}
        	
        	Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.power_up_gus_sfx);
        	// Vector3.back * 5 moves the spawn point 5 units toward negative z from the tile.
        	GameObject gus = Instantiate(gusPrefab, target.transform.position + Vector3.back * 5.0f, Quaternion.identity) as GameObject;
        	ActionStarted();
        	StartCoroutine( UpdateGus(gus, target));
        }
    }
	
	protected IEnumerator UpdateGus(GameObject gus, BaseTile t) {
		GameObject icon = transform.Find("MouseIconGus/gus").gameObject;
		iTween.ScaleTo(icon, Vector3.one * 0.6f, 0.3f);
		yield return new WaitForSeconds(0.05f);
		
		ParticleSystem trail = gus.GetComponentInChildren<ParticleSystem>();
		
		if(trail != null)
			trail.Play();
		
		yield return new WaitForSeconds(0.4f);
		
		GameObject puff = Instantiate(puffPrefab, new Vector3(gus.transform.position.x, gus.transform.position.y, gus.transform.position.z), Quaternion.identity) as GameObject;
		
		GridCoord coord = t.GridPos;
		// The block is scanned again at break time, so the tiles broken are whatever occupies
		// those cells after the delay.
		for(int r = coord.row - 1; r <= coord.row + 1; r++) {
			for(int c = coord.col - 1; c <= coord.col + 1; c++) {
				BaseTile tile = gameLogic.board.TileAt(r, c);
				if(tile != null && tile.canBeDestroyed) {
					gameLogic.BreakTile(tile, false, false, false);
				}
			}
		}
		
		yield return new WaitForSeconds(2.75f);
		Destroy(puff);
		Destroy(gus);
		iTween.ScaleTo(icon, Vector3.one, 0.3f);
		Finished();
	}
}
