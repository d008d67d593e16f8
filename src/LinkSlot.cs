using UnityEngine;

/// <summary>
/// A slot that breaks like BreakableSlot: an optional effect, a plain replacement slot, then
/// removal, but with no sound.
/// </summary>
public class LinkSlot : NormalSlot {
	public GameObject breakEffect;
	
	public void Break() {
		if (breakEffect != null) {
			Vector3 newPos = new Vector3(transform.position.x, transform.position.y, -2f);
			Instantiate(breakEffect, newPos, Quaternion.identity);
		}
		baseBoard.SpawnTileSlot<NormalSlot>(GridPos.row, GridPos.col, TileColors.None);
		Destroy(gameObject);
		baseBoard.OnBoardObjectDestroyed(this);
	}
}
