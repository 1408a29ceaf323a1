// the power ups that an ItemBonus can give to the player
public enum BonusType
{
	/// <summary>
	/// GameUI.PowerUpEnabled shows one message per value; doubleScore also shows a lasting marker.
	/// </summary>
	extraLife,
	addShield,
	increaseWeapon,
	changeWeapon,
	megaBomb,
	rapidFire,
	slowFire,
	restoreHealth,
	doubleScore
}
