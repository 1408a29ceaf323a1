using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Helpers that build scene objects and prefabs in code, as Unity's scene and prefab files would
/// hold them. Objects are made inactive, wired, then activated by the scene builder, so every
/// public field is set before Awake.
/// </summary>
public static class Build
{
	static readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

	/// <summary>An inactive object (a root, or a child of parent).</summary>
	public static GameObject Obj(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
		}
		else
		{
			go.SetActive(false);
		}
		return go;
	}

	/// <summary>A child object holding one component of type T.</summary>
	public static T Child<T>(string name, Transform parent) where T : Component
	{
		return Obj(name, parent).AddComponent<T>();
	}

	/// <summary>Gives every unset public field of c (a GameObject, a component or a clip; fields hidden
	/// from the inspector are left out), or only the fields named, a new object named after the field,
	/// a child of parent (by default of c).</summary>
	public static T Fill<T>(T c, Transform parent = null, params string[] only) where T : Component
	{
		parent = parent ?? c.transform;
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.IsDefined(typeof(HideInInspector), true) || f.IsDefined(typeof(NonSerializedAttribute), true) || (only.Length > 0 && Array.IndexOf(only, f.Name) < 0))
			{
				continue;
			}
			UnityEngine.Object value = f.GetValue(c) as UnityEngine.Object;
			if (value != null)
			{
				continue;
			}
			Type t = f.FieldType;
			if (t == typeof(GameObject))
			{
				f.SetValue(c, Obj(f.Name, parent));
			}
			else if (t == typeof(Transform))
			{
				f.SetValue(c, Obj(f.Name, parent).transform);
			}
			else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
			{
				f.SetValue(c, Obj(f.Name, parent).AddComponent(t));
			}
			else if (t == typeof(AudioClip))
			{
				f.SetValue(c, Clip(f.Name));
			}
		}
		return c;
	}

	/// <summary>The blank sound asset of that name: one object shared by every scene, as assets are.</summary>
	public static AudioClip Clip(string name)
	{
		AudioClip clip;
		if (!clips.TryGetValue(name, out clip) || clip == null)
		{
			clip = new AudioClip();
			clip.name = name;
			clip.length = 2.0f;
			clips[name] = clip;
		}
		return clip;
	}

	/// <summary>An Animation with blank clips of those names, each lasting length seconds.</summary>
	public static Animation Anim(GameObject go, float length, params string[] names)
	{
		Animation anim = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
		foreach (string n in names)
		{
			AnimationClip clip = new AnimationClip();
			clip.name = n;
			clip.length = length;
			anim.AddClip(clip, n);
			if (anim.clip == null)
			{
				anim.clip = clip;
			}
		}
		return anim;
	}

	/// <summary>A callback list entry that calls the named public method of target, as a scene names it.</summary>
	public static List<EventDelegate> On(MonoBehaviour target, string method)
	{
		return new List<EventDelegate> { new EventDelegate(target, method) };
	}
}
