using UnityEngine;

// the cars and the aliens that move on a level tile: ActivateAnimations(1) plays them, ActivateAnimations(0) stops them
public class AnimationCarsAndAliens : MonoBehaviour
{
	public Animation[] carsAnimations;
	public Animation[] aliensAnimations;

	public void ActivateAnimations(int activate)
	{
		AnimationCars.PlayAnimations(carsAnimations, activate == 1);
		AnimationCars.PlayAnimations(aliensAnimations, activate == 1);
	}
}
