/*
 * Drives a power-up that recolors the NormalTiles around a picked tile to that tile's color.
 * UpdatePowerup takes the first returned tile that has a color, marks it and its NormalTile
 * neighbours selected, plays a sound, spawns the character in front of it and starts
 * UpdateMathilda. That coroutine switches particle trails through timed phases. It then replaces
 * each NormalTile in the ring of eight neighbours with a new NormalTile of the target's color,
 * keeping the attached effect. Finally it removes the character, clears the target's selection and
 * calls Finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Mathilda : UIPowerup
{
    public GameObject mathildaPrefab;

	private void Awake()
	{
	}

	protected override void OnActivate()
	{
		base.OnActivate();
	}
	
	public override void ActivateIcon(bool activate)
	{
		if(activate){
			if(!down){
				gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x + 0.1f, gameObject.transform.localScale.x + 0.1f, 1);
			}
			down = true;
			GameObject glow = transform.Find("PoweupGlow").gameObject;
			GameObject glow1 = transform.Find("PoweupGlow1").gameObject;
			glow.SetActive(true);
			glow1.SetActive(true);
		}else{
			if(down){
				gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x - 0.1f, gameObject.transform.localScale.x - 0.1f, 1);
			}
			down = false;
			GameObject glow = transform.Find("PoweupGlow").gameObject;
			GameObject glow1 = transform.Find("PoweupGlow1").gameObject;
			glow.SetActive(false);
			glow1.SetActive(false);
		}
		
		
		Animator animObj = GetComponentInChildren<Animator>();
		if(animObj != null) {
			animObj.SetBool("Start_Power_Up", activate);
			animObj.SetBool("End_Power_Up", !activate);
		} else {
			base.ActivateIcon(activate);
		}
	}
	
	public override void UpdatePowerup()
	{
		if(inputDone)
			return;
		
		BaseTile target = gameLogic.GetValidPowerupTile();
		// Tiles with TileColors.None are skipped because their color is what the neighbours would
		// take on.
		if(target != null && target.TileColor != TileColors.None)
		{
			target.Selected = true;
			GridCoord coord = target.GridPos;
			for(int i = coord.row-1; i <= coord.row+1; i++)
			{
				for(int j = coord.col-1; j <= coord.col+1; j++)
				{
					BaseTile t = gameLogic.board.TileAt(i,j); 
					// Uses an exact type match, so subclasses of NormalTile are not marked; the
					// loop also visits the target, which is already selected above.
					if(t != null && t.GetType() == typeof(NormalTile))
					{
						t.Selected = true;
					}
				}
			}
			
			inputDone = true;
			
            Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.power_up_matilda_sfx);
			GameObject mathilda = Instantiate(mathildaPrefab, target.transform.position + (Vector3.back * 5), Quaternion.identity) as GameObject;
			
			ActionStarted();
			StartCoroutine(UpdateMathilda(mathilda, target));
		}
	}
	

	
	protected IEnumerator UpdateMathilda(GameObject mathilda, BaseTile t)
	{
		GameObject icon = transform.Find("MouseIconMatilda/matilda").gameObject;
		// 0.84 × 0.6 = 0.504; the icon is set back to 0.84 at the end.
		iTween.ScaleTo(icon, Vector3.one * 0.84f * 0.6f, 0.3f);
		// Lists the neighbour cells in ring order, each one adjacent to the one before, starting
		// at the cell one column higher in the same row; the target cell is not listed, so its own
		// tile is kept.
		List<GridCoord> coordsToChange = new List<GridCoord>(8);
		GridCoord coord = t.GridPos;

		coordsToChange.Add(new GridCoord(coord.row, coord.col + 1));
		coordsToChange.Add(new GridCoord(coord.row - 1, coord.col + 1));
		coordsToChange.Add(new GridCoord(coord.row - 1, coord.col));
		coordsToChange.Add(new GridCoord(coord.row - 1, coord.col - 1));
		coordsToChange.Add(new GridCoord(coord.row, coord.col - 1));
		coordsToChange.Add(new GridCoord(coord.row + 1, coord.col - 1));
		coordsToChange.Add(new GridCoord(coord.row + 1, coord.col));
		coordsToChange.Add(new GridCoord(coord.row + 1, coord.col + 1));
		
		yield return new WaitForSeconds(0.05f);
		
        // The child named MouseStartTrail plays during the entry and exit phases; every other
        // particle child plays only while tiles are being replaced.
        ParticleSystem[] trails = mathilda.GetComponentsInChildren<ParticleSystem>();
        if (trails != null) {
			for (int ptcI = 0;ptcI < trails.Length;ptcI++){
				if(trails[ptcI].gameObject.name == "MouseStartTrail") {
					trails[ptcI].gameObject.SetActive(true);
	                trails[ptcI].Play();
				}else{
					trails[ptcI].gameObject.SetActive(false);
				}
			}
        }
		
        yield return new WaitForSeconds(0.8f);
		
        if (trails != null) {
			for (int ptcI = 0;ptcI < trails.Length;ptcI++){
				if(trails[ptcI].gameObject.name == "MouseStartTrail") {
					trails[ptcI].gameObject.SetActive(false);
				}else{
					trails[ptcI].gameObject.SetActive(true);
	                trails[ptcI].Play();
				}
			}
        }
		// Each of the eight steps waits 0.15 s even when no tile is changed, so this phase always
		// lasts 1.2 s.
		for(int i = 0; i < 8; i ++)
		{
			coord = coordsToChange[i];
			BaseTile tile = gameLogic.board.TileAt(coord.row, coord.col);
			if(tile != null && tile.GetType() == typeof(NormalTile))
			{
				// The effect is read before the old tile is destroyed and is then put on the
				// replacement spawned at the same grid position.
				TileEffect eff = tile.attachedEffect;
				BaseTile newTile = gameLogic.SpawnTile<NormalTile>(tile.GridPos.row, tile.GridPos.col, t.TileColor);
				newTile.attachedEffect = eff;
				
				Destroy(tile.gameObject);
			}
			yield return new WaitForSeconds(0.15f);
		}
		
        if (trails != null) {
			for (int ptcI = 0;ptcI < trails.Length;ptcI++){
				if(trails[ptcI].gameObject.name == "MouseStartTrail") {
					trails[ptcI].gameObject.SetActive(true);
	                trails[ptcI].Play();
				}else{
					trails[ptcI].gameObject.SetActive(false);
				}
			}
        }
		
        yield return new WaitForSeconds(0.8f);
		
        Destroy(mathilda);
        t.Selected = false;
        iTween.ScaleTo(icon, Vector3.one * 0.84f, 0.3f);
        Finished();
	}
}
