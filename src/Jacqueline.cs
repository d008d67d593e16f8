/*
 * Drives a power-up that, once a board tile is picked, gathers every tile in that tile's column,
 * flies a spawned character over them and breaks them one at a time. UpdatePowerup takes the first
 * valid tile, calls ActionStarted and then SpawnJacqueline. SpawnJacqueline fills tilesToBreak and
 * starts two coroutines that share the spawned object. UpdateJacqueline moves the character,
 * breaks the tiles in list order and calls Finished, while UpdateJacquelineWave fades a wave
 * sprite in and out on its own timer. OnActivate clears the list and the first selection so each
 * use starts empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Jacqueline : UIPowerup
{
    public GameObject jacquelinePrefab;
	protected BaseTile firstSelection;
	/// <summary>
	/// Tiles in the order they will be broken; filled by SpawnJacqueline and emptied by OnActivate
	/// and again at the end of UpdateJacqueline.
	/// </summary>
	protected List<BaseTile> tilesToBreak = new List<BaseTile>();
	/// <summary>
	/// Seconds waited before each break, including the first; a column of 9 tiles takes 9 × 0.2 =
	/// 1.8 s to clear.
	/// </summary>
	protected float moveDelay = 0.2f;
	
	private void Awake()
	{
	}

	protected override void OnActivate()
	{
		base.OnActivate();
		
		firstSelection = null;
		tilesToBreak.Clear();
	}

	public override void ActivateIcon(bool activate)
	{
		if(activate){
			if(!down){
				// Grows only on the change from up to down, so repeated activate calls do not keep
				// enlarging the icon; y is copied from x, which keeps the icon square.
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
	
	/// <summary>
	/// True for any of the eight surrounding cells, diagonals included, because rows and columns
	/// may each differ by at most 1; null arguments or the same tile twice give false.
	/// </summary>
	protected bool AdjacentTiles(BaseTile a, BaseTile b)
	{
		if(a == null || b == null || a == b)
			return false;
		
		int aRow = a.GridPos.row;
		int aCol = a.GridPos.col;			
		
		int bRow = b.GridPos.row;
		int bCol = b.GridPos.col;
		
		if(Mathf.Abs(aCol - bCol) > 1)
			return false;
		
		if(Mathf.Abs(aRow - bRow) > 1)
			return false;
		
		return true;
	}
	
	public override void UpdatePowerup()
	{
		// Once inputDone is set, later calls do nothing, so only the first non-null tile is used.
		if(inputDone)
			return;
		
		BaseTile target = gameLogic.GetValidPowerupTile();
		if(target != null) {
			ActionStarted();
			// Always passes false, so the column branch of SpawnJacqueline is the one taken here.
			SpawnJacqueline(target.GridPos, false);
			firstSelection = target;	
			inputDone = true;
		}
	}
	
	protected void SpawnJacqueline(GridCoord pos, bool horizontal)
	{
		if(horizontal) {
			for(int i = 0; i < gameLogic.board.Cols; i++) {
				BaseTile tile = gameLogic.board.TileAt(pos.row, i);
				if(tile != null) {
					tilesToBreak.Add(tile);
					tile.Selected = true;
				}
			}
		} else {
			// Walks the column from the last row index down to 0, so tilesToBreak[0] holds the
			// highest row and tiles break in that order.
			for(int i = gameLogic.board.Rows-1; i >= 0; i--) {
				BaseTile tile = gameLogic.board.TileAt(i, pos.col);
				if(tile != null) {
					tilesToBreak.Add(tile);
					tile.Selected = true;
				}
			}
		}
		
		// Needs at least one tile in the list. Vector3.back * -3 is three units toward +z; the end
		// point is seven units toward -z and three up from the last tile.
		Vector3 start = tilesToBreak[0].transform.position + (Vector3.back * -3) + (Vector3.down * 1);
        Vector3 end = tilesToBreak[tilesToBreak.Count - 1].transform.position + (Vector3.back * 7) + (Vector3.up * 3);
		
		GameObject jacqueline = Instantiate(jacquelinePrefab, start, Quaternion.identity) as GameObject;
        Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.power_up_jacqueline_sfx);
		StartCoroutine(UpdateJacqueline(jacqueline, end));
		StartCoroutine(UpdateJacquelineWave(jacqueline));
	}
	
	protected IEnumerator UpdateJacqueline(GameObject jacqueline, Vector3 finalPos)
	{
		GameObject icon = transform.Find("MouseIconJaclyn/jacqueline").gameObject;
		iTween.ScaleTo(icon, Vector3.one * 0.6f, 0.3f);
		Vector3 newPos = jacqueline.transform.position + (Vector3.back * 4);
		yield return new WaitForSeconds(0.05f);
        ParticleSystem trail = jacqueline.GetComponentInChildren<ParticleSystem>();
        if (trail != null) {
            trail.Play();
        }
        yield return new WaitForSeconds(0.25f);
        iTween.MoveTo(jacqueline, iTween.Hash(
             "position", newPos, "easetype", iTween.EaseType.linear,"time", 0.2f));
        // Breaking begins 0.05 + 0.25 + 1.3 = 1.6 s after the coroutine starts, plus moveDelay
        // before the first tile.
        yield return new WaitForSeconds(1.3f);
		for(int i = 0; i < tilesToBreak.Count; i++)
		{
			BaseTile t = tilesToBreak[i];
			yield return new WaitForSeconds(moveDelay);
			
			//Hit 5blockers insta
			if(t is BlockerBreakTile)
				(t as BlockerBreakTile).hitPoints = 1;
			
			gameLogic.BreakTile(t);
		}
		// Subtracting back * 4 reverses the earlier move toward -z, so the character returns to
		// its starting depth before it is destroyed.
		newPos = jacqueline.transform.position - (Vector3.back * 4);
		iTween.MoveTo(jacqueline, iTween.Hash(
             "position", newPos, "easetype", iTween.EaseType.linear,"time", 0.2f));
		
		yield return new WaitForSeconds(0.4f);
        // The list is cleared before Finished, so the next use starts empty even if OnActivate is
        // not called.
        tilesToBreak.Clear();
        Destroy(jacqueline);
        iTween.ScaleTo(icon, Vector3.one, 0.3f);
        Finished();
	}
	
	protected IEnumerator UpdateJacquelineWave(GameObject jacqueline) {
		GameObject wave = jacqueline.transform.Find("jacqueline/Bip001/WaveSprite").gameObject;
		// The wave starts fully transparent, so nothing shows until the fade-in 2 s later.
		wave.GetComponent<SpriteRenderer>().renderer.material.color = new Color(1,1,1,0);
		yield return new WaitForSeconds(2);

        iTween.FadeTo(wave, 1.0f, 0.3f);
        wave.GetComponentInChildren<ParticleSystem>().Play();
		yield return new WaitForSeconds(0.6f);
		iTween.FadeTo(wave, 0.0f, 0.3f);
        wave.GetComponentInChildren<ParticleSystem>().Stop();
        wave.GetComponentInChildren<ParticleSystem>().gameObject.SetActive(false);
	}
}
