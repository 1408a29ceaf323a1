// Stand-in for Unity's Object.Instantiate (its serialization copy), written for this project (not Unity's code).
// The whole hierarchy is copied; each component is a new instance (its field initializers run) whose
// serialized fields are copied: public or [SerializeField], not static/readonly/[NonSerialized]/delegates.
// Values: primitives, strings, enums, structs, UnityEngine.Object references (remapped to the copy when
// they point inside the copied hierarchy), arrays and List<T> of those, and [Serializable] classes
// (deep-copied). Other classes keep the new instance's initializer value. The engine's own built-in
// components copy all their fields except [NonSerialized] runtime state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class Clone
	{
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (srcRoot == null) return CopyAsset(original);

			bool asset = Engine.buildingPrefab > 0;
			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CopyTree(srcRoot.transform, null, asset, map, pairs);
			root.name = srcRoot.name + "(Clone)";
			root.transform.localPos = position ?? srcRoot.transform.position;
			root.transform.localRot = rotation ?? srcRoot.transform.rotation;

			Object Remap(Object o) => (object)o != null && map.TryGetValue(o, out var copy) ? copy : o;
			foreach (var p in pairs)
			{
				if (p.Value is Behaviour b) b.enabledFlag = ((Behaviour)p.Key).enabledFlag;
				CopyFields(p.Key, p.Value, p.Key is MonoBehaviour ? typeof(MonoBehaviour) : typeof(Component), !(p.Key is MonoBehaviour), Remap, 0);
			}
			if (root.activeInHierarchy) Engine.ActivateTree(root);
			return map[original];
		}

		static GameObject CopyTree(Transform src, Transform parent, bool asset, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var sgo = src.go;
			var go = new GameObject(sgo.name, asset) { tag = sgo.tag, layer = sgo.layer };
			go.activeFlag = sgo.activeFlag;
			map[sgo] = go;
			map[src] = go.transform;
			var t = go.transform;
			if (parent != null) { t.parentTr = parent; parent.children.Add(t); }
			t.localPos = src.localPos; t.localRot = src.localRot; t.localScl = src.localScl;
			foreach (var c in sgo.components.ToArray())
			{
				if (c is Transform || c.destroyed) continue;
				var copy = go.AttachNew(c.GetType());
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (var ch in src.children.ToArray()) CopyTree(ch, t, asset, map, pairs);
			return go;
		}

		// a non-GameObject asset (Material, TextAsset...): a shallow field copy
		static Object CopyAsset(Object original)
		{
			var copy = (Object)Create(original.GetType());
			CopyFields(original, copy, typeof(Object), true, o => o, 0);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static object Create(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}

		/// <summary>Copies the serialized fields declared below `stop` in the type hierarchy.</summary>
		static void CopyFields(object src, object dst, Type stop, bool allFields, Func<Object, Object> remap, int depth)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var t = src.GetType(); t != null && t != stop && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(flags))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!allFields && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (!allFields && !Serializable(f.FieldType)) continue;
					if (allFields && typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, remap, depth, allFields));
				}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && !t.IsAbstract && !typeof(IEnumerable).IsAssignableFrom(t);
		}
		static bool Element(Type e) => !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && Serializable(e);

		static object CopyValue(object v, Type declared, Func<Object, Object> remap, int depth, bool allFields)
		{
			if (v == null) return null;
			if (v is Object o) return remap(o);
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string) return v;
			if (v is Array arr)
			{
				var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), t.GetElementType(), remap, depth + 1, allFields), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				var et = t.GetGenericArguments()[0];
				foreach (var e in (IList)v) list.Add(CopyValue(e, et, remap, depth + 1, allFields));
				return list;
			}
			if (t.IsValueType) return v;
			if (allFields) return v; // built-in components: other references are shared
			if (depth >= 7) return null;
			var obj = Create(t);
			CopyFields(v, obj, typeof(object), false, remap, depth + 1);
			return obj;
		}
	}
}
