/*
 * Sets the speed of one named clip on the assigned Animation component at wake, and releases the
 * reference when destroyed.
 */
using UnityEngine;

public class AnimationSpeedObject : MonoBehaviour {

    public Animation animationComponent;
    public float animationSpeed = 0.03f;
    // Use this for initialization
    private void Awake() {

        
            // Needs animationComponent assigned and holding a clip with this exact name before
            // Awake runs.
            animationComponent["Take 001"].speed = animationSpeed;
        
    }

    private void OnDestroy() {

        animationComponent = null;
    }
}
