/*
 * Shows a localized life-lost notice and closes itself after duration plus the opening transition
 * time.
 */
using UnityEngine;

public class LostLife : UIWindow {
	public TextMesh messageText;
	public float duration;

	protected override void Start() {
		base.Start();

		Invoke("StartClosing", duration + transitionInTime);

		messageText.text = Locale.GetString("LIFE_LOST");
	}
}
