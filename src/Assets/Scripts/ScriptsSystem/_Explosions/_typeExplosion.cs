// the kinds of explosion effects kept by the ExplosionsManager
public enum _typeExplosion
{
	ExplosionSprites,
	ExplosionSpritesNoText,
	ParticlesAcid,
	ParticlesAcidWithText
}
