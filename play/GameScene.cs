using UnityEngine;

/// <summary>The "gameScene" scene.</summary>
public static class GameScene
{
	public static void Create()
	{
	}
}
