using UnityEngine;

public class BulletCase 
{
    public float			life		= 0.3f;					// time to live
    private float			oldLifeTime;						// save value of life to reset

    private float			gravity		= 10f;						// gravity
    public Vector3			velocity	= new Vector3(-8, -50, -25); // velocity
    public Transform		thisTransform;							// tranasform component

    private float			turnSpeed;								// turn speed
    private float			turnAngle;								// turn angle

    bool					isAlive;								// alive ?
   
    private Vector3			outsidePos	= new Vector3(0, -2000, -2000); // outside of camera position
    private Vector3			initialScale = Vector3.one;				// origina scale value	
    private bool			startLifeDecreasing;					// start decreasing life
    private Vector3			oldVelocity;							// old velocity to calculate equal divergence
    

    public bool GetAlive()
    {
        return isAlive;
    }

    // values of transform to modify
    public void Start(Transform tr)
    {
        oldLifeTime = life;
        thisTransform = tr;
        oldVelocity = velocity;
    }

    public void LaunchBulletCase(Vector3 positionToShoot, Quaternion faceRotation)
    {
        if (!isAlive)
        {
            velocity = Vector3.right;
            startLifeDecreasing = true;
            thisTransform.localRotation = faceRotation;
            thisTransform.position = positionToShoot;

            turnAngle = UnityEngine.Random.value * 360;
            turnSpeed = UnityEngine.Random.Range(-360f, 360f);
            velocity = thisTransform.TransformDirection(velocity) + UnityEngine.Random.insideUnitSphere * 1.5f;
            isAlive = true;
        }
    }

    public void UpdateBulletCase()
    {
        // has life
        if (startLifeDecreasing)
        {
            // bullet pswaned from sphere
            life -= Time.deltaTime;
            // enable hero billboard
            thisTransform.LookAt(Camera.main.transform.position);
            // calculate rotation
            turnAngle += turnSpeed * Time.deltaTime;
            // set rotation angle
            Vector3 newAngle = thisTransform.localRotation.eulerAngles;
            newAngle.z += turnAngle;
            thisTransform.eulerAngles = newAngle;
            // calculate velocity
            velocity.x += oldVelocity.x * Time.deltaTime;
            velocity.z += oldVelocity.z * Time.deltaTime;
            velocity.y -= gravity * Time.deltaTime;
            // calculate position
            thisTransform.position += (velocity * Time.deltaTime);
            // scale reduce an animate to zero
            thisTransform.localScale = Vector3.Lerp(thisTransform.localScale, Vector3.zero, Time.deltaTime * life * 30);
        }

        // destroy and disable
        if (life < 0)
        {
            startLifeDecreasing = false;
            life = oldLifeTime;
            isAlive = false;
            velocity = oldVelocity;
            DestroyObject();
        }
    }

   // hide outside of camera and restore original size
	private void DestroyObject()
    {
        thisTransform.position = outsidePos;
        thisTransform.localScale = initialScale;
    }



}
