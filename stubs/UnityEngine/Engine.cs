// The host side of the Unity stand-in, written for this project (not Unity's API or code).
// The start (play/) and the tests drive the engine through this class: they register scenes and
// prefabs, feed input and step frames. Inside it lives Unity's frame loop, message dispatch,
// activation, coroutines, invokes, destruction and scene loading.
//
// Building scenes in code: a builder creates objects with `new GameObject(name)`, calls
// SetActive(false) on the roots before adding components (so no Awake runs yet), sets the public
// fields and references, then SetActive(true): Awake and OnEnable run then, as on a scene load.
// Building prefabs: objects created inside `using (Engine.BuildingPrefab()) { ... }` are assets
// from the start (never in the scene, no messages); pass the root to RegisterPrefab(path, root).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const int RandomSeed = 12345;
		/// <summary>The game time of one frame (Time.deltaTime at timeScale 1).</summary>
		public const float FrameStep = 1f / 60f;

		// scene registries, in creation order (destroyed entries are dropped at the end of a frame)
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Collider> colliders = new List<Collider>();
		internal static readonly List<Camera> cameras = new List<Camera>();
		internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
		internal static int buildingPrefab;

		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
		static string pendingLoad;
		static bool anyDestroyed;

		sealed class InvokeEntry { public MonoBehaviour owner; public string name; public double due, rate; public bool cancelled; }

		// ================= host API =================

		/// <summary>Folder that Resources.Load reads text assets from.</summary>
		public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; set; }
		/// <summary>The name of the last scene built.</summary>
		public static string LoadedScene { get; private set; }
		/// <summary>Raised after a scene has been built.</summary>
		public static event Action<string> SceneLoaded;
		/// <summary>Exceptions thrown by game code inside messages, coroutines and invokes (logged, then the frame goes on, as in Unity).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		/// <summary>Drops every object, prefab, scene registration (and SceneLoaded handler), pending load,
		/// input, invoke and coroutine; time and frameCount to 0; Random reseeded; QuitRequested false.</summary>
		public static void Reset()
		{
			foreach (var go in objects) MarkDestroyed(go);
			foreach (var go in prefabs.Values) MarkDestroyed(go);
			objects.Clear(); behaviours.Clear(); colliders.Clear(); cameras.Clear(); bodies.Clear();
			prefabs.Clear(); scenes.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear();
			pendingLoad = null; LoadedScene = null; SceneLoaded = null; anyDestroyed = false; buildingPrefab = 0;
			QuitRequested = false;
			Exceptions.Clear();
			Time.Reset();
			Input.Reset();
			Physics.Reset();
			Screen.width = Screen.DefaultWidth; Screen.height = Screen.DefaultHeight;
			Random.seed = RandomSeed;
		}

		public static void RegisterScene(string name, Action build) => scenes[name] = build;

		/// <summary>Builds that scene now: what Application.LoadLevel does at the end of a frame.</summary>
		public static void LoadScene(string name)
		{
			if (!scenes.TryGetValue(name, out var build))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (var go in objects.ToArray())
				if (Object.Alive(go) && go.transform.parentTr == null && !go.keepOnLoad) DestroyNow(go);
			Compact();
			LoadedScene = name;
			build();
			SceneLoaded?.Invoke(name);
		}

		/// <summary>Objects created inside `using (Engine.BuildingPrefab()) { }` are prefab assets.</summary>
		public static IDisposable BuildingPrefab() { buildingPrefab++; return new PrefabScope(); }
		sealed class PrefabScope : IDisposable { bool done; public void Dispose() { if (!done) { done = true; buildingPrefab--; } } }

		/// <summary>Makes the hierarchy an asset template returned by Resources.Load(path).</summary>
		public static void RegisterPrefab(string path, GameObject root)
		{
			if (root.transform.parentTr != null) { root.transform.parentTr.children.Remove(root.transform); root.transform.parentTr = null; }
			foreach (var go in Tree(root))
			{
				if (go.isAsset) continue;
				go.isAsset = true;
				objects.Remove(go);
				foreach (var c in go.components) { Unregister(c); if (c is MonoBehaviour b) { StopCoroutines(b, x => true); CancelInvokes(b, null); } }
			}
			prefabs[path] = root;
		}

		internal static GameObject Prefab(string path) => prefabs.TryGetValue(path, out var go) && Object.Alive(go) ? go : null;

		/// <summary>Every scene GameObject, active or not, in creation order.</summary>
		public static GameObject[] AllSceneObjects() { var l = new List<GameObject>(); foreach (var go in objects) if (Object.Alive(go)) l.Add(go); return l.ToArray(); }

		/// <summary>Runs frames until that much frame time has passed (seconds * 60 frames, rounded up);
		/// stops early once QuitRequested is set.</summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FrameStep - 1e-4);
			for (int i = 0; i < frames && !QuitRequested; i++) Step();
		}

		/// <summary>One frame: input, time, FixedUpdate steps, Start, Update, coroutines and invokes,
		/// LateUpdate, trigger overlaps, then destroys and a pending scene load.</summary>
		public static void Step()
		{
			Input.BeginFrame();
			Time.BeginFrame();
			RunStarts();
			while (Time.NextFixedStep())
			{
				foreach (var b in behaviours.ToArray()) { var h = Frame(b)[0]; if (h != null && b.started && Runs(b)) Call(b, h, null); }
				Physics.Integrate(Time.fixedDeltaTime);
			}
			Time.EndFixedSteps();
			RunStarts();
			foreach (var b in behaviours.ToArray()) { var h = Frame(b)[1]; if (h != null && b.started && Runs(b)) Call(b, h, null); }
			RunInvokes();
			RunCoroutines();
			foreach (var b in behaviours.ToArray()) { var h = Frame(b)[2]; if (h != null && b.started && Runs(b)) Call(b, h, null); }
			Physics.Triggers();
			EndOfFrame();
		}

		// ---- input feed: takes effect on the next Step ----
		/// <summary>The key is down for the next frame only (GetKeyDown then, GetKeyUp the frame after).</summary>
		public static void PressKey(KeyCode key) => Input.Press(key);
		/// <summary>The key is held from the next frame until ReleaseKey.</summary>
		public static void HoldKey(KeyCode key) => Input.Hold(key);
		public static void ReleaseKey(KeyCode key) => Input.Release(key);
		/// <summary>One finger at that pixel: Began if no finger is down, else Moved (deltaPosition) or
		/// Stationary. A finger that is down and not fed reports Stationary.</summary>
		public static void Touch(Vector2 screenPosition) => Input.TouchAt(screenPosition);
		/// <summary>The finger reports Ended on the next frame, and is gone the frame after.</summary>
		public static void Lift() => Input.Lift();

		// ================= frame internals =================

		static bool Runs(MonoBehaviour b) => !b.destroyed && b.enabledFlag && b.awoken && b.go.activeInHierarchy;

		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (var b in behaviours.ToArray())
					if (!b.started && Runs(b)) { b.started = true; any = true; Call(b, "Start"); }
				if (!any) return;
			}
		}

		static void EndOfFrame()
		{
			for (int guard = 0; guard < 100; guard++)
			{
				var due = new List<Object>();
				double now = Time.now;
				pendingDestroy.RemoveAll(p => { if (p.Value <= now + 1e-9) { due.Add(p.Key); return true; } return false; });
				if (due.Count == 0) break;
				foreach (var o in due) DestroyNow(o);
			}
			Compact();
			if (pendingLoad != null) { string name = pendingLoad; pendingLoad = null; LoadScene(name); }
		}

		static void Compact()
		{
			if (!anyDestroyed) return;
			anyDestroyed = false;
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(o => o.destroyed);
			colliders.RemoveAll(o => o.destroyed);
			cameras.RemoveAll(o => o.destroyed);
			bodies.RemoveAll(o => o.destroyed);
			coroutines.RemoveAll(c => c.done);
			invokes.RemoveAll(i => i.cancelled);
		}

		internal static void RequestLoad(string name) => pendingLoad = name;

		// ================= registries and finding =================

		internal static void Register(Component c)
		{
			if (c is MonoBehaviour b) behaviours.Add(b);
			else if (c is Collider col) colliders.Add(col);
			else if (c is Camera cam) cameras.Add(cam);
			else if (c is Rigidbody rb) bodies.Add(rb);
		}
		static void Unregister(Component c)
		{
			if (c is MonoBehaviour b) behaviours.Remove(b);
			else if (c is Collider col) colliders.Remove(col);
			else if (c is Camera cam) cameras.Remove(cam);
			else if (c is Rigidbody rb) bodies.Remove(rb);
		}

		internal static IEnumerable<GameObject> ActiveObjects()
		{
			for (int i = 0; i < objects.Count; i++) { var go = objects[i]; if (go.activeInHierarchy) yield return go; }
		}

		internal static IEnumerable<Object> SceneObjectsOfType(Type type)
		{
			foreach (var go in ActiveObjects())
			{
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (var c in go.components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static List<GameObject> Tree(GameObject root)
		{
			var list = new List<GameObject>();
			void Walk(Transform t) { list.Add(t.go); foreach (var c in t.children) Walk(c); }
			Walk(root.transform);
			return list;
		}

		// ================= activation =================

		/// <summary>Awake (once) then OnEnable when enabled; built-ins get their enable hook.</summary>
		internal static void Activate(Component c)
		{
			if (c.destroyed || !c.go.activeInHierarchy) return;
			if (c is MonoBehaviour b)
			{
				if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
				if (b.enabledFlag && !b.destroyed && b.go.activeInHierarchy && !b.enableCalled) { b.enableCalled = true; Call(b, "OnEnable"); }
			}
			else c.EngineEnable();
		}

		static void Disable(Component c)
		{
			if (c is MonoBehaviour b) { if (b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable"); } }
			else c.EngineDisable();
		}

		internal static void ActiveChanged(GameObject go, bool was)
		{
			if (go.activeInHierarchy == was) return;
			if (was) DeactivateTree(go); else ActivateTree(go);
		}

		internal static void ActivateTree(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (var c in go.components.ToArray()) { if (!go.activeInHierarchy) return; Activate(c); }
			foreach (var ch in go.transform.children.ToArray()) if (ch.go.activeFlag) ActivateTree(ch.go);
		}

		static void DeactivateTree(GameObject go)
		{
			foreach (var c in go.components.ToArray())
			{
				if (c.destroyed) continue;
				Disable(c);
				if (c is MonoBehaviour b) StopCoroutines(b, x => true);
			}
			foreach (var ch in go.transform.children.ToArray()) if (ch.go.activeFlag) DeactivateTree(ch.go);
		}

		internal static void EnabledChanged(Behaviour c)
		{
			if (!c.go.activeInHierarchy) return;
			if (c is MonoBehaviour b && !b.awoken) return;
			if (c.enabledFlag) Activate(c); else Disable(c);
		}

		// ================= destruction =================

		internal static void Destroy(Object obj, float t)
		{
			if (!Object.Alive(obj)) return;
			pendingDestroy.Add(new KeyValuePair<Object, double>(obj, t > 0f ? Time.now + t : double.NegativeInfinity));
		}

		/// <summary>OnDisable then OnDestroy for the whole hierarchy, then it is gone (== null).</summary>
		internal static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj)) return;
			if ((obj as GameObject ?? (obj as Component)?.gameObject)?.isAsset == true)
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss.");
				return;
			}
			anyDestroyed = true;
			if (obj is GameObject go)
			{
				var tree = Tree(go);
				foreach (var g in tree)
					foreach (var c in g.components.ToArray()) if (!c.destroyed) Disable(c);
				foreach (var g in tree)
					foreach (var c in g.components.ToArray())
						if (c is MonoBehaviour b && !b.destroyed && b.awoken) Call(b, "OnDestroy");
				var parent = go.transform.parentTr;
				if (parent != null) { parent.children.Remove(go.transform); go.transform.parentTr = null; }
				foreach (var g in tree) MarkDestroyed(g);
			}
			else if (obj is Transform tr) Debug.LogError("Can't destroy Transform component of '" + tr.name + "'.");
			else if (obj is Component c)
			{
				Disable(c);
				if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
				Forget(c);
				c.go.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void MarkDestroyed(GameObject g)
		{
			if (g.destroyed) return;
			foreach (var c in g.components) Forget(c);
			g.destroyed = true;
			anyDestroyed = true;
		}
		static void Forget(Component c)
		{
			c.destroyed = true;
			anyDestroyed = true;
			if (c is MonoBehaviour b) { StopCoroutines(b, x => true); CancelInvokes(b, null); }
		}

		// ================= messages =================

		/// <summary>A message method found once per type, called through a typed delegate.</summary>
		internal sealed class Handler
		{
			internal MethodInfo method;
			internal Func<MonoBehaviour, object, object> call;
		}

		static readonly Dictionary<(Type, string, bool), Handler> handlers = new Dictionary<(Type, string, bool), Handler>();
		static readonly Dictionary<Type, Handler[]> frameHandlers = new Dictionary<Type, Handler[]>();

		/// <summary>The most-derived declaration of that name (private included); only that one runs.</summary>
		internal static Handler FindHandler(Type type, string name, bool withArg)
		{
			var key = (type, name, withArg);
			if (handlers.TryGetValue(key, out var found)) return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo best = null;
				foreach (var m in t.GetMethods(flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n > 1) continue;
					if (best == null || (n == 1) == withArg) best = m;
				}
				if (best != null) { found = new Handler { method = best, call = MakeCall(best) }; break; }
			}
			handlers[key] = found;
			return found;
		}

		// FixedUpdate, Update, LateUpdate of a behaviour's type
		static Handler[] Frame(MonoBehaviour b)
		{
			if (b.frame != null) return b.frame;
			var t = b.GetType();
			if (!frameHandlers.TryGetValue(t, out var hs))
				frameHandlers[t] = hs = new[] { FindHandler(t, "FixedUpdate", false), FindHandler(t, "Update", false), FindHandler(t, "LateUpdate", false) };
			return b.frame = hs;
		}

		static Func<MonoBehaviour, object, object> MakeCall(MethodInfo m)
		{
			var ps = m.GetParameters();
			bool plain = !m.DeclaringType.IsValueType && !m.ReturnType.IsByRef && !m.ReturnType.IsPointer && !m.ContainsGenericParameters
				&& (ps.Length == 0 || (!ps[0].ParameterType.IsByRef && !ps[0].ParameterType.IsPointer));
			if (plain)
			{
				var args = new List<Type> { m.DeclaringType };
				if (ps.Length == 1) args.Add(ps[0].ParameterType);
				bool isVoid = m.ReturnType == typeof(void);
				if (!isVoid) args.Add(m.ReturnType);
				string helper = ps.Length == 0 ? (isVoid ? nameof(Call0) : nameof(Func0)) : (isVoid ? nameof(Call1) : nameof(Func1));
				var make = typeof(Engine).GetMethod(helper, BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(args.ToArray());
				return (Func<MonoBehaviour, object, object>)make.Invoke(null, new object[] { m });
			}
			return (b, arg) =>
			{
				try { return m.Invoke(b, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) }); }
				catch (TargetInvocationException e) { throw e.InnerException ?? e; }
			};
		}
		static Func<MonoBehaviour, object, object> Call0<D>(MethodInfo m) where D : class
		{ var f = (Action<D>)m.CreateDelegate(typeof(Action<D>)); return (b, a) => { f((D)(object)b); return null; }; }
		static Func<MonoBehaviour, object, object> Func0<D, R>(MethodInfo m) where D : class
		{ var f = (Func<D, R>)m.CreateDelegate(typeof(Func<D, R>)); return (b, a) => f((D)(object)b); }
		static Func<MonoBehaviour, object, object> Call1<D, P>(MethodInfo m) where D : class
		{ var f = (Action<D, P>)m.CreateDelegate(typeof(Action<D, P>)); return (b, a) => { f((D)(object)b, a == null ? default : (P)a); return null; }; }
		static Func<MonoBehaviour, object, object> Func1<D, P, R>(MethodInfo m) where D : class
		{ var f = (Func<D, P, R>)m.CreateDelegate(typeof(Func<D, P, R>)); return (b, a) => f((D)(object)b, a == null ? default : (P)a); }

		internal static void Call(MonoBehaviour b, string name) => Call(b, name, null, false);
		internal static void Call(MonoBehaviour b, string name, object arg, bool hasArg) => Call(b, FindHandler(b.GetType(), name, hasArg), arg);
		static void Call(MonoBehaviour b, Handler h, object arg)
		{
			if (h == null) return;
			if (Invoke(b, h, arg) is IEnumerator e) StartCoroutine(b, e);
		}

		/// <summary>Calls a method by name and gives back its result (StartCoroutine(string)).</summary>
		internal static object CallByName(MonoBehaviour b, string name)
		{
			var h = FindHandler(b.GetType(), name, false);
			if (h == null) { Debug.LogError("Coroutine '" + name + "' couldn't be started!"); return null; }
			return Invoke(b, h, null);
		}

		static object Invoke(MonoBehaviour b, Handler h, object arg)
		{
			try { return h.call(b, arg); }
			catch (Exception e) { LogException(e); }
			return null;
		}

		internal static void LogException(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		/// <summary>Calls the method on every MonoBehaviour of an active object; false when none has it.</summary>
		internal static bool SendMessage(GameObject go, string name, object arg, bool hasArg)
		{
			if (!go.activeInHierarchy) return false;
			bool found = false;
			foreach (var c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour b) || b.destroyed) continue;
				var h = FindHandler(b.GetType(), name, hasArg);
				if (h == null) continue;
				found = true;
				Call(b, h, arg);
			}
			return found;
		}

		// ================= coroutines =================

		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!b.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(b, routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour b, Predicate<Coroutine> which)
		{
			foreach (var c in coroutines) if (c.owner == (object)b && which(c)) c.done = true;
		}

		static void RunCoroutines()
		{
			foreach (var c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (!Object.Alive(c.owner) || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
				if (c.waitFor != null) { if (!c.waitFor.done) continue; c.waitFor = null; }
				else if (c.resumeTime > Time.now + 1e-9 || c.yieldFrame >= Time.frameCount) continue;
				Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				var top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { LogException(e); c.done = true; return; }
				if (c.done) return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0)
					{
						c.done = true;
						// the coroutine that yielded this one resumes at once, as in Unity
						var outer = c.waiter;
						if (outer != null && !outer.done && outer.waitFor == c) { outer.waitFor = null; Advance(outer); }
						return;
					}
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.yieldFrame = Time.frameCount;
				c.resumeTime = double.NegativeInfinity;
				if (y is Coroutine other) { if (other.done || other == c) continue; c.waitFor = other; other.waiter = c; return; }
				if (y is WaitForSeconds w) c.resumeTime = Time.now + w.seconds;
				return;
			}
		}

		// ================= invokes =================

		internal static void AddInvoke(MonoBehaviour b, string name, float time, float rate)
		{
			if (!Object.Alive(b)) return;
			invokes.Add(new InvokeEntry { owner = b, name = name, due = Time.now + Math.Max(0f, time), rate = rate });
		}

		internal static void CancelInvokes(MonoBehaviour b, string name)
		{
			foreach (var i in invokes) if (i.owner == (object)b && (name == null || i.name == name)) i.cancelled = true;
		}

		internal static bool IsInvoking(MonoBehaviour b, string name)
		{
			foreach (var i in invokes) if (!i.cancelled && i.owner == (object)b && (name == null || i.name == name)) return true;
			return false;
		}

		static void RunInvokes()
		{
			foreach (var i in invokes.ToArray())
			{
				int guard = 0;
				while (!i.cancelled && i.due <= Time.now + 1e-9 && guard++ < 1000)
				{
					if (!Object.Alive(i.owner)) { i.cancelled = true; break; }
					if (i.rate < 0) i.cancelled = true;
					else i.due = i.rate > 0 ? i.due + i.rate : Time.now + 1e-6;
					var h = FindHandler(i.owner.GetType(), i.name, false);
					if (h == null) { Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.name + " couldn't be called."); i.cancelled = true; break; }
					Invoke(i.owner, h, null);
				}
			}
			invokes.RemoveAll(i => i.cancelled);
		}
	}
}
