/*
 * Drives the saga map through HostRun from the intro, using ToMap to reach the map before each
 * test's own taps, and checks the printed views. Saves are set up through UserData inside
 * DataWithSave, with lastLifeTime set by reflection when the lives timer matters. DownloadedLevel
 * writes small level files into the data folder so that a level's goals and moves are known. One
 * test calls UserData directly to check how lives refill, without running the host.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The saga map (J5-J9 and OptionsMenu2) through the host as a player drives it, from a save the
/// test writes through UserData when the job needs a given progress, and the lives rule.
/// </summary>
public class SagaTests
{
	/// <summary>
	/// Besides a fresh data folder, the UserData singleton is reset because the lives test changes
	/// it directly in this process.
	/// </summary>
	public SagaTests()
	{
		EngineLoop.Reset(Directory.CreateTempSubdirectory("game-test").FullName);
		UserData.Instance.Reset();
	}

	/// <summary>
	/// Taps Continue and then Play, with waits in between, and ends on the map; every map test
	/// starts with these commands.
	/// </summary>
	static readonly string[] ToMap = { "wait 2", "tap Continue", "wait 7", "tap Play", "wait 3" };

	static void SetLastLifeTime(DateTime time)
	{
		// lastLifeTime is a private instance field holding ticks, so reflection sets it to put the
		// last life gain a chosen time in the past.
		typeof(UserData).GetField("lastLifeTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(UserData.Instance, time.Ticks);
	}

	/// <summary>A downloaded level file (LevelsServerManager) of 6x6 orange tiles with the given properties.</summary>
	static void DownloadedLevel(string data, int number, string properties)
	{
		// Six identical rows of {0} placeholders, which Layer fills with a single code so that
		// every cell of the layer shares it.
		string rows = string.Join("\n", Enumerable.Repeat("{0},{0},{0},{0},{0},{0}", 6));
		string Layer(string name, int code) => "<layer name=\"" + name + "\" width=\"6\" height=\"6\"><data>\n" + string.Format(rows, code) + "\n</data></layer>";
		// D2 pads the number, so level 2 is written as Level02.xml, the same form as the bundled
		// Level01.xml.
		string path = Path.Combine(data, "levels", "normal", "Level" + number.ToString("D2") + ".xml");
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		// The fixed properties give 3 moves, orange-only spawning and a first star at 10 points,
		// so one three-tile chain earns a star while the other milestones stay out of reach.
		File.WriteAllText(path, "<map width=\"6\" height=\"6\"><properties>" + properties
			+ "<property name=\"NumMoves\" value=\"3\"/><property name=\"TileSpawnRule\" value=\"O|O|O|O|O|O\"/>"
			+ "<property name=\"StarMilestone1\" value=\"10\"/><property name=\"StarMilestone2\" value=\"100000\"/><property name=\"StarMilestone3\" value=\"200000\"/></properties>"
			+ Layer("Slots", 18) + Layer("Tiles", 1) + Layer("Specials", 0) + "</map>");
	}

	static float MapValue(string view, int group)
	{
		// Group 1 is the map x, group 2 the y and group 3 the zoom. The invariant culture reads
		// the dot as the decimal separator.
		return float.Parse(Regex.Match(view, @"map at (-?[\d.]+),(-?[\d.]+) zoom ([\d.]+)").Groups[group].Value, CultureInfo.InvariantCulture);
	}

	[Fact]
	public void MapOpensOnTheChapterOfTheLastUnlockedLevelWithItsIconsAndStarsAndPansZoomsAndChangesChapter()
	{
		string data = HostRun.DataWithSave(user =>
		{
			user.lastLevelUnlocked = 14;
			user.SetLevelStars(0, 3);
			user.SetLevelStars(1, 2);
			user.SetLevelStars(12, 1);
		});

		string output = HostRun.Run(data, ToMap.Concat(new[] { "screen", "dragat 640 500 640 400 640 300", "wait 0.2", "screen", "wheel 0.1", "wait 0.2", "screen",
			"tap ButtonPrevChapter", "wait 3", "screen", "tap ButtonNextChapter", "wait 3", "screen" }).ToArray());
		string[] views = HostRun.Views(output);

		Assert.DoesNotContain("Error:", output);
		Assert.Contains("music: map_music_2 (playing)", views[0]);
		Assert.Contains("saga: chapter 2", views[0]);
		// SetLevelStars(12, 1) shows on level 13, so star indices are the level number minus one,
		// and the total is 3 + 2 + 1 = 6.
		Assert.Contains("levels: 13 unlocked 1*, 14 current, 15 locked, 16 locked", views[0]);
		Assert.Contains("stars 6, lives 5, next life full", views[0]);
		// Dragging the pointer up 200 pixels must lower the map's y by more than 2 units, and the
		// wheel must then raise the zoom.
		Assert.True(MapValue(views[1], 2) < MapValue(views[0], 2) - 2f);
		Assert.True(MapValue(views[2], 3) > MapValue(views[1], 3));
		Assert.Contains("saga: chapter 1", views[3]);
		Assert.Contains("levels: 1 unlocked 3*, 2 unlocked 2*, 3 unlocked, 4 unlocked", views[3]);
		// Level 12 ends its line in chapter 1 with a newline, so no later level is shown in that
		// chapter.
		Assert.Contains("12 unlocked\n", views[3]);
		Assert.Contains("music: map_music_1 (playing)", views[3]);
		Assert.Contains("levels: 13 unlocked 1*, 14 current", views[4]);
		Assert.Contains("music: map_music_2 (playing)", views[4]);
	}

	[Fact]
	public void UnlockedIconOpensThePromptWhereACompanionIsChosenAndPlayLoadsTheLevelWhileALockedIconDoesNothing()
	{
		string data = HostRun.DataWithSave(user => user.lastLevelUnlocked = 2);
		// The prompt for level 2 shows the colour targets 10 and 5, and because Teddy is listed in
		// DisabledPowerups, that companion shows as locked.
		DownloadedLevel(data, 2, "<property name=\"TargetScore\" value=\"500\"/><property name=\"TargetColors\" value=\"Red,10,Blue,5\"/><property name=\"DisabledPowerups\" value=\"Teddy\"/>");

		// The locked Level3 is tapped first, so views[0] has no prompt. Teddy is tapped while
		// locked, which shows a message, and Matilda is then selected before Play.
		string output = HostRun.Run(data, ToMap.Concat(new[] { "tap Level3", "wait 1", "screen", "tap Level2", "wait 4", "screen",
			"tap CompanionTeddy", "wait 0.5", "screen", "wait 3", "tap CompanionMatilda", "wait 0.5", "screen", "wait 4", "tap ButtonPlay", "wait 3", "screen" }).ToArray());
		string[] views = HostRun.Views(output);

		Assert.DoesNotContain("Error:", output);
		Assert.DoesNotContain("window LevelPlay", views[0]);
		Assert.Contains("text TextLevelName: Level 2", views[1]);
		Assert.Contains("text TextTargetScore: Collect the target tiles.", views[1]);
		Assert.Contains("text GoalText1: 10", views[1]);
		Assert.Contains("text GoalText2: 5", views[1]);
		Assert.Contains("companions: CompanionGus 0 selected, CompanionMatilda 0, CompanionJacqueline 0, CompanionTeddy 0 locked", views[1]);
		Assert.Contains("text Message: This companion is still / locked.", views[2]);
		Assert.Contains("CompanionGus 0, CompanionMatilda 0 selected", views[3]);
		Assert.Contains("scene: mixedScene", views[4]);
		Assert.Contains("level 2: 6x6", views[4]);
	}

	[Fact]
	public void WithNoLivesAnUnlockedIconOpensTheLivesShopInsteadOfThePrompt()
	{
		// Removing five lives from a fresh profile leaves zero, so the icon opens the lives shop.
		string data = HostRun.DataWithSave(user => user.AddLives(-5));

		string output = HostRun.Run(data, ToMap.Concat(new[] { "tap Level1", "wait 1", "screen" }).ToArray());
		string view = HostRun.Views(output)[0];

		Assert.Contains("window BuyLifes (top)", view);
		Assert.Contains("text BuyMore: You have no lives left", view);
		Assert.DoesNotContain("window LevelPlay", view);
	}

	[Fact]
	public void WinningTheLastUnlockedLevelUnlocksTheNextWithItsAnimationAndPromptAndCrossesIntoTheNextChapter()
	{
		// Levels 11 and 12 are replaced by files with a 10-point target, so one three-tile chain
		// on row 0 wins each of them.
		string data = HostRun.DataWithSave(user => user.lastLevelUnlocked = 11);
		DownloadedLevel(data, 11, "<property name=\"TargetScore\" value=\"10\"/>");
		DownloadedLevel(data, 12, "<property name=\"TargetScore\" value=\"10\"/>");
		// Plays from the open prompt, drags three tiles, waits for the win screen and returns to
		// the map with Continue.
		string[] win = { "wait 4", "tap ButtonPlay", "wait 4", "drag 0,0 0,1 0,2", "wait 10", "tap ButtonContinue" };

		// After the first win, views[0] catches the unlock animation and views[1] the prompt for
		// 12. The second win, started from that prompt, leads into chapter 2 and later the prompt
		// for 13.
		string output = HostRun.Run(data, ToMap.Concat(new[] { "tap Level11" }).Concat(win).Concat(new[] { "wait 1", "screen", "wait 4", "screen" })
			.Concat(win).Concat(new[] { "wait 3", "tap ButtonContinue", "wait 3", "screen", "wait 12", "screen" }).ToArray());
		string[] views = HostRun.Views(output);

		Assert.Contains("11 unlocked 1*, 12 current", views[0]);
		Assert.Contains("avatar at level 11, unlocking level 12", views[0]);
		Assert.Contains("avatar at level 12\n", views[1]);
		Assert.Contains("text TextLevelName: Level 12", views[1]);
		Assert.Contains("saga: chapter 2", views[2]);
		Assert.Contains("levels: 13 current, 14 locked", views[2]);
		Assert.Contains("music: map_music_2 (playing)", views[2]);
		Assert.Contains("text TextLevelName: Level 13", views[3]);

		// The last level unlocks no icon: the map opens with its menu, and level 24 shows as won.
		string lastData = HostRun.DataWithSave(user => user.lastLevelUnlocked = 24);
		DownloadedLevel(lastData, 24, "<property name=\"TargetScore\" value=\"10\"/>");
		// The expected text joins the levels line, the stars line and the window line, so their
		// order in the view is checked as well.
		string last = HostRun.Run(lastData, ToMap.Concat(new[] { "tap Level24" }).Concat(win).Concat(new[] { "wait 3", "tap ButtonNextChapter", "wait 3", "screen" }).ToArray());
		Assert.DoesNotContain("Error:", last);
		Assert.Contains("23 unlocked, 24 unlocked 1*\n  stars 1, lives 5, next life full\nwindow SagaMenu (top)", HostRun.Views(last)[0]);
	}

	[Fact]
	public void LivesAndCountdownFollowTheSaveAndTheLivesButtonOpensBuyLifesThenTheStoreOnTheLivesTab()
	{
		string data = HostRun.DataWithSave(user =>
		{
			user.AddLives(-3);
			// Leaves three lives with the last gain thirty minutes back. The countdown pattern
			// accepts 20:00 or any time within the nineteenth minute, so a few seconds of run time
			// do not fail the test.
			SetLastLifeTime(DateTime.Now.AddMinutes(-30));
		});

		string output = HostRun.Run(data, ToMap.Concat(new[] { "screen", "tap ButtonLives", "wait 1", "screen", "tap ButtonBuy", "wait 1", "screen" }).ToArray());
		string[] views = HostRun.Views(output);

		Assert.DoesNotContain("Error:", output);
		Assert.Matches(@"stars 0, lives 3, next life (20:00|19:[0-5]\d)\n", views[0]);
		Assert.Contains("window BuyLifes (top)", views[1]);
		Assert.Contains("text LivesText: 3", views[1]);
		Assert.Contains("window StoreMenu (top)", views[2]);
		Assert.Contains("text TextDescription: Get more lives and keep playing.", views[2]);
		Assert.Contains("button TabLives: 3", views[2]);
		Assert.Contains("button StoreButton1: 0.99 $", views[2]);
	}

	[Fact]
	public void LivesRefillOneEveryTwentyFiveMinutesUpToFive()
	{
		// Five lives minus three leaves 2. Sixty minutes covers two 25-minute periods, so lives
		// reach 4 and the remaining 10 minutes, 600 seconds, count toward the next life.
		UserData.Instance.AddLives(-3);
		SetLastLifeTime(DateTime.Now.AddMinutes(-60));
		UserData.Instance.UpdateLives();
		Assert.Equal(4, UserData.Instance.GetLives());
		Assert.InRange(UserData.Instance.GetElapsedLifesSeconds(), 600, 610);

		// Four minus four leaves zero. Five hours would give twelve 25-minute periods, but lives
		// stop at 5.
		UserData.Instance.AddLives(-4);
		SetLastLifeTime(DateTime.Now.AddHours(-5));
		UserData.Instance.UpdateLives();
		Assert.Equal(5, UserData.Instance.GetLives());
	}

	[Fact]
	public void ButterfliesButtonShowsTheNextStarRewardAndTheTotalStars()
	{
		// Stars of 3, 3 and 2 total the 8 shown as progress toward the next reward at 60.
		string data = HostRun.DataWithSave(user =>
		{
			user.lastLevelUnlocked = 4;
			user.SetLevelStars(0, 3);
			user.SetLevelStars(1, 3);
			user.SetLevelStars(2, 2);
		});

		string output = HostRun.Run(data, ToMap.Concat(new[] { "tap ButtonButterflies", "wait 1", "screen" }).ToArray());
		string view = HostRun.Views(output)[0];

		Assert.Contains("window RewardInfo (top)", view);
		Assert.Contains("text TextRewardObjective: Collect 60 stars for the / next reward.", view);
		Assert.Contains("text TextRewardProgress: 8", view);
	}

	[Fact]
	public void OptionsFromTheMapToggleSoundAndMusicAndHomeGoesBackToTheIntro()
	{
		// No save is written here, so the map opens on chapter 1 and its music, which stays loaded
		// but stopped once Music is turned off.
		string output = HostRun.Run(HostRun.NewDataFolder(), ToMap.Concat(new[] { "wait 10", "tap ButtonOptions", "wait 1", "tap Sound", "tap Music", "wait 1", "screen",
			"tap Home", "wait 3", "screen" }).ToArray());
		string[] views = HostRun.Views(output);

		Assert.DoesNotContain("Error:", output);
		Assert.Contains("button Sound: Sound off", views[0]);
		Assert.Contains("button Music: Music off", views[0]);
		Assert.Contains("music: map_music_1 (stopped)", views[0]);
		Assert.Contains("scene: intro", views[1]);
	}
}
