// Stand-in for NGUI's EventDelegate, written for Full Blast from its callers; not NGUI's code.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>A parameterless callback: a delegate, or a method named on a MonoBehaviour (found by
/// reflection, private methods too, as a scene's inspector wiring would name it).</summary>
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	/// <summary>False once the object it calls into has been destroyed.</summary>
	public bool isValid
	{
		get
		{
			if (mCallback != null)
			{
				UnityEngine.Object owner = mCallback.Target as UnityEngine.Object;
				return ReferenceEquals(owner, null) || owner != null;
			}
			return !(mTarget == null) && !string.IsNullOrEmpty(mMethodName);
		}
	}

	public bool Execute()
	{
		if (!isValid) return false;
		if (mCallback != null) { mCallback(); return true; }
		MethodInfo method = FindMethod(mTarget.GetType(), mMethodName);
		if (method == null)
		{
			Debug.LogError("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName + "()");
			return false;
		}
		try { method.Invoke(mTarget, null); }
		catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		return true;
	}

	static MethodInfo FindMethod(Type type, string name)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = type; t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
			if (m != null) return m;
		}
		return null;
	}

	bool Matches(Callback call) { return mCallback != null && mCallback.Equals(call); }

	bool Matches(EventDelegate other)
	{
		if (other == null) return false;
		if (mCallback != null) return other.Matches(mCallback);
		return other.mCallback == null && other.mTarget == mTarget && other.mMethodName == mMethodName;
	}

	/// <summary>Runs the delegates in order. The list may change while it runs: each one runs if it
	/// is still in the list when its turn comes; ones added during the run wait for the next one.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null || list.Count == 0) return;
		EventDelegate[] snapshot = list.ToArray();
		for (int i = 0; i < snapshot.Length; ++i)
		{
			EventDelegate ed = snapshot[i];
			if (ed == null || !list.Contains(ed)) continue;
			ed.Execute();
		}
	}

	/// <summary>Replaces the list's contents with this one callback.</summary>
	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		EventDelegate ed = new EventDelegate(callback);
		list.Clear();
		list.Add(ed);
		return ed;
	}

	/// <summary>Appends the callback unless the list already holds it.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		foreach (EventDelegate ed in list) if (ed != null && ed.Matches(callback)) return ed;
		EventDelegate added = new EventDelegate(callback);
		list.Add(added);
		return added;
	}

	public static void Add(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null || del == null) return;
		foreach (EventDelegate ed in list) if (ed != null && ed.Matches(del)) return;
		list.Add(del);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		int i = list.FindIndex(ed => ed != null && ed.Matches(callback));
		if (i < 0) return false;
		list.RemoveAt(i);
		return true;
	}
}
