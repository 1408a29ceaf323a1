using UnityEngine;

// the flash of a gun: its renderers are shown for a short time each time the gun fires
public class MuzzleFlash : MonoBehaviour
{
	public float flashTime = 0.05f;		// how long the flash is seen

	private Renderer[] flashRenderers;

	void Awake()
	{
		flashRenderers = GetComponentsInChildren<Renderer>();
		ShowFlash(false);
	}

	void OnDestroy()
	{
		flashRenderers = null;
	}

	public void ActiveMuzzleFlash()
	{
		ShowFlash(true);
		// Each shot restarts the countdown, so in rapid fire an earlier Invoke cannot hide a later
		// shot's flash.
		CancelInvoke("HideMuzzleFlash");
		Invoke("HideMuzzleFlash", flashTime);
	}

	private void HideMuzzleFlash()
	{
		ShowFlash(false);
	}

	private void ShowFlash(bool show)
	{
		if (flashRenderers == null)
		{
			return;
		}
		for (int i = 0; i < flashRenderers.Length; i++)
		{
			if (flashRenderers[i] != null)
			{
				flashRenderers[i].enabled = show;
			}
		}
	}
}
