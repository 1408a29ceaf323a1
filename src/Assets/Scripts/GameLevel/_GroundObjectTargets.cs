// the kind of ground enemy that an ObjectMarker spawns
public enum _GroundObjectTargets
{
	_enemy,
	_Turret,
	_Pods,
	_enemyWater,
	_brainBug
}
