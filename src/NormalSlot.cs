using UnityEngine;

/// <summary>
/// A board cell background. Highlight swaps the grid sprite between normal and lit, and Fade
/// applies the slot's own grey.
/// </summary>
public class NormalSlot : BoardObject {
	protected static Color slotFadeColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	private SpriteRenderer mainSprite;
	public SpriteRenderer gridSprite;
	public Sprite normalGridSprite;
	public Sprite litGridSprite;

	protected override void Start() {
		base.Start();
		mainSprite = GetComponent<SpriteRenderer>();
	}

	public void Highlight(bool lit) {
		if (gridSprite != null) {
			gridSprite.sprite = lit ? litGridSprite : normalGridSprite;
		}
	}

	public override void Fade() {
		// mainSprite is cached only in Start, so a Fade call made before Start has no effect.
		if (mainSprite != null) {
			mainSprite.color = slotFadeColor;
		}
	}
}
