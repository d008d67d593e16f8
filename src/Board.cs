/*
 * Holds a rows-by-cols grid of tiles and word slots plus a separately sized background grid. It
 * maps cells to local positions centred on the board and offers bounds-checked lookups, neighbour
 * tests and bottom-up iteration. Init must run first, since it allocates all three arrays. Clear
 * destroys every tile, slot and background GameObject but keeps the arrays for reuse.
 */
using UnityEngine;

public class Board : MonoBehaviour 
{
	private const float TileSize = 1.68f;
	
	protected int rows;
	protected int cols;
	
	// Slot都是要受Board控制的
	protected BaseTile[,]       tiles;			// 方塊
	protected NormalSlot[,]     slots;			// 單字槽
	
	// 不是Board控制的東西
	protected BackObject[,]     backgrounds;	// 底板
	protected int               back_rows;
	protected int               back_cols;
	
	public Vector3 GetLocalPos(int row, int col, float z = 0)
	{
		// Centres the grid on the origin with row 0 at the top: with 8 columns, col 0 gives x =
		// 1.68 * (0 - 4 + 0.5) = -5.88 and col 7 gives +5.88, while y is negated so higher rows
		// sit lower.
		return new Vector3(TileSize * (col - Cols/2f + 0.5f), -TileSize * (row - Rows/2f + 0.5f), z);
	}
	
	public void Init(int r, int c) 
	{
		rows = r;
		cols = c;
		tiles = new BaseTile[rows, cols];
		slots = new NormalSlot[rows, cols];
		// The background size does not follow the board size, only its parity: any odd dimension
		// gets 9 cells, any even one 8.
		if (rows % 2 != 0)
			back_rows = 9;
		else
			back_rows = 8;
		if (cols % 2 != 0)
			back_cols = 9;
		else
			back_cols = 8;
		backgrounds = new BackObject[back_rows, back_cols];
	}
	
	public int Rows { get { return rows; } }
	public int Cols { get { return cols; } }
	
	public int BackRows { get { return back_rows; } }
	public int BackCols { get { return back_cols; } }
	
	public BaseTile this[int row, int col] {
		get {
			return tiles[row, col];
		}
		set {
			tiles[row, col] = value;
		}
	}
	
	public BaseTile this[GridCoord pos] {
		get {
			return this[pos.row, pos.col];
		}
		set {
			this[pos.row, pos.col] = value;
		}	
	}
	
	public void RunOnAllTiles(System.Action<BaseTile> action)
	{
		if (action == null) return;
		// Bottom row first, left to right within a row; empty cells are skipped.
		for (int r = Rows-1; r >= 0; --r) {
			for (int c = 0; c < Cols; ++c) {
				BaseTile tile = tiles[r,c];
				if (tile == null) continue;
				
				action(tile);
			}
		}
	}
	
	public void RunOnAllSlots(System.Action<NormalSlot> action)
	{
		if (action == null) return;
		for (int r = Rows-1; r >= 0; --r) {
			for (int c = 0; c < Cols; ++c) {
				if (slots[r,c] == null) continue;
				
				action(slots[r, c]);
			}
		}
	}
	
	public bool IsEmpty()
	{
		for (int r = 0; r < Rows; ++r) {
			for (int c = 0; c < Cols; ++c) {
				if (tiles[r,c] != null) return false;
			}
		}
		
		return true;
	}

	// 方塊關聯判定
	public bool AdjacentTile(BaseTile a, BaseTile b)
	{
		if (a == null || b == null) return false;
		
		int arow = a.GridPos.row;
		int acol = a.GridPos.col;
		int brow = b.GridPos.row;
		int bcol = b.GridPos.col;
		
		// Orthogonal neighbours only: diagonals and a tile compared with itself give false, and
		// each tile's own GridPos is used, not where it sits in the array.
		return (arow == brow && Mathf.Abs(acol - bcol) == 1) ||
						(acol == bcol && Mathf.Abs(arow - brow) == 1);
	}

	public bool ValidTilePos(int row, int col)
	{
		return row >= 0 && row < Rows && col >= 0 && col < Cols;
	}

	public bool ValidTilePos(GridCoord pos)
	{
		return ValidTilePos(pos.row, pos.col);
	}
	
	public BaseTile TileAt(int row, int col)
	{
		// Out-of-range cells give null, like empty ones, so callers can probe past the edges.
		if (!ValidTilePos(row, col))
			return null;
				
		return this[row, col];
	}
	
	public BaseTile TileAt(GridCoord coord)
	{
		return TileAt(coord.row, coord.col);
	}

	public NormalSlot SlotAt(int row, int col)
	{
		if (!ValidTilePos(row, col))
			return null;
				
		return slots[row, col];
	}

	public NormalSlot SlotAt(GridCoord coord)
	{
		return SlotAt(coord.row, coord.col);
	}


	/// <summary>
	/// Unlike SlotAt there is no bounds check, so an out-of-range cell throws.
	/// </summary>
	public void SetSlot(int row, int col, NormalSlot slot)
	{
		slots[row, col] = slot;
	}

	public void SetBackground(int row, int col, BackObject background)
	{
		backgrounds[row, col] = background;
	}

	// 清除目前棋盤上所有方塊物件
	public void Clear()
	{
		// Nothing to clear if Init never ran.
		if(tiles == null)
			return;
		
		for (int i = 0; i < Rows; ++i) {
			for (int j = 0; j < Cols; ++j) {
				if (tiles[i,j] != null) {
					if (tiles[i,j].attachedEffect != null)
						(tiles[i,j].attachedEffect as LineDestroyEffect).ReturnToObjectPool();
					GameObject.Destroy(tiles[i,j].gameObject);
				}
				tiles[i,j] = null;
			}
		}

		for (int i = 0; i < Rows; ++i) {
			for (int j = 0; j < Cols; ++j) {
				if (slots[i,j] != null) {
					GameObject.Destroy(slots[i,j].gameObject);
				}
				slots[i,j] = null;
			}
		}

		// Uses the background dimensions, which can differ from Rows and Cols.
		for (int i = 0; i < back_rows; ++i) {
			for (int j = 0; j < back_cols; ++j) {
				if (backgrounds[i,j] != null) {
					GameObject.Destroy(backgrounds[i,j].gameObject);
				}
				backgrounds[i,j] = null;
			}
		}
	}
}
