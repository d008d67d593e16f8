/*
 * Holds the board object prefabs loaded from Resources/BoardObjects, indexed by component type and
 * tile colour, and instantiates them at board positions. The static board and tileRoot must be set
 * through SetBoard and SetTileRoot before the spawn methods run. The spawn methods read the
 * instance field directly, so the object must already exist, either through Instance or its own
 * Awake.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TilePrefabs : MonoBehaviour
{
	private static TilePrefabs instance = null;

	protected Transform tileRoot = null;
	protected static Board board = null;
	protected Dictionary <Type, BoardObject[]> tilePrefabs; // The tilePrefabs gets initialized in the Awake method.
	protected Vector2 tileSpacing = Vector2.one;

	public static TilePrefabs Instance {
		get {
			// With no instance yet, a new GameObject is created to host the component.
			if (instance == null) {
				GameObject go = new GameObject("Tile Prefabs");
				instance = go.AddComponent<TilePrefabs>();
				instance.InitPrefabs();
			}
			return instance;
		}
	}

	public void SetBoard(Board b)
	{
		board = b;
	}

	public void SetTileRoot( Transform root, Vector2 spacing )
	{
		tileRoot = root;
		tileSpacing = spacing;
	}

	protected void Awake() {
		InitPrefabs();
	}

	protected void InitPrefabs() {
		GameObject[] prefabs = Resources.LoadAll<GameObject>("BoardObjects");
		
		tilePrefabs = new Dictionary<Type, BoardObject[]>();
		
		foreach (GameObject go in prefabs) {
			BoardObject bo = go.GetComponent<BoardObject>();
			
			BoardObject[] tiles = null;
			// Each type gets an array of six slots, one per TileColors value; every prefab with
			// the same type fills its colour's slot.
			if( !tilePrefabs.TryGetValue( bo.GetType(), out tiles ) ) {
				tiles = new BoardObject[6];
			}
			
			// A second prefab with the same type and colour overwrites the first.
			tiles[ (int)bo.TileColor ] = bo;
			
			tilePrefabs[bo.GetType()] = tiles;
		}
	}
	
	public GameObject GetBoardObjectPrefab( Type type, TileColors color ) {
		// Returns null for a type with no loaded prefab.
		if( tilePrefabs.ContainsKey( type ) ) {
			if (tilePrefabs[type][(int)color] == null)
				Debug.LogError("cant find requested prefab for type " + type + " of color " + color);
			return tilePrefabs[type][(int)color].gameObject;
		}
		return null;
	}	

	public static BoardObject SpawnBoardObject( Type boType, int row, int col, float z = 0f, TileColors color = TileColors.None ) {
		GameObject boPrefab = instance.GetBoardObjectPrefab(boType, color);
		GameObject boInstance = UnityEngine.Object.Instantiate(boPrefab, Vector3.zero, Quaternion.identity) as GameObject;

		BoardObject bo = boInstance.GetComponent<BoardObject>();
		bo.transform.parent = instance.tileRoot;
		bo.transform.localScale = Vector3.one;
		bo.transform.localPosition = board.GetLocalPos( row, col, z );
		return bo;
	}
	
	public static BoardObject SpawnBoardBackObject( Transform backRoot, Type boType, int row, int col, bool even_rows, bool even_cols, float z = 0f ) {
		GameObject boPrefab = instance.GetBoardObjectPrefab(boType, TileColors.None);
		GameObject boInstance = UnityEngine.Object.Instantiate(boPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		BoardObject bo = boInstance.GetComponent<BoardObject>();
		bo.transform.parent = backRoot;
		bo.transform.localScale = Vector3.one;
		
		// Centres a board narrower than 8 in the backdrop, using integer division. For example, 6
		// columns with even_cols true give -(2+0)/2 = -1, and 5 columns with even_cols false give
		// -(3+1)/2 = -2.
		int colOffset = -(8-board.Cols + ((even_cols) ? 0 : 1))/2;
		int rowOffset = -(8-board.Rows + ((even_rows) ? 0 : 1))/2;
		
		bo.transform.localPosition = board.GetLocalPos( rowOffset+row, colOffset+col, z );
		
		return bo;
	}
	
	
	public void OnDestroy() {
		board = null;
		tileRoot = null;
		tilePrefabs.Clear();
		tilePrefabs = null;
		instance = null;
	}

}
