using System.Collections.Generic;

public static partial class StringTable
{
	/// <summary>
	/// String tables by language.
	/// </summary>
	public static Dictionary<Language, Dictionary<StringID, string>> strings;
}
