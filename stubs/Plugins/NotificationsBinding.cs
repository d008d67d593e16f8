// Stand-in for the native notifications binding: the device locale and the app version.
using System.Globalization;

public static class NotificationsBinding
{
	/// <summary>The machine's culture as "es_ES".</summary>
	public static string Native_GetLanguage()
	{
		return CultureInfo.CurrentCulture.Name.Replace('-', '_');
	}

	public static string Native_GetVersionString()
	{
		return typeof(NotificationsBinding).Assembly.GetName().Version.ToString();
	}
}
