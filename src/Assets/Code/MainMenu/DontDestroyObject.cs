using UnityEngine;

/// <summary>
/// The loading screen (tagged "LoadingScreen"). It is made in the launcher scene and kept through
/// every scene load. Before a level is loaded it fades in over the screen showing the level's name;
/// once the level is ready it fades out again and its camera is turned off.
/// </summary>
public class DontDestroyObject : MonoBehaviour
{
	public Camera cameraUI;					// the camera that draws the loading screen
	public TweenAlpha fadeTween;			// fades the loading panel
	public UILabel levelTitleLabel;			// the name of the level being loaded

	private LanguageManager languageManager = new LanguageManager();

	void Awake()
	{
		DontDestroyOnLoad(gameObject);

		fadeTween.enabled = false;
		fadeTween.from = 0.0f;
		fadeTween.to = 0.0f;
		fadeTween.ResetToBeginning();

		if (cameraUI != null)
		{
			cameraUI.enabled = false;
		}
	}

	void OnDestroy()
	{
		languageManager.ClearAllStrings();
		languageManager = null;
	}

	// read the loading screen texts in the language of the game
	public void LoadLanguage()
	{
		languageManager.ClearAllStrings();
		languageManager.ReadJsonFileWithStrings("MainGame", RootGameManager.instance.globalLanguage);
	}

	// show the name of the level (index from 0) that is being loaded
	public void SetLevelLoadingValues(int level)
	{
		if (languageManager.TextStrings == null || !languageManager.TextStrings.ContainsKey("area"))
		{
			LoadLanguage();
		}
		levelTitleLabel.text = languageManager.TextStrings["area"] + (level + 1);
	}

	// fade the loading screen in, from transparent to solid
	public void SetAndPlayTweenWithValuesFromZeroToSolid(float duration)
	{
		if (cameraUI != null)
		{
			cameraUI.enabled = true;
		}
		PlayFade(0.0f, 1.0f, duration, 0.0f);
		EventDelegate.Set(fadeTween.onFinished, FadeInFinished);
	}

	// fade the loading screen out, after delay seconds
	public void SetAndPlayTweenWithValues(float duration, float delay)
	{
		PlayFade(1.0f, 0.0f, duration, delay);
		EventDelegate.Set(fadeTween.onFinished, FadeOutFinished);
	}

	private void PlayFade(float from, float to, float duration, float delay)
	{
		fadeTween.from = from;
		fadeTween.to = to;
		fadeTween.duration = duration;
		fadeTween.delay = delay;
		fadeTween.ResetToBeginning();
		fadeTween.PlayForward();
	}

	private void FadeInFinished()
	{
	}

	private void FadeOutFinished()
	{
		if (cameraUI != null)
		{
			cameraUI.enabled = false;
		}
	}
}
