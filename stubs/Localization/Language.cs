// Replacement for the localization plug-in's global Language class and LanguageCode enum. Language
// files ship with the game under Resources/Languages/<CODE>.json: sections holding keys and texts.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public enum LanguageCode { EN, ES, DE, PT, RU, IT, FR, ZH, ZH_TW, JA }

public static class Language
{
    private static LanguageCode _current = LanguageCode.EN;
    private static Dictionary<string, Dictionary<string, string>> _sections;

    public static LanguageCode CurrentLanguage() => _current;

    /// <summary>Loads that language's file; false, with nothing changed, when it has none.</summary>
    public static bool SwitchLanguage(LanguageCode code)
    {
        Dictionary<string, Dictionary<string, string>> sections = Load(code);
        if (sections == null) return false;
        _current = code;
        _sections = sections;
        return true;
    }

    /// <summary>The key's text in the current language; the key itself when the file lacks it.</summary>
    public static string Get(string key, string section)
    {
        if (_sections == null) _sections = Load(_current) ?? new Dictionary<string, Dictionary<string, string>>();
        if (key != null && _sections.TryGetValue(section, out var texts) && texts.TryGetValue(key, out string text)) return text;
        return key;
    }

    private static Dictionary<string, Dictionary<string, string>> Load(LanguageCode code)
    {
        TextAsset file = Resources.Load<TextAsset>("Languages/" + code);
        return file == null ? null : JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(file.text);
    }
}
