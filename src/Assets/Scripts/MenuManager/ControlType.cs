// the ways the player can move the ship
public enum ControlType
{
	Touches,
	Relative,
	GravityBased,
	iCade,
	Joystick
}
