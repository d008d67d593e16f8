/*
 * Keeps the selected level in static fields and builds its LevelData, preferring a downloaded
 * level file and falling back to a bundled resource.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour
{
	protected static LevelData currentLevelData = null;
	protected static int currentLevelIndex;
	protected static bool currentLevelFGM;

	public static void UnloadCurrentLevel()
	{
		// Index and set flag are kept, so ReloadCurrentLevel can rebuild the data later.
		currentLevelData = null;
	}

	public static void ReloadCurrentLevel()
	{
		bool bResourceLevel = false;
		string sLevelDownloadedFile = LevelsServerManager.Instance.GetLevelFilePath(currentLevelFGM, 
			                                                                        currentLevelIndex.ToString("D2"));
		
		string sLevelToBeLoaded;
		// An empty path means no downloaded copy. Index 3 in the normal set then loads the
		// resource "Levels/normal/Level03", since D2 pads to two digits.
		if (sLevelDownloadedFile == string.Empty)
		{
			sLevelToBeLoaded = LevelManager.currentLevelFGM ? "Levels/fgm/Level" : "Levels/normal/Level";
			sLevelToBeLoaded += LevelManager.currentLevelIndex.ToString("D2");
			bResourceLevel = true;
		}
		else
		{
			sLevelToBeLoaded = sLevelDownloadedFile;
		}

		
		// Each reload creates a fresh LevelData instead of reusing the old one.
		currentLevelData = new LevelData();
		currentLevelData.Load(sLevelToBeLoaded , bResourceLevel);
	}

	public static void SetCurrentLevel(int index, bool fgm)
	{
		currentLevelIndex = index;
		currentLevelFGM = fgm;
		ReloadCurrentLevel();
	}
	
	public static LevelData GetCurrentLevel()
	{		
		return currentLevelData;
	}
	
	public static bool CurrentLevelIsFGM()
	{
		return false;
	}

	public static int CurrentLevelIndex()
	{
		return currentLevelIndex;
	}
}
