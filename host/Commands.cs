// The host's typed commands: each drives the engine stand-in as a player's device would.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Commands
{
	static TextWriter output;

	public static void Start(string dataPath, TextWriter writer)
	{
		output = writer;
		Debug.Sink = text => output.WriteLine(text);
		EngineLoop.SceneBuilder = Scenes.Build;
		EngineLoop.UrlOpened = url => output.WriteLine("OpenURL: " + url);
		EngineLoop.Quitted = () => output.WriteLine("Quit");
		EngineLoop.Reset(dataPath);
		EngineLoop.LoadScene("intro");
	}

	public static void Run(string line)
	{
		string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if(words.Length == 0 || words[0].StartsWith("#"))
		{
			return;
		}
		output.WriteLine("> " + line.Trim());
		switch(words[0])
		{
			case "wait":
				EngineLoop.Run(Number(words[1]));
				break;
			case "tap":
				Tap(string.Join(" ", words.Skip(1)));
				break;
			case "tapat":
				Press(new Vector3(Number(words[1]), Number(words[2]), 0f));
				break;
			case "drag":
				Drag(words.Skip(1).ToArray());
				break;
			case "dragat":
				DragAt(words.Skip(1).Select(Number).ToArray());
				break;
			case "wheel":
				Input.Scroll(Number(words[1]));
				EngineLoop.Step();
				break;
			case "key":
				Input.PressKey(words[1] == "escape" ? KeyCode.Escape : (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
				EngineLoop.Step();
				break;
			case "pause":
			case "resume":
				EngineLoop.SendToAll("OnApplicationPause", words[0] == "pause");
				EngineLoop.Step();
				break;
			case "size":
				Screen.width = (int)Number(words[1]);
				Screen.height = (int)Number(words[2]);
				EngineLoop.Step();
				break;
			case "screen":
				View.Print(output);
				break;
			case "quit":
				EngineLoop.QuitRequested = true;
				break;
			default:
				output.WriteLine("unknown command: " + words[0]);
				break;
		}
	}

	static float Number(string word)
	{
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Presses and releases the mouse at the screen point of the frontmost active object of that
	/// name that has a collider.
	/// </summary>
	static void Tap(string name)
	{
		GameObject target = EngineLoop.LiveObjects
			.Where(o => o.name == name && o.activeInHierarchy && o.GetComponent<Collider2D>() != null)
			.OrderBy(o => o.transform.position.z).FirstOrDefault();
		if(target == null)
		{
			output.WriteLine("nothing to tap named " + name);
			return;
		}
		Press(ScreenPoint(target.transform.position));
	}

	static Vector3 ScreenPoint(Vector3 world)
	{
		Vector3 viewport = Camera.main.WorldToViewportPoint(world);
		return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, 0f);
	}

	/// <summary>
	/// Presses and releases the mouse at a screen point, then runs one more frame: the game reads
	/// a frame's input at its end (UIInputManager.UpdateInput in LateUpdate) and acts on it in the next.
	/// </summary>
	static void Press(Vector3 point)
	{
		Input.mousePosition = point;
		Input.SetMouseButton(true);
		EngineLoop.Step();
		Input.SetMouseButton(false);
		EngineLoop.Step();
		EngineLoop.Step();
	}

	/// <summary>
	/// Holds the mouse down at the first screen point (x y), moves through the others a few
	/// frames each, and releases on the last.
	/// </summary>
	static void DragAt(float[] xy)
	{
		for(int i = 0; i + 1 < xy.Length; i += 2)
		{
			Input.mousePosition = new Vector3(xy[i], xy[i + 1], 0f);
			Input.SetMouseButton(true);
			EngineLoop.Run(0.1f);
		}
		Input.SetMouseButton(false);
		EngineLoop.Step();
		EngineLoop.Step();
	}

	/// <summary>
	/// Holds the mouse down on the first board cell given as row,col, moves through the others
	/// a few frames each, and releases on the last.
	/// </summary>
	static void Drag(string[] cells)
	{
		ConnectGame game = UnityEngine.Object.FindObjectOfType(typeof(ConnectGame)) as ConnectGame;
		if(game == null || game.tileContainer == null)
		{
			output.WriteLine("no board to drag on");
			return;
		}
		Board board = game.GetComponent<Board>();
		Transform tiles = game.tileContainer;
		for(int i = 0; i < cells.Length; i++)
		{
			string[] rc = cells[i].Split(',');
			Vector3 local = board.GetLocalPos(int.Parse(rc[0]), int.Parse(rc[1]));
			Input.mousePosition = ScreenPoint(tiles.position + Vector3.Scale(local, tiles.lossyScale));
			Input.SetMouseButton(true);
			EngineLoop.Run(0.1f);
		}
		Input.SetMouseButton(false);
		EngineLoop.Step();
		EngineLoop.Step();
	}
}
