// Stand-in for the app-rating prompt: it writes a log line and never rates.
using UnityEngine;

public class RateThisApp
{
	public static RateThisApp instance = new RateThisApp();

	public void TryShowAppRater(string title, string message, string rateButton, string neverButton, string cancelButton, bool unknownFlag, int unknownInt)
	{
		Debug.Log("[RateThisApp] " + title + ": " + message);
	}
}
