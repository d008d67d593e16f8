/*
 * Board object that caches its own SpriteRenderer once Start runs.
 */
using UnityEngine;

public class BackObject : BoardObject {

	public SpriteRenderer mainSprite;

	protected override void Start() {
		base.Start();

		mainSprite = GetComponent<SpriteRenderer>();
	}

}
