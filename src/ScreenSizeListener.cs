using UnityEngine;

/// <summary>
/// Raises OnScreenSizeChanged, then OnScreenSizeChangedSecondary, in the Update that sees
/// Screen.width or Screen.height change.
/// </summary>
public class ScreenSizeListener : Singleton<ScreenSizeListener>
{
	/// <summary>
	/// Which event a ScaleToScreenOnEvent follows: ephemeral objects the first, persistent ones
	/// the second.
	/// </summary>
	public enum RescaleLevel
	{
		RESCALE_LEVEL_EPHEMERAL,
		RESCALE_LEVEL_PERSISTENT,
	}

	public delegate void ScreenSizeChanged(int w, int h);

	public event ScreenSizeChanged OnScreenSizeChanged;
	public event ScreenSizeChanged OnScreenSizeChangedSecondary;

	private int width;
	private int height;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		width = Screen.width;
		height = Screen.height;
	}

	void Update()
	{
		if(width == Screen.width && height == Screen.height)
		{
			return;
		}

		width = Screen.width;
		height = Screen.height;

		if(OnScreenSizeChanged != null)
		{
			OnScreenSizeChanged(width, height);
		}
		if(OnScreenSizeChangedSecondary != null)
		{
			OnScreenSizeChangedSecondary(width, height);
		}
	}
}
