using UnityEngine;

// the cars that drive on a level tile: ActivateAnimations(1) plays them, ActivateAnimations(0) stops them
public class AnimationCars : MonoBehaviour
{
	public Animation[] carsAnimations;

	public void ActivateAnimations(int activate)
	{
		PlayAnimations(carsAnimations, activate == 1);
	}

	public static void PlayAnimations(Animation[] animations, bool play)
	{
		if (animations == null)
		{
			return;
		}
		for (int i = 0; i < animations.Length; i++)
		{
			if (animations[i] != null)
			{
				animations[i].Stop();
				if (play)
				{
					animations[i].Play();
				}
			}
		}
	}
}
