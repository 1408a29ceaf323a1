// direction of an audio fade
public enum Fade
{
	/// <summary>
	/// In ramps the volume up from zero; Out ramps it down to zero.
	/// </summary>
	In,
	Out
}
