// Stand-in for Unity's Screen, SleepTimeout and QualitySettings, written for this project (not Unity's code).
namespace UnityEngine
{
	public static class Screen
	{
		// the game is played in landscape ("A&B LANDSCAPE RESOLUTIONS", PlayerControls)
		public const int DefaultWidth = 1280, DefaultHeight = 720;
		/// <summary>Settable by the host; Engine.Reset restores 1280x720.</summary>
		public static int width { get; set; } = DefaultWidth;
		public static int height { get; set; } = DefaultHeight;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class QualitySettings
	{
		public static int masterTextureLimit { get; set; }
	}
}
