// Stand-in for Unity's legacy Animation, AnimationState and AnimationClip, written for this project
// (not Unity's code). Nothing is animated: a played clip counts as playing for its length (divided by
// the state's speed) unless it loops. The host adds clips with AddClip or sets `clip` (the default clip).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class AnimationClip : Object
	{
		/// <summary>Seconds; set by the host (art is blank).</summary>
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public class AnimationState
	{
		internal bool playing;
		double startTime, timeAtStart;
		float stateSpeed = 1f;

		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public WrapMode wrapMode { get; set; }
		public float length => clip != null ? clip.length : 0f;

		public float speed
		{
			get => stateSpeed;
			set { timeAtStart = Elapsed(); startTime = Time.now; stateSpeed = value; }
		}
		public float time
		{
			get => playing ? (float)Elapsed() : 0f;
			set { timeAtStart = value; startTime = Time.now; }
		}

		double Elapsed() => timeAtStart + (Time.now - startTime) * stateSpeed;
		internal void Start() { playing = true; timeAtStart = stateSpeed < 0f ? length : 0f; startTime = Time.now; }

		internal bool IsPlaying
		{
			get
			{
				if (!playing) return false;
				WrapMode w = wrapMode != WrapMode.Default ? wrapMode : clip != null ? clip.wrapMode : WrapMode.Default;
				if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return true;
				double t = Elapsed();
				if (t >= 0 && t < length || (stateSpeed < 0f && t > 0)) return true;
				playing = false;
				return false;
			}
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		// clips added with AddClip, under their state names
		internal List<AnimationClip> clipList = new List<AnimationClip>();
		internal List<string> clipNames = new List<string>();
		[NonSerialized] Dictionary<string, AnimationState> states;

		public void AddClip(AnimationClip clip, string newName)
		{
			clipList.Add(clip); clipNames.Add(newName);
			if (states != null) States();
		}
		public void AddClip(AnimationClip clip) => AddClip(clip, clip.name);

		Dictionary<string, AnimationState> States()
		{
			if (states == null) states = new Dictionary<string, AnimationState>();
			void Add(AnimationClip c, string n) { if (c != null && n != null && !states.ContainsKey(n)) states[n] = new AnimationState { name = n, clip = c, wrapMode = wrapMode }; }
			if (clip != null) Add(clip, clip.name);
			for (int i = 0; i < clipList.Count; i++) Add(clipList[i], clipNames[i]);
			return states;
		}

		public AnimationState this[string name] => name != null && States().TryGetValue(name, out var s) ? s : null;

		public bool isPlaying { get { foreach (var s in States().Values) if (s.IsPlaying) return true; return false; } }
		public bool IsPlaying(string name) => this[name]?.IsPlaying ?? false;

		public bool Play() => Play(PlayMode.StopSameLayer);
		public bool Play(PlayMode mode) => clip != null && Play(clip.name, mode);
		public bool Play(string name) => Play(name, PlayMode.StopSameLayer);
		public bool Play(string name, PlayMode mode)
		{
			var s = this[name];
			if (s == null) { Debug.Log("The animation state " + name + " could not be played because it couldn't be found!"); return false; }
			// Every other state stops whatever the mode. In Unity, StopSameLayer stops only the
			// states on the same layer; this stub keeps no layers.
			foreach (var o in States().Values) if (o != s) o.playing = false;
			s.Start();
			return true;
		}
		/// <summary>
		/// The fade length is ignored and the clip starts at once, unlike Unity, which blends into
		/// it over fadeLength seconds.
		/// </summary>
		public void CrossFade(string name) => Play(name);
		public void CrossFade(string name, float fadeLength) => Play(name);
		public void CrossFade(string name, float fadeLength, PlayMode mode) => Play(name, mode);

		public void Stop() { foreach (var s in States().Values) s.playing = false; }
		public void Stop(string name) { var s = this[name]; if (s != null) s.playing = false; }

		public IEnumerator GetEnumerator() => new List<AnimationState>(States().Values).GetEnumerator();

		internal override void EngineEnable() { if (enabledFlag && playAutomatically && clip != null) Play(); }
	}
}
