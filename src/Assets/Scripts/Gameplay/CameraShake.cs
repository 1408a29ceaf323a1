using UnityEngine;

/// <summary>
/// Camera shake. Added to the camera for one shake: it moves the camera around its place
/// for a short time (game time), puts it back and removes itself.
/// </summary>
public class CameraShake : MonoBehaviour
{
		public float shakeDuration = 0.6f;
		public float shakeAmount = 0.25f;
		private Transform tr;
		private Vector3 lastOffset = Vector3.zero;
		private float timeLeft;
		private bool shaking = false;

		void Awake ()
		{
				tr = transform;
		}

		public void Shake ()
		{
				// Calling Shake again during a shake restarts it at full strength and duration.
				timeLeft = shakeDuration;
				shaking = true;
		}

		void LateUpdate ()
		{
				if (!shaking) {
						return;
				}
				// The previous frame's offset is removed first, so the shake never drifts and
				// moves made by other scripts are kept.
				tr.localPosition -= lastOffset;
				timeLeft -= Time.deltaTime;
				if (timeLeft <= 0f) {
						lastOffset = Vector3.zero;
						shaking = false;
						// Only this component is destroyed, not the camera; lastOffset is already
						// zero, so OnDestroy moves nothing.
						Destroy (this);
						return;
				}
				// Strength fades linearly with time left: 0.3 s left of 0.6 gives 0.125 with the
				// default 0.25.
				float amount = shakeAmount * (timeLeft / shakeDuration);
				lastOffset = new Vector3 (Random.Range (-1f, 1f), Random.Range (-1f, 1f), Random.Range (-1f, 1f)) * amount;
				tr.localPosition += lastOffset;
		}

		void OnDestroy ()
		{
				if (tr != null) {
						// Puts the camera back if the component is destroyed in the middle of a
						// shake.
						tr.localPosition -= lastOffset;
				}
				lastOffset = Vector3.zero;
		}
}
