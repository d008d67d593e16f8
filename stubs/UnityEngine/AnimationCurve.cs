// Stand-in for the Unity engine: AnimationCurve, keys joined by cubic Hermite segments.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationCurve
	{
		struct Key
		{
			public float time;
			public float value;
			public float tangent;
		}

		readonly List<Key> keys = new List<Key>();

		public int length { get { return keys.Count; } }

		/// <summary>Adds a key with smooth tangents; returns its index, or -1 when a key already has that time.</summary>
		public int AddKey(float time, float value)
		{
			int i = 0;
			while (i < keys.Count && keys[i].time < time)
			{
				i++;
			}
			if (i < keys.Count && keys[i].time == time)
			{
				return -1;
			}
			keys.Insert(i, new Key { time = time, value = value });
			for (int k = i - 1; k <= i + 1; k++)
			{
				SmoothTangents(k, 0f);
			}
			return i;
		}

		/// <summary>Sets the key's tangent to the mean of the slopes to its neighbours (the weight is not used).</summary>
		public void SmoothTangents(int index, float weight)
		{
			if (index < 0 || index >= keys.Count)
			{
				return;
			}
			float slopeIn = index > 0 ? Slope(index - 1) : float.NaN;
			float slopeOut = index < keys.Count - 1 ? Slope(index) : float.NaN;
			Key key = keys[index];
			if (float.IsNaN(slopeIn))
			{
				key.tangent = float.IsNaN(slopeOut) ? 0f : slopeOut;
			}
			else
			{
				key.tangent = float.IsNaN(slopeOut) ? slopeIn : (slopeIn + slopeOut) * 0.5f;
			}
			keys[index] = key;
		}

		float Slope(int i)
		{
			float dt = keys[i + 1].time - keys[i].time;
			return dt > 0f ? (keys[i + 1].value - keys[i].value) / dt : 0f;
		}

		public float Evaluate(float time)
		{
			if (keys.Count == 0)
			{
				return 0f;
			}
			if (!(time > keys[0].time))
			{
				return keys[0].value;
			}
			for (int i = 0; i < keys.Count - 1; i++)
			{
				Key a = keys[i], b = keys[i + 1];
				if (time < b.time)
				{
					float dt = b.time - a.time;
					float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
					return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.tangent
						+ (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.tangent;
				}
			}
			return keys[keys.Count - 1].value;
		}
	}
}
