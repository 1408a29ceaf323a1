// what a bullet does after hitting an enemy: the number returned by CheckBulletCollision
public enum _BulletImpactType
{
	None = 0,
	_normal = 1,
	_delayed = 2,
	_delayedShort = 3
}
