/*
 * A base options window that binds two buttons to toggling sound effects and music on the
 * AudioManager singleton. After each toggle it refreshes that button's localized ON/OFF label and
 * saves user data so the choice persists. Both labels are also set once at Start.
 */
using UnityEngine;

public class BaseOptionsMenu : UIInteractiveWindow
{
	public UITextButton buttonSFX;
	public UITextButton buttonMusic;
	protected string menuType;

	protected override void Start()
	{
		base.Start();
		buttonSFX.OnPress += ToggleSFX;
		buttonMusic.OnPress += ToggleMusic;

		SetSoundText();
		SetMusicText();
	}

	public void ToggleSFX()
	{
		Singleton<AudioManager>.Instance.SfxEnabled = !Singleton<AudioManager>.Instance.SfxEnabled;
		SetSoundText();

		UserData.Instance.Save(false);
	}

	public void ToggleMusic()
	{
		Singleton<AudioManager>.Instance.MusicEnabled = !Singleton<AudioManager>.Instance.MusicEnabled;
		SetMusicText();

		UserData.Instance.Save(false);
	}

	void SetSoundText()
	{
		string status = Locale.GetString(Singleton<AudioManager>.Instance.SfxEnabled ? "ON" : "OFF");
		buttonSFX.SetText(Locale.GetString("SOUND") + " " + status);
	}

	void SetMusicText()
	{
		string status = Locale.GetString(Singleton<AudioManager>.Instance.MusicEnabled ? "ON" : "OFF");
		buttonMusic.SetText(Locale.GetString("MUSIC") + " " + status);
	}
}
