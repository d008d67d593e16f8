using UnityEngine;
using System.Collections;

/**
 * Handles the explosion effect of normal tiles
 **/
public class TileBreakColors : MonoBehaviour 
{
	public ParticleSystem psChipsOrange;
	public ParticleSystem psChipsPurple;
	public ParticleSystem psChipsRed;
	public ParticleSystem psChipsBlue;
	public ParticleSystem psChipsGreen;
	public ParticleSystem psChipsCinder;
	public ParticleSystem psFlash;
	public ParticleSystem psBeams;
	public int chipsAmount = 20;
	public int beamsAmount = 15;
	public float effectDuration = 0.6f;

	/**
	 * Returns the chips particle system associated to the provided color
	 **/
	private ParticleSystem getParticleSystem(TileColors color)
	{
		switch (color) {
		case TileColors.Blue:{return psChipsBlue;}break;
		case TileColors.Green:{return psChipsGreen;}break;
		case TileColors.Purple:{return psChipsPurple;}break;
		case TileColors.Red:{return psChipsRed;}break;
		case TileColors.Orange:{return psChipsOrange;}break;
		// Any color without its own chips system, including None, uses the cinder chips.
		default : {return psChipsCinder;};break;
		}
	}

	/**
	 * Triggers the effect (above).
	 **/
	public void StartEffect(TileColors color)
	{
		ParticleSystem activePsChips = getParticleSystem (color);
		activePsChips.Emit (chipsAmount);
		psBeams.Emit (beamsAmount);
		psFlash.Emit (1);
		// After effectDuration the object goes back to the pool instead of being destroyed, so the
		// particles must finish within that time.
		StartCoroutine (DelayedDeactivate(effectDuration));
	}

	/**
	 * After effect animations are done, go back to sleep into the object
	 * pool
	 **/
	private IEnumerator DelayedDeactivate(float time)
	{
		yield return new WaitForSeconds (time);
		ObjectPoolManager.Instance.Destroy (PoolId.NormalTileExplosion, gameObject);
	}

}
