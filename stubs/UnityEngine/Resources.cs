// Stand-in for Unity's Resources and TextAsset, written for this project (not Unity's code).
// Prefabs are the templates the host registered (Engine.RegisterPrefab); text assets are read from
// <Engine.ResourcesPath>/<path>.json (or .txt, .bytes).
using System;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; internal set; }
		public byte[] bytes { get; internal set; }
	}

	public class AsyncOperation : YieldInstruction
	{
	}

	public static class Resources
	{
		public static Object Load(string path) => Load(path, typeof(Object));

		public static Object Load(string path, Type type)
		{
			if (type.IsAssignableFrom(typeof(GameObject)))
			{
				var prefab = Engine.Prefab(path);
				if (prefab != null) return prefab;
			}
			if (type.IsAssignableFrom(typeof(TextAsset)))
				foreach (var ext in new[] { ".json", ".txt", ".bytes" })
				{
					string file = Path.Combine(Engine.ResourcesPath, path + ext);
					if (!File.Exists(file)) continue;
					byte[] data = File.ReadAllBytes(file);
					return new TextAsset { name = Path.GetFileName(path), bytes = data, text = File.ReadAllText(file) };
				}
			return null;
		}

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
	}
}
