/*
 * Tints the four particle systems of a hit effect to match a tile colour, taking each system's
 * start colour from a per-colour palette array.
 */
using UnityEngine;

public class HitEffect1Colors : MonoBehaviour {

	public Color[] blueColors;
	public Color[] greenColors;
	public Color[] purpleColors;
	public Color[] redColors;
	public Color[] whiteColor;
	public Color[] yellowColor;
	
	/// <summary>
	/// Picks entry index from the palette for the given colour; Orange uses the yellow palette, and
	/// any other colour falls back to white without reading an array.
	/// </summary>
	Color getParticleColor(TileColors color, int index)
	{
		switch (color) {
		case TileColors.Blue:
			return blueColors [index];
		case TileColors.Green:
			return greenColors [index];
		case TileColors.Purple:
			return purpleColors [index];
		case TileColors.Red:
			return redColors [index];
		case TileColors.Orange:
			return yellowColor [index];
		default:
			return Color.white;
		}
	}

	/// <summary>
	/// Each palette array needs at least four entries: index 0 colours this object's own system,
	/// and 1 to 3 colour the named child systems, which must exist under this transform.
	/// </summary>
	public void SetColor(TileColors color)
	{
		ParticleSystem mainParticles = GetComponent<ParticleSystem>();
		ParticleSystem afterFlashParticles =  transform.Find("HitEffect1AfterFlash").GetComponent<ParticleSystem>();
		ParticleSystem ringParticles = transform.Find("HitEffect1Ring").GetComponent<ParticleSystem>();
		ParticleSystem beamsParticles =  transform.Find("HitEffect1Beams").GetComponent<ParticleSystem>();

		mainParticles.startColor = getParticleColor(color, 0);
		afterFlashParticles.startColor = getParticleColor(color, 1);
		ringParticles.startColor = getParticleColor(color, 2);
		beamsParticles.startColor = getParticleColor(color, 3);
	}
}
