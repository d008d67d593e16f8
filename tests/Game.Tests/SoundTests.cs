using System.Linq;
using Xunit;

/// <summary>
/// Music and sounds through AudioManager (J26): the game's track in play, the lose and win tracks,
/// the game's track again when play goes on, and button sounds that follow the sound toggle.
/// </summary>
public class SoundTests
{
	/// <summary>From the start to level 7 (unlocked in the save), then the commands.</summary>
	static string[] PlayLevelSeven(params string[] commands)
	{
		string output = HostRun.Run(HostRun.DataWithSave(saved => saved.lastLevelUnlocked = 7), HostRun.ToLevel(7).Concat(new[] { "wait 6", "screen" })
			.Concat(commands).ToArray());
		Assert.DoesNotContain("Error:", output);
		return HostRun.Views(output);
	}

	[Fact]
	public void PlayLoseAndWinEachHaveTheirMusic()
	{
		string[] lost = PlayLevelSeven("drag 5,0 5,1 5,2", "wait 2", "drag 5,3 5,4 5,5", "wait 2", "drag 5,0 5,1 5,2", "wait 6", "screen",
			"tap ButtonOk", "wait 1", "screen");
		string[] won = PlayLevelSeven("drag 5,0 5,1 5,2 5,3 5,4 5,5", "wait 12", "screen");

		Assert.Contains("music: game_music (playing)", lost[0]);
		Assert.Contains("music: lose_music", lost[1]);
		Assert.Contains("music: game_music (playing)", lost[2]);
		Assert.Contains("music: win_music", won[1]);
	}

	[Fact]
	public void ButtonSoundsPlayUntilSoundIsTurnedOff()
	{
		string output = HostRun.Run(HostRun.NewDataFolder(), "wait 2", "tap Continue", "wait 7", "tap Options", "screen", "wait 1",
			"tap Sound", "wait 2", "tap HowToPlay", "screen");
		string[] views = HostRun.Views(output);

		Assert.Contains("sounds: button_sfx", views[0]);
		Assert.Contains("button Sound: Sound off", views[1]);
		Assert.DoesNotContain("sounds:", views[1]);
	}
}
