using UnityEngine;

/// <summary>
/// The player ship shown in the main menu. When a level is chosen it takes off:
/// it flies forward faster and faster while the menu fades to the loading screen.
/// </summary>
public class PlayerMenu : MonoBehaviour
{
	public float launchSpeed = 5.0f;
	public float launchAcceleration = 30.0f;

	private bool launched = false;
	private float speed;

	public void ActivePlayerShip()
	{
		if (!launched)
		{
			launched = true;
			speed = launchSpeed;
		}
	}

	void Update()
	{
		if (launched)
		{
			speed += launchAcceleration * Time.deltaTime;
			transform.Translate(Vector3.forward * speed * Time.deltaTime);
		}
	}
}
