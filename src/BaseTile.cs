using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base for every tile: owns the fall, slide and bounce state machine and keeps its board slot in
/// step with its grid position while moving.
/// </summary>
public abstract class BaseTile : BoardObject {
	public const int STATE_FALLING = 0;
	public const int STATE_ACTIVE = 1;
	[System.NonSerialized] public TileEffect attachedEffect;
	public GameObject selectedButterfly;
	public ShineMask shineMask;
	[System.NonSerialized] public float Speed;
	[System.NonSerialized] public float InitialSpeed = 5.22f;
	[System.NonSerialized] public float MaxSpeed = 34.8f;
	[System.NonSerialized] public float Acceleration = 52.2f;
	[System.NonSerialized] public float bounceHeight = 0.1f;
	[System.NonSerialized] public float bounceTime = 0.2f;
	[System.NonSerialized] public float bounceFirstJumpFactor = 0.35f;
	public bool gravityEnabled = true;
	public bool canBeMoved = true;
	public bool canBeMatched = true;
	public bool canBeDestroyed = true;
	public bool canBeFirstSelection = true;
	public bool diagonalPriority;
	public bool canLineDestroyerPassThrough = true;
	[System.NonSerialized] public bool isBeingDestroyed;
	[System.NonSerialized] public float fadeTime = 0.05f;

	protected bool isSelected;
	protected Vector3 TargetPos;
	protected int state;
	protected bool shineEnabled = true;
	public int tileScore = 100;
	protected bool instantScore = true;

	protected List<GameObject> particleEffects = new List<GameObject>();

	public virtual bool Selected {
		get { return isSelected; }
		set {
			isSelected = value;
			UpdateSprite();
		}
	}

	public int State {
		get { return state; }
		set { state = value; }
	}

	protected override void Awake() {
		state = STATE_ACTIVE;
		iTween.Init(gameObject);
		instantScore = selectedButterfly == null;
	}

	protected override void Start() {
		base.Start();
	}

	public virtual void UpdateSprite() {}

	/// <summary>
	/// Calling this while already falling keeps the current speed, so a tile chaining from one cell
	/// to the next never drops back to InitialSpeed.
	/// </summary>
	public void StartFalling() {
		if (state != STATE_FALLING) {
			// stop our bounce
			StopCoroutine("Bounce");
			iTween.Stop(gameObject);

			Speed = InitialSpeed;
			state = STATE_FALLING;
		}
	}
		
	protected bool HasBlockerOnNearColumn(int dir) {
		// Determine column
		int col = GridPos.col + dir;
		// Get tile on that position
		BaseTile tile = board.TileAt(GridPos.row, col);
		// Check for blocker
		if (tile != null && !tile.canBeMoved)
			return true;

		return false;
	}
		
	/// <summary>
	/// True when this tile may move diagonally one row down into dir; dir is -1 or 1.
	/// </summary>
	protected bool CanSlideOnNearColumn(int dir) {
		// slide one row down and one column towards the side
		GridCoord destination = new GridCoord(GridPos.row + 1, GridPos.col + dir);

		// bail if destination isn't valid or if isn't empty
		if (!board.ValidTilePos(destination) || board.TileAt(destination) != null)
			return false;

		// we need an open area right in that row to be able to slide
		// starting in row below us (+1)
		if (HasBlockerOnNearColumn(dir))
			return true;

		// With diagonal priority, a hole with no cell directly below lets the tile slide without
		// checking what lies above the side column.
		if (diagonalPriority) {
			NormalSlot downCell = board.SlotAt(GridPos.row + 1, GridPos.col);

			// empty slot
			// tile above cannot creep in from either side
			if (downCell == null)
				return true;
		}
			
		// look for a tile above us on side
		BaseTile nearTile = null;
		int column = GridPos.col + dir;
		// Scans upward from this row in the side column for the first tile that might refill the
		// destination by falling straight down.
		for (int r = GridPos.row; r >= 0; r--) {
			nearTile = board.TileAt(r, column);
			if (nearTile != null)
				break;
		}

		// no tile above nearby... look for blocker down if tile above is not blocker
		if (nearTile == null || nearTile.canBeMoved)
			return false;
		// A movable tile above us in our own column would fall into our spot, so let it go first.
		for (int row = GridPos.row-1; row > nearTile.GridPos.row; row--) {
			BaseTile t = board.TileAt(row, GridPos.col);
			if (t != null) {
				if (t.canBeMoved)
					return false;
				else
					break;
			} 
		}

		// look for a tile two above us on side
		for (int row = GridPos.row-1; row > nearTile.GridPos.row; row--) {
			column = GridPos.col + dir * 2;
			BaseTile nearNearTile = board.TileAt(row, column);
			if (nearNearTile != null) {
				if (nearNearTile.canBeMoved)
					return false;
				else
					break;
			}
		}

		// there was a blocker above the near position
		// so we can move to the near position
		return true;
	}
		
	// returns true if this tile has started sliding
	protected bool CheckForSlide() {
		// don't slide if gravity is disabled
		if (!gravityEnabled)
			return false;
			
		// destination position
		GridCoord dest = new GridCoord(GridPos.row+1, GridPos.col);

		// see if we can slide towards the left
		if (GridPos.col > 0 && CanSlideOnNearColumn(-1)) {
			dest.col = GridPos.col-1;
			StartFallingToPos(dest);
			return true;
		}
		// see if we can slide towards the right
		if (GridPos.col < board.Cols-1 && CanSlideOnNearColumn(1)) {
			dest.col = GridPos.col+1;
			StartFallingToPos(dest);
			return true;
		}

		// no dice
		return false;
	}
		
	/// <summary>
	/// Overridden by GoalTile to remove the tile once it reaches the bottom row.
	/// </summary>
	protected virtual bool CheckForFall() {
		// don't fall if gravity is disabled
		if (!gravityEnabled)
			return false;
			
		// if we're not at bottom, check if we can fall
		if (GridPos.row < board.Rows-1) {
			// we can fall if tile below is gone
			GridCoord n = new GridCoord(GridPos.row+1, GridPos.col);
			BaseTile t = board.TileAt(n);
			if (t == null) {
				StartFallingToPos(n);
				return true;
			}
		}
		return false;
	}

	public void SnapToScreenPosition() {
		transform.localPosition = TargetPos = (Vector3) ScreenPosition();

		if (attachedEffect != null) {
			attachedEffect.GridPos = GridPos;
			attachedEffect.transform.localPosition = TargetPos;
		}
	}
		
	/// <summary>
	/// The slot is moved at once, before the tile travels, so other tiles see the destination as
	/// taken and the source as free this frame.
	/// </summary>
	protected void StartFallingToPos(GridCoord coord) {
		// at current position
		transform.localPosition = (Vector3) ScreenPosition();
		// visual aid: clear slot
		board[GridPos] = null;
		// move
		GridPos = coord;
		// visual aid: set new slot
		board[GridPos] = this;
		// determine target
		TargetPos = (Vector3) ScreenPosition();

		// update effect
		if (attachedEffect != null) {
			attachedEffect.GridPos = GridPos;
		}

		// start falling
		StartFalling();
	}

	/// <summary>
	/// Speed grows by Acceleration per second, up to MaxSpeed; at 52.2 from 5.22 it caps at 34.8
	/// after about 0.57 s.
	/// </summary>
	void UpdateMovement() {
		float smoothDelta = Time.smoothDeltaTime;
		float delta = Time.deltaTime;

		// accelerate
		Speed += Acceleration * smoothDelta;
		if (Speed > MaxSpeed) Speed = MaxSpeed;

		// move towards target
		Vector3 curPos = transform.localPosition;
		Vector3 dirToTarget = (TargetPos - curPos).normalized;

		// if we are moving horizontally, we move faster to offset the curve between diagonal neighbours
		if (Mathf.Abs(dirToTarget.x) > 0) {
			// Diagonal moves go 1.2 times faster.
			curPos += dirToTarget * Speed * delta * 1.2f;
		} else {
			curPos += dirToTarget * Speed * delta;
		}

		if (attachedEffect)
			attachedEffect.transform.localPosition = curPos;
			
		Vector3 remainingDist = TargetPos - curPos;

		// stop at target unless still gravity
		bool reachedPosition = TargetPos == curPos || Vector3.Dot(dirToTarget, remainingDist) <= 0;
		if (reachedPosition) {
			// On arrival the tile checks again for a fall or slide so it can chain to the next
			// cell without stopping; it bounces only when it truly stops.
			if (!CheckForFall() && !CheckForSlide()) {
				curPos = TargetPos;
				
				transform.localPosition = curPos;
				if (attachedEffect) {
					attachedEffect.transform.localPosition = TargetPos;
				}

				state = STATE_ACTIVE;
				baseBoard.OnTileStoppedMoving(this);
				
				Speed = 0;
				if (gravityEnabled)
					StartCoroutine("Bounce");
			}
		}

		transform.localPosition = curPos;
	}

	public virtual void UpdatePhysics() {
		// Tiles being destroyed are frozen in place so they do not fall out from under their
		// destruction effects.
		if (canBeMoved && !isBeingDestroyed) {
			switch(state) {
			case STATE_ACTIVE:
				if (!CheckForFall())
					CheckForSlide();
				break;
			case STATE_FALLING:
				UpdateMovement();
				break;
			}
		}
	}

	public virtual void UpdateTileVisuals() {}

	IEnumerator Bounce() {
		// Random.Range with ints excludes the top value, so the list length picks any sound.
		int maxSize = AudioManager.SoundList.tile_fall_sfx.Length;
		Singleton<AudioManager>.Instance.PlaySfx(AudioManager.SoundList.tile_fall_sfx[Random.Range(0, maxSize)]);

		Vector3 newPos = transform.localPosition + Vector3.up * bounceHeight;
		Vector3 oldPos = transform.localPosition;
		iTween.MoveTo(gameObject, iTween.Hash("position", newPos, "islocal", true, "easetype", iTween.EaseType.easeOutExpo, "time", bounceTime));
		// wait for a little bit before falling back
		yield return new WaitForSeconds(bounceTime * bounceFirstJumpFactor);
		iTween.MoveTo(gameObject, iTween.Hash("position", oldPos, "islocal", true, "easetype", iTween.EaseType.easeOutBounce, "time", bounceTime));
		// wait for it, so that we don't restart fall until we are done
		yield return new WaitForSeconds(bounceTime);
	}

	public void TargetGridPos() {
		TargetPos = (Vector3) ScreenPosition();
	}

	/// <summary>
	/// Indestructible tiles ignore fading so they always keep their normal look.
	/// </summary>
	public override void Fade() {
		if (!canBeDestroyed)
			return;

		shineEnabled = false;
		GetComponent<SpriteRenderer>().color = fadeColor;
	}

	public override void UnFade() {
		if (!canBeDestroyed)
			return;

		shineEnabled = true;
		GetComponent<SpriteRenderer>().color = Color.white;
	}

	public void HideMainSprite() {
		GetComponent<SpriteRenderer>().enabled = false;
	}

	/// <summary>
	/// Clears the slot only if it still points to this tile, so a tile that has already replaced it
	/// stays in place.
	/// </summary>
	public void DetachFromBoard() {
		if (board[GridPos] == this) {
			board[GridPos] = null;
		}
	}

	public virtual void ShowButterfly() {
		if (shineMask != null)
			shineMask.StartShine();

		if (selectedButterfly != null) {
			selectedButterfly.GetComponent<SpriteRenderer>().enabled = true;
		}
	}

	public virtual void HideButterfly() {
		if (shineMask != null)
			shineMask.StopShine();

		if (selectedButterfly != null) {
			selectedButterfly.GetComponent<SpriteRenderer>().enabled = false;
		}
	}

	/// <summary>
	/// Hands over ownership of the butterfly: it is unparented so it outlives this tile, and the
	/// field is cleared so it can't be detached twice.
	/// </summary>
	public virtual GameObject DetachButterfly() {
		GameObject butterfly = selectedButterfly;
		selectedButterfly = null;

		if (butterfly != null) {
			butterfly.transform.parent = null;
			butterfly.GetComponent<Animator>().enabled = true;
			butterfly.GetComponent<Animator>().SetTrigger("flap_hard");
		}

		return butterfly;
	}

	public abstract void TriggerDestroy();
	public abstract void FinalDestruction();
}
