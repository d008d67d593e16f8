/*
 * On activation, plays the moves sound and adds 5 to the level's move-based lose condition, then
 * starts and finishes at once.
 */
using UnityEngine;

public class ExtraMoves : UIPowerup {
    protected override void OnActivate()
    {
        base.OnActivate();
        Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.power_up_moves_sfx);
        gameLogic.levelData.loseConditionMoves.AddAmount(5);
		ActionStarted();
        Finished();
    }
}
