// Stand-in for Unity's GameObject, written for this project (not Unity's code).
// `new GameObject(name)` is active and in the scene (an asset when made inside Engine.BuildingPrefab()).
// To set fields before Awake, create it, call SetActive(false), add and wire the components, then SetActive(true).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true;
		internal bool isAsset;
		internal bool keepOnLoad;
		readonly Transform tr;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, Engine.buildingPrefab > 0) { }
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			tr = new Transform();
			tr.go = this;
			components.Add(tr);
			if (!asset) Engine.objects.Add(this);
		}

		public Transform transform => tr;
		public GameObject gameObject => this;

		public bool activeSelf => activeFlag;
		/// <summary>Active itself and all its parents; always false for prefab templates.</summary>
		public bool activeInHierarchy => !isAsset && !destroyed && ActiveChain;
		internal bool ActiveChain => activeFlag && (tr.parentTr == null || tr.parentTr.go.ActiveChain);

		public void SetActive(bool value)
		{
			if (activeFlag == value) return;
			bool was = activeInHierarchy;
			activeFlag = value;
			Engine.ActiveChanged(this, was);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var c = AttachNew(type);
			if (activeInHierarchy) Engine.Activate(c);
			return c;
		}
		internal Component AttachNew(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (!isAsset) Engine.Register(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		/// <summary>Depth first, this object first; only objects active in the searched hierarchy
		/// (a prefab template's own active flags count).</summary>
		public T GetComponentInChildren<T>() { var all = GetComponentsInChildren<T>(false); return all.Length > 0 ? all[0] : default; }
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			void Walk(Transform t)
			{
				if (!includeInactive && !t.go.activeFlag) return;
				foreach (var c in t.go.components) if (!c.destroyed && c is T found) list.Add(found);
				foreach (var ch in t.children) Walk(ch);
			}
			if (includeInactive || ActiveChain) Walk(tr);
			return list.ToArray();
		}

		// ---- Unity 4 shortcuts ----
		public Renderer renderer => GetComponent<Renderer>();
		public Collider collider => GetComponent<Collider>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Animation animation => GetComponent<Animation>();
		public Camera camera => GetComponent<Camera>();
		public ParticleSystem particleSystem => GetComponent<ParticleSystem>();
		public AudioSource audio => GetComponent<AudioSource>();

		// ---- messages ----
		/// <summary>Calls the method on every MonoBehaviour of this active object (disabled ones too).</summary>
		public void SendMessage(string methodName) => SendMessage(methodName, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => Report(Engine.SendMessage(this, methodName, null, false), methodName, options);
		public void SendMessage(string methodName, object value) => Report(Engine.SendMessage(this, methodName, value, true), methodName, SendMessageOptions.RequireReceiver);
		void Report(bool received, string methodName, SendMessageOptions options)
		{
			if (!received && options == SendMessageOptions.RequireReceiver && activeInHierarchy) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- finding ----
		/// <summary>An active scene object by name, or by path "a/b" from a root.</summary>
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.Contains("/"))
			{
				bool rooted = name.StartsWith("/");
				string[] parts = name.Trim('/').Split('/');
				foreach (var go in Engine.ActiveObjects())
				{
					if (go.name != parts[0] || (rooted && go.tr.parentTr != null)) continue;
					var t = go.tr.Find(string.Join("/", parts, 1, parts.Length - 1));
					if (t != null && t.go.activeInHierarchy) return t.go;
				}
				return null;
			}
			foreach (var go in Engine.ActiveObjects()) if (go.name == name) return go;
			return null;
		}
		public static GameObject FindWithTag(string tag)
		{
			foreach (var go in Engine.ActiveObjects()) if (go.tag == tag) return go;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach (var go in Engine.ActiveObjects()) if (go.tag == tag) list.Add(go);
			return list.ToArray();
		}
	}
}
