/*
 * Picks and serves localized texts. ChangeLanguage only records the language and notifies
 * listeners; GetText loads the needed JSON files lazily through GetTexts and caches them per
 * language. ISO codes tie a LangType to its file name.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Texts of the current language. Each language's texts are one JSON object in
/// Resources/Texts/&lt;iso&gt;.json keyed by the LangElement name; a text missing there, or a
/// language without a file, falls back to English, and a text missing in English shows its key.
/// A file is read once, when its language first asks for a text.
/// </summary>
public static class LangManager
{
    private const string TEXTS_PATH = "Texts/";

    /// <summary>
    /// Cache of parsed files per language; filled only by GetTexts.
    /// </summary>
    private static readonly Dictionary<LangType, Dictionary<string, string>> _texts = new Dictionary<LangType, Dictionary<string, string>>();

    public static event Action<LangType> OnLanguageChanged;

    public static LangType CurrentLanguage { get; private set; } = LangType.EN;

    public static LangType GetCurrentLanguage()
    {
        return CurrentLanguage;
    }

    public static string GetCurrentLanguageISO()
    {
        return GetISO(CurrentLanguage);
    }

    public static void ChangeLanguage(LangType language)
    {
        // Raises the event even when the language is unchanged, and loads no texts itself.
        CurrentLanguage = language;
        if (OnLanguageChanged != null)
        {
            OnLanguageChanged(language);
        }
    }

    public static LangType ChooseDefaultLanguage(SystemLanguage language)
    {
        // Device language to game language; Ukrainian and Belarusian fall back to Russian, and any
        // unlisted language to English.
        switch (language)
        {
            case SystemLanguage.Russian:
            case SystemLanguage.Ukrainian:
            case SystemLanguage.Belarusian:
                return LangType.RU;
            case SystemLanguage.German: return LangType.DE;
            case SystemLanguage.Spanish: return LangType.ES;
            case SystemLanguage.French: return LangType.FR;
            case SystemLanguage.Portuguese: return LangType.PT;
            case SystemLanguage.Japanese: return LangType.JA;
            case SystemLanguage.Italian: return LangType.IT;
            case SystemLanguage.Korean: return LangType.KR;
            case SystemLanguage.Arabic: return LangType.AR;
            case SystemLanguage.Turkish: return LangType.TR;
            default: return LangType.EN;
        }
    }

    public static string GetText(LangElement element)
    {
        string key = element.ToString();
        string text;
        // Example: a key missing in German and in English returns the key's own name, such as the
        // element's enum name.
        if (GetTexts(CurrentLanguage).TryGetValue(key, out text) || GetTexts(LangType.EN).TryGetValue(key, out text))
        {
            return text;
        }
        return key;
    }

    private static Dictionary<string, string> GetTexts(LangType language)
    {
        Dictionary<string, string> texts;
        if (!_texts.TryGetValue(language, out texts))
        {
            TextAsset asset = Resources.Load(TEXTS_PATH + GetISO(language)) as TextAsset;
            if (asset == null)
            {
                // A missing file is not cached, so Resources.Load is tried again on every lookup
                // for that language.
                return new Dictionary<string, string>();
            }
            // Every value must be a JSON string; other value types make the deserializer throw.
            texts = JsonSerializer.Deserialize<Dictionary<string, string>>(asset.text);
            _texts[language] = texts;
        }
        return texts;
    }

    private static string GetISO(LangType language)
    {
        switch (language)
        {
            case LangType.RU: return "ru";
            case LangType.DE: return "de";
            case LangType.ES: return "es";
            case LangType.FR: return "fr";
            case LangType.PT: return "pt";
            case LangType.JA: return "ja";
            case LangType.IT: return "it";
            // KR maps to the ISO code "ko", not "kr".
            case LangType.KR: return "ko";
            case LangType.AR: return "ar";
            case LangType.TR: return "tr";
            default: return "en";
        }
    }
}
