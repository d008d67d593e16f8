using System.IO;
using UnityEngine;

/// <summary>
/// Downloaded level files, kept as persistentDataPath/levels/normal/LevelNN.xml (levels/fgm for
/// FGM levels). Nothing in the game downloads them.
/// </summary>
public class LevelsServerManager
{
	private static LevelsServerManager instance;

	public static LevelsServerManager Instance
	{
		get
		{
			if(instance == null)
			{
				instance = new LevelsServerManager();
			}
			return instance;
		}
	}

	/// <summary>
	/// The full path of the downloaded file, read from disk by LevelData.Load; string.Empty when
	/// there is none, so the bundled resource loads.
	/// </summary>
	public string GetLevelFilePath(bool fgm, string levelNumberD2)
	{
		string path = Path.Combine(Application.persistentDataPath, "levels", fgm ? "fgm" : "normal", "Level" + levelNumberD2 + ".xml");
		return File.Exists(path) ? path : string.Empty;
	}
}
