/*
 * Holds one static string, ApplicationId, readable without an instance.
 */
using UnityEngine;

public class BuildSettings : MonoBehaviour {
	public static string ApplicationId = "cytera.cinderellafreefall.";
}
