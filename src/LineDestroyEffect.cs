/*
 * Sweeps a row, a column or both outward from its grid cell, breaking destroyable tiles one step
 * at a time and passing their attached effects to the board to trigger. Directions come from
 * SetDirections, SetRandomDir or Combine, and each direction switches its matching butterfly and
 * star emitters through InitVisuals. Trigger starts two DestroyLine coroutines per direction and
 * locks the board once for each. Every coroutine unlocks once and decrements lockCount, and the
 * last one to end returns the object to its pool. Preview walks the same paths but breaks nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LineDestroyEffect : TileEffect
{
	public 	bool horizontal, vertical;
	public ParticleSystem[] butterflies;
	public ParticleSystem[] starParticles; 

	/// <summary>
	/// Counts the DestroyLine coroutines still running; the object is pooled only when this falls
	/// back to zero.
	/// </summary>
	public int lockCount;
	
	/// <summary>
	/// Blocks a second Trigger while a sweep runs; ReturnToObjectPool clears it so a pooled
	/// instance can fire again.
	/// </summary>
	[System.NonSerialized]
	public bool isTriggered;

	/// <summary>
	/// Seconds spent on each cell, so a full sweep lasts about this times the longest board side.
	/// </summary>
	public float effectDelayEachTile = 0.05f;

	public void SetDirections(bool v,bool h)
	{
		horizontal = h;
		vertical = v;
		InitVisuals();
	}
	
	protected override void Awake() {
		base.Awake();
		InitVisuals();

	}
	
	protected override void Start() {
		base.Start();
		
	}
	
	public void SetVisible(bool vis)
	{
		if(!vis)
		{
			// Indices 0 to 3 exist in both arrays, while 4 to 7 are butterflies only, so the loop
			// is split in two.
			for(int i = 0;i < 4;i++)
			{
				butterflies[i].enableEmission = false;
				starParticles[i].enableEmission = false;
			}
			for( int i = 4;i < 8;i++ ) 
			{
				butterflies[i].enableEmission = false;
			}
		}else
		{
			InitVisuals();
		}	
	}

	public void SetRandomDir()
	{
		if( Random.Range(0,2) == 0 )
		{
			SetDirections(false,true);
		}else
		{
			SetDirections(true,false);
		}
	}
	
	/// <summary>
	/// Expects eight butterflies and four star emitters: butterflies 0, 1, 4, 5 and stars 0, 1
	/// follow horizontal, and the rest follow vertical.
	/// </summary>
	protected void InitVisuals()
	{
		butterflies[0].enableEmission = horizontal;
		butterflies[1].enableEmission = horizontal;
		
		butterflies[2].enableEmission = vertical;
		butterflies[3].enableEmission = vertical;
		
		butterflies[4].enableEmission = horizontal;
		butterflies[5].enableEmission = horizontal;
		
		butterflies[6].enableEmission = vertical;
		butterflies[7].enableEmission = vertical;
		
		starParticles[0].enableEmission = horizontal;
		starParticles[1].enableEmission = horizontal;

		starParticles[2].enableEmission = vertical;
		starParticles[3].enableEmission = vertical;
	}

	public void Signal()
	{
	}

	
	public override void Prepare()
	{
	}

	
	/// <summary>
	/// Merging with another line effect always gives a cross, whatever directions the other one
	/// has.
	/// </summary>
	public void Combine( LineDestroyEffect other)
	{
		SetDirections(true,true);
		
	}
	
	public override void Trigger()
	{
		if(isTriggered)
			return;
		
		isTriggered = true;
		
		Prepare();
		
		if(horizontal == false && vertical == false)
			Debug.LogError("ce pula mea?");
		
		if(horizontal)
		{
			// One lock for each coroutine started below, matching the single Unlock that each
			// DestroyLine calls at its end.
			baseBoard.Lock();
			baseBoard.Lock();
			
			lockCount += 2;
			StartCoroutine(DestroyLine( 0, 1 ));
			StartCoroutine(DestroyLine( 0, -1 ));
			
		}
		
		if(vertical)
		{
			baseBoard.Lock();
			baseBoard.Lock();
			
			lockCount += 2;
			StartCoroutine(DestroyLine( 1, 0 ));
			StartCoroutine(DestroyLine( -1, 0 ));
			
		}
	}
	
	
	public void StopPreview()
	{
	}
	
	
	public void Preview()
	{
		if(horizontal)
		{
			EffectPreview(0,1);
			EffectPreview(0,-1);
		}
		
		if(vertical)
		{
			EffectPreview(1,0);
			EffectPreview(-1,0);
		}
		
		
	}
	protected void EffectPreview(int dr,int dc)
	{

		int r = GridPos.row;
		int c = GridPos.col;
		
		// One more than the longest side; the loop normally stops earlier, at the first position
		// off the board.
		int max = board.Cols > board.Rows ? board.Cols : board.Rows;
		max++;
		int newRow = r;
		int newCol = c;
		
		for(int i = 0; i < max; i++)
		{
			if(board.ValidTilePos(newRow,newCol) == false)
				break;
				
			NormalSlot s = board.SlotAt(newRow,newCol);
			if(s != null)
			{
				s.Highlight(true);
				BaseTile t = board.TileAt(newRow,newCol);
				if(t != null)
				{
					if(t.canBeDestroyed)
					{
						t.UnFade();
						t.ShowButterfly();
					}
					
					
					// A blocking tile is still highlighted, but the preview stops there.
					if(!t.canLineDestroyerPassThrough)
						break;
				}
			}
			
			newRow += dr;
			newCol += dc;


		}
	}
	
	protected IEnumerator DestroyLine( int dr,int dc )
	{
		SetVisible(false);
		
		GameObject trailEffect = SpawnMainDestroyEffect(Quaternion.identity, 8);
		
		int row = GridPos.row;
		int col = GridPos.col;
		
		// The sweep covers as many cells as the longest board side, so it reaches the far edge
		// from any start, as the preview does.
		int max = board.Cols > board.Rows ? board.Cols : board.Rows;

		int r = row;
		int c = col;
		
		for(int i = 0; i < max; i++)
		{
			Vector3 newTrailPos = (Vector3)ScreenPosition(r, c) + Vector3.back;
			// The trail glides to this cell only when the cell one step back along the sweep is on
			// the board.
			if (board.ValidTilePos(r - dr, c - dc))
			{
				iTween.MoveTo(trailEffect, iTween.Hash("position", newTrailPos, "time", effectDelayEachTile, "easetype", iTween.EaseType.linear, "islocal", true));
			}
			BaseTile t = board.TileAt(r,c);
			if(t != null)
			{
				if(t.canBeDestroyed )
				{
					if(t.attachedEffect != null )
					{
						baseBoard.AddEffectToTrigger(t.attachedEffect,t.TileColor);
						t.attachedEffect = null;
					}
					// A colour bomb hit by the line takes this effect's colour as its target.
					if(t.GetType() == typeof(ColorBombTile))
					{
						(t as ColorBombTile).targetColor = tileColor;
					}
					
					
					baseBoard.BreakTile( t, false, false ,false);
				}

				if(!t.canLineDestroyerPassThrough)
				{
					// Waiting out the remaining steps makes a blocked sweep last as long as a full
					// one: with max 9 and a blocker at i = 3, three 0.05 s steps plus 0.05 × 6
					// give 0.45 s, the same as nine steps.
					yield return new WaitForSeconds(effectDelayEachTile * (max - i));
					break;
				}
				
			}
			r += dr;
			c += dc;


			yield return new WaitForSeconds(effectDelayEachTile);
		}
		
		
		
		baseBoard.Unlock();
		// Clears both directions, which also switches every emitter off through InitVisuals.
		SetDirections(false,false);
		yield return new WaitForSeconds(0.5f);
		ObjectPoolManager.Instance.Destroy(PoolId.LineDestroyerEffect, trailEffect);
		lockCount--;
		
		if(lockCount == 0 )
		{
			ReturnToObjectPool();
		}
	}
	
	public void ReturnToObjectPool()
	{
		isTriggered = false;
		
		SetDirections(false,false);
		ObjectPoolManager.Instance.Destroy(PoolId.LineDestroyer, gameObject);
	}
	
	protected GameObject SpawnMainDestroyEffect(Quaternion rot,float numtiles)
	{
		Vector2 pos = transform.position + Vector3.back;
		return ObjectPoolManager.Instance.Spawn(PoolId.LineDestroyerEffect, pos, rot);
	}
}
