using UnityEngine;

/// <summary>
/// The camera rig of the game scene. While following, the camera slides sideways (z axis)
/// with a part of the player's sideways movement, so the player keeps room on both sides.
/// </summary>
public class CameraPivot_CameraRelative : MonoBehaviour
{
		public Transform target;					// the followed object, the player when it is not set
		public float followFactor = 0.5f;			// part of the target's z that the camera follows
		public float maxOffsetZ = 4f;				// the camera never goes further than this from its initial z
		public float followSpeed = 3f;
		private Transform tr;
		private float initialZ;
		private bool followTarget = false;

		void Awake ()
		{
				tr = transform;
				// Offsets are measured from the z the rig has in Awake, so moving the rig in the
				// scene moves the whole follow range.
				initialZ = tr.position.z;
		}

		void OnDestroy ()
		{
				target = null;
				tr = null;
		}

		public void ActivateFollowTarget ()
		{
				// The player is taken as target only when no target is set at activation time; a
				// later change of player is not picked up.
				if (target == null && RootGameManager.instance != null && RootGameManager.instance.thePlayer != null) {
						target = RootGameManager.instance.thePlayer.transform;
				}
				followTarget = true;
		}

		public void DeActivateFollowTarget ()
		{
				followTarget = false;
		}

		public float GetCameraZAxis ()
		{
				return tr.position.z;
		}

		/// <summary>
		/// LateUpdate runs after the target has moved this frame, so the camera follows the current
		/// position.
		/// </summary>
		void LateUpdate ()
		{
				if (followTarget && target != null) {
						// Example: target z 10 with factor 0.5 gives 5, clamped to 4, so the
						// camera heads for initialZ + 4.
						float offsetZ = Mathf.Clamp (target.position.z * followFactor, -maxOffsetZ, maxOffsetZ);
						Vector3 pos = tr.position;
						// Eases towards the goal: at 60 fps and speed 3 it covers 5% of the gap
						// per frame; the clamp keeps a long frame from overshooting.
						pos.z = Mathf.Lerp (pos.z, initialZ + offsetZ, Mathf.Clamp01 (Time.deltaTime * followSpeed));
						tr.position = pos;
				}
		}
}
