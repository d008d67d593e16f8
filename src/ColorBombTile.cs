using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A bomb that clears every tile of one colour. TriggerDestroy locks the board and starts
/// DestructionColorBomb, which fires an arrow at each target and then breaks it or gives it a line
/// destroyer. lockCount counts pending arrows and breaks, and the bomb waits for it to reach zero
/// before it explodes and unlocks.
/// </summary>
public class ColorBombTile : NormalTile
{
	public GameObject arrowEffect;
	public GameObject selectEffect;
	public GameObject puffPrefab;
	public float projectileTravelTime = 0.5f;
	public float destroyDuration = 1f;

	public Sprite[] projectileColorSprites;
	public Color[] projectileColors;

	[System.NonSerialized] public TileColors targetColor;
	[System.NonSerialized] public bool spawnLineDestroyers = false;
	[System.NonSerialized] public int lineDestroySize = 1;

	private float colorSpeed;
	public float colorSpeedNormal = 0.01f;
	public float colorSpeedActivated = 0.05f;
	private int lockCount;

	private float hue = 0;

	protected override void Awake ()
	{
		base.Awake ();
		colorSpeed = colorSpeedNormal;
		lockCount = 0;
	}

	public override bool Selected
	{
		get { return isSelected; }
		set {
			isSelected = value;
			selectEffect.SetActive(value);
			UpdateSprite();
		}
	}

	public void Activate() {
		colorSpeed = colorSpeedActivated;
	}

	public override void UpdateTileVisuals() {
		// The hue passed to the shader grows by colorSpeed on each call; Activate makes it cycle
		// faster.
		GetComponent<SpriteRenderer>().material.SetFloat("_Hue", hue);
		hue += colorSpeed;
	}

	public override void TriggerDestroy()
	{
		if (isBeingDestroyed)
			return;

		// WE SHOULD NEVER GET A COLOR NONE
		if (targetColor == TileColors.None)
			targetColor = baseBoard.GetSomeValidColor();
		
		isBeingDestroyed = true;
		baseBoard.Lock();
		StartCoroutine(DestructionColorBomb(targetColor));
	}

	public void LaunchArrow(BaseTile t) {
		// The increment is made before the arrow exists, so the wait loop in DestructionColorBomb
		// cannot finish while this arrow is in flight.
		lockCount++;
		Vector3 start = new Vector3(transform.position.x, transform.position.y, -2f);
		Vector3 end = new Vector3(t.transform.position.x, t.transform.position.y, -2f);
		Vector3 dir = (end - start);
        // The rotation turns the arrow's up axis toward the target.
        GameObject arrow = ObjectPoolManager.Instance.Spawn(PoolId.ColorBombArrow, start, Quaternion.FromToRotation(Vector3.up, dir));
		
		// Sprite and particle colour come from the colour's integer value minus one.
		arrow.GetComponent<SpriteRenderer>().sprite = projectileColorSprites[(int)targetColor - 1];
		arrow.transform.FindChild("SubEmitter").GetComponent<ParticleSystem>().startColor = projectileColors[(int)targetColor - 1];
		
		iTween.MoveTo(arrow.gameObject, iTween.Hash("position", end, "easetype", iTween.EaseType.easeInCubic, "time", projectileTravelTime));
		
		// The arrow goes back to the pool 0.3 s after it lands, and that release decrements
		// lockCount.
		StartCoroutine(DestroyArrowDelayed(arrow, projectileTravelTime + 0.3f));
	}

	public IEnumerator DestroyArrowDelayed(GameObject arrow, float delay) {
		yield return new WaitForSeconds(delay);
        ObjectPoolManager.Instance.Destroy(PoolId.ColorBombArrow, arrow);
		lockCount--;
	}

	public IEnumerator BreakDelayed(BaseTile t, float delay)
	{
		// This runs as soon as StartCoroutine is called, before the first yield, so the pending
		// break is already counted.
		lockCount++;
		yield return new WaitForSeconds(delay);

		if (spawnLineDestroyers) {
			LineDestroyEffect lde = t.attachedEffect as LineDestroyEffect;
			// An existing line destroyer on the target is reused. Otherwise a new one is given a
			// random direction, and a size above 1 switches on both directions.
			if (lde == null ) {
				lde = baseBoard.SpawnLineDestroyEffect(t.GridPos);
				bool hor = Random.Range(0, 2) == 0;
				lde.SetDirections(hor || lineDestroySize > 1, !hor || lineDestroySize > 1);
			}
			lde.Signal();
			lde.Prepare();
			t.attachedEffect = lde;
			// With line destroyers on, the tile is queued to be triggered under its colour rather
			// than broken here.
			baseBoard.AddEffectToTrigger(lde, t.TileColor);
		}
		else {
			baseBoard.BreakTile(t, true, true, false);
		}
		lockCount--;
	}
	
	public IEnumerator DestructionColorBomb(TileColors color)
	{
		// Put all tiles of the same color in the targets list
		List<BaseTile> targets = new List<BaseTile>(32);
		for (int row = 0; row < board.Rows; row++) {
			for (int col = 0; col < board.Cols; col++) {
				BaseTile t = board[row,col];
				// Selected tiles are skipped, so the chain that fired the bomb is left alone.
				if (t != null && t.TileColor == color && !t.Selected) {
					targets.Add(t);
				}
			}
		}
		// Shuffle the targets
		int n = targets.Count; 
		while (n > 1)  {
			n--;
			// Random.Range excludes its top value, so k falls in 0..n; with 3 targets, n goes 2
			// then 1, and this shuffles the order in which tiles are hit.
			int k = Random.Range(0, n+1);
			BaseTile tmp = targets[k];
			targets[k] = targets[n];
			targets[n] = tmp;
		}
		
		
		// Destroy each tile, with a given delay
		transform.localPosition += Vector3.back * 0.1f;
		Vector3 targetScale = transform.localScale * 1.4f;
		iTween.ScaleTo(gameObject, targetScale, (destroyDuration + projectileTravelTime)*2);
		// With destroyDuration 1 and 4 targets, an arrow leaves every 0.25 s and each tile breaks
		// travel time plus 0.25 s after its arrow leaves.
		float projectileSpawnInterval = destroyDuration/targets.Count;
		foreach (BaseTile t in targets) {
			// A target may have been destroyed since it was collected, so it gets no arrow.
			if (t == null || t.isBeingDestroyed)
				continue;

            LaunchArrow(t);
            StartCoroutine(BreakDelayed(t, projectileTravelTime + projectileSpawnInterval));

			// Wait a little bit
			yield return new WaitForSeconds(projectileSpawnInterval);
		}

		// This waits until all arrows are back in the pool and all delayed breaks have run before
		// the final explosion.
		while (lockCount > 0)
			yield return new WaitForEndOfFrame();
		
		Vector3 pos = new Vector3(transform.position.x, transform.position.y, -2f);
        GameObject eff = ObjectPoolManager.Instance.Spawn(PoolId.NormalTileExplosion, pos, Quaternion.identity);
		TileBreakColors breakColors = eff.GetComponent<TileBreakColors>();
		breakColors.StartEffect(targetColor);

		GameObject puff = Instantiate(puffPrefab, new Vector3(transform.position.x, transform.position.y, transform.position.z - 1f), Quaternion.identity) as GameObject;
		baseBoard.Unlock();
		Destroy(puff, 1f);
		FinalDestruction();
	}
}
