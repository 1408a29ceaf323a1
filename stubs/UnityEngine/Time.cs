// Stand-in for Unity's Time, written for this project (not Unity's code).
// Every frame advances game time by Engine.FrameStep (1/60 s) times timeScale, so runs repeat exactly.
using System;

namespace UnityEngine
{
	public static class Time
	{
		internal static double now, fixedNow;
		static float frameDelta;
		static bool inFixed;

		public static float time => (float)(inFixed ? fixedNow : now);
		public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		internal static void Reset()
		{
			now = fixedNow = 0; frameDelta = 0; inFixed = false; frameCount = 0;
			fixedDeltaTime = 0.02f; timeScale = 1f;
		}

		internal static void BeginFrame()
		{
			frameCount++;
			frameDelta = Engine.FrameStep * Math.Max(0f, timeScale);
			now += frameDelta;
		}

		/// <summary>True while another fixed step fits into the game time; Time.time/deltaTime then report it.</summary>
		internal static bool NextFixedStep()
		{
			double step = fixedDeltaTime;
			if (step <= 0 || fixedNow + step > now + 1e-9) { inFixed = false; return false; }
			fixedNow += step;
			inFixed = true;
			return true;
		}
		internal static void EndFixedSteps() => inFixed = false;
	}
}
