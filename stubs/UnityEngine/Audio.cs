// Stand-in for Unity's AudioSource and AudioClip, written for this project (not Unity's code).
// No sound: a source counts as playing for its clip's length (divided by pitch) unless it loops.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>Seconds; set by the host (art is blank).</summary>
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		[NonSerialized] bool playing;
		[NonSerialized] double startTime;

		public bool isPlaying
		{
			get
			{
				if (!playing || clip == null) return false;
				if (loop) return true;
				if ((Time.now - startTime) * Math.Abs(pitch) < clip.length) return true;
				playing = false;
				return false;
			}
		}
		/// <summary>
		/// This keeps growing past clip.length while looping, unlike Unity, whose time stays within
		/// the clip.
		/// </summary>
		public float time => playing ? (float)(Time.now - startTime) * Math.Abs(pitch) : 0f;

		public void Play() { if (clip == null) return; playing = true; startTime = Time.now; }
		public void Stop() => playing = false;

		internal override void EngineEnable() { if (enabledFlag && playOnAwake) Play(); }
		internal override void EngineDisable() => playing = false;
	}
}
