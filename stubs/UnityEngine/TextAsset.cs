// Stand-in for the Unity engine: TextAsset, a text file loaded through Resources.
namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly string content;

		public TextAsset(string text) { content = text; }

		public string text { get { return content; } }
	}
}
