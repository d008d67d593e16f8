using UnityEngine;

/// <summary>
/// A tile that is removed on reaching the bottom row instead of coming to rest there.
/// </summary>
public class GoalTile : NormalTile {
	public override void UpdateSprite()	{
	}

	protected override bool CheckForFall() {
		if (GridPos.row == board.Rows-1) {
			Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.drop_tile_remove_sfx);
			FinalDestruction();
			// Returning true stops the caller from sliding or settling a tile that is already
			// gone.
			return true;
		}
		return base.CheckForFall();
	}
}
