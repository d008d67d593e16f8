/*
 * Drives levels in two ways and checks the text views printed by each "screen" command.
 * PlayFromMap runs the host through HostRun from its start. PlayHere loads a level into mixedScene
 * in this process and feeds commands through Commands. Tests split a view into a tile grid with
 * HostRun.Grid and match its HUD, goal and layout lines. One test also reads every bundled level
 * XML and compares each cell's codes with the slot and tile objects on the built board.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

/// <summary>
/// Playing a level (J10-J15, J21) through the host as a player drives it, from the map with a
/// save that unlocks the level; and the board rules those jobs rest on, played in this process
/// on a level loaded straight into scene "mixedScene".
/// </summary>
public class PlayTests
{
	/// <summary>
	/// Each test gets a fresh data folder and a reset UserData singleton, so progress from one test
	/// never unlocks levels in another.
	/// </summary>
	public PlayTests()
	{
		EngineLoop.Reset(Directory.CreateTempSubdirectory("game-test").FullName);
		UserData.Instance.Reset();
	}

	/// <summary>
	/// Runs the host from its start with level n unlocked: intro, main menu Play, the level's icon
	/// on the map, Play in its prompt; then the commands (Settle first to play on a settled board).
	/// Asserts that nothing failed on the way.
	/// </summary>
	static string[] PlayFromMap(int level, params string[] commands)
	{
		// The save marks the level as the last unlocked one, which the map needs before that
		// level's icon will open the prompt.
		string data = HostRun.DataWithSave(saved => saved.lastLevelUnlocked = level);
		string output = HostRun.Run(data, HostRun.ToLevel(level)
			.Concat(commands).ToArray());
		// Any "Error:" anywhere in the host output fails the test, even if the later views look
		// right.
		Assert.DoesNotContain("Error:", output);
		string[] views = HostRun.Views(output);
		// A run that stops on the map or the prompt fails here, rather than later at an index into
		// views.
		Assert.Contains(views, v => v.Contains("level " + level + ":"));
		return views;
	}

	/// <summary>
	/// Six seconds of game time, run before any drag or grid check, so that the tiles have settled
	/// first.
	/// </summary>
	const string Settle = "wait 6";

	[Fact]
	public void LevelFromTheMapShowsItsSlotsTilesSpecialsGoalsMovesAndScore()
	{
		string[] views = PlayFromMap(13, Settle, "screen");

		Assert.Contains("level 13: 5x5, ready", views[0]);
		Assert.Equal(new[] { "R&/l", "R&/l", "R", "O", "P" }, HostRun.Grid(views[0])[2]);
		Assert.Equal(new[] { "O", "P", "O", "P/l", "O/l" }, HostRun.Grid(views[0])[3]);
		Assert.Contains("hud: Moves 20 | Score 0 | goals: goal_sew 4, 2\n", views[0]);
		Assert.Contains("goals: LinkSlot 0/4, LinkTile 0/2, score 0/300, stars 0", views[0]);
	}

	[Fact]
	public void ChainBreaksItsTilesScoresByLengthUsesAMoveAndRefillsWhileUndoAndTwoTilesChangeNothing()
	{
		// The first drag joins only two tiles. The second drag runs from 0,0 to 3,3 and steps back
		// onto 2,2, so the chain that breaks is 0,0 1,1 2,2. That gives three reds, 300 points and
		// one move.
		string[] views = PlayFromMap(3, Settle, "screen", "drag 0,0 1,1", "wait 1", "screen", "drag 0,0 1,1 2,2 3,3 2,2", "wait 2", "screen");

		// Equal grids and the unchanged 15 moves show that a two-tile chain neither breaks tiles
		// nor spends a move.
		Assert.Equal(HostRun.Grid(views[0]), HostRun.Grid(views[1]));
		Assert.Contains("hud: Moves 15 | Score 0", views[1]);
		string[][] after = HostRun.Grid(views[2]);
		Assert.Equal(new[] { "O", "P", "G" }, new[] { after[0][0], after[0][1], after[0][2] });
		Assert.Equal(new[] { "B", "B", "G", "P", "O" }, after[1]);
		Assert.Equal(new[] { "G", "G", "G", "B", "B" }, after[2]);
		Assert.Equal("R", after[3][3]);
		// The HUD's red count falls from 10 to 7, which matches Red 3/10 in the goal line.
		Assert.Contains("hud: Moves 14 | Score 300 | goals: goal_red 7, goal_blue 5", views[2]);
		Assert.Contains("goals: Red 3/10, Blue 0/5, score 300/500", views[2]);
	}

	[Fact]
	public void ClosingALoopAroundATileBreaksItTooUnlessTheLevelDisablesTheLasso()
	{
		// The drag goes round four cells and back to 0,1, closing a loop around 1,1. The same
		// commands run on level 18, which allows the lasso, and on level 4, which disables it.
		string[] loop = { Settle, "drag 0,1 1,2 2,1 1,0 0,1", "wait 2", "screen" };
		string lasso = PlayFromMap(18, loop)[0];
		string noLasso = PlayFromMap(4, loop)[0];

		// The lasso run scores 100 more than the same drag on level 4, where row 2 keeps B at
		// column 1.
		Assert.Contains("Score 510", lasso);
		Assert.Equal(new[] { "R", "P", "R", "B", "R" }, HostRun.Grid(lasso)[2]);
		Assert.Contains("level 4: 5x5, ready, no lasso", noLasso);
		Assert.Contains("Score 410", noLasso);
		Assert.Equal(new[] { "R", "B", "R", "B", "R" }, HostRun.Grid(noLasso)[2]);
	}

	[Fact]
	public void ChainsOfSixNineAndTwelveLeaveALineACrossAndAColourBombWithTheirBonus()
	{
		// Three chains are played: six tiles on row 1, twelve snaking across rows 2 and 3, and
		// nine across rows 4 and 5. After each chain its special tile stands at the chain's last
		// cell: 1,5, then 3,0, then 5,3. The score rises by 1030, then 4480, then 2450.
		string[] views = PlayFromMap(17, Settle, "drag 1,0 1,1 1,2 1,3 1,4 1,5", "wait 3", "screen",
			"drag 2,0 2,1 2,2 2,3 2,4 2,5 3,5 3,4 3,3 3,2 3,1 3,0", "wait 4", "screen",
			"drag 4,0 4,1 4,2 4,3 4,4 4,5 5,5 5,4 5,3", "wait 4", "screen");

		Assert.Equal("R-", HostRun.Grid(views[0])[1][5]);
		Assert.Contains("Score 1030 |", views[0]);
		Assert.Equal("*", HostRun.Grid(views[1])[3][0]);
		Assert.Contains("Score 5510 |", views[1]);
		Assert.Equal("O+", HostRun.Grid(views[2])[5][3]);
		Assert.Contains("Score 7960 |", views[2]);
	}

	[Fact]
	public void BlinkingTilesCountAsTheirGoalAndAsColourTargetsAndSwapColourAfterEachMove()
	{
		// The row-2 chain contains two blinking tiles. The blinking tile at 4,2 is outside the
		// chain yet turns from R~ to B~ after the move, while the chain counts 2 blinking and 3
		// red.
		string[] views = PlayFromMap(14, Settle, "screen", "drag 2,0 2,1 2,2", "wait 3", "screen");

		Assert.Equal(new[] { "R~", "R~", "R", "O", "P" }, HostRun.Grid(views[0])[2]);
		Assert.Equal("R~", HostRun.Grid(views[0])[4][2]);
		Assert.Contains("goals: BlinkingTile 0/3, Red 0/3, score 0/300", views[0]);
		Assert.Equal("B~", HostRun.Grid(views[1])[4][2]);
		Assert.Contains("goals: BlinkingTile 2/3, Red 3/3, score 300/300", views[1]);
	}

	[Fact]
	public void BoardWithoutAMoveShowsTheReshuffleMessageAndShufflesItsTilesUntilAMoveExists()
	{
		// Thirty-six pairs of a quarter-second wait and a screen give 36 views over nine seconds,
		// so both the view with the shuffle message and a later settled board are captured.
		string[] views = PlayFromMap(5, Enumerable.Repeat(new[] { "wait 0.25", "screen" }, 36).SelectMany(c => c).ToArray());
		// The message view still shows the board from before the shuffle, and the last view shows
		// the board after it.
		int message = Array.FindIndex(views, v => v.Contains("text Message: No moves left. Shuffling!"));
		string[][] before = HostRun.Grid(views[message]);
		string[][] after = HostRun.Grid(views[views.Length - 1]);

		Assert.True(message > 0);
		Assert.Equal(new[] { "R", "R", "B", "B" }, before[0]);
		Assert.Equal(new[] { "O", "O", "G", "G" }, before[3]);
		// Sorting every cell string before comparing checks that the shuffle only moved tiles and
		// kept the count of each colour.
		Assert.Equal(before.SelectMany(r => r).OrderBy(t => t), after.SelectMany(r => r).OrderBy(t => t));
		Assert.True(HasChainOfThree(after));
		Assert.Contains("level 5: 4x4, ready", views[views.Length - 1]);
	}

	/// <summary>Whether three tiles of one colour connect, diagonals included.</summary>
	static bool HasChainOfThree(string[][] grid)
	{
		// seen is shared by every starting cell, so a group already counted returns 0 when later
		// cells of it are tried. Its size was already tested from its first cell.
		bool[,] seen = new bool[grid.Length, grid[0].Length];
		int Count(int r, int c, string colour)
		{
			if(r < 0 || c < 0 || r >= grid.Length || c >= grid[0].Length || seen[r, c] || grid[r][c] != colour)
			{
				return 0;
			}
			seen[r, c] = true;
			int n = 1;
			for(int dr = -1; dr <= 1; dr++)
			{
				for(int dc = -1; dc <= 1; dc++)
				{
					// The dr = 0, dc = 0 step reaches the cell itself, which returns 0 because it
					// was just marked seen.
					n += Count(r + dr, c + dc, colour);
				}
			}
			return n;
		}
		// Any three connected cells of one colour count. For example, R at 0,0, 1,1 and 2,0
		// connect through diagonals and give 3.
		return Enumerable.Range(0, grid.Length).Any(r => Enumerable.Range(0, grid[0].Length).Any(c => Count(r, c, grid[r][c]) >= 3));
	}

	[Fact]
	public void SizeChangesSwitchBoardHudAndPauseButtonBetweenLandscapeAndPortraitAndPlayGoesOn()
	{
		// The window turns portrait and the portrait pause button is tapped. Continue closes the
		// menu and landscape returns. A three-tile drag then shows that moves and score still
		// count.
		string[] views = PlayFromMap(3, Settle, "screen", "size 768 1280", "wait 1", "tap UI_PausePortrait", "wait 1", "screen",
			"tap ButtonContinue", "wait 1", "size 1280 768", "wait 1", "drag 0,0 1,1 2,2", "wait 2", "screen");

		Assert.Contains("layout: landscape, board scale 0.66, camera 5.00", views[0]);
		Assert.Contains("layout: portrait, board scale 0.88, camera 11.11", views[1]);
		Assert.Contains("hud: Moves 15 | Score 0", views[1]);
		Assert.Contains("window InGameMenu (top)", views[1]);
		Assert.Contains("layout: landscape, board scale 0.66, camera 5.00", views[2]);
		Assert.Contains("hud: Moves 14 | Score 300", views[2]);
	}

	/// <summary>
	/// Loads level n straight into scene "mixedScene" in this process, as the prompt's Play does,
	/// lets the board settle, runs the commands and returns the views they printed.
	/// </summary>
	static string[] PlayHere(int level, params string[] commands)
	{
		// Commands writes its views into this writer, and one second of game time runs before the
		// level is chosen and the scene loaded.
		StringWriter output = new StringWriter();
		Commands.Start(Application.persistentDataPath, output);
		EngineLoop.Run(1f);
		LevelManager.SetCurrentLevel(level, false);
		Application.LoadLevel("mixedScene");
		// Settle is put before the caller's commands, so every PlayHere run starts on a settled
		// board.
		foreach(string command in new[] { Settle }.Concat(commands))
		{
			Commands.Run(command);
		}
		Assert.DoesNotContain("Error:", output.ToString());
		return HostRun.Views(output.ToString());
	}

	/// <summary>
	/// Maps a file colour code to a tile colour. Tile codes 1 to 6 and colour slot codes 31 to 36
	/// both index it from 0, so tile 3 and slot 33 both mean Red.
	/// </summary>
	static readonly TileColors[] FileColours = { TileColors.Orange, TileColors.None, TileColors.Red, TileColors.Purple, TileColors.Green, TileColors.Blue };

	[Fact]
	public void EveryLevelFileBuildsTheBoardItDescribesAndTheFilesTogetherUseEveryCodeAndGoal()
	{
		// Collects property names and "slot n", "tile n" and "special n" strings from every file,
		// so the final check needs the level set as a whole to use each listed code.
		HashSet<string> used = new HashSet<string>();
		string folder = Path.Combine(AppContext.BaseDirectory, "Resources", "Levels", "normal");
		foreach(string file in Directory.GetFiles(folder, "Level*.xml").OrderBy(f => f))
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			// Reads a named layer's data: the trimmed text is split on newlines into rows, and
			// each row is split on commas and parsed with int.Parse.
			int[][] Layer(string name) => doc.SelectSingleNode("/map/layer[@name='" + name + "']/data").InnerText.Trim().Split('\n')
				.Select(row => row.Split(',').Select(int.Parse).ToArray()).ToArray();
			int[][] slots = Layer("Slots"), tiles = Layer("Tiles"), specials = Layer("Specials");
			foreach(XmlElement property in doc.SelectNodes("/map/properties/property"))
			{
				used.Add(property.GetAttribute("name"));
			}

			StringWriter output = new StringWriter();
			Commands.Start(Application.persistentDataPath, output);
			// The level number comes from the file name after "Level", so Level07.xml gives 7.
			LevelManager.SetCurrentLevel(int.Parse(Path.GetFileNameWithoutExtension(file).Substring(5)), false);
			Application.LoadLevel("mixedScene");
			EngineLoop.Run(0.1f);
			Board board = ((ConnectGame)UnityEngine.Object.FindObjectOfType(typeof(ConnectGame))).board;
			Assert.Equal(slots.Length, board.Rows);
			for(int r = 0; r < board.Rows; r++)
			{
				for(int c = 0; c < board.Cols; c++)
				{
					int slot = slots[r][c], tile = tiles[r][c], special = specials[r][c];
					used.UnionWith(new[] { "slot " + slot, "tile " + tile, "special " + special });
					string where = Path.GetFileName(file) + " at " + r + "," + c;
					BaseTile t = board[r, c];
					NormalSlot s = board.SlotAt(r, c);
					// Slot code 0 means no slot, 19 a BreakableSlot, 30 a LinkSlot, 31 and up a
					// ColorSlot, and any other code a NormalSlot, so 18 gives a NormalSlot.
					Type slotType = slot == 0 ? null : slot == 19 ? typeof(BreakableSlot) : slot == 30 ? typeof(LinkSlot) : slot >= 31 ? typeof(ColorSlot) : typeof(NormalSlot);
					Assert.True(slotType == (s == null ? null : s.GetType()), where);
					if(s is ColorSlot)
					{
						Assert.True(FileColours[slot - 31] == s.TileColor, where);
					}
					// The order matters. Slot 0 forces a BlockerTile whatever the tile code.
					// Specials 14 to 16 and 29 come next and override the tile layer. Only then
					// does the tile code choose the class, and the remaining listed codes, 20 to
					// 24, fall to BlockerBreakTile.
					Type tileType = slot == 0 ? typeof(BlockerTile) : special >= 14 && special <= 16 ? typeof(TrappedTile) : special == 29 ? typeof(LinkTile)
						: tile == 0 ? null : tile <= 6 || tile == 8 ? typeof(NormalTile) : tile == 7 ? typeof(SpreaderTile) : tile == 10 ? typeof(GoalTile)
						: tile == 11 ? typeof(ColorBombTile) : tile == 28 ? typeof(BlinkingTile) : typeof(BlockerBreakTile);
					Assert.True(tileType == (t == null ? null : t.GetType()), where);
					// The colour is checked for tile codes 1 to 6 on any real slot, even when a
					// special turned the tile into a trapped or link tile.
					if(slot != 0 && tile >= 1 && tile <= 6)
					{
						Assert.True(FileColours[tile - 1] == t.TileColor, where);
					}
					if(t is BlockerBreakTile)
					{
						// Hit points are the tile code minus 19, so tile 20 gives 1 hit and tile
						// 24 gives 5.
						Assert.True(tile - 19 == ((BlockerBreakTile)t).hitPoints, where);
					}
					if(t is TrappedTile)
					{
						// The trap count is the special code minus 13, so special 14 gives 1 and
						// special 16 gives 3.
						Assert.True(special - 13 == ((TrappedTile)t).trapCount, where);
					}
					LineDestroyEffect line = t == null ? null : t.attachedEffect as LineDestroyEffect;
					// Only specials 25 to 27 attach a LineDestroyEffect. Going by the checks
					// below, 25 is vertical only, 26 horizontal only and 27 both.
					Assert.True((special >= 25 && special <= 27) == (line != null), where);
					if(line != null)
					{
						Assert.True(line.vertical == (special != 26) && line.horizontal == (special != 25), where);
					}
				}
			}
			StringWriter view = new StringWriter();
			View.Print(view);
			LevelData level = LevelManager.GetCurrentLevel();
			// A level with a move limit shows its total moves in the HUD, and a timed level shows
			// its remaining time; both start at score 0.
			Assert.Contains(level.loseConditionMoves.Active ? "hud: Moves " + level.totalMoves + " | Score 0"
				: "hud: Time " + level.loseConditionTime.GetAmountRemaining() + " | Score 0", view.ToString());
			Assert.DoesNotContain("Error:", output.ToString());
		}

		// Each listed code and property must appear in at least one file. Codes a file uses beyond
		// this list still pass.
		string[] codes = { "slot 0", "slot 18", "slot 19", "slot 30", "slot 31", "slot 32", "slot 33", "slot 34", "slot 35", "slot 36",
			"tile 0", "tile 1", "tile 2", "tile 3", "tile 4", "tile 5", "tile 6", "tile 7", "tile 8", "tile 10", "tile 11",
			"tile 20", "tile 21", "tile 22", "tile 23", "tile 24", "tile 28",
			"special 0", "special 14", "special 15", "special 16", "special 25", "special 26", "special 27", "special 29",
			"TimeLimit", "TargetColors", "TargetGoalTiles", "TargetSlotBreaks", "TargetMagicSlots", "TargetSewSlots", "TargetTrappedTiles",
			"TargetPawTiles", "TargetBreakBlockers", "TargetBlinkingTiles", "TargetLinkTiles", "DisableLasso" };
		Assert.Empty(codes.Except(used));
	}

	[Fact]
	public void BlockersLoseAHitPerNeighbouringTileTrapsComeOffOneAMoveAndSpreadersGrowOnlyAfterAMoveThatBrokeNone()
	{
		// The chain on row 3 runs above blocker row 4. Afterwards one blocker is gone, the rest
		// show 1 to 4 hits left, and the goal reads 1/5.
		string blockers = PlayHere(8, "drag 3,0 3,1 3,2 3,3 3,4", "wait 3", "screen")[0];
		Assert.Equal(new[] { "O", "X1", "X2", "X3", "X4" }, HostRun.Grid(blockers)[4]);
		Assert.Contains("goals: BlockerBreakTile 1/5, score 630/500", blockers);

		// The same row-2 chain is played twice. Column 2 goes from @1 to free and column 3 from @2
		// to @1, so each move takes one trap off each chained tile.
		string[] trapped = PlayHere(9, "drag 2,0 2,1 2,2 2,3", "wait 3", "screen", "drag 2,0 2,1 2,2 2,3", "wait 3", "screen");
		Assert.Equal(new[] { "R", "R", "R@1", "R@2", "O" }, HostRun.Grid(trapped[0])[2]);
		Assert.Contains("goals: TrappedTile 1/3", trapped[0]);
		Assert.Equal(new[] { "R", "R", "R", "R@1", "O" }, HostRun.Grid(trapped[1])[2]);
		Assert.Contains("goals: TrappedTile 2/3", trapped[1]);

		// After the row-0 chain, which breaks no spreader, S stands at both 3,0 and 4,0. The row-2
		// chain breaks one, which leaves a single S at 4,0 and the goal at 1/2.
		string[] paws = PlayHere(10, "drag 0,0 0,1 0,2", "wait 3", "screen", "drag 2,0 2,1 2,2", "wait 3", "screen");
		Assert.Equal(new[] { "S", "S" }, new[] { HostRun.Grid(paws[0])[3][0], HostRun.Grid(paws[0])[4][0] });
		Assert.Contains("goals: SpreaderTile 0/2", paws[0]);
		Assert.Equal("S", HostRun.Grid(paws[1])[4][0]);
		Assert.Equal(1, HostRun.Grid(paws[1]).SelectMany(r => r).Count(t => t == "S"));
		Assert.Contains("goals: SpreaderTile 1/2", paws[1]);
	}

	[Fact]
	public void SootColourAndLinkedSpacesAndDropTilesBreakAndCountTowardTheirGoals()
	{
		// No /b remains in row 2 after a chain over three of its cells, and the goal counts three
		// breakable slots.
		string soot = PlayHere(11, "drag 2,0 2,1 2,2", "wait 3", "screen")[0];
		Assert.DoesNotContain("/b", string.Join(" ", HostRun.Grid(soot)[2]));
		Assert.Contains("goals: BreakableSlot 3/5", soot);

		string colours = PlayHere(12, "drag 4,0 4,1 4,2", "wait 3", "screen")[0];
		Assert.Equal(new[] { "R", "B", "O", "P/cW", "G/cG" }, HostRun.Grid(colours)[4]);
		Assert.Contains("goals: ColorSlot 3/6", colours);

		string linked = PlayHere(13, "drag 2,0 2,1 2,2", "wait 3", "screen")[0];
		// Breaking the linked tiles clears every & from the board, while the /l slots at 3,3 and
		// 3,4 remain and LinkSlot reads 2/4.
		Assert.DoesNotContain("&", string.Join(" ", HostRun.Grid(linked).SelectMany(r => r)));
		Assert.Equal(new[] { "P/l", "O/l" }, HostRun.Grid(linked)[3].Skip(3));
		Assert.Contains("goals: LinkSlot 2/4, LinkTile 2/2", linked);

		string drop = PlayHere(6, "drag 1,2 2,2 3,2 4,2", "wait 3", "screen")[0];
		// One D remains and GoalTile reads 1/2 after the chain down column 2.
		Assert.Equal(1, HostRun.Grid(drop).SelectMany(r => r).Count(t => t == "D"));
		Assert.Contains("goals: GoalTile 1/2", drop);
	}

	[Fact]
	public void LineDestroyersClearTheirWholeRowOrColumn()
	{
		// The first chain ends on the R- tile at 2,0, and row 3 stays unchanged. The second chain
		// covers the R| tiles on row 5, and each line adds 900 points.
		string[] views = PlayHere(15, "screen", "drag 2,2 2,1 2,0", "wait 3", "screen", "drag 5,6 5,7 5,8", "wait 3", "screen");

		Assert.Equal("R-", HostRun.Grid(views[0])[2][0]);
		Assert.Contains("Score 900 |", views[1]);
		Assert.Equal(HostRun.Grid(views[0])[3], HostRun.Grid(views[1])[3]);
		Assert.DoesNotContain("R|", string.Join(" ", HostRun.Grid(views[2]).SelectMany(r => r)));
		Assert.Contains("Score 1800 |", views[2]);
	}

	[Fact]
	public void ColourBombInAChainBreaksEveryTileOfTheChainColourAndTwoBombsClearTheBoard()
	{
		// A chain on row 2 that includes a colour bomb leaves no R anywhere, while the bomb at 3,3
		// remains. The second run drags the two touching bombs at 2,2 and 3,3; even though that is
		// only two tiles, it clears every bomb and scores 2300.
		string[] colour = PlayHere(16, "drag 2,0 2,1 2,2", "wait 4", "screen");
		Assert.DoesNotContain("R", string.Join(" ", HostRun.Grid(colour[0]).SelectMany(r => r)));
		Assert.Equal("*", HostRun.Grid(colour[0])[3][3]);

		string[] both = PlayHere(16, "drag 2,2 3,3", "wait 1.5", "screen");
		Assert.Contains("Score 2300 |", both[0]);
		Assert.DoesNotContain("*", string.Join(" ", HostRun.Grid(both[0]).SelectMany(r => r)));
	}
}
