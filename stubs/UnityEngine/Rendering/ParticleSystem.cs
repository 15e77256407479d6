// Stand-in of the Unity engine: UnityEngine.ParticleSystem. Nothing is drawn or moved; particles
// only age on the game clock, so code that waits for them to die goes on.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }

			public float lifetime { get; set; }

			public float startLifetime { get; set; }
		}

		private List<Particle> particles = new List<Particle>();
		private float agedAt;
		private float playingUntil = float.NegativeInfinity;

		public float startSize { get; set; } = 1f;

		public float startLifetime { get; set; } = 5f;

		public float gravityModifier { get; set; }

		public bool enableEmission { get; set; } = true;

		// One burst: a played system counts as playing for one particle lifetime.
		public bool isPlaying
		{
			get { return Time.time < playingUntil; }
		}

		public int particleCount
		{
			get
			{
				Age();
				return particles.Count;
			}
		}

		/// <summary>
		/// Unity emits particles over time once played, and a looping system keeps playing; here
		/// Play adds no particles (only Emit does), and isPlaying ends after one startLifetime.
		/// </summary>
		public void Play()
		{
			playingUntil = Time.time + startLifetime;
		}

		public void Emit(int count)
		{
			Age();
			for (int i = 0; i < count; i++)
				particles.Add(new Particle { lifetime = startLifetime, startLifetime = startLifetime });
		}

		public void Clear(bool withChildren = true)
		{
			foreach (ParticleSystem system in Systems(withChildren))
				system.particles.Clear();
		}

		public bool IsAlive(bool withChildren = true)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				if (system.isPlaying || system.particleCount > 0)
					return true;
			}
			return false;
		}

		public int GetParticles(Particle[] particles)
		{
			Age();
			int count = Mathf.Min(particles.Length, this.particles.Count);
			this.particles.CopyTo(0, particles, 0, count);
			return count;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			Age();
			this.particles = new List<Particle>(particles).GetRange(0, Mathf.Min(size, particles.Length));
			this.particles.RemoveAll(p => p.lifetime <= 0f);
		}

		private ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}

		private void Age()
		{
			float elapsed = Time.time - agedAt;
			agedAt = Time.time;
			for (int i = particles.Count - 1; i >= 0; i--)
			{
				Particle particle = particles[i];
				particle.lifetime -= elapsed;
				if (particle.lifetime <= 0f)
					particles.RemoveAt(i);
				else
					particles[i] = particle;
			}
		}
	}
}
