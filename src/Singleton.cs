using UnityEngine;

/// <summary>
/// One live instance of T: the one in the scene, else a new GameObject holding T, whose Awake has
/// run by the time Instance returns.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if(instance == null)
			{
				instance = Object.FindObjectOfType(typeof(T)) as T;
				if(instance == null)
				{
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return instance;
		}
	}

	/// <summary>
	/// True when an instance is alive; never creates one.
	/// </summary>
	public static bool HasInstance()
	{
		return instance != null;
	}
}
