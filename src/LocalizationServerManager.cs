using System.IO;
using UnityEngine;

/// <summary>
/// Downloaded texts files, kept as persistentDataPath/texts/texts_&lt;locale&gt;.xml. Nothing in the
/// game downloads them.
/// </summary>
public class LocalizationServerManager
{
	private static LocalizationServerManager instance;

	public static LocalizationServerManager Instance
	{
		get
		{
			if(instance == null)
			{
				instance = new LocalizationServerManager();
			}
			return instance;
		}
	}

	/// <summary>
	/// The full path of the downloaded file, read from disk by Locale.LoadLocale; string.Empty when
	/// there is none, so the bundled texts load.
	/// </summary>
	public string GetLanguageFilePath(string locale)
	{
		string path = Path.Combine(Application.persistentDataPath, "texts", "texts_" + locale + ".xml");
		return File.Exists(path) ? path : string.Empty;
	}
}
