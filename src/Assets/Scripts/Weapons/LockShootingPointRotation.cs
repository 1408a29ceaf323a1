using UnityEngine;


// this class is to lock my shooting point contained inside of my ship
// sometimes my ship rotation could affect my shooting points
// this is why i make this class... to be available for any spaceship
public class LockShootingPointRotation : MonoBehaviour {

    private Transform tr;

	void Awake () {

        tr = transform; // cashing refernece
	
	}

    void Update()
    {

        // lets cache the frame statistics in order for optimization

        int frameC = Time.frameCount % 10; // looking for divisible of 10

        // locking the shooting point via Z to always face the userand do not rotate... therefore avoid possible bugs

        if(frameC == 0)
            tr.forward = Vector3.forward; // lock orientation
    
    }
}
