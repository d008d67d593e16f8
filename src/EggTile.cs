/*
 * An egg that hatches into a power-up tile on its own cell. With no spawn colour it makes a colour
 * bomb; otherwise it makes a coloured tile with a line destroyer and counts a cross or a line
 * power-up for the level.
 */
using UnityEngine;
using System.Collections;

public class EggTile : NormalTile {
	public TileColors spawnColor;
	public bool horizontal;
	public bool vertical;
	public float fadeAwayTime;
	public float hatchTime;

	protected override void Awake() {
		base.Awake();
	}
	
	public BaseTile Hatch() {
		BaseTile newTile = null;

		baseBoard.Lock();
		LevelData curLevel = LevelManager.GetCurrentLevel();
		if (spawnColor == TileColors.None) {
			newTile = baseBoard.SpawnTile<ColorBombTile>(GridPos.row, GridPos.col, TileColors.None, true);
			curLevel.generatedColorBombPowerup++;
		}
		else {
			newTile = baseBoard.SpawnTile<NormalTile>(GridPos.row, GridPos.col, spawnColor, true);

			// set up line destroy effect
			LineDestroyEffect lde = baseBoard.SpawnLineDestroyEffect(GridPos);
			newTile.attachedEffect = lde;
			lde.SetDirections(vertical, horizontal);
			lde.Signal();

			// Only a destroyer running in both directions counts as a cross; either single
			// direction counts as a line.
			if (vertical && horizontal) {
				curLevel.generatedCrossPowerup++;
			}
			else {
				curLevel.generatedLinePowerup++;
			}
		}

		// WaitForFade runs on this egg, so the Unlock happens only if the egg still exists after
		// fadeAwayTime.
		StartCoroutine(WaitForFade(fadeAwayTime));
		Destroy(gameObject, hatchTime);

		return newTile;
	}

	// tells board to unlock input
	public IEnumerator WaitForFade(float time) {
		yield return new WaitForSeconds(time);
		baseBoard.Unlock();
	}
	
	public void SetDirections(bool v, bool h) {
		horizontal = h;
		vertical = v;
	}
}
