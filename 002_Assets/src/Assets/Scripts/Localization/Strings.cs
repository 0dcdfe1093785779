using UnityEngine;


/// <summary>
/// Strings built from a multi-language table.
/// </summary>
public static class Strings
{

    /// <summary>
    /// Default language.
    /// </summary>
    private static Language s_defaultLanguage = Language.En;
    
    /// <summary>
    /// Current language.
    /// </summary>
    public static Language currentLanguage = s_defaultLanguage;


    /// <summary>
    /// Provides the default language (English).
    /// </summary>
    public static Language DefaultLanguage
    {
        get { return s_defaultLanguage; }
    }


    /// <summary>
    /// Strings getter (using the StringID enum).
    /// </summary>
    /// <param name="id">ID</param>
    /// <returns>Translation for this StringID in the current language (see StringID enum and StringTable class).</returns>
    public static string get(StringID id)
    {
        return StringTable.strings[currentLanguage][id];
    }


    /// <summary>
    /// Strings getter (using the string label string).
    /// </summary>
    /// <param name="stringLabel">String label value</param>
    /// <returns>Translation for this StringID (converted to enum) in the current language (see StringID enum and StringTable class).</returns>
    public static string get(string stringLabel)
    {
        return get(EnumUtils.Str2Enum<StringID>(stringLabel));
    }
}
