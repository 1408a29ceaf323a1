// the states of the worm boss (EnemyWorm)
public enum AIWORM
{
	None,
	ShootingFromHole,
	FlyingAround,
	CinematicIntro
}
