// Stand-in for the Unity engine: Font, a text font asset with the material its text is drawn with.
namespace UnityEngine
{
	public class Font : Object
	{
		Material fontMaterial;

		public Material material
		{
			get
			{
				if (fontMaterial == null)
				{
					fontMaterial = new Material { name = name };
				}
				return fontMaterial;
			}
		}
	}
}
