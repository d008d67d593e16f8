/*
 * Sets the Left bool on the first child Animator at random, giving each value 50 in 100 odds.
 */
using UnityEngine;


public class PowerUpAnimator : MonoBehaviour
{
	public void SetRandom()
	{
        var mouseIconAnimator = this.GetComponentInChildren<Animator>();
		if (UnityEngine.Random.Range(0, 100) < 50) {
			mouseIconAnimator.SetBool("Left", false);
		} else {
			mouseIconAnimator.SetBool("Left", true);
		}
	}
}
