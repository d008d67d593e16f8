// Scene "saga" start objects: the cameras, the map with its chapter backgrounds and levels, and the screen that drives them.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The map is 20.48 x 40.96 world units (SagaMap.cs); each background sprite covers one half.</summary>
	static void MapHalf(SpriteRenderer image, float y, float z)
	{
		image.transform.localPosition = new Vector3(0f, y, z);
		image.transform.localScale = new Vector3(20.48f, 20.48f, 1f);
	}

	static partial void Saga()
	{
		Camera("Main Camera");
		Camera("PowersCamera");
		Camera("NumbersCamera");
		GameObject.Find("PowersCamera").camera.cullingMask = 1 << LayerMask.NameToLayer("Powers");
		GameObject.Find("NumbersCamera").camera.cullingMask = 1 << LayerMask.NameToLayer("Numbers");

		// The swirl between chapters: two images under one parent, which ChapterTransition lays over the map.
		GameObject transition = Make("SagaTransition");
		SpriteRenderer transitionTop = Sprite("TransitionTop", transition).GetComponent<SpriteRenderer>();
		SpriteRenderer transitionBottom = Sprite("TransitionBottom", transition).GetComponent<SpriteRenderer>();
		MapHalf(transitionTop, 10.24f, -0.5f);
		MapHalf(transitionBottom, -10.24f, -0.5f);
		transitionTop.enabled = false;
		transitionBottom.enabled = false;

		GameObject mapObject = Make("SagaMap");
		mapObject.SetActive(false);
		SagaMap map = mapObject.AddComponent<SagaMap>();
		map.topImage = Sprite("TopImage", mapObject).GetComponent<SpriteRenderer>();
		map.bottomImage = Sprite("BottomImage", mapObject).GetComponent<SpriteRenderer>();
		MapHalf(map.topImage, 10.24f, 1f);
		MapHalf(map.bottomImage, -10.24f, 1f);
		map.transitionTopImage = transitionTop;
		map.transitionBottomImage = transitionBottom;
		Levels levels = Make("Levels", mapObject, typeof(Levels)).GetComponent<Levels>();
		levels.ChapterList = new[] { Resources.Load<GameObject>("Chapters/Chapter1"), Resources.Load<GameObject>("Chapters/Chapter2") };
		levels.ChapterBackground = new[]
		{
			Resources.Load<Sprite>("Sprites/saga_chapter1_top"), Resources.Load<Sprite>("Sprites/saga_chapter1_bottom"),
			Resources.Load<Sprite>("Sprites/saga_chapter2_top"), Resources.Load<Sprite>("Sprites/saga_chapter2_bottom"),
		};
		mapObject.SetActive(true);

		GameObject screenObject = Make("SagaScreen");
		screenObject.SetActive(false);
		SagaScreen screen = screenObject.AddComponent<SagaScreen>();
		screen.levels = levels;
		screen.sagaMap = map;
		screenObject.SetActive(true);
	}
}
