/*
 * A slot that breaks once: it plays an effect and a sound, puts a plain slot on the same cell, and
 * removes itself.
 */
using UnityEngine;

public class BreakableSlot : NormalSlot {
	public GameObject breakEffect;

	public void Break() {
		if (breakEffect != null) {
			Vector3 newPos = new Vector3(transform.position.x, transform.position.y, -2f);
			Instantiate(breakEffect, newPos, Quaternion.identity);
		}
			
		Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.soot_slot_removed_sfx);
		baseBoard.SpawnTileSlot<NormalSlot>(GridPos.row, GridPos.col, TileColors.None);
			
		Destroy(gameObject);
		baseBoard.OnBoardObjectDestroyed(this);
	}
}
