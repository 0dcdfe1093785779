/// <summary>
/// Ten language codes, where En is 0, the default for an uninitialised value.
/// </summary>
public enum Language
{
	En,
	Fr,
	It,
	Ge,
	Sp,
	Br,
	KOR,
	JPN,
	RUS,
	CHI
}
