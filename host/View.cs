// The host's text view: the scene, the open windows with their texts and buttons, and the board in play.
using System.IO;
using System.Linq;
using UnityEngine;

public static partial class View
{
	public static void Print(TextWriter output)
	{
		output.WriteLine("scene: " + EngineLoop.CurrentScene);
		Saga(output);
		Board(output);
		foreach(UIWindowBase window in EngineLoop.LiveObjects.Where(o => o.activeInHierarchy)
			.Select(o => o.GetComponent<UIWindowBase>()).Where(w => w != null))
		{
			output.WriteLine("window " + window.GetType().Name + (window.onTop ? " (top)" : ""));
			foreach(TextMesh text in window.GetComponentsInChildren<TextMesh>().Where(t => t.text != ""))
			{
				output.WriteLine("  text " + text.name + ": " + text.text.Replace("\n", " / "));
			}
			foreach(UIButton button in window.GetComponentsInChildren<UIButton>())
			{
				output.WriteLine("  button " + button.name);
			}
		}
	}

	static partial void Saga(TextWriter output);

	static partial void Board(TextWriter output);
}
