using UnityEngine;

/// <summary>
/// A slot that clears with an effect, a puff and a fade. A plain slot replaces it right away, and
/// the object is destroyed 2 s later so that the 1 s fade and the puff can finish.
/// </summary>
public class ColorSlot : NormalSlot {
	public GameObject breakEffect;
	public ParticleSystem breakPuff;

	public void UpdateSprite() {
	}
	
	public void Break() {
		if (breakEffect != null) {
			Vector3 newPos = new Vector3(transform.position.x, transform.position.y, -2f);
			Instantiate(breakEffect, newPos, Quaternion.identity);
		}
		breakPuff.Emit(12);
			
		// fade our sprite & destroy after 2 seconds
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 0f, "time", 1f));
			
		Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.match_slot_removed_sfx);
		baseBoard.SpawnTileSlot<NormalSlot>(GridPos.row, GridPos.col, TileColors.None);
		Destroy(gameObject, 2f);
			
		// The board is told at once, without waiting for the delayed Destroy.
		baseBoard.OnBoardObjectDestroyed(this);
	}
}
