// The host's text view: the scene, the music and sounds playing, the open windows with their texts and buttons, and the board in play.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static partial class View
{
	public static void Print(TextWriter output)
	{
		output.WriteLine("scene: " + EngineLoop.CurrentScene);
		AudioManager audio = Object.FindObjectOfType(typeof(AudioManager)) as AudioManager;
		AudioSource music = audio != null ? audio.GetComponent<AudioSource>() : null;
		if(music != null && music.clip != null)
		{
			output.WriteLine("music: " + music.clip.name + (music.isPlaying ? " (playing)" : " (stopped)"));
		}
		string[] sounds = EngineLoop.LiveObjects.Where(o => o.name == "One shot audio").Select(o => o.GetComponent<AudioSource>().clip.name).ToArray();
		if(sounds.Length > 0)
		{
			output.WriteLine("sounds: " + string.Join(", ", sounds));
		}
		Saga(output);
		Board(output);
		foreach(UIWindowBase window in EngineLoop.LiveObjects.Where(o => o.activeInHierarchy)
			.Select(o => o.GetComponent<UIWindowBase>()).Where(w => w != null))
		{
			Window(output, window);
		}
	}

	/// <summary>
	/// The window's texts, then its buttons with their labels; a scrolling window also gives the
	/// height its text container is scrolled to.
	/// </summary>
	static void Window(TextWriter output, UIWindowBase window)
	{
		output.WriteLine("window " + window.GetType().Name + (window.onTop ? " (top)" : ""));
		UIButton[] buttons = window.GetComponentsInChildren<UIButton>();
		HashSet<TextMesh> labels = new HashSet<TextMesh>(buttons.SelectMany(b => b.GetComponentsInChildren<TextMesh>()));
		foreach(TextMesh text in window.GetComponentsInChildren<TextMesh>().Where(t => t.text != "" && !labels.Contains(t)))
		{
			output.WriteLine("  text " + text.name + ": " + Flat(text.text));
		}
		foreach(UIButton button in buttons)
		{
			string label = string.Join(" ", button.GetComponentsInChildren<TextMesh>().Select(t => Flat(t.text)).Where(t => t != ""));
			output.WriteLine("  button " + button.name + (label != "" ? ": " + label : ""));
		}
		UIScrollableText scroll = window as UIScrollableText;
		if(scroll != null && scroll.textContainer != null)
		{
			output.WriteLine("  scrolled to " + scroll.textContainer.transform.localPosition.y.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
		}
	}

	static string Flat(string text)
	{
		return text.Replace("\n", " / ");
	}

	static partial void Saga(TextWriter output);

	static partial void Board(TextWriter output);
}
