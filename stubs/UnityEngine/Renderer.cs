// Stand-in for the Unity engine: Renderer, what draws an object (nothing is drawn; materials and bounds are kept).
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] mats = { new Material { name = "Default-Material" } };

		public bool enabled = true;

		public Material sharedMaterial
		{
			set { SetMaterial(0, value); }
		}

		/// <summary>This renderer's own copy of its first material, made on first use.</summary>
		public Material material
		{
			get { return mats.Length > 0 ? Own(0) : null; }
			set { SetMaterial(0, value); }
		}

		/// <summary>This renderer's own copies of all its materials.</summary>
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < mats.Length; i++)
				{
					Own(i);
				}
				return (Material[])mats.Clone();
			}
			set { mats = (Material[])value.Clone(); }
		}

		Material Own(int index)
		{
			Material m = mats[index];
			if (m != null && m.owner != this)
			{
				SetMaterial(index, m.InstanceFor(this));
			}
			return mats[index];
		}

		void SetMaterial(int index, Material m)
		{
			Material[] copy = new Material[System.Math.Max(mats.Length, index + 1)];
			mats.CopyTo(copy, 0);
			copy[index] = m;
			mats = copy;
		}

		/// <summary>World box: the local size scaled by the transform's lossy scale, around its position (rotation ignored).</summary>
		public Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(LocalSize(), transform.lossyScale);
				return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		/// <summary>The text's extent when a TextMesh sits beside this renderer, else a unit box.</summary>
		internal virtual Vector3 LocalSize()
		{
			TextMesh text = GetComponent<TextMesh>();
			return text != null ? text.Extent() : Vector3.one;
		}
	}
}
