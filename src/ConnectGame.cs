/*
 * Runs a connect-the-tiles board. When no window is open, Update reads touch input each frame and
 * either drives the active powerup, or grows, backtracks and closes a chain of same-colored
 * adjacent tiles while previewing the line effects the chain will produce. Releasing the touch
 * sends a chain of three or more tiles (two with a color bomb) to the DestroyTiles coroutine. It
 * breaks the tiles in chain order, may leave an egg tile at the end, then repeats queued effects,
 * color bombs and board settling until none remain. selectedTiles, selectionSegments, the effect
 * queues and userInputBlocked are shared by all these steps, and input stays blocked until the
 * sequence finishes. After each move the end-game check may start a win free-fall or a loss flow,
 * and a reshuffle runs whenever no chain of three can be found.
 */
using System.Collections;

using UnityEngine;
using System;
using System.Collections.Generic;

public class ConnectGame : BaseBoard
{
    private const int MAX_TOUCHES = 2;

    /// <summary>
    /// Segment textures, indexed by the integer value of a TileColors. Index 0 is also used for
    /// every segment of a closed lasso, so the array needs an entry for each color value a chain
    /// can have.
    /// </summary>
    public Texture[] selectionColors; // array
    /// <summary>
    /// True once the chain has been closed back onto one of its own tiles. While it is set, the
    /// chain cannot grow, and the closing tile appears twice in selectedTiles.
    /// </summary>
    bool circularSelection = false;
    /// <summary>
    /// Index in selectedTiles of the tile the lasso closes on. Only tiles from this index onward
    /// count as the lasso outline.
    /// </summary>
    int circularSelectionBase;

    /// <summary>
    /// Tiles of the current chain in the order they were dragged. The last entry is the chain head
    /// that new tiles must be adjacent to.
    /// </summary>
    List<BaseTile> selectedTiles;

    bool selectionMode;             // True while user has a chain of tiles
    /// <summary>
    /// Color the chain is matching. It is taken from the first tile and replaced by each later tile
    /// whose color is not None.
    /// </summary>
    TileColors selectColor;

    public GameObject fingerTrailPrefab;

    // Board Sequence Settings
    public int tilesForLineDestroyer = 6;
    public int tilesForCrossLineDestroyer = 9;
    public int tilesForFullLineDestroyer = 12;

    /// <summary>
    /// Seconds DestroyTiles waits between breaking consecutive chain tiles.
    /// </summary>
    public float tileBreakDelay = 0.03f;

    /// <summary>
    /// Free-fall spends at most this many remaining moves per round, one arrow every
    /// freeFallTileDelay seconds.
    /// </summary>
    public int freeFallTilesToBreak = 5;
    public float freeFallTileDelay = 0.1f;
    public float freefallArrowTravelTime = 0.5f;

    public GameObject specialTileSpawnEffectPrefab;
    protected bool flippedDestroyEffect; // for flipping the particle effects
    /// <summary>
    /// Filled by noMoreMoves with the chain it found, so after a false result it holds at least
    /// three linkable tiles.
    /// </summary>
    protected List<BaseTile> hintTiles; // for showing hints
    /// <summary>
    /// Line effects already attached to tiles in the current chain. UpdateDraggedLineDestroyers
    /// counts their directions to size the preview.
    /// </summary>
    protected HashSet<LineDestroyEffect> selectedLineDestroyers;

    protected bool draggedLineDestroyersFullSignal = true;
    /// <summary>
    /// Preview effects spawned around the chain head. Every rebuild returns all of them to the
    /// pool, so committed ones must be removed from this list first.
    /// </summary>
    protected List<LineDestroyEffect> draggedLineDestroyers = new List<LineDestroyEffect>(6);

    /// <summary>
    /// Tiles enclosed by the lasso when it closed. They are faded back if the lasso is undone and
    /// broken by DestroyTiles if it is committed.
    /// </summary>
    List<BaseTile> tilesInsideLast;

    /// <summary>
    /// Seconds waited both before and after the enclosed tiles of a committed lasso are broken.
    /// </summary>
    public float lassoDelay = 0.5f;

    public SelectionHint selectionHint;

    [NonSerialized]
    public bool endSequenceRunning; // is the winning or losing sequence running

    [NonSerialized]
    public bool moved;

    /// <summary>
    /// Keeps DelayedCheckEndGameConditions from running twice at the same time while its 0.15
    /// second wait is pending.
    /// </summary>
    bool isInCheck;

    public override void Start()
    {
        // The main controller is initialised before base.Start, and the lists are created before
        // StartLevel, because the level flow and the input handlers use them.
        MainController.Instance.Init();
        base.Start();

        userInputBlocked = false;
        selectedTiles = new List<BaseTile>();
        selectionSegments = new List<SelectionSegment>();
        selectedLineDestroyers = new HashSet<LineDestroyEffect>();
        hintTiles = new List<BaseTile>();
        StartLevel();
    }

    public void OnApplicationPause(bool paused)
    {
        // Going into the background cancels any chain with forceLeave, so no move is made or
        // consumed.
        if (paused)
        {
            LeaveSelectionMode(true);
        }
        else
        {
            // On resume the timer is paused and the in-game menu opens, unless the game is
            // loading, a menu is already active, or another window is open. The menu's close
            // callback re-highlights the touched powerup and resumes the timer.
            if (!menu_active && !isLoading)
            {
                if (touchedPowerup != null)
                {
                    touchedPowerup.ActivateIcon(false);
                }

                PauseTimer();

                if (!Singleton<UIManager>.Instance.HasActiveWindow())
                {
                    menu_active = true;
                    Singleton<UIManager>.Instance.ShowInGameMenu(() =>
                    {
                        if (touchedPowerup != null)
                        {
                            touchedPowerup.ActivateIcon(true);
                        }

                        ResumeTimer();
                    });
                }

                // Runs even if no menu was opened here. It rescales whatever current window turns
                // out to be an InGameMenu.
                StartCoroutine(DelayedScaleIGM());
            }
        }
    }

    IEnumerator DelayedScaleIGM()
    {
        // Waits until the end of the frame before fetching the current window, so a menu shown
        // during this frame can be found.
        yield return new WaitForEndOfFrame();
        InGameMenu menu = Singleton<UIManager>.Instance.GetCurrentWindow() as InGameMenu;
        if (menu != null)
        {
            menu.ForceScale();
        }
    }

    public override void LoadLevel()
    {
        // Clears the powerup and end-sequence state after the base class loads the level data, so
        // a new level never starts with a stale active powerup.
        base.LoadLevel();
        userInputBlocked = false;
        currentPowerup = null;
        endSequenceRunning = false;
        touchedPowerup = null;
    }

    /// <summary>
    /// Compute whether tile a and tile b are adjacent and have the same color
    /// </summary>
    bool ValidAdjacentTile(BaseTile a, BaseTile b, TileColors color)
    {
        // Adjacency includes diagonals: both the row and the column difference must be at most 1.
        // For example, a at (2,3) and b at (3,4) differ by 1 and 1, so they are adjacent.
        if (a == null || b == null || (a == b))
            return false;
        // The color test is skipped when a already has the chain color, when a is a color bomb or
        // a butterfly, or when b is a color bomb and the chain color is None.
        if ((color != a.TileColor) && !(a is ColorBombTile))
            if (!((b is ColorBombTile) && (color == TileColors.None || (color == a.TileColor))))
                if (!(a is ButterflyTile))
                    return false;
        int aRow = a.GridPos.row;
        int aCol = a.GridPos.col;
        int bRow = b.GridPos.row;
        int bCol = b.GridPos.col;
        return (Mathf.Abs(aCol - bCol) <= 1) && (!(Mathf.Abs(aRow - bRow) > 1));
    }

    /// <summary>
    /// This method basically updates the hintTiles list
    /// </summary>
    public bool noMoreMoves()
    {
        // Tries every tile as a chain start, bottom row first. hintTiles is cleared for each
        // start, and the scan stops at the first start whose chain reaches three tiles.
        for (int r = board.Rows - 1; r >= 0; r--)
        {
            for (int c = 0; c < board.Cols; c++)
            {
                hintTiles.Clear();
                if ((board.TileAt(r, c) != null) && board.TileAt(r, c).canBeMatched)
                {
                    getNextLinkTile(board.TileAt(r, c));
                    if (hintTiles.Count >= 3)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// The hintTiles check keeps a tile from being visited twice, so the recursion in
    /// getNextLinkTile always ends.
    /// </summary>
    bool ValidLinkTile(BaseTile currTile, BaseTile neighbour)
    {
        return (
            (neighbour != null)
            && neighbour.canBeMatched
            && neighbour.TileColor == currTile.TileColor
            && !hintTiles.Contains(neighbour));
    }

    /// <summary>
    /// Grows the chain one step at a time, always taking the first valid neighbour. The order is
    /// the four diagonals, then left, the row below, the row above, and right. Only a single path
    /// is followed, with no branching or backtracking, and each tile visited is appended to
    /// hintTiles.
    /// </summary>
    protected void getNextLinkTile(BaseTile currTile)
    {
        hintTiles.Add(currTile);
        BaseTile neighbour = board.TileAt(currTile.GridPos.row - 1, currTile.GridPos.col - 1);
        if (ValidLinkTile(currTile, neighbour))
        {
            getNextLinkTile(neighbour);
            return;
        }
        neighbour = board.TileAt(currTile.GridPos.row + 1, currTile.GridPos.col + 1);
        if (ValidLinkTile(currTile, neighbour))
        {
            getNextLinkTile(neighbour);
            return;
        }
        neighbour = board.TileAt(currTile.GridPos.row - 1, currTile.GridPos.col + 1);
        if (ValidLinkTile(currTile, neighbour))
        {
            getNextLinkTile(neighbour);
            return;
        }
        neighbour = board.TileAt(currTile.GridPos.row + 1, currTile.GridPos.col - 1);
        if (ValidLinkTile(currTile, neighbour))
        {
            getNextLinkTile(neighbour);
            return;
        }
        neighbour = board.TileAt(currTile.GridPos.row, currTile.GridPos.col - 1);
        if (ValidLinkTile(currTile, neighbour))
        {
            getNextLinkTile(neighbour);
            return;
        }
        neighbour = board.TileAt(currTile.GridPos.row - 1, currTile.GridPos.col);
        if (ValidLinkTile(currTile, neighbour))
        {
            getNextLinkTile(neighbour);
            return;
        }
        neighbour = board.TileAt(currTile.GridPos.row + 1, currTile.GridPos.col);
        if (ValidLinkTile(currTile, neighbour))
        {
            getNextLinkTile(neighbour);
            return;
        }
        neighbour = board.TileAt(currTile.GridPos.row, currTile.GridPos.col + 1);
        if (ValidLinkTile(currTile, neighbour))
        {
            getNextLinkTile(neighbour);
            return;
        }
    }

    void EnterSelectionMode(BaseTile initial)
    {
        // Screen rotation stays disabled while a chain is being dragged. Both the commit path and
        // the cancel path of LeaveSelectionMode turn it back on.
        selectionMode = true;
        Singleton<UIInputManager>.Instance.DisableScreenRotation(true);

        // selectColor is set before OnTileSelected, because a color bomb or butterfly as first
        // tile reads it, and OnTileSelected then replaces it with the tile's own color if that
        // color is not None.
        selectColor = initial.TileColor;
        initial.Selected = true;
        selectedTiles.Add(initial);
        OnTileSelected(initial);

        if (tutorialPointer != null && !tutorialPointer.freezed)
        {
            tutorialPointer.Disable();
        }

        if (!tutorialActive)
        {
            // Outside tutorials, every tile of another color is faded, except tiles whose color is
            // None. LeaveSelectionMode undoes the fade.
            board.RunOnAllTiles(t =>
            {
                if (t != null && t.TileColor != selectColor && t.TileColor != TileColors.None)
                {
                    t.Fade();
                }
            });

        }

        UpdateDraggedLineDestroyers();
        UpdateSelectionHighlight();
    }

    /// <summary>
    /// Return true if its a free tutorial move or its a tutorial move with the selected correct tiles.
    /// In the latter case, this should be called before LeaveSelectionMode.
    /// </summary>
    bool ValidTutorialMove()
    {
        // A tutorial step with fixed cells passes only if every cell marked in its layerData is in
        // the chain. Extra selected tiles are allowed, and if the step needs a magic shape the
        // lasso must also be closed.
        if (!tutorialActive) return true;
        if (levelData.CurrentTutorialData().FreeSelection()) return true;

        // Validate selection
        int[,] correctSelection = levelData.CurrentTutorialData().layerData;

        for (int r = 0; r < board.Rows; r++)
        {
            for (int c = 0; c < board.Cols; c++)
            {
                if (correctSelection[r, c] != (int)TileLayerType.NoTile)
                {
                    if (!selectedTiles.Contains(board[r, c])) return false;
                }
            }
        }

        // Validate magic or lasso part
        if (levelData.CurrentTutorialData().needsMagicShape)
        {
            return circularSelection;
        }

        return true;
    }

    bool SelectionContainsColorBomb()
    {
        foreach (var t in selectedTiles)
        {
            if (t is ColorBombTile)
            {
                return true;
            }
        }
        return false;
    }

    ColorBombTile GetSelectedColorBomb()
    {
        foreach (var t in selectedTiles)
        {
            if (t is ColorBombTile)
            {
                return t as ColorBombTile;
            }
        }
        return null;
    }

    void LeaveSelectionMode(bool forceLeave = false)
    {
        if (!selectionMode)
            return;
        selectionMode = false;
        draggedLineDestroyersFullSignal = false;

        // A chain is committed when it has three or more entries, or exactly two including a color
        // bomb, when it passes the tutorial rules, and when the exit was not forced. A closed
        // lasso counts its closing tile twice here.
        if (!forceLeave && (selectedTiles.Count >= 3 || (selectedTiles.Count == 2 && SelectionContainsColorBomb())) && ValidTutorialMove())
        {
            // This must run before selectedLineDestroyers is cleared, because the preview it
            // rebuilds is sized from those effects. enableCenter makes the effect on the chain
            // head visible before it is queued.
            UpdateDraggedLineDestroyers(true);

            spreaderDestroyedThisTurn = false;
            selectedLineDestroyers.Clear();
            draggedLineDestroyersFullSignal = true;

            // Each attached line effect adds one per direction it has, so a cross effect adds 2.
            // The effects are pooled and detached, and only this count carries over to a color
            // bomb.
            int lineCount = 0;
            // Add existing effects to the trigger queue
            foreach (var t in selectedTiles)
            {
                LineDestroyEffect lde = t.attachedEffect as LineDestroyEffect;
                if (lde != null)
                {
                    if (lde.vertical)
                    {
                        lineCount++;
                    }
                    if (lde.horizontal)
                    {
                        lineCount++;
                    }
                    lde.ReturnToObjectPool();
                    t.attachedEffect = null;
                }
            }

            // Update colorbomb effects and add dragged effects to the trigger queue
            ColorBombTile colorBomb = GetSelectedColorBomb();
            if (colorBomb != null && lineCount > 0)
            {
                colorBomb.spawnLineDestroyers = true;
                // A color bomb in a chain that held line effects spawns line destroyers of size 2
                // when two or more directions were counted, otherwise size 1.
                colorBomb.lineDestroySize = lineCount > 1 ? 2 : 1;
            }
            foreach (var effect in draggedLineDestroyers)
            {
                effect.StopPreview();
                AddEffectToTrigger(effect, selectColor);
            }
            // Clearing the list keeps the queued effects out of the pool when the next
            // UpdateDraggedLineDestroyers returns every entry it holds.
            draggedLineDestroyers.Clear();

            StartCoroutine(DestroyTiles());

        }
        else
        {
            // The cancel path: every chain tile is unselected, butterflies are hidden, previews
            // are removed, the lasso state is reset, and segments are destroyed with a delay.
            if (selectedTiles.Count > 0 && tutorialPointer != null && !tutorialPointer.freezed)
            {
                tutorialPointer.Restart();
            }

            foreach (BaseTile t in selectedTiles)
            {
                OnTileUnSelected(t);
                t.Selected = false;
            }
            board.RunOnAllTiles(t => { t.HideButterfly(); });

            UpdateDraggedLineDestroyers();

            circularSelection = false;
            selectedTiles.Clear();
            foreach (var s in selectionSegments)
            {
                s.DelayedDestroy();
            }
            selectionSegments.Clear();

            Singleton<UIInputManager>.Instance.EnableScreenRotation(true);
        }

        // Both paths end by removing slot highlights and, outside tutorials, unfading every tile.
        board.RunOnAllSlots(slot => slot.Highlight(false));
        board.RunOnAllTiles(t =>
            {
                if (!tutorialActive)
                {
                    t.UnFade();
                }
            });
    }
    /// <summary>
    /// Places preview effects around the chain head. The row loop places effects with directions
    /// (false, true) down its column, and the column loop places effects with directions (true,
    /// false) along its row. Off-board cells are skipped, and a radius of -1 places nothing on that
    /// axis. For example, radii (1, 0) at (4,4) give (true, false) effects at columns 3, 4 and 5
    /// and one (false, true) effect at (4,4).
    /// </summary>
    void SpawnDraggedLineDestroyers(int hradius, int vradius, bool enableCenter)
    {
        draggedLineDestroyersFullSignal = false;
        GridCoord last = selectedTiles[selectedTiles.Count - 1].GridPos;
        GridCoord pos = new GridCoord(last.row, last.col);
        for (int dr = -vradius; dr <= vradius; dr++)
        {
            pos.row = last.row + dr;
            if (!board.ValidTilePos(pos))
            {
                continue;
            }
            LineDestroyEffect lde = SpawnLineDestroyEffect(pos);
            lde.SetDirections(false, true);
            lde.Preview();
            // Only the effect on the head cell itself may be shown, and only when enableCenter is
            // set. The other effects stay hidden while previewing.
            lde.SetVisible(enableCenter && dr == 0);
            draggedLineDestroyers.Add(lde);
        }
        pos.row = last.row;
        for (int dc = -hradius; dc <= hradius; dc++)
        {
            pos.col = last.col + dc;
            if (!board.ValidTilePos(pos))
            {
                continue;
            }
            LineDestroyEffect lde = SpawnLineDestroyEffect(pos);
            lde.SetDirections(true, false);
            lde.Preview();

            lde.SetVisible(enableCenter && dc == 0);
            draggedLineDestroyers.Add(lde);
        }
    }

    void UpdateDraggedLineDestroyers(bool enableCenter = true)
    {
        // The fade pass runs on every rebuild. Unselected tiles that do not fit the chain color
        // are faded, or, in tutorials, tiles the step does not allow; rainbow steps also keep the
        // chain color unfaded. Nothing is unfaded here.
        board.RunOnAllSlots(slot => slot.Highlight(false));
        board.RunOnAllTiles(t =>
        {
            if (!t.Selected)
            {
                t.HideButterfly();
                if (tutorialActive)
                {
                    TutorialStepData tsd = levelData.CurrentTutorialData();
                    if (tsd.rainbow)
                    {
                        if (t.TileColor != selectColor && !tsd.CanSelectTile(t.GridPos))
                        {
                            t.Fade();
                        }
                    }
                    else
                    {
                        if (!tsd.CanSelectTile(t.GridPos))
                        {
                            t.Fade();
                        }
                    }
                }
                else if (t.TileColor != selectColor)
                {
                    t.Fade();
                }
            }
        });

        foreach (var x in draggedLineDestroyers)
        {
            x.ReturnToObjectPool();
        }
        draggedLineDestroyers.Clear();
        // A chain holding a color bomb gets no line preview, because the bomb takes the line
        // effects through spawnLineDestroyers instead.
        if (selectedTiles.Count == 0 || SelectionContainsColorBomb())
            return;

        // linesSelected counts vertical effects and hlinesSelected counts horizontal ones, and a
        // cross effect counts once in each.
        int linesSelected = 0, hlinesSelected = 0;
        foreach (var x in selectedLineDestroyers)
        {
            if (x.horizontal)
                hlinesSelected++;
            if (x.vertical)
                linesSelected++;
        }
        // The total number of directions picks the spread. One vertical effect gives radii (0,
        // -1), one horizontal gives (-1, 0), two give a single pair on the head, three give a
        // three-wide row or column plus the head, four and five give radii 1 and 2, and more than
        // five give radius 7 each way.
        if ((hlinesSelected + linesSelected) == 1)
        {
            if (hlinesSelected == 0)
            {
                SpawnDraggedLineDestroyers(0, -1, enableCenter);
            }
            else
            {
                SpawnDraggedLineDestroyers(-1, 0, enableCenter);
            }
        }
        else if ((hlinesSelected + linesSelected) == 2)
        {
            SpawnDraggedLineDestroyers(0, 0, enableCenter);
        }
        else if ((hlinesSelected + linesSelected) == 3)
        {
            if (hlinesSelected < 2)
            {
                SpawnDraggedLineDestroyers(+1, 0, enableCenter);
            }
            else
            {
                SpawnDraggedLineDestroyers(0, +1, enableCenter);
            }
        }
        else if ((hlinesSelected + linesSelected) == 4)
        {

            SpawnDraggedLineDestroyers(1, 1, enableCenter);
        }
        else if ((hlinesSelected + linesSelected) == 5)
        {
            SpawnDraggedLineDestroyers(2, 2, enableCenter);
        }
        else if ((hlinesSelected + linesSelected) > 5)
        {
            SpawnDraggedLineDestroyers(7, 7, enableCenter);
        }
    }

    bool TileCanBeSelected(BaseTile t)
    {
        // In tutorials, a frozen pointer blocks every selection, and the step's allowed cells
        // replace the usual destroyed and active-state checks.
        if (tutorialActive)
        {
            if (tutorialPointer != null && tutorialPointer.freezed)
            {
                return false;
            }

            return t != null && t.canBeMatched && levelData.CurrentTutorialData().CanSelectTile(t.GridPos);
        }
        else
        {
            return
                t != null &&
                t.canBeMatched &&
                !t.isBeingDestroyed &&
                t.State == BaseTile.STATE_ACTIVE;
        }
    }

    public void OnTileSelected(BaseTile t)
    {
        // A butterfly or color bomb is handed the chain color as it stood before this tile. If
        // this tile has a real color, that color becomes the chain color, and every color bomb
        // already in the chain is retargeted to it.
        if (t is ButterflyTile)
        {
            (t as ButterflyTile).OnSelection(selectColor);
        }
        if (t is ColorBombTile)
        {
            (t as ColorBombTile).targetColor = selectColor;
        }
        if (t.TileColor != TileColors.None)
        {
            selectColor = t.TileColor;
            foreach (var chainTile in selectedTiles)
            {
                if (chainTile is ColorBombTile)
                    (chainTile as ColorBombTile).targetColor = t.TileColor;
            }
        }
        // Joining a tile that carries a line effect registers the effect for the preview and hides
        // the attached visual, because the preview will show it.
        LineDestroyEffect lde = t.attachedEffect as LineDestroyEffect;
        if (lde != null)
        {
            Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.line_destroyer_connection_sfx, false);
            selectedLineDestroyers.Add(lde);
            draggedLineDestroyersFullSignal = true;
            lde.SetVisible(false);
        }

        // Callers add the tile to selectedTiles first, so the index is the new tile's position in
        // the chain and the sound rises with chain length.
        PlayTileSelectionSfx(selectedTiles.Count - 1);
        UpdateDraggedLineDestroyers();
        UpdateSelectionHighlight();
    }

    public void OnTileUnSelected(BaseTile t)
    {
        if (t is ButterflyTile)
        {
            (t as ButterflyTile).OnDeselection();
        }
        LineDestroyEffect lde = t.attachedEffect as LineDestroyEffect;
        if (lde != null)
        {
            selectedLineDestroyers.Remove(lde);
            draggedLineDestroyersFullSignal = true;
            lde.SetVisible(true);
        }

        // Called after the tile has been removed from selectedTiles, or while the whole chain is
        // being cancelled, so the sound index is the current chain length minus one.
        PlayTileSelectionSfx(selectedTiles.Count - 1);
        UpdateDraggedLineDestroyers();
        UpdateSelectionHighlight();
    }

    bool TileSelectedInCircular(int r, int c)
    {
        BaseTile t = board[r, c];
        // A tile counts as part of the lasso outline only if it is selected and first appears at
        // or after the closing index. A tail dragged before the loop point is ignored.
        return (t != null) && t.Selected && (selectedTiles.IndexOf(t) >= circularSelectionBase);
    }

    /// <summary>
    /// Finds enclosed cells with four scans. A row scan marks cells lying between two outline tiles
    /// of that row, with bit 1 going left to right and bit 4 going right to left; column scans do
    /// the same with bits 2 and 8. A cell is inside only if a row scan and a column scan both
    /// marked it.
    /// </summary>
    List<BaseTile> GetTilesInsideSelection()
    {

        // if, in a row or col, we find a region that lies between two selected
        // tiles in the same row or col, mark those as "inside"
        int[,] inside = new int[board.Rows, board.Cols];
        for (int r = 0; r < board.Rows; r++)
        {
            for (int c = 0; c < board.Cols; c++)
            {
                inside[r, c] = 0;
            }
        }

        int side;
        // left to right
        for (int r = 0; r < board.Rows; r++)
        {
            // Each pass skips empty cells, then the run of outline tiles, then looks ahead for the
            // next outline tile and marks the gap. For example, with outline tiles at columns 1
            // and 4, side stops at 2, side2 finds 4, and columns 2 and 3 get bit 1.
            side = 0;
            while (side < board.Cols)
            {
                while (side < board.Cols && !TileSelectedInCircular(r, side)) side++;
                while (side < board.Cols && TileSelectedInCircular(r, side)) side++;
                int side2 = side + 1;
                while (side2 < board.Cols)
                {
                    if (TileSelectedInCircular(r, side2))
                    {
                        for (int cell = side; cell < side2; cell++)
                        {
                            inside[r, cell] |= 1;
                        }
                        side = side2 + 1;
                        break;
                    }
                    side2++;
                }
                while (side < board.Cols && TileSelectedInCircular(r, side)) side++;
            }
        }

        // right to left
        for (int r = 0; r < board.Rows; r++)
        {
            side = board.Cols - 1;
            while (side >= 0)
            {
                while (side >= 0 && !TileSelectedInCircular(r, side)) side--;
                while (side >= 0 && TileSelectedInCircular(r, side)) side--;
                int side2 = side - 1;
                while (side2 >= 0)
                {
                    if (TileSelectedInCircular(r, side2))
                    {
                        for (int cell = side; cell > side2; cell--)
                        {
                            inside[r, cell] |= 4;
                        }
                        side = side2 - 1;
                        break;
                    }
                    side2--;
                }
                while (side >= 0 && TileSelectedInCircular(r, side)) side--;
            }
        }

        // bottom up
        for (int c = 0; c < board.Cols; c++)
        {
            side = 0;
            while (side < board.Rows)
            {
                while (side < board.Rows && !TileSelectedInCircular(side, c)) side++;
                while (side < board.Rows && TileSelectedInCircular(side, c)) side++;
                int side2 = side + 1;
                while (side2 < board.Rows)
                {
                    if (TileSelectedInCircular(side2, c))
                    {
                        for (int cell = side; cell < side2; cell++)
                        {
                            inside[cell, c] |= 2;
                        }
                        side = side2 + 1;
                        break;
                    }
                    side2++;
                }
                while (side < board.Rows && TileSelectedInCircular(side, c)) side++;
            }
        }

        // top down
        for (int c = 0; c < board.Cols; c++)
        {
            side = board.Rows - 1;
            while (side >= 0)
            {
                while (side >= 0 && !TileSelectedInCircular(side, c)) side--;
                while (side >= 0 && TileSelectedInCircular(side, c)) side--;
                int side2 = side - 1;
                while (side2 >= 0)
                {
                    if (TileSelectedInCircular(side2, c))
                    {
                        for (int cell = side; cell > side2; cell--)
                        {
                            inside[cell, c] |= 8;
                        }
                        side = side2 - 1;
                        break;
                    }
                    side2--;
                }
                while (side >= 0 && TileSelectedInCircular(side, c)) side--;
            }
        }

        List<BaseTile> tilesInside = new List<BaseTile>();

        for (int r = 0; r < board.Rows; r++)
        {
            for (int c = 0; c < board.Cols; c++)
            {
                // Mask 10 is bits 2 and 8, the column scans, and mask 5 is bits 1 and 4, the row
                // scans. A gap seen in only one axis, such as the inside of a U shape, is not
                // enough.
                if ((inside[r, c] & 10) != 0
                        && (inside[r, c] & 5) != 0)
                {
                    tilesInside.Add(board.TileAt(r, c));
                }
            }
        }
        return tilesInside;
    }

    /// <summary>
    /// Counts selected tiles directly above, below, left and right of t, moving pos one step at a
    /// time.
    /// </summary>
    int SelectedNeighboursCount(BaseTile t)
    {
        int count = 0;
        GridCoord pos = t.GridPos;
        pos.row--;
        BaseTile neighbour = board.TileAt(pos);
        if (neighbour != null && neighbour.Selected)
        {
            count++;
        }
        pos.row += 2;
        neighbour = board.TileAt(pos);
        if (neighbour != null && neighbour.Selected)
        {
            count++;
        }
        pos.row--;
        pos.col--;
        neighbour = board.TileAt(pos);
        if (neighbour != null && neighbour.Selected)
        {
            count++;
        }
        pos.col += 2;
        neighbour = board.TileAt(pos);
        if (neighbour != null && neighbour.Selected)
        {
            count++;
        }
        return count;
    }

    bool SpecialPatternCheck()
    {
        return false;
    }

    public void UpdateUserInputConnect()
    {
        // While input is blocked or the board is still moving, nothing is read. The character's
        // idle timer is reset each of those frames.
        if (userInputBlocked || !IsBoardStable())
        {
            // Force cinderella's idle timer while user input is blocked
            cinderellaCharacter.ResetIdleTimer();
            return;
        }

        // if no selection started, process down event - enter selection mode
        if (!selectionMode)
        {
            UIInputEvent ev = Singleton<UIInputManager>.Instance.GetDownEvent();
            if (ev != null)
            {
                BaseTile t = this.GetTouchedObject<BaseTile>(ev);
                if (TileCanBeSelected(t))
                {
                    // A touched tile can be selectable and still not allowed to start a chain.
                    if (t.canBeFirstSelection)
                    {
                        EnterSelectionMode(t);
                    }
                }
            }
        }

        // if there is a selection, process drag event
        if (Singleton<UIInputManager>.Instance.GetUpEvent() != null)
        {
            LeaveSelectionMode();
        }
        else if (selectionMode)
        {
            cinderellaCharacter.ResetIdleTimer();

            UIInputEvent ev = Singleton<UIInputManager>.Instance.GetDragEvent();
            if (ev != null)
            {
                BaseTile t = this.GetTouchedObject<BaseTile>(ev);
                // The drag logic works on the tile under the finger compared with the current
                // chain head. Hovering over the head itself does nothing.
                BaseTile last = selectedTiles[selectedTiles.Count - 1];

                if ((t != null) && (last != null) && (t != last))
                {

                    if (selectedTiles.IndexOf(t) != -1 && !circularSelection)
                    {
                        // order here is important! since the check for magic shapes only 
                        // validates for two consecutive shapes.
                        circularSelectionBase = selectedTiles.IndexOf(t);
                    }

                    // The lasso closes when the chain has at least four entries, the touched tile
                    // is already in it and adjacent to the head, at least three tiles lie between
                    // them, the loop encloses a tile and the level allows lasso. For example, with
                    // chain indices 0 to 3, dragging back to 0 passes because 0 ≤ 4 − 4.
                    if (!circularSelection &&
                        selectedTiles.Count >= 4 &&
                        t.Selected &&
                        ValidAdjacentTile(t, last, selectColor) &&
                        (selectedTiles.IndexOf(t) <= selectedTiles.Count - 4) &&
                        (GetTilesInsideSelection().Count > 0)
                        && levelData.enableLasso
                        )
                    {

                        circularSelection = true;
                        // Closing on a four-tile chain plays the magic-shape sound, and any longer
                        // loop plays the lasso sound.
                        if (selectedTiles.Count == 4)
                        {
                            Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.magic_shape_close_sfx, false);
                        }
                        else
                        {
                            Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.lasso_shape_close_sfx, false);
                        }

                        // The closing tile is appended a second time without changing Selected.
                        // That duplicate is why chain lengths elsewhere subtract one when
                        // circularSelection is set.
                        selectedTiles.Add(t);
                        OnTileSelected(t);

                        tilesInsideLast = GetTilesInsideSelection();
                        foreach (var insideTile in tilesInsideLast)
                        {
                            insideTile.UnFade();
                            insideTile.ShowButterfly();
                            NormalSlot slot = board.SlotAt(insideTile.GridPos);
                            if (slot != null)
                            {
                                slot.Highlight(true);
                            }
                        }
                        AddSelectionSegment(t, last);
                        // IndexOf returns the tile's first position, which is the closing index,
                        // so the segments from there to the end turn double and take color 0.
                        SetSelectionSpecial(selectedTiles.IndexOf(t));
                    }
                    else if (!t.Selected)
                    {
                        // A new tile extends the chain only if it is adjacent to the head,
                        // selectable, and the lasso is not closed.
                        if (ValidAdjacentTile(t, last, selectColor) && TileCanBeSelected(t) && !circularSelection)
                        {
                            t.Selected = true;
                            selectedTiles.Add(t);
                            OnTileSelected(t);
                            AddSelectionSegment(t, last);
                        }
                    }

                    else if ((selectedTiles.Count > 1) && (last != t))
                    {
                        BaseTile secondLast = selectedTiles[selectedTiles.Count - 2];
                        // Dragging back onto the second-last tile undoes one step. If the lasso is
                        // closed, the entry removed is the duplicate closing tile, so that tile
                        // stays selected and only the enclosed tiles and segment styling are
                        // reset.
                        if (t == secondLast)
                        {
                            selectedTiles.RemoveAt(selectedTiles.Count - 1);
                            if (circularSelection)
                            {
                                foreach (var insideTile in tilesInsideLast)
                                {
                                    if (insideTile.TileColor != selectColor)
                                    {
                                        insideTile.Fade();
                                    }
                                    insideTile.HideButterfly();
                                    NormalSlot slot = board.SlotAt(insideTile.GridPos);
                                    if (slot != null)
                                    {
                                        slot.Highlight(false);
                                    }
                                }
                                tilesInsideLast.Clear();
                                circularSelection = false;
                                SetSelectionNormal();
                            }
                            else
                            {
                                last.Selected = false;
                                OnTileUnSelected(last);
                            }
                            // Every undo removes one segment, because each link, including the
                            // lasso's closing link, owns exactly one segment at the end of the
                            // list.
                            var s = selectionSegments[selectionSegments.Count - 1];
                            selectionSegments.RemoveAt(selectionSegments.Count - 1);
                            s.DelayedDestroy();
                        }

                    }
                }
            }
        }
        else if (!userInputBlocked && !Singleton<UIManager>.Instance.HasActiveWindow())
        {
            // With no chain and no window, the end-game check is requested every frame; its own
            // flags keep it from running twice at once.
            CheckEndGameConditions();
        }

    }

    private void PlayTileSelectionSfx(int tileNo)
    {
        // Indices 0 to 8 each have their own connection sound, and anything longer reuses sound 9.
        // For example, the twelfth tile has index 11 and plays sound 9. A negative index plays
        // nothing.
        if (tileNo >= 0 && tileNo <= 8)
        {
            Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.tile_connected_sfx[tileNo], true);
        }
        else if (tileNo >= 9)
        {
            Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.tile_connected_sfx[9], true);
        }
    }

    private void AddSelectionSegment(BaseTile t, BaseTile last)
    {
        // Both ends are pushed 0.1 along the forward axis, and the segment is rotated so its up
        // axis points from the previous tile to the new one.
        Vector3 lastPos = last.transform.position + Vector3.forward * 0.1f;
        Vector3 curPos = t.transform.position + Vector3.forward * 0.1f;
        GameObject newSegObj = ObjectPoolManager.Instance.Spawn(PoolId.SelectionSegment, lastPos, Quaternion.FromToRotation(Vector3.up, curPos - lastPos));
        SelectionSegment seg = newSegObj.GetComponent<SelectionSegment>();
        seg.SetPoints(lastPos, curPos);
        selectionSegments.Add(seg);
        seg.SetColor(selectionColors[(int)selectColor]);
    }

    private void SetSelectionSpecial(int first)
    {
        for (int i = first; i < selectionSegments.Count; i++)
        {
            selectionSegments[i].SetModeDouble();
            selectionSegments[i].SetColor(selectionColors[0]);
        }
    }

    private void SetSelectionNormal()
    {
        foreach (SelectionSegment seg in selectionSegments)
        {
            seg.SetColor(selectionColors[(int)selectColor]);
            seg.SetModeNormal();
        }
    }

    public void RestartLevel()
    {
        //Destroy tutorial things
        if (tutorialText != null)
        {
            Destroy(tutorialText);
        }
        if (tutorialPointer != null)
        {
            Destroy(tutorialPointer.gameObject);
        }

        // The chosen powerup is read before the reload and set again afterwards only if one was
        // chosen, so restarting keeps it.
        Powerup.Types savedPowerup = PowerupManager.Instance.GetSelectedPowerup();
        LevelManager.ReloadCurrentLevel();
        levelData = LevelManager.GetCurrentLevel();
        if (savedPowerup != Powerup.Types.None)
        {
            PowerupManager.Instance.SetSelectedPowerup(savedPowerup);
        }
        boardVisuals.InitWithLevelData(levelData);
        cinderellaCharacter.PlayAnim("disappointed_exit");
        MainController.Instance.StartSceneTransition("mixedScene");
    }

    public void StartLevel()
    {
        tutorialMask.InActivate();

        LoadLevel();

        MainController.Instance.RemoveLoadingOverlay(() =>
        {
            isLoading = false;

            // Title and goal are joined with a line break, and a doubled break is collapsed. For
            // example, a goal that starts with a line break does not leave an empty line.
            string message = levelData.levelTitle + "\n" + levelData.levelGoal;
            message = message.Replace("\n\n", "\n");

            Singleton<UIManager>.Instance.ShowTimedMessage(message, () =>
            {
                boardVisuals.StartTransitionIn(() =>
                {
                    StartCoroutine(RunInitialSpawn());
                });
            }, "Powers", -20);


            Analytics.LogGameActionFTUE(Analytics.FTUEvent.level_1_gameboard_displayed, LevelManager.CurrentLevelIndex());
        });

        // These run at once, before the loading callback, so the score and move flag are reset
        // before the first spawn starts.
        spreaderDestroyedThisTurn = false;
        levelData.totalScore = 0;
        moved = false;
    }

    public IEnumerator RunInitialSpawn()
    {
        // Input stays blocked until the board has settled, has been reshuffled if needed, and the
        // tutorial is set up.
        userInputBlocked = true;
        yield return StartCoroutine(WaitForStableBoard());

        if (noMoreMoves())
        {
            Singleton<UIManager>.Instance.ShowTimedMessage(Locale.GetString("RESHUFFLE_MESSAGE"), 0.5f);
            yield return new WaitForSeconds(0.9f);
            yield return StartCoroutine(ShuffleTiles());
        }

        ActivateTutorial();
        SetTutorialVisuals(true);
        cinderellaCharacter.ResetIdleTimer();
        cinderellaCharacter.PlayAnim("wave");
        userInputBlocked = false;
    }

    public IEnumerator DestroyTiles(bool consume = true)
    {
        userInputBlocked = true;

        // Distinct link slots under the chain are collected in chain order, and only an even
        // number of them breaks. For example, three slots break the first two and leave the third.
        List<LinkSlot> linkedSlots = new List<LinkSlot>();
        for (int i = 0; i < selectedTiles.Count; ++i)
        {
            LinkSlot linkSlot = board.SlotAt(selectedTiles[i].GridPos) as LinkSlot;
            if (linkSlot != null && !linkedSlots.Contains(linkSlot)){
                linkedSlots.Add(linkSlot);
            }
        }
        int linkedSlotsCount = linkedSlots.Count - linkedSlots.Count % 2;
        for (int i = 0; i < linkedSlotsCount; ++i)
        {
            linkedSlots[i].Break();
        }

        SetTutorialVisuals(false);
        ResumeTimer();

        // A closed lasso holds its closing tile twice, so one is subtracted to get the real number
        // of tiles.
        int numSelectedTiles = selectedTiles.Count;
        if (circularSelection)
        {
            numSelectedTiles--;
        }

        int bonus = 0;
        if (numSelectedTiles >= tilesForCrossLineDestroyer)
        {
            cinderellaCharacter.PlayAnim("applause");
        }

        // The chain is reversed into selectedTiles, so popping from the end hands back tiles in
        // the order they were dragged and selcnt is each tile's chain position.
        BaseTile[] tilesArray = selectedTiles.ToArray();
        selectedTiles.Clear();
        for (int i = tilesArray.Length - 1; i >= 0; i--)
        {
            selectedTiles.Add(tilesArray[i]);
        }
        GridCoord lastDir = new GridCoord(0, 0);
        // The direction of the final link is the last tile minus the second-last. For example,
        // (5,3) after (4,3) gives (1,0), and its zero column picks the line direction of the egg.
        if (tilesArray.Length > 1)
        {
            GridCoord t1 = tilesArray[tilesArray.Length - 1].GridPos;
            GridCoord t2 = tilesArray[tilesArray.Length - 2].GridPos;
            lastDir = new GridCoord(t1.row - t2.row, t1.col - t2.col);
        }

        BaseTile tempInvulnerableTile = null;
        int cbtCount = 0;
        int effCount = effectsToTrigger.Count;
        if (effCount == 1)
        {
            foreach (var eff in effectsToTrigger)
            {
                if ((eff as LineDestroyEffect).vertical && (eff as LineDestroyEffect).horizontal)
                {
                    effCount++;
                    break;
                }
            }
        }
        ColorBombTile selectedColorBomb = null;
        foreach (var s in selectedTiles)
        {
            if (s is ColorBombTile)
            {
                cbtCount++;
                selectedColorBomb = s as ColorBombTile;
            }
        }

        // With two or more color bombs, DestroyAllTiles clears selectedTiles, so the chain loop
        // below runs no iterations.
        if (cbtCount > 1)
        {
            yield return StartCoroutine(DestroyAllTiles());
        }

        EggTile newEggTile = null;

        int selcnt = 0;
        while (selectedTiles.Count > 0)
        {
            bonus += 10;
            BaseTile t = selectedTiles[selectedTiles.Count - 1];
            selectedTiles.RemoveAt(selectedTiles.Count - 1);
            if (t == null)
                continue;
            // Tile scores follow chain position and stay at the last value of scoreValues beyond
            // its end. For example, with five values the seventh tile gets scoreValues[4].
            if (selcnt < scoreValues.Length)
            {
                t.tileScore = scoreValues[selcnt];
            }
            else
            {
                t.tileScore = scoreValues[scoreValues.Length - 1];
            }

            if (selcnt == circularSelectionBase && circularSelection && numSelectedTiles >= tilesForLineDestroyer)
            {
                // don't create magic lines
                BreakTile(t, true, true, true);
            }
            // last tile
            else if (selectedTiles.Count == 0 && numSelectedTiles >= tilesForLineDestroyer)
            {
                // For the final tile of a long chain, the outcome depends on length and
                // wishMagicMax. At the full threshold with level 3 the tile gets the combined
                // score and, if it is exactly a NormalTile or BlinkingTile, an egg. Otherwise, a
                // NormalTile or subclass with level 1 or more gets a colored egg that is either a
                // cross or a line along the last link.
                if (numSelectedTiles >= tilesForFullLineDestroyer && levelData.wishMagicMax >= 3)
                {
                    if (t.GetType() == typeof(NormalTile) || t.GetType() == typeof(BlinkingTile))
                    {
                        newEggTile = SpawnTile<EggTile>(t.GridPos.row, t.GridPos.col, TileColors.None, true);
                    }
                    int score = lineDestroyScore + crossDestroyScore + butterflyDestroyScore;
                    t.tileScore = score;
                    BreakTile(t, true, true);
                }

                else if (t is NormalTile && levelData.wishMagicMax >= 1)
                {
                    if (t.GetType() == typeof(NormalTile) || t.GetType() == typeof(BlinkingTile))
                    {
                        t.Selected = false;
                        int score = lineDestroyScore;
                        if (numSelectedTiles >= tilesForCrossLineDestroyer && levelData.wishMagicMax >= 2)
                        {
                            score += crossDestroyScore;
                        }
                        t.tileScore = score;

                        BreakTile(t, true, true);

                        // The egg takes the broken tile's cell and color, but it is written into
                        // the board only after the first TriggerEffects, just before it hatches.
                        newEggTile = SpawnTile<EggTile>(t.GridPos.row, t.GridPos.col, TileColors.None, true);
                        newEggTile.spawnColor = t.TileColor;

                        if (numSelectedTiles >= tilesForCrossLineDestroyer && levelData.wishMagicMax >= 2)
                        {
                            newEggTile.SetDirections(true, true);
                            score += crossDestroyScore;
                        }
                        else
                        {
                            if (lastDir.col == 0)
                            {
                                newEggTile.SetDirections(true, false);
                            }
                            else
                            {
                                newEggTile.SetDirections(false, true);
                            }
                        }
                        Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.line_destroyer_spawn_sfx, false);
                    }
                    else
                    {
                        BreakTile(t, true, true);
                    }
                }
                else
                {
                    int score = lineDestroyScore;
                    if (numSelectedTiles >= tilesForCrossLineDestroyer && levelData.wishMagicMax >= 2)
                    {
                        score += crossDestroyScore;
                    }
                    t.tileScore = score;
                    BreakTile(t, true, true);
                }
            }
            else if (selectedTiles.Count != 0 || !circularSelection)
            {
                BreakTile(t, true, true);
            }

            // There is one segment per link: count - 1 for an open chain, plus the closing segment
            // for a lasso, so the lasso also destroys segment index numSelectedTiles - 1.
            if (selcnt < numSelectedTiles - 1 || (circularSelection && selcnt < numSelectedTiles))
            {
                selectionSegments[selcnt].DelayedDestroy();
            }

            selcnt++;
            // The wait between tiles makes the breaks run in sequence, so the whole chain takes
            // about its length times tileBreakDelay.
            yield return new WaitForSeconds(tileBreakDelay);
        }

        selectionSegments.Clear();
        UpdateSelectionHighlight();

        if (circularSelection)
        {
            yield return new WaitForSeconds(lassoDelay);
            // Enclosed tiles break only after the whole outline, with pauses before and after.
            if (tilesInsideLast.Count > 0)
            {
                foreach (BaseTile tileInside in tilesInsideLast)
                {
                    BreakTile(tileInside, true);
                }
            }
            yield return new WaitForSeconds(lassoDelay);
        }
        circularSelection = false;

        yield return StartCoroutine(TriggerEffects());

        if (newEggTile != null)
        {
            board[newEggTile.GridPos] = newEggTile;
            newEggTile.Hatch();
            yield return StartCoroutine(WaitForUnlock());
        }

        yield return StartCoroutine(WaitForStableBoard());
        yield return StartCoroutine(WaitForUnlock());

        // The cascade repeats as long as triggered effects queue new effects or color bombs are
        // waiting, letting the board settle and the locks release between each step.
        do
        {
            yield return StartCoroutine(TriggerEffects());
            if (tempInvulnerableTile != null)
            {
                tempInvulnerableTile.canBeDestroyed = true;
                tempInvulnerableTile = null;
            }
            yield return StartCoroutine(WaitForStableBoard());
            yield return StartCoroutine(WaitForUnlock());
            yield return StartCoroutine(TriggerColorBombs());
            yield return StartCoroutine(WaitForStableBoard());

        } while (effectsToTrigger.Count > 0 || lateColorBombs.Count > 0);

        // Blinking tiles change color once per finished destroy sequence, before the move is
        // counted.
        ChangeBlinkTileColors();
        yield return StartCoroutine(WaitForUnlock());

        OnDestroySequenceFinished(consume);

        Singleton<UIInputManager>.Instance.EnableScreenRotation(true);
        // After the move, a board without any three-tile chain is shuffled until one exists.
        if (noMoreMoves())
        {
            Singleton<UIManager>.Instance.ShowTimedMessage(Locale.GetString("RESHUFFLE_MESSAGE"), 0.5f);
            yield return new WaitForSeconds(0.9f);
            yield return StartCoroutine(ShuffleTiles());
        }
    }

    /// <summary>
    /// Puts a line effect on each chain tile except the last one, unless the tile already has an
    /// effect. Its direction comes from the tile minus the next tile: a zero column or the
    /// diagonals (1,1) and (-1,-1) give (false, true), and any other step gives (true, false). For
    /// example, (3,2) then (4,3) gives (-1,-1).
    /// </summary>
    IEnumerator SpawnLineDestroyersOnSelection(BaseTile[] tilesArray, bool cross)
    {
        for (int i = 0; i < tilesArray.Length - 1; i++)
        {
            BaseTile t = tilesArray[i];
            if (t.attachedEffect == null)
            {
                GridCoord t1 = tilesArray[i].GridPos;
                GridCoord t2 = tilesArray[i + 1].GridPos;
                GridCoord lastDir = new GridCoord(t1.row - t2.row, t1.col - t2.col);

                LineDestroyEffect lde = SpawnLineDestroyEffect(t.GridPos);
                if (cross)
                {
                    lde.SetDirections(true, true);
                }
                else
                {
                    if (lastDir.col == 0 || (lastDir.row == 1 && lastDir.col == 1) || (lastDir.row == -1 && lastDir.col == -1))
                    {
                        lde.SetDirections(false, true);
                    }
                    else
                    {
                        lde.SetDirections(true, false);
                    }
                }
                lde.Signal();
                AddEffectToTrigger(lde, selectColor);
            }
            yield return new WaitForSeconds(0.05f);
        }
    }

    IEnumerator DestroyAllTiles()
    {

        foreach (BaseTile t in selectedTiles)
        {
            if (t is ColorBombTile)
            {
                Destroy(t.gameObject);
            }
        }
        selectedTiles.Clear();
        foreach (var s in selectionSegments)
        {
            s.DelayedDestroy();
        }
        selectionSegments.Clear();

        // All tiles are copied into a list first, so breaking them cannot change the collection
        // being looped over. Each tile that can be destroyed breaks 0.02 seconds after the
        // previous one.
        List<BaseTile> tiles = new List<BaseTile>();
        board.RunOnAllTiles(t => tiles.Add(t));

        foreach (BaseTile t in tiles)
        {
            if (t.canBeDestroyed)
            {
                BreakTile(t, true);
            }
            yield return new WaitForSeconds(0.02f);
        }
    }

    void CheckEndGameConditions()
    {
        if (endSequenceRunning || isInCheck)
            return;
        StartCoroutine(DelayedCheckEndGameConditions());
    }

    public IEnumerator DelayedCheckEndGameConditions()
    {
        isInCheck = true;

        yield return new WaitForSeconds(0.15f);


        // check if we timed out
        if (levelData.loseConditionTime.Active)
        {
            // On a timed level the result is decided only when time runs out: a met win condition
            // wins, otherwise the level is lost. Untimed levels win as soon as the condition is
            // met and lose when moves or time are used up.
            if (levelData.loseConditionTime.IsComplete())
            {

                if (levelData.CheckWinCondition())
                {
                    LevelWon("END_SHORT_WIN");
                }
                else
                {
                    LevelLost();
                }
            }
        }
        else
        {
            // check if we have won the level
            if (levelData.CheckWinCondition())
            {
                LevelWon("WIN_SHORT_FREE_FALL");
            }
            else if (levelData.loseConditionMoves.IsComplete() || levelData.loseConditionTime.IsComplete())
            {
                LevelLost();
            }
        }

        isInCheck = false;
    }

    void LevelLost()
    {
        Singleton<AudioManager>.Instance.PlayMusicOnce("lose_music");

        int currentLevel = LevelManager.CurrentLevelIndex();

        // Level index 7 offers the powerup through the tutorial window type, and all other levels
        // use UsePowerup. Both end in LevelFailed and then the saga screen.
        if (currentLevel == 7)
        {
            Singleton<UIManager>.Instance.ShowTimedMessage(Locale.GetString("END_SHORT_LOSE"), () =>
            {
                boardVisuals.StartTransitionOut(() =>
                {
                    if (PowerupManager.Instance.GetLoseConditionPowerup() != null)
                    {
                        Singleton<UIManager>.Instance.ShowWindow<UsePowerUpTutorial>(() =>
                        {
                            Singleton<UIManager>.Instance.ShowWindow<LevelFailed>(() =>
                            {
                                ReturnToSagaScreen();
                            });
                            Analytics.LogGameActionFail();
                        });
                    }
                    else
                    {
                        Singleton<UIManager>.Instance.ShowWindow<LevelFailed>(() =>
                        {
                            ReturnToSagaScreen();
                        });
                        Analytics.LogGameActionFail();
                    }
                });
            });
        }
        else
        {
            Singleton<UIManager>.Instance.ShowTimedMessage(Locale.GetString("END_SHORT_LOSE"), () =>
            {
                boardVisuals.StartTransitionOut(() =>
                {
                    if (PowerupManager.Instance.GetLoseConditionPowerup() != null)
                    {
                        Singleton<UIManager>.Instance.ShowWindow<UsePowerup>(() =>
                        {
                            Singleton<UIManager>.Instance.ShowWindow<LevelFailed>(() =>
                            {
                                ReturnToSagaScreen();
                            });
                            Analytics.LogGameActionFail();
                        });
                    }
                    else
                    {
                        Singleton<UIManager>.Instance.ShowWindow<LevelFailed>(() =>
                        {
                            ReturnToSagaScreen();
                        });
                        Analytics.LogGameActionFail();
                    }
                });
            });
        }

        // The flag is set right away, before any of the chained callbacks run, so Update stops
        // board input during the loss flow.
        endSequenceRunning = true;
        cinderellaCharacter.PlayAnim("disappointed");
    }

    void LevelWon(string msg)
    {
        UserData.Instance.AddLives(1, true);
        Singleton<AudioManager>.Instance.PlayMusicOnce("win_music");
        // A chain still being dragged is closed first. This is not a forced exit, so a valid chain
        // still commits.
        if (selectionMode)
        {
            LeaveSelectionMode();
        }

        boardVisuals.OnFreeFall();
        boardVisuals.boardEvolution.EvolveAll();
        // The free-fall message is shown only when moves remain; otherwise free-fall starts at
        // once and only does the closing work.
        if (levelData.loseConditionMoves.GetAmountRemaining() > 0)
        {
            Singleton<UIManager>.Instance.ShowFreeFallMessage(Locale.GetString(msg), () =>
            {
                StartCoroutine(FreeFall());
            });
        }
        else
        {
            StartCoroutine(FreeFall());
        }
        endSequenceRunning = true;
        cinderellaCharacter.PlayAnim("joyful");
        Analytics.LogGameActionSuccess();

        if (LevelManager.CurrentLevelIndex() == UserData.Instance.lastLevelUnlocked)
        {
            Analytics.LogEventTiming();
        }
    }

    public IEnumerator ShuffleTiles()
    {

        // Reshuffles until noMoreMoves finds a chain, so an unlucky arrangement is shuffled again.
        while (noMoreMoves())
        {
            List<BaseTile> shuffledTiles = new List<BaseTile>(8 * 8);

            for (int row = board.Rows - 1; row >= 0; row--)
            {
                for (int col = 0; col < board.Cols; ++col)
                {
                    BaseTile t = board.TileAt(row, col);
                    // Only movable, matchable tiles are shuffled, and they swap among the cells
                    // they already occupy, so fixed tiles and empty cells stay where they are.
                    if (t != null && t.canBeMoved && t.canBeMatched)
                    {
                        shuffledTiles.Add(t);
                    }
                }
            }

            List<GridCoord> newPositions = new List<GridCoord>(shuffledTiles.Count);
            for (int i = 0; i < shuffledTiles.Count; ++i)
            {
                newPositions.Add(shuffledTiles[i].GridPos);
            }

            int tileCnt = shuffledTiles.Count;
            var rnd = new System.Random();
            // Each step picks an index in [0, tileCnt) and swaps it with entry 0, then shrinks the
            // range. For example, with three positions a random one of the three goes to slot 0,
            // then a random one of the first two.
            while (tileCnt > 1)
            {
                int idx = rnd.Next(0, tileCnt) % tileCnt;
                tileCnt--;
                GridCoord tmp = newPositions[idx];
                newPositions[idx] = newPositions[0];
                newPositions[0] = tmp;
            }

            // The first tile's scale is used as the restore target for every shuffled tile.
            Vector3 originalScale = shuffledTiles[0].transform.localScale;

            for (int i = 0; i < shuffledTiles.Count; ++i)
            {
                iTween.ScaleTo(shuffledTiles[i].gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f, "easeType", iTween.EaseType.easeInQuad));
            }

            Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.board_reshuffle, false);

            // The wait is slightly longer than the 0.5 second shrink, so tiles are moved only once
            // they are invisible.
            yield return new WaitForSeconds(0.51f);

            for (int i = 0; i < shuffledTiles.Count; ++i)
            {
                BaseTile t = shuffledTiles[i];
                t.GridPos = newPositions[i];
                t.SnapToScreenPosition();
                board[t.GridPos] = t;
            }

            for (int i = 0; i < shuffledTiles.Count; ++i)
            {
                iTween.ScaleTo(shuffledTiles[i].gameObject, iTween.Hash("scale", originalScale, "time", 0.5f, "easeType", iTween.EaseType.easeOutQuad));
            }
            yield return new WaitForSeconds(0.51f);
        }
    }

    public IEnumerator WaitForStableBoard()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        do
        {
            // Physics and spawning always run for at least one frame, and then every frame until
            // the board reports stable.
            UpdateTilePhysics();
            SpawnNewTiles();
            yield return wait;
        } while (!IsBoardStable());
    }

    public IEnumerator TriggerEffects(bool freefall = false)
    {
        // The queue is copied and emptied before triggering, so effects queued by these triggers
        // go into the fresh queue. The cascade loops read that queue to decide whether to run
        // again.
        HashSet<TileEffect> effects = new HashSet<TileEffect>(effectsToTrigger);
        effectsToTrigger.Clear();
        if (effects.Count > 0)
        {
            if (freefall)
            {
                Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.free_fall_line_destroy_sfx, false);
            }
            else
            {
                Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.line_destroyer_activation_sfx, false);
            }
            foreach (var e in effects)
            {
                e.Trigger();
            }
            effects.Clear();
            yield return StartCoroutine(WaitForUnlock());
        }
    }

    public IEnumerator TriggerColorBombs(bool freefall = false)
    {
        if (freefall)
        {
            // In free-fall every color bomb on the board is added to the late list, not just bombs
            // queued by play.
            board.RunOnAllTiles(t =>
            {
                ColorBombTile cbt = t as ColorBombTile;
                if (cbt != null && !lateColorBombs.Contains(cbt))
                {
                    lateColorBombs.Add(cbt);
                }
            });
        }
        if (lateColorBombs.Count > 0)
        {
            foreach (var cbt in lateColorBombs)
            {
                cbt.TriggerDestroy();
            }
            lateColorBombs.Clear();

            yield return StartCoroutine(WaitForUnlock());
        }
    }

    protected void SpawnArrow(BaseTile target)
    {
        // Raising lockCount makes WaitForUnlock wait for the arrow. DestroyArrowDelayed lowers it
        // once the line effect is placed.
        lockCount++;
        Vector3 movesPos = boardVisuals.moveDisplayPortrait.transform.position;
        // The arrow starts at the move counter for the current layout, the landscape one when the
        // screen is wider than tall.
        if (Screen.width > Screen.height)
        {
            movesPos = boardVisuals.moveDisplayLandscape.transform.position;
        }
        Vector3 start = new Vector3(movesPos.x, movesPos.y, -5);
        Vector3 end = new Vector3(target.transform.position.x, target.transform.position.y, -5);
        Vector3 dirVec = end - start;
        ColorBombTile cbt = TilePrefabs.Instance.GetBoardObjectPrefab(typeof(ColorBombTile), TileColors.None).GetComponent<ColorBombTile>();
        GameObject arrow = ObjectPoolManager.Instance.Spawn(PoolId.ColorBombArrow, start, Quaternion.FromToRotation(Vector3.up, dirVec));
        // Sprite and particle color are indexed by the target's color value minus one, so the
        // target needs a color value of at least 1.
        arrow.GetComponent<SpriteRenderer>().sprite = cbt.projectileColorSprites[(int)target.TileColor - 1];
        arrow.transform.FindChild("SubEmitter").GetComponent<ParticleSystem>().startColor = cbt.projectileColors[(int)target.TileColor - 1];
        iTween.MoveTo(arrow.gameObject, iTween.Hash("position", end, "easetype", iTween.EaseType.easeInCubic, "time", freefallArrowTravelTime));
        StartCoroutine(DestroyArrowDelayed(target, arrow, freefallArrowTravelTime + 0.3f));
    }

    public IEnumerator DestroyArrowDelayed(BaseTile target, GameObject arrow, float delay)
    {
        yield return new WaitForSeconds(delay);
        ObjectPoolManager.Instance.Destroy(PoolId.ColorBombArrow, arrow);
        SpawnRandomLineDestroyEffect(target);
        lockCount--;
    }

    public IEnumerator FreeFall()
    {
        yield return StartCoroutine(DestroyAllEffects());

        do
        {
            // Each round spends up to freeFallTilesToBreak remaining moves. For example, 12 moves
            // with the default 5 give rounds of 5, 5 and 2.
            int numToSpawn = Mathf.Min(freeFallTilesToBreak, levelData.loseConditionMoves.GetAmountRemaining());
            boardVisuals.HighLightMoves();
            if (numToSpawn > 0)
            {
                List<BaseTile> tiles = GetRandomLineDestroyCandidates(numToSpawn);
                for (int i = 0; i < numToSpawn; i++)
                {
                    Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.free_fall_move_decrease_sfx, false);
                    if (i < tiles.Count)
                    {
                        SpawnArrow(tiles[i]);
                    }
                    // Each move left uses one up, with or without a tile for its arrow, and that
                    // is what ends the loop.
                    levelData.loseConditionMoves.RegisterMove();
                    yield return new WaitForSeconds(freeFallTileDelay);

                }
                // Waits for every arrow in the round to land and place its effect before
                // DestroyAllEffects triggers them.
                yield return StartCoroutine(WaitForUnlock());
            }

            yield return StartCoroutine(DestroyAllEffects());
        } while (levelData.loseConditionMoves.GetAmountRemaining() > 0);

        int numStars = levelData.NumStars();
        int currentLevel = LevelManager.CurrentLevelIndex();

        // In this branch the star count picks the powerup reward and the score is stored.
        // Otherwise the next level is unlocked if needed, and a win with no stars is raised to one
        // star at the first milestone score. Scores and stars are stored at index currentLevel
        // minus one.
        if (LevelManager.CurrentLevelIsFGM())
        {
            string powerupName = levelData.powerupRewards[numStars];
            PowerupManager.Instance.AddPowerup(PowerupManager.Instance.GetTypeByString(powerupName));

            UserData.Instance.SetLevelScore(true, currentLevel - 1, levelData.totalScore);
        }
        else
        {
            if (UserData.Instance.lastLevelUnlocked <= currentLevel)
            {
                UserData.Instance.lastLevelUnlocked = currentLevel + 1;
                GlobalVars.unlockNextLevelAnim = true;
            }
            if (numStars < 1)
            {
                numStars = 1;
                levelData.totalScore = levelData.starMilestones[0];
            }
            UserData.Instance.SetLevelScore(false, currentLevel - 1, levelData.totalScore);
            UserData.Instance.SetLevelStars(currentLevel - 1, numStars);
            Analytics.LogGameActionStarRating(numStars);
        }
        UserData.Instance.Save(true);

        string end_message = String.Empty;
        // Two and three stars get their own win text, and any other count uses the one-star text.
        switch (numStars)
        {
            case 1:
                end_message = Locale.GetString("END_SHORT_WIN");
                break;
            case 2:
                end_message = Locale.GetString("END_SHORT_WIN_GOOD");
                break;
            case 3:
                end_message = Locale.GetString("END_SHORT_WIN_GREAT");
                break;
            default:
                end_message = Locale.GetString("END_SHORT_WIN");
                break;
        }

        Singleton<UIManager>.Instance.ShowWinMessage(end_message, () =>
        {
            boardVisuals.StartTransitionOut(() =>
            {
                Singleton<UIManager>.Instance.ShowLevelCompleteDialog(() =>
                {


                    if (RewardManager.Instance.RewardCheck())
                    {

                        Singleton<UIManager>.Instance.ShowWindow<UnlockPowerup>(() =>
                        {
                            ReturnToSagaScreen();
                        });
                    }
                    else
                    {
                        ReturnToSagaScreen();
                    }


                });
            });
        }, "DimingMask");
    }

    public IEnumerator DestroyAllEffects()
    {
        // Every attached effect is detached and queued, then all effects and then all color bombs
        // on the board fire with free-fall sounds, letting the board settle after each.
        board.RunOnAllTiles(t =>
        {
            if (t.attachedEffect != null)
            {
                effectsToTrigger.Add(t.attachedEffect);
                t.attachedEffect = null;
            }
        });
        yield return StartCoroutine(TriggerEffects(true));
        yield return StartCoroutine(WaitForStableBoard());

        yield return StartCoroutine(TriggerColorBombs(true));
        yield return StartCoroutine(WaitForStableBoard());
    }

    /// <summary>
    /// Picks count different NormalTile cells (exact type) with no effect attached. From a random
    /// cell it scans forward row by row, wrapping around; a board with fewer such tiles gives them
    /// all.
    /// </summary>
    List<BaseTile> GetRandomLineDestroyCandidates(int count)
    {
        List<BaseTile> list = new List<BaseTile>(count);
        for (int i = 0; i < count; i++)
        {
            int r = UnityEngine.Random.Range(0, board.Rows);
            int c = UnityEngine.Random.Range(0, board.Cols);
            int scanned = 0;
            // A cell is skipped when it is empty, already has an effect, is not exactly a
            // NormalTile, or was already picked. The scan counter bounds the search to one pass
            // over the board.
            while (board[r, c] == null || board[r, c].attachedEffect != null || board[r, c].GetType() != typeof(NormalTile) || list.Contains(board[r, c]))
            {
                if (++scanned > board.Rows * board.Cols)
                {
                    return list;
                }
                c++;
                if (c == board.Cols)
                {
                    r++;
                    c = 0;
                }
                if (r == board.Rows)
                {
                    r = 0;
                }
            }
            list.Add(board.TileAt(r, c));
        }
        return list;
    }

    void SpawnRandomLineDestroyEffect(BaseTile t)
    {
        LineDestroyEffect lde = SpawnLineDestroyEffect(t.GridPos);
        lde.SetRandomDir();
        lde.Signal();
        // Attaching the effect to the tile lets the following DestroyAllEffects collect and
        // trigger it.
        t.attachedEffect = lde;
    }

    public void UpdateSelectionHighlight()
    {
        int sel = selectedTiles.Count;
        if (circularSelection)
        {
            sel--;
        }

        // The hint shows only while dragging a chain that has reached the line threshold, not
        // counting the lasso duplicate. That threshold is assumed to be at least 2, so a
        // second-last tile exists for the direction.
        if (!selectionMode || (sel < tilesForLineDestroyer))
        {
            selectionHint.SetDisabled();
            return;
        }

        BaseTile last = selectedTiles[selectedTiles.Count - 1];
        // As in DestroyTiles, only an exact NormalTile or BlinkingTile at the head can give an
        // egg, so any other head shows no hint.
        if (last.GetType() != typeof(NormalTile) && last.GetType() != typeof(BlinkingTile))
        {
            selectionHint.SetDisabled();
            return;
        }

        selectionHint.transform.position = selectedTiles[selectedTiles.Count - 1].transform.position;
        selectionHint.transform.localScale = selectedTiles[selectedTiles.Count - 1].transform.localScale;
        GridCoord t1 = selectedTiles[selectedTiles.Count - 1].GridPos;
        GridCoord t2 = selectedTiles[selectedTiles.Count - 2].GridPos;
        GridCoord lastDir = new GridCoord(t1.row - t2.row, t1.col - t2.col);

        // The hint shape follows DestroyTiles: a circle at the full threshold with wishMagicMax 3,
        // a cross at the cross threshold with 2, and otherwise a line whose direction depends on
        // whether the last link kept the same column.
        if (sel >= tilesForFullLineDestroyer && levelData.wishMagicMax >= 3)
        {
            selectionHint.SetCircle();
        }
        else if (sel >= tilesForCrossLineDestroyer && levelData.wishMagicMax >= 2)
        {
            selectionHint.SetLine(true, true);
        }
        else if (sel >= tilesForLineDestroyer && levelData.wishMagicMax >= 1)
        {

            if (lastDir.col == 0)
            {
                selectionHint.SetLine(true, false);
            }
            else
            {
                selectionHint.SetLine(false, true);
            }
        }
        else
        {
            selectionHint.SetDisabled();
        }
    }

    public void OnDestroySequenceFinished(bool consumeMove = true)
    {
        // A consumed move is registered, and the first one of the level costs a life once.
        if (consumeMove)
        {
            levelData.loseConditionMoves.RegisterMove();
            if (!moved)
            {
                UserData.Instance.AddLives(-1, false);
                moved = true;
            }
        }

        CheckEndGameConditions();

        // Spreader tiles advance after a move only if none was destroyed during that turn.
        if (!spreaderDestroyedThisTurn)
        {
            UpdateSpreaderTiles();
        }
        // Input is unblocked here, ending the block DestroyTiles set at its start.
        userInputBlocked = false;

        UpdateTutorialStep();
    }

    private void UpdateTutorialStep()
    {
        if (tutorialActive)
        {
            levelData.currentTutorialStep++;
            if (levelData.currentTutorialStep < levelData.NumTutorialSteps())
            {
                SetTutorialVisuals(true);
            }
            else
            {
                DeactivateTutorial();
            }

            // The analytics event index is derived from the new step number, one lower on level
            // index 6.
            if (LevelManager.CurrentLevelIndex() == 6)
            {
                Analytics.LogGameActionFTUE((Analytics.FTUEvent)(6 + levelData.currentTutorialStep - 1), LevelManager.CurrentLevelIndex());
            }
            else
            {
                Analytics.LogGameActionFTUE((Analytics.FTUEvent)(6 + levelData.currentTutorialStep), LevelManager.CurrentLevelIndex());
            }
        }
    }

    public void ChangeBlinkTileColors()
    {
        board.RunOnAllTiles(t =>
        {
            if (t is BlinkingTile)
            {
                (t as BlinkingTile).blinkColor();
            }
        });
    }

    public void UpdateSpreaderTiles()
    {
        bool freezeApplied = false;
        List<SpreaderTile> candidates = new List<SpreaderTile>(8 * 8);
        board.RunOnAllTiles(t =>
        {
            if (t is SpreaderTile)
            {
                SpreaderTile stc = t as SpreaderTile;
                // Spreaders that can spread without freezing are preferred. Only if none can, the
                // check runs again allowing freeze. One random candidate spreads.
                if (stc.CanSpread(false))
                {
                    candidates.Add(stc);
                }
            }
        });
        if (candidates.Count == 0)
        {
            freezeApplied = true;
            board.RunOnAllTiles(t =>
            {
                if (t is SpreaderTile)
                {
                    SpreaderTile stc = t as SpreaderTile;
                    if (stc.CanSpread(true))
                    {
                        candidates.Add(stc);
                    }
                }
            });
        }
        if (candidates.Count > 0)
        {
            SpreaderTile spr = candidates[UnityEngine.Random.Range(0, candidates.Count)];
            spr.Spread(freezeApplied);
        }
    }

    public IEnumerator BlockInputUntilBoardStable()
    {
        // Repeats effects and color bombs with settling in between until neither queue has
        // anything left, then unblocks input.
        userInputBlocked = true; // block user input while falling

        do
        {
            yield return StartCoroutine(TriggerEffects());
            yield return StartCoroutine(WaitForStableBoard());

            yield return StartCoroutine(TriggerColorBombs());
            yield return StartCoroutine(WaitForStableBoard());

        } while (effectsToTrigger.Count > 0 || lateColorBombs.Count > 0);

        userInputBlocked = false;
    }

    public void ActivatePowerup(UIPowerup powerup)
    {
        if (tutorialActive)
        {
            TutorialStepData current = levelData.CurrentTutorialData();
            if (current.forcePowerup)
            {
                // During a tutorial step that forces a powerup, any other powerup is ignored.
                if (current.forcePowerupType != powerup.powerupId)
                {
                    return;
                }
            }
        }
        currentPowerup = powerup;
        // Setting currentPowerup makes Update route input to the powerup rather than to chain
        // building.
        UpdateTutorialTileFade();
        if (tutorialPointer != null)
        {
            tutorialPointer.Restart();
            tutorialMask.RemoveAllHoles();
            tutorialMask.FadeOut();
        }

        powerup.Activate(this);
    }

    public void OnPowerupActionStarted()
    {
        if (currentPowerup != null)
        {
            Analytics.LogGameActionUsePowerup(currentPowerup.powerupId);
        }
        SetTutorialVisuals(false);
    }

    public void OnPowerupFinished()
    {
        ResumeTimer();
        StartCoroutine(BlockInputUntilBoardStable());
        // A powerup turn never counts as a move and never lets spreaders advance, but the first
        // one of the level still costs a life.
        spreaderDestroyedThisTurn = true;
        OnDestroySequenceFinished(false);
        levelData.powerupsUsed++;
        currentPowerup = null;
        if (!moved)
        {
            UserData.Instance.AddLives(-1, false);
            moved = true;
        }
    }

    public void LateUpdate()
    {
        // Input and music checks run in LateUpdate, after every Update of this frame.
        Singleton<UIInputManager>.Instance.UpdateInput();
        Singleton<AudioManager>.Instance.CheckUserMusic();
    }

    public override void Update()
    {
        if (isLoading)
        {
            return;
        }
        if (boardVisuals != null)
        {
            boardVisuals.UpdateScoreDisplay();
        }

        // While a window is open or the end sequence runs, only the score display updates. Timers,
        // input and powerup buttons stop.
        if (Singleton<UIManager>.Instance.HasActiveWindow() || endSequenceRunning)
        {
            return;
        }

        base.Update();

        if (levelData.currentTutorialStep == 3 && LevelManager.CurrentLevelIndex() == 6
            && Singleton<UIInputManager>.Instance.GetDownEvent() != null)
        {
            Analytics.LogGameActionFTUE((Analytics.FTUEvent)(6 + levelData.currentTutorialStep), LevelManager.CurrentLevelIndex());
            levelData.currentTutorialStep++;
        }

        if (LevelManager.CurrentLevelIndex() == 7 && Singleton<UIInputManager>.Instance.GetDownEvent() != null)
        {
            Analytics.LogGameActionFTUE(Analytics.FTUEvent.level_7_first_move_freeplay, 0);
        }

        // A step marked skipByTap advances on any press and ends the tutorial after its last step.
        if (tutorialActive && levelData.CurrentTutorialData().skipByTap && Singleton<UIInputManager>.Instance.GetDownEvent() != null)
        {
            SetTutorialVisuals(false);
            levelData.currentTutorialStep++;
            if (levelData.currentTutorialStep < levelData.NumTutorialSteps())
            {
                SetTutorialVisuals(true);
            }
            else
            {
                DeactivateTutorial();
            }

            if (LevelManager.CurrentLevelIndex() == 6)
            {
                if (levelData.currentTutorialStep > 1)
                {
                    Analytics.LogGameActionFTUE((Analytics.FTUEvent)(6 + levelData.currentTutorialStep - 1), LevelManager.CurrentLevelIndex());
                }
            }
            else
            {
                Analytics.LogGameActionFTUE((Analytics.FTUEvent)(6 + levelData.currentTutorialStep), LevelManager.CurrentLevelIndex());
            }
        }

        // A timed level counts its limit down with smoothDeltaTime, and other levels add it to
        // timeInLevel. Neither runs while the timer is paused.
        if (!timerPaused)
        {
            if (levelData.loseConditionTime.Active)
            {
                levelData.loseConditionTime.Tick(Time.smoothDeltaTime);
            }
            else
            {
                levelData.timeInLevel += Time.smoothDeltaTime;
            }
        }

        // Only one input mode runs per frame: the active powerup's update, or chain building.
        if (currentPowerup != null)
        {
            currentPowerup.UpdatePowerup();
        }
        else
        {
            UpdateUserInputConnect();
        }

        UpdatePowerupButtons();
    }

    private void UpdatePowerupButtons()
    {
        if (menu_active)
        {
            return;
        }

        // Outside tutorials, or in steps that force a powerup, presses on powerup icons are
        // handled. Other tutorial steps ignore the icons.
        if (!tutorialActive || levelData.CurrentTutorialData().forcePowerup)
        {
            UIInputEvent ev = Singleton<UIInputManager>.Instance.GetDownEvent();
            if (ev != null)
            {
                UIPowerup powerup = this.GetTouchedObject<UIPowerup>(ev);
                if (powerup != null)
                {
                    // A press highlights the new icon and removes the highlight from the previous
                    // one, unless that one is the tutorial's forced powerup. In a tutorial only
                    // the forced powerup can become the touched icon.
                    if (touchedPowerup != null)
                    {
                        if (tutorialActive)
                        {
                            TutorialStepData tsd = levelData.CurrentTutorialData();
                            if (!tsd.forcePowerup || tsd.forcePowerupType != touchedPowerup.powerupId)
                            {
                                touchedPowerup.ActivateIcon(false);
                            }
                        }
                        else
                        {
                            touchedPowerup.ActivateIcon(false);
                        }
                    }

                    touchedPowerup = powerup;
                    if (tutorialActive)
                    {
                        TutorialStepData tsd = levelData.CurrentTutorialData();
                        if (tsd.forcePowerup && tsd.forcePowerupType == powerup.powerupId)
                        {
                            touchedPowerup.ActivateIcon(true);
                        }
                        else
                        {
                            touchedPowerup = null;
                        }
                    }
                    else
                    {
                        touchedPowerup.ActivateIcon(true);
                    }
                }
            }

            UIInputEvent dragEv = Singleton<UIInputManager>.Instance.GetDragEvent();
            if (dragEv != null)
            {
                UIPowerup pwr = this.GetTouchedObject<UIPowerup>(dragEv);
                if (touchedPowerup != null)
                {
                    // Dragging or releasing away from the touched icon drops its highlight, unless
                    // it belongs to the powerup already active.
                    if (touchedPowerup != pwr && touchedPowerup != currentPowerup)
                    {
                        touchedPowerup.ActivateIcon(false);
                        touchedPowerup = null;
                    }
                }
            }

            UIInputEvent upEv = Singleton<UIInputManager>.Instance.GetUpEvent();
            if (upEv != null)
            {
                UIPowerup pwr = this.GetTouchedObject<UIPowerup>(upEv);
                if (touchedPowerup != null)
                {
                    if (touchedPowerup != pwr && touchedPowerup != currentPowerup)
                    {
                        touchedPowerup.ActivateIcon(false);
                        touchedPowerup = null;
                    }
                }
            }

            UIInputEvent clickEv = Singleton<UIInputManager>.Instance.GetClickEvent();
            if (clickEv != null)
            {
                UIPowerup powerup = this.GetTouchedObject<UIPowerup>(clickEv);
                if (powerup != null)
                {
                    bool forcedTaps = false;
                    TutorialStepData tsd = null;
                    if (tutorialActive)
                    {
                        tsd = levelData.CurrentTutorialData();
                        if (tsd.forcePowerup && tsd.forcePowerupType == powerup.powerupId)
                        {
                            forcedTaps = true;
                        }
                    }
                    if (currentPowerup != null)
                    {
                        if (touchedPowerup != null)
                        {
                            if (tutorialActive)
                            {
                                if (!tsd.forcePowerup || tsd.forcePowerupType != touchedPowerup.powerupId)
                                {
                                    touchedPowerup.ActivateIcon(false);
                                }
                            }
                            else
                            {
                                touchedPowerup.ActivateIcon(false);
                            }
                        }
                        // Clicking the active powerup turns it off again, unless it is the
                        // tutorial's forced one.
                        if (powerup == currentPowerup)
                        { // pressed while powerup is active

                            if (!(forcedTaps))
                            {
                                currentPowerup = null;
                                UpdateTutorialTileFade();
                                if (tutorialPointer != null)
                                {
                                    tutorialPointer.Disable();
                                }
                            }
                        }
                        else
                        { // changed powerup while current was active
                            // A powerup with a positive count activates, in tutorials only if it
                            // is the forced one. The forced powerup activates even with a zero
                            // count. Otherwise, outside forcing steps, the store opens on that
                            // powerup and the active one is dropped.
                            if (PowerupManager.Instance.GetPowerupCount(powerup.powerupId) > 0)
                            {
                                if (tutorialActive)
                                {
                                    if (tsd.forcePowerup)
                                    {
                                        if (forcedTaps)
                                        {
                                            powerup.ActivateIcon(true);
                                            ActivatePowerup(powerup);
                                        }
                                    }
                                }
                                else
                                {
                                    powerup.ActivateIcon(true);
                                    ActivatePowerup(powerup);
                                }
                            }
                            else if (forcedTaps)
                            {
                                powerup.ActivateIcon(true);
                                ActivatePowerup(powerup);
                            }
                            else if (!tutorialActive || (!tsd.forcePowerup))
                            {
                                if (touchedPowerup != null)
                                {
                                    touchedPowerup.ActivateIcon(false);
                                    touchedPowerup = null;
                                }
                                currentPowerup = null;
                                Singleton<UIManager>.Instance.ShowStoreMenu(null, powerup.powerupId);
                            }
                        }
                    }
                    else
                    { // no powerup currently active, try to activate the new one
                        if (PowerupManager.Instance.GetPowerupCount(powerup.powerupId) > 0)
                        {

                            if (tutorialActive)
                            {
                                if (tsd.forcePowerup)
                                {
                                    if (forcedTaps)
                                    {
                                        powerup.ActivateIcon(true);
                                        ActivatePowerup(powerup);
                                    }
                                }
                            }
                            else
                            {
                                powerup.ActivateIcon(true);
                                ActivatePowerup(powerup);
                            }
                        }
                        else if (forcedTaps)
                        {
                            powerup.ActivateIcon(true);
                            ActivatePowerup(powerup);
                        }
                        else if (!tutorialActive || (!tsd.forcePowerup))
                        {
                            if (touchedPowerup != null)
                            {
                                touchedPowerup.ActivateIcon(false);
                                touchedPowerup = null;
                            }
                            Singleton<UIManager>.Instance.ShowStoreMenu(null, powerup.powerupId);
                        }

                    }
                }
            }
        }
    }

    protected override void OnDestroy()
    {
        // Board and pooled objects are cleared before the base teardown.
        board.Clear();
        boardVisuals = null;
        cinderellaCharacter = null;
        tutorialText = null;
        tutorialTextPrefab = null;
        ObjectPoolManager.Instance.Clear();
        base.OnDestroy();
    }
}
