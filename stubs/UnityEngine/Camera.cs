// Stand-in for Unity's Camera, written for this project (not Unity's code).
// A real perspective projection from the camera's position and rotation (its scale is ignored) and the
// vertical fieldOfView; aspect is Screen.width / Screen.height.
// Viewport z is the distance along the camera's forward axis.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float depth;

		public float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

		/// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
		public static Camera main
		{
			get
			{
				foreach (var c in Engine.cameras) if (Alive(c) && c.enabledFlag && c.go.activeInHierarchy && c.go.tag == "MainCamera") return c;
				return null;
			}
		}

		// half extents of the view at camera-space depth z
		float HalfHeight(float z) => z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float hh = HalfHeight(c.z), hw = hh * aspect;
			return new Vector3(0.5f + 0.5f * c.x / hw, 0.5f + 0.5f * c.y / hh, c.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float hh = HalfHeight(v.z), hw = hh * aspect;
			Vector3 c = new Vector3((v.x * 2f - 1f) * hw, (v.y * 2f - 1f) * hh, v.z);
			return transform.position + transform.rotation * c;
		}

		public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
		public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);

		/// <summary>A ray from the near plane through that viewport point.</summary>
		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(near, near - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));
	}
}
