// Stand-in for Unity's UnityEngine.Object, written for this project (not Unity's code).
// A destroyed Object compares equal to null and converts to false, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		internal readonly int id = ++lastId;
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get => objectName; set => objectName = value; }

		internal static bool Alive(Object o) => (object)o != null && !o.destroyed;

		public static implicit operator bool(Object o) => Alive(o);
		/// <summary>
		/// Two different destroyed objects compare equal here, because both count as null. Unity
		/// compares their instance IDs instead and reports them unequal. A destroyed object
		/// compared with null gives true in both.
		/// </summary>
		public static bool operator ==(Object a, Object b)
		{
			bool la = Alive(a), lb = Alive(b);
			if (!la || !lb) return la == lb;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && destroyed);
		public override int GetHashCode() => id;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static void Destroy(Object obj) => Engine.Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
		/// <summary>Keeps the object's hierarchy (from its root) through scene loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (!Alive(go)) return;
			// A child target marks its root here, so the whole hierarchy survives scene loads.
			// Unity instead warns that this works only for root objects or components on them, and
			// does not keep the child.
			var t = go.transform;
			while (t.parentTr != null) t = t.parentTr;
			t.go.keepOnLoad = true;
		}

		public static Object Instantiate(Object original) => Clone.Instantiate(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone.Instantiate(original, position, rotation);

		/// <summary>Objects of that type on active scene objects (templates excluded), in creation order.</summary>
		public static Object FindObjectOfType(Type type)
		{
			foreach (var o in Engine.SceneObjectsOfType(type)) return o;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object[] FindObjectsOfType(Type type) => new List<Object>(Engine.SceneObjectsOfType(type)).ToArray();
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (var o in Engine.SceneObjectsOfType(typeof(T))) list.Add((T)o);
			return list.ToArray();
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	public sealed class HideInInspector : Attribute { }
}
