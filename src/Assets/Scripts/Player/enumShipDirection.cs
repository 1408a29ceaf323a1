// the side the player ship is banking to
public enum enumShipDirection
{
	/// <summary>
	/// None lets PlayerManager ease the mesh back to level rotation.
	/// </summary>
	None = 0,
	Left,
	Right
}
