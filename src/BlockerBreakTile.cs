/*
 * A blocker that takes several hits. Each TriggerDestroy removes one hit point and shows the
 * sprite for the remaining count, and the hit that reaches zero plays the explosion and destroys
 * the tile.
 */
using UnityEngine;

public class BlockerBreakTile : NormalTile {
	public Sprite[] sprites;
	public int hitPoints = 3;

	public override void UpdateSprite ()	{
		if (hitPoints <= 0)
			return;

		// The sprites array needs at least hitPoints entries; 3 hit points use sprites[2], then
		// sprites[1] after one hit.
		GetComponent<SpriteRenderer>().sprite = sprites[hitPoints-1];
	}

	public override void TriggerDestroy()
	{
		hitPoints -= 1;
		if (hitPoints < 0) hitPoints = 0;
		
		if (hitPoints == 0)
		{
			// This guard stops later hits at zero from spawning a second explosion or destroying
			// the tile twice.
			if (isBeingDestroyed)
				return;
				
			isBeingDestroyed = true;
			Vector3 newPos = new Vector3(transform.position.x, transform.position.y, -2f);
			GameObject explosion = ObjectPoolManager.Instance.Spawn(PoolId.NormalTileExplosion, newPos, Quaternion.identity);
			TileBreakColors breakColors = explosion.GetComponent<TileBreakColors>();
			breakColors.StartEffect(TileColor);
			Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.cinder_tile_remove_sfx);

			FinalDestruction();
		}
		else 
		{
			if (BreakEffect != null)
			{
				Vector3 newPos = new Vector3(transform.position.x, transform.position.y, -2f);
				GameObject effect = Instantiate(BreakEffect, newPos, Quaternion.identity) as GameObject;
				Destroy(effect, 1f);
			}
			Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.cinder_tile_layer_sfx);
			UpdateSprite();
		}
	}
}
