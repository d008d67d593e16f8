/*
 * Handles a standard coloured tile: its selection glow, its destruction effects and its removal
 * from the board with scoring.
 */
using UnityEngine;


public class NormalTile : BaseTile
{
    public GameObject DestructionEffect;
    public GameObject BreakEffect;

    [System.NonSerialized]
    public Color[] colors = { new Color(1f, 1f, 0f, 1f), Color.white, Color.red, Color.magenta, Color.green, Color.blue };

    protected SpriteRenderer glowSprite;

	/// <summary>
	/// The glow child is optional; when it is absent, glowSprite stays null and UpdateSprite skips
	/// it.
	/// </summary>
	protected override void Awake()
    {
        base.Awake();

        // Get the glow effect object.
        Transform childGlow = transform.FindChild("glow");

        // Store the glow effect sprite renderer.
        if (childGlow != null) {
            glowSprite = childGlow.GetComponent<SpriteRenderer>();
        }
    }

    /// <summary>
    /// Shows the glow and a glued butterfly's sprite and animator only while the tile is selected,
    /// and fires the butterfly's "flap" trigger on every call.
    /// </summary>
    public override void UpdateSprite()
    {
        if (this.gameObject == null) {
            return;
        }

        // If selected, enable the glow sprite.
        if (glowSprite != null) {
            glowSprite.enabled = this.isSelected;
        }

        // If this tile has a butterfly glued on it, set the glowing state of the butterfly.
        if (selectedButterfly != null) {
            selectedButterfly.GetComponent<SpriteRenderer>().enabled = this.isSelected;
            selectedButterfly.GetComponent<Animator>().enabled = this.isSelected;
            selectedButterfly.GetComponent<Animator>().SetTrigger("flap");
        }
    }

    /// <summary>
    /// Returns early if the tile is indestructible or already being destroyed, so repeated hits
    /// have no effect. A breakable slot under the tile breaks before the destruction coroutine
    /// starts.
    /// </summary>
    public override void TriggerDestroy()
    {
        if (!this.canBeDestroyed || this.isBeingDestroyed) {
            return;
        }

        this.isBeingDestroyed = true;

        NormalSlot slot = board.SlotAt(this.GridPos);
        if (slot != null && slot is BreakableSlot) {
            BreakableSlot breakableSlot = slot as BreakableSlot;
            breakableSlot.Break();
        }
        StartCoroutine(NormalDestruction());
    }

    protected System.Collections.IEnumerator NormalDestruction()
    {
        // z of -2 places the explosion in front of the tiles.
        Vector3 pos = new Vector3(transform.position.x, transform.position.y, -2);
        var eff = ObjectPoolManager.Instance.Spawn(PoolId.NormalTileExplosion, pos, Quaternion.identity);

        var clrs = eff.GetComponent(typeof(TileBreakColors)) as TileBreakColors;
        clrs.StartEffect(TileColor);

        // Runs in the same frame as the explosion spawn; the yield only ends the coroutine.
        this.FinalDestruction();
        yield return null;
    }

    /// <summary>
    /// Score is added here only when instantScore is set; the board is notified before the
    /// GameObject is destroyed.
    /// </summary>
    public override void FinalDestruction()
    {
        // Spawn the score popup and update the tick.
        baseBoard.SpawnTileScoreText(gameObject.transform.position, tileScore);
        if (instantScore) baseBoard.AddTileScore(tileScore);

        // Call OnBoardObjectDestroyed.
        this.baseBoard.OnBoardObjectDestroyed(this);

        // Destroy the tile gameobject.
        GameObject.Destroy(this.gameObject);
    }

    public override void UpdateTileVisuals()
    {

    }
}
