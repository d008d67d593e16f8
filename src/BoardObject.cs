/*
 * Common base for tiles and slots. It holds the grid position, references to the board and a
 * colour, applies a fade tint, and turns a grid cell into a local position through the board.
 */
using UnityEngine;

public abstract class BoardObject : MonoBehaviour {
	[System.NonSerialized] public GridCoord GridPos;
	// quick access to our board and baseBoard
	[System.NonSerialized] public Board board;
	[System.NonSerialized] public BaseBoard baseBoard;
	/// <summary>
	/// One static tint shared by every board object: light grey at 60% alpha.
	/// </summary>
	protected static Color fadeColor = new Color(0.7f, 0.7f, 0.7f, 0.6f);
	[SerializeField] protected TileColors color;

	public virtual TileColors TileColor {
		get { return color; }
		protected set { color = value; }
	}

	protected virtual void Awake() {}
	protected virtual void Start() {}

	public virtual void Fade() {
		GetComponent<SpriteRenderer>().color = fadeColor;
	}

	public virtual void UnFade() {
		GetComponent<SpriteRenderer>().color = Color.white;
	}

	public Vector2 ScreenPosition() {
		return ScreenPosition(GridPos.row, GridPos.col);
	}
	
	public Vector2 ScreenPosition(int row, int col) {
		// Needs board set first; the z value is always 0.
		return board.GetLocalPos(row, col, 0f);
	}
}
