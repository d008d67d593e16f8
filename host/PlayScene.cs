// Scene "mixedScene": the board object with its game script, the selection hint, the tutorial mask,
// the containers and the three cameras, as the scene file would hold them.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Each of the three roots is made inactive, given its components and fields, and activated
	/// only at the end, so no script wakes with an unset reference; the hint and mask are activated
	/// before the board, so they are already awake when the board's scripts wake.
	/// </summary>
	static partial void Play()
	{
		// The three cameras are separate roots at z = -10 with no other settings.
		Camera("Main Camera");
		Camera("PowersCamera");
		Camera("DimingMaskCamera");
		GameObject environments = Make("EnvironmentContainer");
		GameObject butterflies = Make("ButterflyContainer");

		GameObject hint = Make("SelectionHint");
		hint.SetActive(false);
		SelectionHint selectionHint = hint.AddComponent<SelectionHint>();
		// Four arrow sprites become children of the hint, stored as left, right, down, up, so
		// index 0 is ArrowLeft and index 3 is ArrowUp.
		selectionHint.arrowMarkers = new[] { "ArrowLeft", "ArrowRight", "ArrowDown", "ArrowUp" }.Select(n => Sprite(n, hint)).ToArray();
		selectionHint.circleMarkers = Sprite("Circle", hint);

		GameObject maskRoot = Make("TutorialMask");
		maskRoot.SetActive(false);
		TutorialMask mask = maskRoot.AddComponent<TutorialMask>();
		mask.dimMask = Sprite("DimMask", maskRoot);
		mask.dimMask.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/tutorial_dim");
		mask.holePrefab = Resources.Load<GameObject>("Prefabs/Board/TutorialMaskHole");

		GameObject root = Make("Board");
		root.SetActive(false);
		root.AddComponent<Board>();
		ConnectGame game = root.AddComponent<ConnectGame>();
		game.tutorialPointerPrefab = Resources.Load<GameObject>("Prefabs/Board/TutorialPointer");
		game.tutorialTextPrefab = Resources.Load<GameObject>("Prefabs/Board/TutorialText");
		game.floatingTextPrefab = Resources.Load<GameObject>("Prefabs/Board/FloatingText");
		game.normalTileBreakEffect = Resources.Load<GameObject>("Prefabs/Board/TileExplosion");
		game.butterflyEffect = Resources.Load<GameObject>("Prefabs/Board/ButterflyTrail");
		game.segmentPrefab = Resources.Load<GameObject>("Prefabs/Board/SelectionSegment");
		game.colorBombArrowPrefab = Resources.Load<GameObject>("Prefabs/Board/ColorBombArrow");
		game.lineDestroySmokePrefab = Resources.Load<GameObject>("Prefabs/Board/LineDestroySmoke");
		// Six textures are loaded in this order, so selectionColors[0] is the lasso texture and
		// selectionColors[5] the blue one.
		game.selectionColors = new[] { "lasso", "orange", "red", "purple", "green", "blue" }
			.Select(n => Resources.Load<Texture>("Textures/selection_" + n)).ToArray();
		game.tutorialMask = mask;
		game.environmentContainer = environments.transform;
		game.butterflyContainer = butterflies.transform;
		game.selectionHint = selectionHint;

		hint.SetActive(true);
		maskRoot.SetActive(true);
		root.SetActive(true);
	}
}
