// Stand-in for Unity's Application, written for this project (not Unity's code).
using System;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		/// <summary>Loads the scene at the end of the frame (Engine.LoadScene).</summary>
		public static void LoadLevel(string name) => Engine.RequestLoad(name);

		public static void Quit() => Engine.QuitRequested = true;
		public static void OpenURL(string url) { }
		public static int targetFrameRate { get; set; } = -1;
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>As Unity's Linux player: $XDG_CONFIG_HOME/unity3d/FullBlast or ~/.config/unity3d/FullBlast (created).</summary>
		public static string persistentDataPath
		{
			get
			{
				string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
				if (string.IsNullOrEmpty(config))
					config = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config");
				string path = Path.Combine(config, "unity3d", "FullBlast");
				Directory.CreateDirectory(path);
				return path;
			}
		}
	}
}
