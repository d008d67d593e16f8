/*
 * Runs the host from an empty data folder through the purchases notice, the intro and the main
 * menu, and checks the menus, options kept between runs, and the locale's text files, fallbacks
 * and wrapping. Host facts drive a whole run with HostRun.Run and read its screens through
 * HostRun.Views. Locale facts call Locale directly against text files written under the engine's
 * data path. The constructor gives each fact a fresh temporary data path. Dispose reloads en_US
 * because the locale facts change Locale's current locale, which is static and would otherwise
 * carry into the next fact.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Start and menus (J1-J4) through the host as a player drives it, and the locale and message
/// rules they rest on.
/// </summary>
public class IntroTests : IDisposable
{
	public IntroTests()
	{
		EngineLoop.Reset(Directory.CreateTempSubdirectory("game-test").FullName);
	}

	public void Dispose()
	{
		Locale.LoadLocale("en_US");
	}

	/// <summary>
	/// Taps through the first-run notice and waits for the main menu; later runs skip the notice,
	/// so a plain wait 7 is enough for them.
	/// </summary>
	static readonly string[] ToMainMenu = { "wait 2", "tap Continue", "wait 7" };

	[Fact]
	public void FirstRunShowsThePurchasesNoticeThenTheIntroOpensTheMainMenuAndALaterRunSkipsTheNotice()
	{
		string data = HostRun.NewDataFolder();
		string first = HostRun.Run(data, "wait 2", "screen", "tap Continue", "wait 5.5", "screen", "wait 1.5", "screen");
		string[] views = HostRun.Views(first);

		// The first run warns about userdatab.dat; the second, with userdata.dat written, never
		// names it.
		Assert.Contains("Warning: UserData.Load(userdatab.dat)", first);
		Assert.Contains("music: game_music (playing)", views[0]);
		Assert.Contains("window ConfirmMessage (top)\n  text Title: Before you play", views[0]);
		Assert.Contains("button Continue: Continue", views[0]);
		// No window shows 5.5 after the tap, and the main menu is up 1.5 later.
		Assert.DoesNotContain("window", views[1]);
		Assert.Contains("window MainMenu (top)", views[2]);
		Assert.True(File.Exists(Path.Combine(data, "userdata.dat")));

		string second = HostRun.Run(data, "wait 7", "screen");
		Assert.DoesNotContain("ConfirmMessage", second);
		Assert.DoesNotContain("userdatab.dat", second);
		Assert.Contains("window MainMenu (top)\n  button Play: Play", second);
		Assert.DoesNotContain("Error:", first + second);
	}

	[Fact]
	public void MainMenuOpensMoreGamesAsksBeforeQuittingAndPlayLoadsTheSagaMap()
	{
		string data = HostRun.NewDataFolder();
		string output = HostRun.Run(data, ToMainMenu.Concat(new[] { "tap MoreGames", "wait 1", "screen", "wait 2", "key escape", "wait 1", "screen",
			"tap No", "wait 1", "screen", "tap Play", "wait 3", "screen" }).ToArray());
		string[] views = HostRun.Views(output);

		// The branch follows the machine's network state when the fact runs: with no network a
		// timed message shows, otherwise the referral store is logged.
		Assert.Contains(Application.internetReachability == NetworkReachability.NotReachable
			? "window UITimedMessage (top)\n  text Message: No network connection. Please / try again later." : "[ReferralStore] show", output);
		Assert.Contains("window ExitAppConfirm (top)\n  text Question: Quit the game?\n  button Yes: Yes\n  button No: No", views[1]);
		// No closes the confirmation and leaves the main menu showing.
		Assert.DoesNotContain("ExitAppConfirm", views[2]);
		Assert.Contains("window MainMenu (top)", views[2]);
		Assert.Contains("scene: saga", views[3]);

		string quit = HostRun.Run(data, "wait 7", "key escape", "wait 1", "tap Yes", "screen");
		// The output ends at Quit right after tap Yes, so the screen command after it never ran.
		Assert.EndsWith("> tap Yes\nQuit\n", quit);
	}

	[Fact]
	public void OptionsToggleSoundAndMusicKeptAcrossRunsAndShowHowToPlayAndAboutWithItsLinks()
	{
		string data = HostRun.NewDataFolder();
		// Screens: options after both toggles, how to play, after the drag, after the tap, About,
		// and About after the terms prompt was answered.
		string output = HostRun.Run(data, ToMainMenu.Concat(new[] { "tap Options", "wait 1", "tap Sound", "tap Music", "wait 1", "screen",
			"tap HowToPlay", "wait 1", "screen", "dragat 640 200 640 700", "wait 1", "screen", "tapat 1103 200", "wait 1", "screen", "tap Close", "wait 1",
			"tap About", "wait 1", "screen", "tap Terms", "wait 1", "tap Yes", "wait 1", "screen" }).ToArray());
		string[] views = HostRun.Views(output);

		Assert.Contains("music: game_music (stopped)", views[0]);
		Assert.Contains("button Sound: Sound off\n  button Music: Music off", views[0]);
		// How to play shows ten text lines; the drag and the tap move the scroll position from
		// 6.39 to 14.49 and then to 34.25.
		Assert.Equal(10, views[1].Split('\n').Count(l => l.StartsWith("  text Text")));
		Assert.Contains("text Text10: Earn up to three stars on / every level to unlock / rewards.", views[1]);
		Assert.Contains("scrolled to 6.39", views[1]);
		Assert.Contains("scrolled to 14.49", views[2]);
		Assert.Contains("scrolled to 34.25", views[3]);
		Assert.Contains("window About (top)\n  text Title: Connect the Tiles\n  text Version: Version ", views[4]);
		Assert.Contains("button Terms: Terms of use", views[4]);
		// Answering Yes to the Terms prompt opens that page and leaves About showing.
		Assert.Contains("OpenURL: http://terms.publisher.example\n", output);
		Assert.Contains("window About (top)", views[5]);
		Assert.DoesNotContain("SureExit", views[5]);

		string second = HostRun.Run(data, "wait 7", "tap Options", "wait 1", "screen");
		// Sound and music stay off in a new run on the same folder.
		Assert.Contains("button Sound: Sound off\n  button Music: Music off", second);
		Assert.DoesNotContain("Error:", output + second);
	}

	[Fact]
	public void DownloadedTextsFileIsUsedBeforeTheBundledOneAndAMissingKeyShowsTheKey()
	{
		string data = HostRun.NewDataFolder();
		Directory.CreateDirectory(Path.Combine(data, "texts"));
		// A file for the detected locale in the data folder's texts folder; it defines only the
		// title and the Continue label.
		File.WriteAllText(Path.Combine(data, "texts", "texts_" + Locale.DetectLocale() + ".xml"),
			"<texts><text key=\"PURCHASES_WARNING_TITLE\" value=\"Read this first\"/><text key=\"CONTINUE\" value=\"OK\"/></texts>");

		string output = HostRun.Run(data, "wait 2", "screen");

		// The key missing from that file is logged and shown as the key itself, while the two keys
		// it defines replace the bundled texts.
		Assert.Contains("[Locale] string not found: PURCHASES_WARNING_GENERIC", output);
		Assert.Contains("text Title: Read this first\n  text Message: PURCHASES_WARNING_GENERIC\n  button Continue: OK", output);
	}

	[Fact]
	public void LocaleWithoutTextsFallsBackToEnglishAndLatinSpanishReadsTheSpanishFile()
	{
		Locale.LoadLocale("it_IT");
		Assert.Equal("it_IT", Locale.currentLocale);
		// it_IT has no texts, so the strings come from English while the current locale stays
		// it_IT.
		Assert.Equal("Play", Locale.GetString("MENU_PLAY"));

		Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "texts"));
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "texts", "texts_es_ES.xml"),
			"<texts><text key=\"MENU_PLAY\" value=\"Jugar\"/></texts>");
		// es_LA reads texts_es_ES.xml and still reports es_LA as the current locale.
		Locale.LoadLocale("es_LA");
		Assert.Equal("es_LA", Locale.currentLocale);
		Assert.Equal("Jugar", Locale.GetString("MENU_PLAY"));
	}

	[Fact]
	public void WrapBreaksBetweenWordsAndKeepsASpacedExclamationMarkWithItsWord()
	{
		Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "texts"));
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "texts", "texts_fr_FR.xml"),
			"<texts><text key=\"T\" value=\"Attention avant de jouer !\"/><text key=\"L\" value=\"Un deux&#xA;trois quatre cinq six\"/></texts>");
		Locale.LoadLocale("fr_FR");

		// At width 20, "Attention avant de" is 18 characters and adding " jouer" would make 24, so
		// the line breaks there; the spaced "!" stays with "jouer".
		Assert.Equal("Attention avant de\njouer !", Locale.GetWrappedString("T", 20));
		// The encoded line break in the value is kept; then "trois quatre" is 12 characters,
		// adding " cinq" would make 17 against 14, so "cinq six" starts a new line.
		Assert.Equal("Un deux\ntrois quatre\ncinq six", Locale.GetWrappedString("L", 14));
		// A width of 0 leaves the text unwrapped.
		Assert.Equal("Attention avant de jouer !", Locale.GetWrappedString("T", 0));
	}

	[Fact]
	public void TimedMessageShowsItsTextAndClosesAfterItsDuration()
	{
		Locale.LoadLocale("en_US");
		new GameObject("Main Camera").AddComponent<Camera>();
		// Wrapped at 32: "No network connection. Please" is 29 characters, and adding " try" would
		// make 33.
		Singleton<UIManager>.Instance.ShowTimedMessage(Locale.GetWrappedString("LOGIN_FAILED_TEXT", 32), null, "Default", 0, -1f);
		EngineLoop.Run(1f);

		UITimedMessage message = (UITimedMessage)UnityEngine.Object.FindObjectOfType(typeof(UITimedMessage));
		Assert.Equal("No network connection. Please\ntry again later.", message.messageText.text);
		EngineLoop.Run(2f);
		// Three seconds after it was shown, the message compares equal to null.
		Assert.True(message == null);
	}
}
