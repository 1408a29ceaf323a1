// game difficulty chosen in the options menu
public enum _DifficultyMode
{
	Easy,
	Normal,
	Hard
}
