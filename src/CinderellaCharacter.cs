/*
 * Drives idle animations by setting Animator triggers from two frame timers. Past the long
 * interval it fires a random long idle (or "thinking" in tutorial mode) and clears both timers;
 * otherwise, past the short interval, it fires a random short idle.
 */
using UnityEngine;

public class CinderellaCharacter : MonoBehaviour {
	public float shortIdleTime = 3.0f;
	public float longIdleTime = 10.0f;
	
	public string[] extraIdleAnims = { "idle1", "idle2", "move_eyes" };
	public string[] longIdleAnims = { "thinking", "point_powerup" };
	
	protected float shortIdleTimer;
	protected float longIdleTimer;
	
	protected Animator animator;
	
	protected bool tutorialMode;
	
	void Start() {
		animator = GetComponent<Animator>();
		
		tutorialMode = false;
		longIdleTimer = 0;
	}
	
	public void PlayAnim(string trigger) {
		// Does nothing when Start found no Animator.
		if (animator != null) {
			animator.SetTrigger(trigger);
		} 
	}
	
	void PlayRandomAnim(string[] anims) {
		// The integer Range excludes its maximum, so the index stays in bounds.
		int i = Random.Range(0, anims.Length);
		PlayAnim(anims[i]);
	}
	
	void Update() {
		longIdleTimer += Time.deltaTime;
		shortIdleTimer += Time.deltaTime;
		
		if (longIdleTimer > longIdleTime) {
			if (tutorialMode) {
				PlayAnim("thinking");
			} else {
				PlayRandomAnim(longIdleAnims);
			}
			longIdleTimer = 0;
			// Clearing this too keeps a short idle from firing right after a long one.
			shortIdleTimer = 0;
		} else if (shortIdleTimer > shortIdleTime) {
			PlayRandomAnim(extraIdleAnims);
			shortIdleTimer = 0;
		}
	}
	
	public void ResetIdleTimer() {
		longIdleTimer = 0;
		shortIdleTimer = 0;
	}
	
	public void SetTutorialMode(bool value) {
		tutorialMode = value;
	}
}
