// Stand-in for the Unity engine: TextMesh, text shown in the world (its MeshRenderer's bounds come from the text).
namespace UnityEngine
{
	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public Font font;
		public int fontSize;
		public float characterSize = 1f;
		public float lineSpacing = 1f;
		public TextAlignment alignment = TextAlignment.Left;
		public TextAnchor anchor = TextAnchor.UpperLeft;

		/// <summary>
		/// Size of the text at scale 1: a line is 0.1 * characterSize * fontSize high (fontSize 0 means 13),
		/// a character half as wide; lines after the first are spaced by lineSpacing.
		/// </summary>
		internal Vector3 Extent()
		{
			if (string.IsNullOrEmpty(text))
			{
				return Vector3.zero;
			}
			string[] lines = text.Split('\n');
			int longest = 0;
			foreach (string line in lines)
			{
				longest = System.Math.Max(longest, line.Length);
			}
			float lineHeight = 0.1f * characterSize * (fontSize > 0 ? fontSize : 13);
			return new Vector3(longest * lineHeight * 0.5f, lineHeight * (1f + (lines.Length - 1) * lineSpacing), 0f);
		}
	}
}
