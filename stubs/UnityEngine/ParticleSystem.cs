// Stand-in for Unity's (Shuriken) ParticleSystem, written for this project (not Unity's code).
// No particles: it records playing/stopped and the emission settings. A looping system plays until
// stopped; another one for its duration plus its particles' lifetime.
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool playOnAwake = true;
		public bool loop = true;
		public float duration = 5f;
		public float startLifetime = 5f;
		/// <summary>
		/// Only stored: setting it false changes nothing here, while Unity stops emitting.
		/// </summary>
		public bool enableEmission = true;
		[NonSerialized] bool playing;
		[NonSerialized] double startTime;

		public bool isPlaying
		{
			get
			{
				if (!playing) return false;
				if (loop || Time.now - startTime < duration + startLifetime) return true;
				playing = false;
				return false;
			}
		}

		public void Play() => Play(true);
		public void Play(bool withChildren) => Each(withChildren, p => { p.playing = true; p.startTime = Time.now; });
		public void Stop() => Stop(true);
		public void Stop(bool withChildren) => Each(withChildren, p => p.playing = false);

		void Each(bool withChildren, Action<ParticleSystem> act)
		{
			if (!withChildren) { act(this); return; }
			foreach (var p in go.GetComponentsInChildren<ParticleSystem>(true)) act(p);
		}

		internal override void EngineEnable() { if (playOnAwake) Play(false); }
	}
}
