/*
 * Checks that level 1 loads from its bundled XML file into LevelData with the expected board, win
 * and lose conditions, star milestones and powerups, and that a copy under the data folder's
 * levels/normal directory is read instead of the bundled file. Test parallelism is switched off
 * for the whole assembly because the engine loop, the managers and the user data are shared static
 * state.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LevelFileTests
{
	/// <summary>
	/// xUnit builds a new instance for every test, so each test starts with its own empty temporary
	/// data folder and no downloaded level file carries over.
	/// </summary>
	public LevelFileTests()
	{
		EngineLoop.Reset(Directory.CreateTempSubdirectory("game-test").FullName);
	}

	[Fact]
	public void BundledLevelGivesItsBoardConditionsAndPowerups()
	{
		LevelManager.SetCurrentLevel(1, false);
		LevelData level = LevelManager.GetCurrentLevel();

		Assert.Equal(6, level.numRows);
		Assert.Equal(6, level.numCols);
		Assert.Equal(18, level.slotData[5, 5]);
		Assert.Equal(LevelData.RANDOM_COLOR, level.tileData[0, 3]);
		Assert.Equal(0, level.specialTileData[2, 1]);
		Assert.Equal(1000, level.winConditionScore.AmountRequired());
		Assert.Empty(level.winConditionsTiles);
		Assert.True(level.loseConditionMoves.Active);
		Assert.Equal(20, level.loseConditionMoves.GetAmountRemaining());
		Assert.False(level.loseConditionTime.Active);
		Assert.Equal(new[] { 1000, 2000, 3000 }, level.starMilestones);
		// The powerup checks read PowerupManager after SetCurrentLevel, so they rely on the level
		// load having set those powerups.
		Assert.Equal(Powerup.Types.AddMoves, PowerupManager.Instance.GetLoseConditionPowerup().Type);
		Assert.Equal(4, PowerupManager.Instance.GetSelectablePowerups().Count(p => p != null));
	}

	[Fact]
	public void DownloadedLevelFileLoadsBeforeTheBundledOneAndABlankCellIsRejected()
	{
		string bundled = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Levels/normal/Level01.xml"));
		string path = Path.Combine(Application.persistentDataPath, "levels", "normal", "Level01.xml");
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		// Only NumMoves changes, from 20 to 7, so reading 7 shows that the copy in the data folder
		// was loaded.
		File.WriteAllText(path, bundled.Replace("\"NumMoves\" value=\"20\"", "\"NumMoves\" value=\"7\""));

		LevelManager.SetCurrentLevel(1, false);
		Assert.Equal(7, LevelManager.GetCurrentLevel().loseConditionMoves.GetAmountRemaining());

		// Blanking the third cell of a data row that reads all 18s leaves an empty field between
		// two commas, and the load must then throw FormatException.
		File.WriteAllText(path, bundled.Replace("18,18,18,18,18,18\n</data>", "18,18,,18,18,18\n</data>"));
		Assert.Throws<FormatException>(() => LevelManager.SetCurrentLevel(1, false));
	}
}
