// Stand-in for Unity's physics (Physics, Collider, BoxCollider, SphereCollider, Rigidbody, Ray,
// RaycastHit, Bounds), written for this project (not Unity's code). No physics engine: colliders
// have world bounds; after LateUpdate each frame, two enabled colliders on active objects, one of
// them with a Rigidbody (on its object or a parent), that begin to overlap send OnTriggerEnter(other)
// to both objects (and to the Rigidbody's object when the collider is on a child). Rigidbodies move
// by their velocity (and AddForce) in the fixed steps; there is no gravity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Ray
	{
		Vector3 o, d;
		public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }
		public Vector3 origin { get => o; set => o = value; }
		public Vector3 direction { get => d; set => d = value.normalized; }
		public Vector3 GetPoint(float distance) => o + d * distance;
		public override string ToString() => "Origin: " + o + ", Dir: " + d;
	}

	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
		public Collider collider { get; internal set; }
		/// <summary>
		/// Always the collider's Transform. Unity's version gives the attached Rigidbody's
		/// Transform when there is one, so a collider on a child of a Rigidbody reports the child
		/// here but the parent in Unity.
		/// </summary>
		public Transform transform => collider != null ? collider.transform : null;
		public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
	}

	public struct Bounds
	{
		public Vector3 center, extents;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
		public Vector3 size { get => extents * 2f; set => extents = value * 0.5f; }
		public Vector3 min => center - extents;
		public Vector3 max => center + extents;
		public bool Contains(Vector3 p)
		{
			Vector3 a = min, b = max;
			return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z;
		}
		public override string ToString() => "Center: " + center + ", Extents: " + extents;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public Rigidbody attachedRigidbody
		{
			get { for (var t = transform; t != null; t = t.parentTr) { var rb = t.go.GetComponent<Rigidbody>(); if (rb != null) return rb; } return null; }
		}

		/// <summary>World-space axis-aligned box around the collider; empty while it or its object is disabled, as in Unity.</summary>
		public Bounds bounds => enabled && gameObject.activeInHierarchy ? WorldBounds : new Bounds();
		internal virtual Bounds WorldBounds => new Bounds(transform.position, Vector3.zero);

		// ray in world space; distance to the first hit or -1
		internal virtual float Cast(Ray ray, out Vector3 normal) { normal = Vector3.zero; return -1f; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override Bounds WorldBounds
		{
			get
			{
				var t = transform;
				Vector3 c = t.TransformPoint(center), h = size * 0.5f, e = Vector3.zero;
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = t.TransformPoint(center + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z)) - c;
					e = Vector3.Max(e, new Vector3(Math.Abs(corner.x), Math.Abs(corner.y), Math.Abs(corner.z)));
				}
				return new Bounds(c, e * 2f);
			}
		}

		internal override float Cast(Ray ray, out Vector3 normal)
		{
			// slabs in the box's local space, then back to world distance
			var t = transform;
			Vector3 o = t.InverseTransformPoint(ray.origin), d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
			Vector3 lo = center - size * 0.5f, hi = center + size * 0.5f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-12f) { if (o[i] < lo[i] || o[i] > hi[i]) { normal = Vector3.zero; return -1f; } continue; }
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2) { var s = t1; t1 = t2; t2 = s; }
				if (t1 > tmin) { tmin = t1; axis = i; }
				tmax = Math.Min(tmax, t2);
			}
			normal = Vector3.zero;
			if (tmax < tmin || tmax < 0f) return -1f;
			// A ray starting inside the box hits it at distance 0 here. Unity's Physics.Raycast
			// does not detect a collider that contains the ray origin.
			if (tmin < 0f) return 0f; // starts inside
			Vector3 n = Vector3.zero; n[axis] = d[axis] > 0 ? -1f : 1f;
			normal = t.TransformDirection(n);
			return Vector3.Distance(ray.origin, t.TransformPoint(o + d * tmin));
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
		internal override Bounds WorldBounds => new Bounds(transform.TransformPoint(center), Vector3.one * (WorldRadius * 2f));

		internal override float Cast(Ray ray, out Vector3 normal)
		{
			Vector3 c = transform.TransformPoint(center), oc = ray.origin - c;
			float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r;
			normal = Vector3.zero;
			if (q > 0f && b > 0f) return -1f;
			float disc = b * b - q;
			if (disc < 0f) return -1f;
			// An origin inside the sphere likewise gives a hit at distance 0, unlike Unity.
			float dist = Math.Max(0f, -b - (float)Math.Sqrt(disc));
			normal = (ray.GetPoint(dist) - c).normalized;
			return dist;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;
		public float mass = 1f;
		public float drag;
		[NonSerialized] internal Vector3 force;

		public Vector3 position { get => transform.position; set => transform.position = value; }
		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
		/// <summary>A force (ForceMode.Force): velocity gains force / mass per second in the next fixed step.</summary>
		public void AddForce(Vector3 f) => force += f / Math.Max(mass, 1e-7f);
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		static HashSet<long> touching = new HashSet<long>();

		internal static void Reset() => touching.Clear();

		public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray, out hit, float.PositiveInfinity, DefaultRaycastLayers);
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) => Raycast(ray, out hit, distance, DefaultRaycastLayers);
		/// <summary>The nearest enabled collider on an active object whose layer is in the mask.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
		{
			hit = default;
			float best = float.PositiveInfinity;
			foreach (var c in Engine.colliders)
			{
				if (!Live(c) || (layerMask & (1 << c.go.layer)) == 0) continue;
				float d = c.Cast(ray, out var n);
				if (d < 0f || d > distance || d >= best) continue;
				best = d;
				hit = new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = c };
			}
			return best < float.PositiveInfinity;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) => Raycast(new Ray(origin, direction), out _, distance, DefaultRaycastLayers);

		static bool Live(Collider c) => !c.destroyed && c.enabled && c.go.activeInHierarchy;

		internal static void Integrate(float dt)
		{
			foreach (var rb in Engine.bodies.ToArray())
			{
				if (rb.destroyed || !rb.go.activeInHierarchy) continue;
				if (rb.isKinematic) { rb.force = Vector3.zero; continue; }
				// There is no gravity and no collision response: only AddForce changes velocity.
				// In Unity, a non-kinematic Rigidbody falls by default.
				rb.velocity += rb.force * dt;
				rb.force = Vector3.zero;
				if (rb.drag > 0f) rb.velocity *= Math.Max(0f, 1f - rb.drag * dt);
				rb.transform.position += rb.velocity * dt;
			}
		}

		static bool Overlap(Collider a, Bounds ba, Collider b, Bounds bb) // called once the world boxes overlap
		{
			if (a is SphereCollider sa && b is SphereCollider sb)
			{
				float r = sa.WorldRadius + sb.WorldRadius;
				return (ba.center - bb.center).sqrMagnitude <= r * r;
			}
			if (a is SphereCollider s1) return SphereBox(ba.center, s1.WorldRadius, bb);
			if (b is SphereCollider s2) return SphereBox(bb.center, s2.WorldRadius, ba);
			// Boxes are compared by their world axis-aligned bounds, and SphereBox uses those
			// bounds too, so a rotated box acts larger than its shape. Unity tests the oriented
			// box.
			return true; // two boxes: their world boxes were already found to overlap
		}
		static bool SphereBox(Vector3 c, float r, Bounds box)
		{
			Vector3 p = Vector3.Min(Vector3.Max(c, box.min), box.max);
			return (p - c).sqrMagnitude <= r * r;
		}

		internal static void Triggers()
		{
			var owners = new Dictionary<GameObject, Rigidbody>();
			foreach (var rb in Engine.bodies) if (!rb.destroyed && !owners.ContainsKey(rb.go)) owners[rb.go] = rb;
			if (owners.Count == 0) { touching.Clear(); return; }
			var live = new List<Collider>();
			foreach (var c in Engine.colliders) if (Live(c)) live.Add(c);
			var bounds = new Bounds[live.Count];
			var box = new float[live.Count * 6];
			var bodies = new Rigidbody[live.Count];
			for (int i = 0; i < live.Count; i++)
			{
				bounds[i] = live[i].bounds;
				Vector3 lo = bounds[i].min, hi = bounds[i].max;
				box[i * 6] = lo.x; box[i * 6 + 1] = lo.y; box[i * 6 + 2] = lo.z; box[i * 6 + 3] = hi.x; box[i * 6 + 4] = hi.y; box[i * 6 + 5] = hi.z;
				for (var t = live[i].transform; t != null && bodies[i] == null; t = t.parentTr) owners.TryGetValue(t.go, out bodies[i]);
			}
			var now = new HashSet<long>();
			var begun = new List<KeyValuePair<int, int>>();
			// only pairs with a Rigidbody on one side: each such collider against every other one
			for (int i = 0; i < live.Count; i++)
			{
				if ((object)bodies[i] == null) continue;
				for (int j = 0; j < live.Count; j++)
				{
					int p = i * 6, q = j * 6;
					if (box[p] > box[q + 3] || box[p + 3] < box[q] || box[p + 1] > box[q + 4] || box[p + 4] < box[q + 1] || box[p + 2] > box[q + 5] || box[p + 5] < box[q + 2]) continue;
					// isTrigger is never read, so solid pairs also get OnTriggerEnter. Unity sends
					// it only when one collider is a trigger (OnCollisionEnter otherwise), and it
					// also sends OnTriggerStay and OnTriggerExit, which this stub never does.
					if (j == i || ((object)bodies[j] != null && j < i) || ReferenceEquals(bodies[i], bodies[j])) continue;
					if (!Overlap(live[i], bounds[i], live[j], bounds[j])) continue;
					int a = Math.Min(i, j), b = Math.Max(i, j);
					long key = ((long)live[a].id << 32) | (uint)live[b].id;
					if (now.Add(key) && !touching.Contains(key)) begun.Add(new KeyValuePair<int, int>(a, b));
				}
			}
			touching = now;
			foreach (var p in begun)
			{
				Send(live[p.Key], bodies[p.Key], live[p.Value]);
				Send(live[p.Value], bodies[p.Value], live[p.Key]);
			}
		}

		static void Send(Collider self, Rigidbody body, Collider other)
		{
			if (self.destroyed) return;
			Engine.SendMessage(self.go, "OnTriggerEnter", other, true);
			if (body != null && !body.destroyed && body.go != self.go) Engine.SendMessage(body.go, "OnTriggerEnter", other, true);
		}
	}
}
