// Stand-in for the Unity engine: ParticleSystem; nothing is drawn or simulated but play time and emitted particles' lifetimes.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemSimulationSpace
	{
		Local
	}

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			/// <summary>Seconds left to live.</summary>
			public float lifetime;
		}

		/// <summary>Plays on awake: until Play, its start is taken as the first time it is asked about.</summary>
		bool playing = true;
		float playStart = float.NaN;
		/// <summary>When each emitted particle dies (Time.time).</summary>
		float[] deaths = new float[0];

		/// <summary>Set in a prefab: a system that does not loop stops by itself after duration seconds of play.</summary>
		public bool loop = true;
		public float duration = 5f;
		public bool enableEmission = true;
		public float emissionRate = 10f;
		public float startLifetime = 5f;
		public Color startColor = Color.white;
		public ParticleSystemSimulationSpace simulationSpace = ParticleSystemSimulationSpace.Local;

		public void Play()
		{
			playing = true;
			playStart = Time.time;
		}

		public void Stop() { playing = false; }

		public void Emit(int count)
		{
			float[] alive = Alive();
			float[] more = new float[alive.Length + count];
			alive.CopyTo(more, 0);
			for (int i = alive.Length; i < more.Length; i++)
			{
				more[i] = Time.time + startLifetime;
			}
			deaths = more;
		}

		bool Emitting()
		{
			if (float.IsNaN(playStart))
			{
				playStart = Time.time;
			}
			return playing && (loop || Time.time < playStart + duration);
		}

		float[] Alive()
		{
			List<float> alive = new List<float>();
			foreach (float death in deaths)
			{
				if (death > Time.time)
				{
					alive.Add(death);
				}
			}
			return alive.ToArray();
		}

		public int particleCount { get { return Alive().Length; } }

		public bool isStopped { get { return !IsAlive(); } }

		public bool IsAlive() { return Emitting() || particleCount > 0; }

		public int GetParticles(Particle[] particles)
		{
			float[] alive = Alive();
			int n = System.Math.Min(particles.Length, alive.Length);
			for (int i = 0; i < n; i++)
			{
				particles[i].lifetime = alive[i] - Time.time;
			}
			return n;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			float[] set = new float[size];
			for (int i = 0; i < size; i++)
			{
				set[i] = Time.time + particles[i].lifetime;
			}
			deaths = set;
		}
	}
}
