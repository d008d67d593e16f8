// The scenes' start objects, made as the engine would load them from the scene files (which are not here).
using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Dispatches on the scene name; any other name builds nothing and only logs a line.
	/// </summary>
	public static void Build(string name)
	{
		switch(name)
		{
			case "intro":
				Intro();
				break;
			case "saga":
				Saga();
				break;
			case "mixedScene":
				Play();
				break;
			default:
				Debug.Log("scene " + name + ": its start objects are not built yet");
				break;
		}
	}

	static partial void Saga();

	static partial void Play();

	/// <summary>
	/// New objects are roots unless a parent is given, and the listed component types are added in
	/// order.
	/// </summary>
	static GameObject Make(string name, GameObject parent = null, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if(parent != null)
		{
			go.transform.parent = parent.transform;
		}
		foreach(Type type in components)
		{
			go.AddComponent(type);
		}
		return go;
	}

	static GameObject Sprite(string name, GameObject parent = null)
	{
		return Make(name, parent, typeof(SpriteRenderer));
	}

	/// <summary>
	/// Every camera here is a root at z = -10 with default Camera settings.
	/// </summary>
	static void Camera(string name)
	{
		Make(name, null, typeof(Camera)).transform.position = new Vector3(0f, 0f, -10f);
	}

	static void Intro()
	{
		Camera("Main Camera");
		Make("InAppPurchase", null, typeof(InAppPurchase));
		// The Intro root stays inactive until its fields point at its child sprites and is
		// activated at the end, so the Intro script wakes with them set.
		GameObject root = new GameObject("Intro");
		root.SetActive(false);
		Intro intro = root.AddComponent<Intro>();
		intro.cyteraLogoImage = Sprite("CyteraLogo", root);
		intro.logoImage = Sprite("Logo", root);
		intro.shineLogoImage = Sprite("ShineLogo", root);
		intro.smallLogoImage = Sprite("SmallLogo", root);
		intro.shineSmallLogoImage = Sprite("ShineSmallLogo", root);
		// Five gems and five butterflies, named Gem0 to Gem4 and Butterfly0 to Butterfly4, all
		// children of the root.
		intro.gems = Enumerable.Range(0, 5).Select(i => Sprite("Gem" + i, root)).ToArray();
		intro.butterflies = Enumerable.Range(0, 5).Select(i => Sprite("Butterfly" + i, root)).ToArray();
		intro.wandTrail = Sprite("WandTrail", root);
		intro.wand = Make("Wand", root);
		Make("SparksTime", intro.wand, typeof(ParticleSystem));
		Sprite("Stick", intro.wand).AddComponent<ParticleSystem>();
		root.SetActive(true);
	}
}
