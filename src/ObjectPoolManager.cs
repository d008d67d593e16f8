using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pools of inactive copies of a prefab, one per PoolId. A pool that runs out makes one more copy.
/// </summary>
public class ObjectPoolManager
{
	private class Pool
	{
		public GameObject prefab;
		public GameObject parent;
		public Stack<GameObject> free = new Stack<GameObject>();
	}

	private static ObjectPoolManager instance;

	private Dictionary<PoolId, Pool> pools = new Dictionary<PoolId, Pool>();

	public static ObjectPoolManager Instance
	{
		get
		{
			if(instance == null)
			{
				instance = new ObjectPoolManager();
			}
			return instance;
		}
	}

	public void CreatePool(PoolId id, GameObject prefab, int count)
	{
		CreatePool(id, prefab, null, count);
	}

	/// <summary>
	/// Replaces any pool of that id; the copies are made at once, under parent when given.
	/// </summary>
	public void CreatePool(PoolId id, GameObject prefab, GameObject parent, int count)
	{
		Pool pool = new Pool();
		pool.prefab = prefab;
		pool.parent = parent;
		pools[id] = pool;

		for(int i = 0; i < count; i++)
		{
			pool.free.Push(MakeCopy(pool));
		}
	}

	/// <summary>
	/// Hands out an active copy at the given world position and rotation.
	/// </summary>
	public GameObject Spawn(PoolId id, Vector3 position, Quaternion rotation)
	{
		Pool pool = pools[id];
		GameObject go = pool.free.Count > 0 ? pool.free.Pop() : MakeCopy(pool);

		go.transform.position = position;
		go.transform.rotation = rotation;
		go.SetActive(true);
		return go;
	}

	/// <summary>
	/// Deactivates the copy and gives it back to its pool.
	/// </summary>
	public void Destroy(PoolId id, GameObject go)
	{
		go.SetActive(false);

		Pool pool;
		if(pools.TryGetValue(id, out pool))
		{
			pool.free.Push(go);
		}
	}

	/// <summary>
	/// Forgets every pool; the copies go with their scene.
	/// </summary>
	public void Clear()
	{
		pools.Clear();
	}

	private GameObject MakeCopy(Pool pool)
	{
		GameObject go = Object.Instantiate(pool.prefab) as GameObject;
		if(pool.parent != null)
		{
			go.transform.parent = pool.parent.transform;
		}
		go.SetActive(false);
		return go;
	}
}
