using UnityEngine;

/// <summary>The prefabs of levels 9 to 12: their tiles and the enemies they bring.</summary>
public static partial class Prefabs
{
	static void RegisterLevels9to12()
	{
	}
}
