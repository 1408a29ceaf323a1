using UnityEngine;

/// <summary>The prefabs of levels 5 to 8: their tiles and the enemies they bring.</summary>
public static partial class Prefabs
{
	static void RegisterLevels5to8()
	{
	}
}
