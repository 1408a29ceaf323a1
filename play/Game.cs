using System;
using UnityEngine;

/// <summary>
/// Unity's part of starting the game: registers the scenes and prefabs, then loads the first scene
/// of the build, the launcher. Program and the tests both boot through here.
/// </summary>
public static class Game
{
	public static void Boot()
	{
		// a new run starts as a new process would: the last run's objects end, last made first, and the game's statics are cleared
		GameObject[] all = Engine.AllSceneObjects();
		System.Array.Reverse(all);
		foreach (GameObject go in all)
		{
			if (go != null && go.transform.parent == null)
			{
				UnityEngine.Object.DestroyImmediate(go);
			}
		}
		if (ExplosionsManager.instance != null)
		{
			ExplosionsManager.instance.DestroyManager();
		}
		Engine.Reset();
		PlayGameServices.Reset();
		Prime31.TwitterAndroid.Reset();
		Prime31.FacebookAndroid.Reset();
		Engine.SceneLoaded += name => Console.WriteLine("[scene] " + name);
		Prefabs.Register();
		Engine.RegisterScene("Launcher", BuildLauncher);
		Engine.RegisterScene("MainMenu", MainMenuScene.Create);
		Engine.RegisterScene("gameScene", GameScene.Create);
		Engine.LoadScene("Launcher");
	}

	/// <summary>The launcher: the managers that live through the whole game, and the loading screen.</summary>
	static void BuildLauncher()
	{
		GameObject root = Build.Obj("RootGameManager");
		root.AddComponent<RootGameManager>();
		root.AddComponent<SoundManager>();
		root.AddComponent<SocialNetworkManager>();
		root.AddComponent<AchievementsAndLeaderBoardsManager>();

		GameObject loading = Build.Obj("LoadingScreen");
		loading.tag = "LoadingScreen";
		loading.AddComponent<UIPanel>().alpha = 0.0f;
		DontDestroyObject screen = loading.AddComponent<DontDestroyObject>();
		screen.fadeTween = loading.AddComponent<TweenAlpha>();
		Build.Fill(screen);

		root.SetActive(true);
		loading.SetActive(true);
	}
}
