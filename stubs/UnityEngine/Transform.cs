// Stand-in for Unity's Transform, written for this project (not Unity's code).
// Local position, rotation and scale; the world pose is composed through the parents (T * R * S).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal Vector3 localPos;
		internal Quaternion localRot = Quaternion.identity;
		internal Vector3 localScl = Vector3.one;
		internal Transform parentTr;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get => localPos; set => localPos = value; }
		public Quaternion localRotation { get => localRot; set => localRot = value; }
		public Vector3 localScale { get => localScl; set => localScl = value; }
		public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => parentTr == null ? localPos : parentTr.TransformPoint(localPos);
			set => localPos = parentTr == null ? value : parentTr.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parentTr == null ? localRot : parentTr.rotation * localRot;
			set => localRot = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		/// <summary>
		/// Scales multiply per axis and ignore the parents' rotations. Unity derives lossyScale
		/// from the world matrix, so a child turned 90° about z under a parent scaled (2, 1, 1)
		/// reports (1, 2, 1) in Unity but (2, 1, 1) here.
		/// </summary>
		public Vector3 lossyScale => parentTr == null ? localScl : Vector3.Scale(parentTr.lossyScale, localScl);

		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		/// <summary>Setting it keeps the world pose (position, rotation, scale).</summary>
		public Transform parent { get => parentTr; set => SetParent(value); }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		void SetParent(Transform newParent)
		{
			if (newParent == parentTr) return;
			for (var p = newParent; p != null; p = p.parentTr) if (p == this) return;
			Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
			bool was = go.activeInHierarchy;
			parentTr?.children.Remove(this);
			parentTr = (object)newParent == null || newParent.destroyed ? null : newParent;
			parentTr?.children.Add(this);
			position = pos;
			rotation = rot;
			if (parentTr != null)
			{
				Vector3 ps = parentTr.lossyScale;
				localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			else localScl = scale;
			Engine.ActiveChanged(go, was);
		}
		static float Div(float a, float b) => b == 0f ? a : a / b;

		// ---- points and directions ----
		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 w = localRot * Vector3.Scale(localScl, p) + localPos;
			return parentTr == null ? w : parentTr.TransformPoint(w);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 l = parentTr == null ? p : parentTr.InverseTransformPoint(p);
			l = Quaternion.Inverse(localRot) * (l - localPos);
			return new Vector3(Div(l.x, localScl.x), Div(l.y, localScl.y), Div(l.z, localScl.z));
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;

		// ---- moving ----
		/// <summary>Moves along the object's own axes.</summary>
		public void Translate(Vector3 t) => position += TransformDirection(t);
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

		public void Rotate(Vector3 euler) => Rotate(euler, Space.Self);
		public void Rotate(Vector3 euler, Space space)
		{
			Quaternion q = Quaternion.Euler(euler);
			if (space == Space.Self) localRot = localRot * q;
			else rotation = q * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Transform target) { if (target != null) LookAt(target.position, Vector3.up); }
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
		}

		// ---- children ----
		/// <summary>A child by name or "a/b" path; inactive children are found too.</summary>
		public Transform Find(string name)
		{
			if (name == null) return null;
			Transform t = this;
			foreach (var part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform found = null;
				if (part == "..") found = t.parentTr;
				else foreach (var c in t.children) if (c.go.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}
		public Transform FindChild(string name) => Find(name);
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
	}
}
