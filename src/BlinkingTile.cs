/*
 * Keeps a tile switching between two colours. setBlinkColors fixes the pair and shows the current
 * colour, and each blinkColor call locks the board and runs ChangeColors to advance to the other
 * colour. The main sprite always shows the current colour's last frame, while coverSprite already
 * holds the first frame of the colour that comes next.
 */
using UnityEngine;
using System.Collections;

public class BlinkingTile : NormalTile
{
	public Sprite[] orangeFrames;
	public Sprite[] redFrames;
	public Sprite[] purpleFrames;
	public Sprite[] greenFrames;
	public Sprite[] blueFrames;

	protected Sprite[][] colorChangeFrames;

	public SpriteRenderer coverSprite;
	public float animFrameTime = 0.05f;

	private TileColors[] blinkColors = new TileColors[2];
	private int curColor;

	protected override void Awake()
	{
		base.Awake ();
		// Frame sets are looked up by the colour's integer value minus one, so each blink colour
		// must map to one of the five filled slots.
		colorChangeFrames = new Sprite[6][];
		colorChangeFrames[0] = orangeFrames;
		colorChangeFrames[1] = redFrames;
		colorChangeFrames[2] = purpleFrames;
		colorChangeFrames[3] = greenFrames;
		colorChangeFrames[4] = blueFrames;
	}

	public void setBlinkColors(TileColors colorOne, TileColors colorTwo) {
		blinkColors[0] = colorOne;
		blinkColors[1] = colorTwo;

		TileColor = blinkColors[curColor];
		// The last frame is the finished sprite, as in ChangeColors.
		Sprite[] frames = colorChangeFrames[(int)blinkColors[curColor]-1];
		GetComponent<SpriteRenderer>().sprite = frames[frames.Length - 1];

		int nextColor = curColor + 1;
		if (nextColor == blinkColors.Length)
			nextColor = 0;
		// The next index wraps to 0 after the last colour, so with two colours the cover always
		// shows the other one.
		coverSprite.sprite = colorChangeFrames[(int)blinkColors[nextColor]-1][0];
	}
	public void blinkColor() {
		baseBoard.Lock();
		StartCoroutine(ChangeColors());
	}

	/// <summary>
	/// With curColor at 1 the increment wraps it to 0 and plays sound A; otherwise sound B plays.
	/// </summary>
	public IEnumerator ChangeColors() {
		curColor++;
		if (curColor == blinkColors.Length) {
			curColor = 0;
			Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.blink_tile_A_sfx);
		}
		else {
			Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.blink_tile_B_sfx);
		}
		Sprite[] frames = colorChangeFrames[(int)blinkColors[curColor]-1];
		// Every frame except the last goes on the cover, so 5 frames at 0.05 s animate for 0.2 s
		// before the colour changes.
		for (int frame = 0; frame < frames.Length - 1; frame++)
		{
			coverSprite.sprite = frames[frame];
			yield return new WaitForSeconds(animFrameTime);
		}
		TileColor = blinkColors[curColor];
		GetComponent<SpriteRenderer>().sprite = frames[frames.Length - 1];

		int nextColor = curColor == blinkColors.Length-1 ? 0 : curColor+1;
		coverSprite.sprite = colorChangeFrames[(int)blinkColors[nextColor]-1][0];

		// Unlock comes only after the last frame, which keeps input locked for the whole
		// animation.
		baseBoard.Unlock();
	}
}
