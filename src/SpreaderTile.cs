/*
 * Implements a spreading tile that copies itself into an orthogonal neighbour cell. A new spreader
 * is spawned at the target cell but placed at this tile's position, then it slides over with
 * iTween. When the slide finishes, it removes the tile it covered and announces itself to the
 * board. CanSpread and Spread use the same neighbour rule, so Spread should only be called after
 * CanSpread returns true.
 */
using UnityEngine;

using System.Collections.Generic;

public class SpreaderTile : NormalTile
{
    protected BaseTile targetTile;

    public GameObject spawnEffect;
    public float slideTime = 0.4f;


    /// <summary>
    /// Empty override: spreaders show no selection glow.
    /// </summary>
    public override void UpdateSprite()
    {

    }

    /// <summary>
    /// Determines if this spreader can spread to any adjascent tile.
    /// </summary>
    /// <returns></returns>
    public bool CanSpread(bool canSpreadOnWishMagic)
    {
        // Get all neighbours.
        GridCoord[] neighbours = new GridCoord[4];
        neighbours[0] = new GridCoord(GridPos.row - 1, GridPos.col);
        neighbours[1] = new GridCoord(GridPos.row + 1, GridPos.col);
        neighbours[2] = new GridCoord(GridPos.row, GridPos.col - 1);
        neighbours[3] = new GridCoord(GridPos.row, GridPos.col + 1);

        foreach(var neighbour in neighbours) {

            var tile = board.TileAt(neighbour);

            // Spreading on spotted tiles.
            if (tile != null && tile.GetType() == typeof(NormalTile)) {
                if(tile.attachedEffect == null || canSpreadOnWishMagic) {                    
                    return true;
                }
            }

            // Spreading on empty slots.
            if (board.SlotAt(neighbour) != null && tile == null) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Spreads this tile into one random neighbour.
    /// </summary>
    public void Spread(bool canSpreadOnWishMagic)
    {
        // Get all neighbours.
        GridCoord[] neighbours = new GridCoord[4];
        neighbours[0] = new GridCoord(GridPos.row - 1, GridPos.col);
        neighbours[1] = new GridCoord(GridPos.row + 1, GridPos.col);
        neighbours[2] = new GridCoord(GridPos.row, GridPos.col - 1);
        neighbours[3] = new GridCoord(GridPos.row, GridPos.col + 1);

        List<GridCoord> spreadableNeighbours = new List<GridCoord>(4);

        foreach(var neighbour in neighbours) {

            var tile = board.TileAt(neighbour);

            // Spreading on spotted tiles.
            if (tile != null && tile.GetType() == typeof(NormalTile)) {
                if(tile.attachedEffect == null || canSpreadOnWishMagic) {                    
                    spreadableNeighbours.Add(neighbour);
                    // Skips the empty-slot test, which a tile-holding neighbour would fail anyway.
                    continue;
                }
            }

            // Spreading on empty slots.
            if (board.SlotAt(neighbour) != null && tile == null) {
                spreadableNeighbours.Add(neighbour);
            }
        }

        // Choose a random neighbour.
        GridCoord targetNeighbour = spreadableNeighbours[Random.Range(0, spreadableNeighbours.Count)];

        var targetNeighbourTile = board.TileAt(targetNeighbour);

        // Spawn a new spreader tile, and prepare it to eat the target tile.
        var newSpreaderTile = this.baseBoard.SpawnTile<SpreaderTile>(targetNeighbour.row, targetNeighbour.col, TileColors.None, true);
        newSpreaderTile.targetTile = targetNeighbourTile;

        // Starts the new tile at this spreader's position, so it visibly slides out from here.
        newSpreaderTile.transform.position = this.transform.position;

        // Start sliding.
        newSpreaderTile.SlideToTile(targetNeighbour);
    }

    /// <summary>
    /// Slides this tile to a tile.
    /// </summary>
    /// <param name="pos"></param>
    public void SlideToTile(GridCoord pos)
    {
        Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.paw_tile_spread_sfx, false);

        // Get the slot's position.
        Vector3 targetPos = this.board.SlotAt(pos).transform.position;

        // Move to slot.
        iTween.MoveTo(gameObject, iTween.Hash("position", targetPos, "time", slideTime, 
                                                "easeType", iTween.EaseType.easeInElastic, "oncomplete", "EatTargetTile"));
    }

    public void EatTargetTile()
    {
        // Writes this tile into the board grid at its own grid position.
        board[this.GridPos] = this;

        // Destroy the target tile.
        if (targetTile != null) {
            // An attached effect is returned to the object pool before the tile is destroyed.
            if(targetTile.attachedEffect != null)
			{
            	(targetTile.attachedEffect as LineDestroyEffect).ReturnToObjectPool();
			}

            GameObject.Destroy(targetTile.gameObject);
        }

        targetTile = null;

        // Spawn and destroy the spawn effect.
        if (spawnEffect != null) {
            var pos = new Vector3(transform.position.x, transform.position.y, -2);
            GameObject effect = Object.Instantiate(spawnEffect, pos, Quaternion.identity) as GameObject;
            // The spawn effect is removed half a second after it appears.
            GameObject.Destroy(effect, 0.5f);
        }

        this.baseBoard.OnBoardObjectSpawned(this);
        
        baseBoard.cinderellaCharacter.PlayAnim("scared");
    }

    /// <summary>
    /// Skips the canBeDestroyed check and the slot breaking that NormalTile performs. It plays its
    /// own sound and effect, then finishes destruction immediately.
    /// </summary>
    public override void TriggerDestroy()
    {
        if (isBeingDestroyed) {
            return;
        }

        isBeingDestroyed = true;

        Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.paw_tile_removed_sfx, false);

        if (DestructionEffect != null) {
            var pos = new Vector3(transform.position.x, transform.position.y, -2);
            GameObject effect = Object.Instantiate(DestructionEffect, pos, Quaternion.identity) as GameObject;
            GameObject.Destroy(effect, 0.5f);
        }

        FinalDestruction();
    }
}
