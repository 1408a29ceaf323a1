// the languages of the game texts; _NONE means that no language was saved yet
public enum LanguageType
{
	_NONE,
	_ENGLISH,
	_SPANISH,
	_CATALAN,
	_ITALIAN,
	_DEUTSCH,
	_FRENCH,
	_ARABIC
}
