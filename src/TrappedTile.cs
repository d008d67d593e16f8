/*
 * Implements a tile under several trap layers. Each hit removes one layer with a spinning
 * fade-out, and the last hit swaps in a plain NormalTile of the same colour.
 */
using UnityEngine;
using System.Collections;

public class TrappedTile : NormalTile
{
	public Sprite[] trapSprites;
	public Sprite[] trapRemoveSprites;
	public SpriteRenderer trapMask;
	public SpriteRenderer trapRemoveMask;
	/// <summary>
	/// The trap count.
	/// </summary>
	public int trapCount = 3;
	public float removeAnimTime = 0.6f;

	protected override void Awake ()
	{
		base.Awake ();
	}
	
	/// <summary>
	/// Shows the trap sprite for the current layer count; at zero layers, the sprite is left as it
	/// is.
	/// </summary>
	public override void UpdateSprite ()
	{
        base.UpdateSprite();

		if (trapCount > 0) {
			trapMask.sprite = trapSprites[trapCount-1];
		}
	}

	/// <summary>
	/// trapCount must be at least 1 here. Starting from 3, a hit shows trapRemoveSprites[2], drops
	/// the count to 2 and shows trapSprites[1].
	/// </summary>
	public override void TriggerDestroy ()
	{		
		trapRemoveMask.sprite = trapRemoveSprites[trapCount-1];
        trapRemoveMask.enabled = true;
		trapRemoveMask.renderer.material.color = Color.white;

		iTween.RotateBy(trapRemoveMask.gameObject, iTween.Hash("z", 1f, "time", removeAnimTime, "easetype", iTween.EaseType.linear));
		iTween.FadeTo(trapRemoveMask.gameObject, iTween.Hash("alpha", 0f, "time", removeAnimTime));

		trapCount--;

        Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.tarnished_tile_layer_sfx, false);

		// At zero layers, a NormalTile of the same colour is spawned in this cell. This tile is
		// destroyed only after removeAnimTime, so the removal animation can finish.
		if (trapCount == 0) {
            trapMask.enabled = false;

            // Change tile to normal tile.
            baseBoard.SpawnTile<NormalTile>(this.GridPos.row, this.GridPos.col, this.TileColor, true);

            StartCoroutine(DelayedDestroy());
		} else {
			trapMask.sprite = trapSprites[trapCount-1];
		}
	}

    IEnumerator DelayedDestroy()
    {
        yield return new WaitForSeconds (removeAnimTime);

        this.FinalDestruction ();
    }

    /// <summary>
    /// A trapped tile never gives up a butterfly.
    /// </summary>
    public override GameObject DetachButterfly ()
    {
        return null;
    }
}
