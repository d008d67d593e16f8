/*
 * On activation, plays the timer sound and adds 16 seconds to the level's time-based lose
 * condition, then starts and finishes at once.
 */
using UnityEngine;

public class ExtraTime : UIPowerup {
    protected override void OnActivate()
    {
        base.OnActivate();
        Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.power_up_timer_sfx);
        gameLogic.levelData.loseConditionTime.AddAmount(16.0f);
		ActionStarted();
        Finished();
    }
}
