/*
 * Drives level endings, the pause menu, power-ups, tutorials and companions in two ways, and
 * checks both what is shown and what is saved. Most facts build a data folder with a prepared save
 * through DataWithSave, run the host from its start with PlayFromMap, and read numbers and grids
 * out of the printed screens. They then reopen the same folder with Saved to see what the run
 * wrote. The last two facts instead load a level in this process with StartLevel and inspect live
 * objects, so they can see tiles, the pointer and mask holes directly. xUnit builds a new instance
 * per fact, so the constructor resets the engine and the user data before every fact.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The end of a level, the pause menu, power-ups and tutorials (J16-J20) through the host as a
/// player drives it, from a save the test writes through UserData; and the companions' reach on
/// the board, played in this process on a level loaded straight into scene "mixedScene".
/// </summary>
public class EndOfLevelTests
{
	/// <summary>
	/// Each fact gets its own temporary folder as the engine's data path, so saves and level files
	/// written by one fact are never seen by another. UserData is reset after the engine, so the
	/// shared instance starts from its reset state and not from an earlier fact's load.
	/// </summary>
	public EndOfLevelTests()
	{
		EngineLoop.Reset(Directory.CreateTempSubdirectory("game-test").FullName);
		UserData.Instance.Reset();
	}

	/// <summary>Power-up stock in the save's order: moves, time, Gus, Jacqueline, Matilda, Teddy, wand, butterfly.</summary>
	static string DataWithSave(int unlocked, int lives, params int[] powerups)
	{
		// With no stock given, eight zeros are saved, one per type in the order above. For
		// example, DataWithSave(24, 5, 0, 1, 0, 0, 0, 0, 0, 0) saves level 24 unlocked, five lives
		// and one time power-up.
		return HostRun.DataWithSave(saved =>
		{
			saved.lastLevelUnlocked = unlocked;
			saved.SetLives(lives);
			saved.SetPowerups(powerups.Length > 0 ? powerups : new int[8]);
		});
	}

	/// <summary>
	/// Points the engine at the folder a host run used and loads its local save into a freshly
	/// reset UserData; a failed load fails the fact. It resets the engine again, so it belongs
	/// after the run and after any in-process checks.
	/// </summary>
	static UserData Saved(string data)
	{
		EngineLoop.Reset(data);
		UserData.Instance.Reset();
		Assert.True(UserData.Instance.Load(UserData.LOCAL_SAVE_FILE));
		return UserData.Instance;
	}

	/// <summary>
	/// Runs the host from its start: intro, main menu Play, the level's icon on the map, Play in
	/// its prompt, a settled board; then the commands. Returns what each "screen" printed and,
	/// last, the whole output, in which nothing failed.
	/// </summary>
	static string[] PlayFromMap(string data, int level, params string[] commands)
	{
		// HostRun.ToLevel gives the steps up to the level's Play prompt, and the extra wait 6 lets
		// the board settle before the fact's own commands run.
		string output = HostRun.Run(data, HostRun.ToLevel(level).Append("wait 6")
			.Concat(commands).ToArray());
		Assert.DoesNotContain("Error:", output);
		// The whole output goes after the screens, so views[views.Length - 1] is the full
		// transcript and not a screen; screens are indexed from 0 in the order of the fact's
		// screen commands.
		return HostRun.Views(output).Append(output).ToArray();
	}

	static int Number(string view, string pattern)
	{
		// Parses the first capture group of the first match; when the pattern does not match,
		// int.Parse throws and the fact fails.
		return int.Parse(Regex.Match(view, pattern).Groups[1].Value);
	}

	/// <summary>Level n in scene "mixedScene", loaded in this process as the host would after the intro, settled.</summary>
	static ConnectGame StartLevel(int level, StringWriter log, Powerup.Types companion = Powerup.Types.None)
	{
		// The log writer gets everything the commands print, so facts can look in it for "Error:";
		// the one-second run lets start-up finish before the level is chosen.
		Commands.Start(Application.persistentDataPath, log);
		EngineLoop.Run(1f);
		LevelManager.SetCurrentLevel(level, false);
		if(companion != Powerup.Types.None)
		{
			// Adds one minus the current count, so the stock ends at exactly one whatever the save
			// held: with 0 it adds 1, with 3 it adds -2.
			PowerupManager.Instance.AddPowerup(companion, 1 - PowerupManager.Instance.GetPowerupCount(companion));
			PowerupManager.Instance.SetSelectedPowerup(companion);
		}
		Application.LoadLevel("mixedScene");
		EngineLoop.Run(6f);
		return (ConnectGame)UnityEngine.Object.FindObjectOfType(typeof(ConnectGame));
	}

	static GameObject[] MaskedObjects()
	{
		// Collects, in the order of EngineLoop.LiveObjects, the object each live mask hole
		// uncovers.
		return EngineLoop.LiveObjects.Select(o => o.GetComponent<TutorialMaskHole>()).Where(h => h != null).Select(h => h.maskedObject).ToArray();
	}

	[Fact]
	public void WinningRunsTheFreeFallSavesTheResultAndShowsLevelCompleteThenTheRewardAndTheMap()
	{
		string data = DataWithSave(7, 5);
		// The six-tile drag down column 5 is a single move; wait 12 covers the free fall and the
		// end, then the two Continue taps pass the reward screen and reach the map.
		string[] views = PlayFromMap(data, 7, "drag 5,0 5,1 5,2 5,3 5,4 5,5", "wait 1", "screen", "wait 12", "screen",
			"tap ButtonContinue", "wait 1", "screen", "tap ButtonContinue", "wait 4", "screen");
		// Score and stars are read from the level complete screen so they can be checked against
		// the save afterwards.
		int score = Number(views[1], "text TextScore: Score (\\d+)");
		int stars = Number(views[1], "stars (\\d)\n");

		// Level 7 starts with three moves: one drag leaves Moves 2.
		Assert.Contains("hud: Moves 2 | Score 1030", views[0]);
		// The free fall message is looked for in the full transcript, since it passes between the
		// screens taken.
		Assert.Contains("OnWindowShown - UIFreeFallMessage", views[views.Length - 1]);
		Assert.Contains("hud: Moves 0 | Score " + score, views[1]);
		Assert.True(score > 1030);
		Assert.Contains("window LevelComplete (top)", views[1]);
		Assert.Contains("text TextBestScore: Best score " + score, views[1]);
		Assert.Contains("text TextRewardTop: Extra moves unlocked!", views[2]);
		Assert.Contains("7 unlocked " + stars + "*, 8 current", views[3]);
		UserData saved = Saved(data);
		// The save indexes levels from zero, so level 7's score and stars sit at index 6.
		Assert.Equal(score, saved.GetLevelScore(false, 6));
		Assert.Equal(stars, saved.GetLevelStars(6));
		Assert.Equal(8, saved.lastLevelUnlocked);
		// The saved extra-moves stock goes from zero to two after the level 7 reward.
		Assert.Equal(2, saved.GetPowerups()[(int)Powerup.Types.AddMoves]);

		// Three plain tiles and four moves left: the arrows go to the tiles there are, and every
		// move left is still used up.
		string small = DataWithSave(1, 5);
		// One 3x3 layer with the given top row and two rows of zeros below it.
		string Layer(string name, string top) => "<layer name=\"" + name + "\" width=\"3\" height=\"3\"><data>\n" + top + "\n0,0,0\n0,0,0\n</data></layer>";
		Directory.CreateDirectory(Path.Combine(small, "levels", "normal"));
		// Written into the data folder so level 1 is this 3x3 board with a target of 10 and five
		// moves.
		File.WriteAllText(Path.Combine(small, "levels", "normal", "Level01.xml"), "<map width=\"3\" height=\"3\"><properties><property name=\"TargetScore\" value=\"10\"/>"
			+ "<property name=\"NumMoves\" value=\"5\"/><property name=\"TileSpawnRule\" value=\"O|O|O\"/></properties>" + Layer("Slots", "18,18,18") + Layer("Tiles", "1,1,1") + Layer("Specials", "0,0,0") + "</map>");
		// One three-tile drag leaves four moves; the fact checks that they reach zero before the
		// level complete window.
		string won = PlayFromMap(small, 1, "drag 0,0 0,1 0,2", "wait 12", "screen")[0];
		Assert.Contains("hud: Moves 0 | Score ", won);
		Assert.Contains("window LevelComplete (top)", won);
	}

	[Fact]
	public void LosingOffersThePowerUpThenTheStoreThenLevelFailedWhoseRetryRestarts()
	{
		// Level 24 is timed; the save holds five lives and one time power-up, in the second slot.
		string data = DataWithSave(24, 5, 0, 1, 0, 0, 0, 0, 0, 0);
		// Screens in order: after time runs out, the power-up offer, after using it, the store
		// once time runs out again with no stock, the failed window after Close and No, and the
		// board after Retry.
		string[] views = PlayFromMap(data, 24, "drag 5,0 5,1 5,2", "wait 61", "screen", "wait 2", "screen",
			"tap ButtonYes", "wait 1", "screen", "wait 19", "tap ButtonYes", "wait 1", "screen",
			"tap ButtonClose", "wait 1", "tap ButtonNo", "wait 1", "pause", "resume", "screen", "tap ButtonRetry", "wait 6", "screen");

		Assert.Contains("text Message: Level failed", views[0]);
		Assert.Contains("window UsePowerup (top)\n  text TextFail: Out of time!", views[1]);
		Assert.Contains("button ButtonPower: 1", views[1]);
		// After the extra time is used, no window is left over the board.
		Assert.Contains("hud: Time 14 | Score 300", views[2]);
		Assert.DoesNotContain("window", views[2]);
		Assert.Contains("window StoreMenu (top)\n  text TextTitle: Store\n  text TextDescription: Extra time", views[3]);
		Assert.Contains("button ButtonPower: +", views[3]);
		Assert.Contains("window LevelFailed (top)\n  text TextLevelTitle: Level 24\n  text TextLifeLost: You lost a life.", views[4]);
		Assert.Contains("hud: Time 60 | Score 0", views[5]);
		Assert.DoesNotContain("window", views[5]);
		// views[6] is the full transcript: pause and resume while the failed window is up never
		// open the in-game menu.
		Assert.DoesNotContain("InGameMenu", views[6]);
		UserData saved = Saved(data);
		// The one time power-up was spent, and failing cost one of the five lives.
		Assert.Equal(0, saved.GetPowerups()[(int)Powerup.Types.AddTime]);
		Assert.Equal(4, saved.GetLives());
	}

	[Fact]
	public void LosingLevelSevenOffersFiveMovesForFreeAndPlayGoesOn()
	{
		string data = DataWithSave(7, 5);
		// Three drags of three tiles use up level 7's three moves, so the third ends the level and
		// the free five-move offer appears.
		string[] views = PlayFromMap(data, 7, "drag 5,0 5,1 5,2", "wait 2", "drag 5,3 5,4 5,5", "wait 2", "drag 5,0 5,1 5,2", "wait 6", "screen",
			"tap ButtonOk", "wait 1", "screen", "drag 5,3 5,4 5,5", "wait 1", "screen");

		Assert.Contains("window UsePowerUpTutorial (top)\n  text TextFail: Level failed\n  text TextNoWorry: Don't worry!", views[0]);
		Assert.Contains("hud: Moves 0 | Score 900", views[0]);
		// After Ok the board is ready again with five moves and the score kept, and the next drag
		// uses one of them.
		Assert.Contains("level 7: 6x6, ready", views[1]);
		Assert.Contains("hud: Moves 5 | Score 900", views[1]);
		Assert.Contains("hud: Moves 4 | Score 1200", views[2]);
		// The five moves came free: the saved extra-moves stock stays at zero.
		Assert.Equal(0, Saved(data).GetPowerups()[(int)Powerup.Types.AddMoves]);
	}

	[Fact]
	public void RetryingAFailedLevelWithNoLivesLeftReturnsToTheMapWithTheLivesShop()
	{
		string data = DataWithSave(24, 1);
		// With one life, the loss and No leave none, so Retry goes to the map with the lives shop
		// instead of restarting.
		string[] views = PlayFromMap(data, 24, "drag 5,0 5,1 5,2", "wait 63", "tap ButtonNo", "wait 1", "tap ButtonRetry", "wait 6", "screen");

		Assert.Contains("scene: saga", views[0]);
		Assert.Contains("lives 0", views[0]);
		Assert.Contains("window BuyLifes (top)", views[0]);
	}

	[Fact]
	public void PauseButtonOrEscapeOpensTheMenuWhoseButtonsResumeRetryLeaveAndToggleSound()
	{
		string data = DataWithSave(24, 5);
		string[] views = PlayFromMap(data, 24, "key escape", "wait 1", "screen", "tap ButtonSFX", "tap ButtonMusic", "wait 1", "screen",
			"tap ButtonContinue", "wait 2", "screen", "tap UI_PauseLandscape", "wait 1", "tap ButtonRetry", "wait 6", "screen",
			"drag 5,0 5,1 5,2", "wait 2", "pause", "resume", "wait 1", "screen", "tap ButtonExit", "wait 1", "screen", "wait 6", "screen");

		// With the menu open the clock stands at 60 after a wait of 1; after Continue and a wait
		// of 2 it reads 58.
		Assert.Contains("window InGameMenu (top)\n  text TextLevelName: Level 24", views[0]);
		Assert.Contains("hud: Time 60", views[0]);
		Assert.Contains("button ButtonSFX: Sound on\n  button ButtonMusic: Music on", views[0]);
		Assert.Contains("button ButtonSFX: Sound off\n  button ButtonMusic: Music off", views[1]);
		Assert.Contains("music: game_music (stopped)", views[1]);
		Assert.Contains("hud: Time 58", views[2]);
		Assert.DoesNotContain("window", views[2]);
		Assert.Contains("hud: Time 60 | Score 0", views[3]);
		// views[7] is the full transcript; the text between the first Retry and the next drag
		// shows that retrying from the pause menu shows no lost-life window.
		Assert.DoesNotContain("LostLife", views[7].Split("> tap ButtonRetry")[1].Split("> drag")[0]);
		Assert.Contains("window InGameMenu (top)", views[4]);
		Assert.Contains("hud: Time 57 | Score 300", views[4]);
		// Leaving through Exit shows the lost-life window, and the map then shows one life fewer,
		// 4 of 5.
		Assert.Contains("window LostLife (top)", views[5]);
		Assert.Contains("scene: saga", views[6]);
		Assert.Contains("lives 4", views[6]);
	}

	[Fact]
	public void PowerUpsActOnTheBoardUseTheStockAndOpenTheStoreWhenNoneIsLeft()
	{
		// No move or time stock and one each of Gus, Jacqueline, Matilda, Teddy, the wand and the
		// butterfly.
		string data = DataWithSave(22, 5, 0, 0, 1, 1, 1, 1, 1, 1);
		string[] views = PlayFromMap(data, 22, "screen", "tap Butterfly(Clone)", "drag 3,0", "wait 4", "screen",
			"tap WishMagic(Clone)", "drag 6,6", "wait 3", "screen", "tap Mathilda(Clone)", "drag 3,3", "wait 5", "screen",
			"tap Butterfly(Clone)", "wait 1", "screen");
		// Screen 0 is the board before any power-up, screen 3 the board after Matilda.
		string[][] before = HostRun.Grid(views[0]), recoloured = HostRun.Grid(views[3]);

		Assert.Equal(new[] { "R", "B", "G", "O", "P", "R", "B" }, before[3]);
		Assert.Contains("Score 1500 |", views[1]);
		Assert.Contains("Score 1600 |", views[2]);
		for(int r = 0; r < 7; r++)
		{
			// Columns 2 to 4 hold G, O and P down every row, as row 3 shows; Matilda on 3,3, an O
			// tile, turns the 3x3 block of rows 2 to 4 and columns 2 to 4 to O, and the other rows
			// keep G, O and P.
			Assert.Equal(r >= 2 && r <= 4 ? new[] { "O", "O", "O" } : new[] { "G", "O", "P" }, recoloured[r].Skip(2).Take(3));
		}
		// The second butterfly tap finds no stock and opens the store instead of acting.
		Assert.Contains("window StoreMenu (top)\n  text TextTitle: Store\n  text TextDescription: Butterflies", views[4]);
		// Every companion, the wand and the butterfly were spent, so the saved stock is all zeros.
		Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 0, 0 }, Saved(data).GetPowerups());
	}

	[Fact]
	public void TutorialLevelLetsEachStepPickOnlyItsTilesSkipsOnATapAndForcesItsPowerUp()
	{
		string data = DataWithSave(20, 5);
		// Screens: after a drag on tiles the first step does not show, after the steps up to the
		// forced power-up, after a drag and a butterfly tried then, and after the wand and a
		// ten-tile drag.
		string[] views = PlayFromMap(data, 20, "drag 5,3 5,4 5,5", "wait 2", "screen", "drag 5,0 5,1 5,2", "wait 2", "tapat 640 740", "wait 1",
			"drag 3,0 3,1 3,2 4,2 5,2 5,1 5,0 4,0 3,0", "wait 4", "drag 4,4 5,4", "wait 5", "screen",
			"drag 5,0 5,1 5,2", "wait 2", "tap Butterfly(Clone)", "drag 5,3", "wait 2", "screen", "tap WishMagic(Clone)", "drag 5,3", "wait 4",
			"drag 5,0 5,1 5,2 4,2 4,1 4,0 3,0 3,1 3,2 2,2", "wait 6", "screen");
		string output = views[views.Length - 1];

		// The first drag was not the step's tiles, so no move was used and the score stays 0.
		Assert.Contains("hud: Moves 15 | Score 0", views[0]);
		// 15 less three accepted moves gives 12: the 5,0 to 5,2 drag, the loop, and the two-tile
		// drag; tapat 640 740 skipped a step without using a move.
		Assert.Contains("hud: Moves 12 |", views[1]);
		Assert.Equal(new[] { "R|", "R", "R", "B", "B", "B" }, HostRun.Grid(views[1])[5]);
		Assert.Contains("hud: Moves 12 |", views[2]);
		// While the step forces the wand, the drag and the butterfly change nothing: same moves,
		// same grid.
		Assert.Equal(HostRun.Grid(views[1]), HostRun.Grid(views[2]));
		Assert.Contains("hud: Moves 11 |", views[3]);
		Assert.Contains("R+", views[3]);
		// All six tutorial steps were reported once each and in order.
		Assert.Equal(Enumerable.Range(1, 6).Select(s => "tutorial_step_" + s).ToArray(),
			Regex.Matches(output, "FTUE (tutorial_step_\\d)").Select(m => m.Groups[1].Value).ToArray());
		// The save held no wands, and the stock is zero again after the forced use.
		Assert.Equal(0, Saved(data).GetPowerups()[(int)Powerup.Types.WishMagicTile]);
	}

	[Fact]
	public void TutorialStepsShowTheirTextPointerAndMaskHoles()
	{
		StringWriter log = new StringWriter();
		ConnectGame game = StartLevel(20, log);
		BoardVisuals hud = game.boardVisuals;

		// The text's line breaks are turned into " / " so it can be compared as one line.
		Assert.Equal("Connect the three red tiles the hand shows / you.", game.tutorialText.GetComponent<TextMesh>().text.Replace("\n", " / "));
		Assert.False(game.tutorialPointer.freezed);
		// The first step uncovers only the goal icon's parent.
		Assert.Equal(new[] { hud.goalIcon[0].transform.parent.gameObject }, MaskedObjects());

		Commands.Run("drag 5,0 5,1 5,2");
		EngineLoop.Run(2f);
		Assert.True(game.tutorialPointer == null);
		// After the first step's drag the pointer is gone, and the holes now uncover the move
		// displays of both orientations.
		Assert.Equal(new[] { hud.moveDisplayPortrait.transform.parent.gameObject, hud.moveDisplayLandscape.transform.parent.gameObject }, MaskedObjects());

		Commands.Run("tapat 640 740");
		// The tap moves the pointer onto board cell 3,0 and leaves no mask holes.
		Assert.Equal(game.GetBoardPosition(new GridCoord(3, 0)), game.tutorialPointer.transform.localPosition);
		Assert.Empty(MaskedObjects());

		Commands.Run("drag 3,0 3,1 3,2 4,2 5,2 5,1 5,0 4,0 3,0");
		EngineLoop.Run(4f);
		Commands.Run("drag 4,4 5,4");
		EngineLoop.Run(5f);
		UIPowerup wand = hud.powerupMenuLandscape.GetUiPowerUp(Powerup.Types.WishMagicTile);
		Assert.True(game.tutorialPointer.freezed);
		// The pointer is frozen on the wand icon, 20 units back along z from it, and both holes
		// uncover objects named Powerup2.
		Assert.Equal(wand.transform.position + Vector3.back * 20f, game.tutorialPointer.transform.position);
		Assert.Equal(new[] { "Powerup2", "Powerup2" }, MaskedObjects().Select(o => o.name));
		Assert.DoesNotContain("Error:", log.ToString());
	}

	/// <summary>
	/// Level 24 (a row of one colour each) in scene "mixedScene" with the companion chosen and in
	/// stock, used on the purple tile at row 2, column 2: which of the tiles there before are gone,
	/// and what the board holds after.
	/// </summary>
	[Theory]
	[InlineData(Powerup.Types.Gus, "Gus", 1, 3, 1, 3)]
	[InlineData(Powerup.Types.Jacqueline, "Jacqueline", 0, 5, 2, 2)]
	[InlineData(Powerup.Types.Matilda, "Mathilda", 1, 3, 1, 3)]
	[InlineData(Powerup.Types.Teddy, "Teddy", 0, -1, 0, -1)]
	public void CompanionActsOnItsAreaAroundTheChosenTile(Powerup.Types companion, string icon, int top, int bottom, int left, int right)
	{
		StringWriter log = new StringWriter();
		ConnectGame game = StartLevel(24, log, companion);
		Board board = game.board;
		// The count label of the companion's icon in the landscape power-up menu, read before and
		// after the use.
		TextMesh shown = game.boardVisuals.powerupMenuLandscape.GetUiPowerUp(companion).transform.Find("PowerupCount").GetComponent<TextMesh>();
		Assert.Equal("1", shown.text);
		// With one in stock, the companion shows after the butterfly and the wand.
		Assert.Equal(new[] { Powerup.Types.ButterflyTile, Powerup.Types.WishMagicTile, companion }, PowerupManager.Instance.GetVisiblePowerups().Select(p => p.Type));
		// Keeps the tile objects themselves, so the check after the use asks whether each original
		// tile now compares equal to null, not what fills its cell.
		BaseTile[,] before = new BaseTile[6, 6];
		for(int r = 0; r < 6; r++)
		{
			for(int c = 0; c < 6; c++)
			{
				before[r, c] = board[r, c];
			}
		}

		Commands.Run("tap " + icon + "(Clone)");
		Commands.Run("drag 2,2");
		EngineLoop.Run(6f);

		Assert.DoesNotContain("Error:", log.ToString());
		for(int r = 0; r < 6; r++)
		{
			for(int c = 0; c < 6; c++)
			{
				// The area runs from top to bottom and left to right, both ends included: Gus
				// clears rows 1 to 3 and columns 1 to 3, Jacqueline all of column 2, Matilda the
				// same 3x3 as Gus less the chosen tile, and Teddy's 0 to -1 range clears nothing.
				bool inArea = r >= top && r <= bottom && c >= left && c <= right && !(companion == Powerup.Types.Matilda && r == 2 && c == 2);
				Assert.True(inArea == (before[r, c] == null), companion + " at " + r + "," + c);
			}
		}
		if(companion == Powerup.Types.Matilda)
		{
			// The cells around the chosen tile, a purple one, hold purple tiles after Matilda.
			Assert.All(new[] { board[1, 1], board[1, 3], board[3, 1], board[3, 3], board[2, 1] }, t => Assert.Equal(TileColors.Purple, t.TileColor));
		}
		if(companion == Powerup.Types.Teddy)
		{
			// Teddy removes nothing and instead gives the chosen tile a line effect that runs both
			// ways.
			LineDestroyEffect line = (LineDestroyEffect)board[2, 2].attachedEffect;
			Assert.True(line.vertical && line.horizontal);
		}
		// With the stock at zero the label shows "+" in place of a count.
		Assert.Equal("+", shown.text);
		Assert.Equal(0, PowerupManager.Instance.GetPowerupCount(companion));
	}
}
