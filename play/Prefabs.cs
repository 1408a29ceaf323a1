using UnityEngine;

/// <summary>
/// The prefabs that the scripts load with Resources.Load, as the project's prefab files hold them:
/// explosions, bullets, bonus items, level tiles and enemies. Their art is blank.
/// </summary>
public static partial class Prefabs
{
	public static void Register()
	{
		Explosion("ExplosionSprites", _typeExplosion.ExplosionSprites);
		Explosion("ExplosionSpritesNoText", _typeExplosion.ExplosionSpritesNoText);
		Explosion("ExplosionAcidWithText", _typeExplosion.ParticlesAcidWithText);
		Explosion("ExplosionAcid", _typeExplosion.ParticlesAcid);
		RegisterGame();
		RegisterLevels3to4();
		RegisterLevels5to8();
		RegisterLevels9to12();
	}

	/// <summary>Builds a prefab: make(root) fills the root object, which is then registered under path.</summary>
	static GameObject Prefab(string path, System.Action<GameObject> make)
	{
		using (Engine.BuildingPrefab())
		{
			GameObject root = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			make(root);
			Engine.RegisterPrefab(path, root);
			return root;
		}
	}

	static void Explosion(string name, _typeExplosion type)
	{
		Prefab("Prefabs/ExplosionEffects/" + name, go =>
		{
			ExplosionEffect effect = go.AddComponent<ExplosionEffect>();
			effect.typeExplosion = type;
			Build.Fill(effect);
			effect.deathAnimationGO.AddComponent<MeshRenderer>();
		});
	}
}
