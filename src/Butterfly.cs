/*
 * Turns one destroyable normal tile into a color bomb. Once the game logic offers a valid tile, it
 * plays a sound, breaks the tile, and spawns a color bomb in its grid cell aimed at the tile's
 * color. It then breaks the bomb and calls Finished after the bomb's projectile travel time plus
 * 0.1 seconds.
 */
using UnityEngine;
using System.Collections;

public class Butterfly : UIPowerup {
	protected override void OnActivate ()
	{
		base.OnActivate ();
	}
    public override void UpdatePowerup()
    {
        if (inputDone)
            return;
		BaseTile target = gameLogic.GetValidPowerupTile();
		if(target != null)
		if(target.canBeDestroyed && target.GetType() == typeof(NormalTile))
		{
			
			inputDone = true;
			
			Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.power_up_butterflytile_sfx);
			ActionStarted();
			StartCoroutine(SpawnAndDetonateColorBomb(target));
		}
    }

    IEnumerator SpawnAndDetonateColorBomb(BaseTile t)
    {
		gameLogic.BreakTile(t, true, true, false);
		
		ColorBombTile cbt = gameLogic.SpawnTile<ColorBombTile>(t.GridPos.row, t.GridPos.col, TileColors.None, true);
		float time = cbt.projectileTravelTime + 0.1f;
		// The color is read from the original tile before that tile is destroyed on the next line.
		cbt.targetColor = t.TileColor;
		
		Destroy(t.gameObject); // right away
		gameLogic.BreakTile(cbt, false, false, false);
		
		yield return new WaitForSeconds(time);
    	Finished();
    }
}
