using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the language table the boot hands over (key -> one text per language column; the header
/// row, under key "KEY", names the languages) and answers keys in the selected language, falling
/// back to English when the language has no column or the text is empty.
/// </summary>
public class LocalizationManager
{
    public const string HEADER_KEY = "KEY";
    private const string FALLBACK_LANGUAGE = "english";

    /// <summary>
    /// Whether the selected language is written right to left with Arabic shaping.
    /// </summary>
    public class ArabicMode
    {
        public bool ItsArabic;
    }

    private static LocalizationManager instance;

    private Dictionary<string, string[]> table = new Dictionary<string, string[]>();
    private int languageColumn = -1;
    private int fallbackColumn = -1;

    public string Language { get; private set; }
    public ArabicMode ItsArabicMode { get; private set; }

    public Action onLanguageChanged;

    private LocalizationManager()
    {
        this.ItsArabicMode = new ArabicMode();
    }

    public static LocalizationManager getInstance()
    {
        if (instance == null)
        {
            instance = new LocalizationManager();
        }
        return instance;
    }

    /// <summary>
    /// Selects _language (e.g. "english", "arabic") in _table; an empty or null table keeps the
    /// current texts and only switches the language.
    /// </summary>
    public void LoadLanguage(string _language, Dictionary<string, string[]> _table)
    {
        if (_table != null && _table.Count > 0)
        {
            this.table = _table;
        }

        this.Language = string.IsNullOrEmpty(_language) ? FALLBACK_LANGUAGE : _language.ToLower();
        this.languageColumn = this.FindColumn(this.Language);
        this.fallbackColumn = this.FindColumn(FALLBACK_LANGUAGE);
        this.ItsArabicMode.ItsArabic = this.Language == "arabic" && this.languageColumn >= 0;

        if (this.onLanguageChanged != null)
        {
            this.onLanguageChanged();
        }
    }

    /// <summary>
    /// The text of _key in the selected language, null when the key is unknown.
    /// </summary>
    public string GetText(string _key)
    {
        string[] texts;
        if (_key == null || !this.table.TryGetValue(_key, out texts))
        {
            return null;
        }

        string text = GetColumn(texts, this.languageColumn);
        if (string.IsNullOrEmpty(text))
        {
            text = GetColumn(texts, this.fallbackColumn);
        }
        return text;
    }

    /// <summary>
    /// The texts of _key in every language, in column order (null when unknown).
    /// </summary>
    public string[] GetAllText(string _key)
    {
        string[] texts;
        return _key != null && this.table.TryGetValue(_key, out texts) ? texts : null;
    }

    private int FindColumn(string _language)
    {
        string[] header;
        if (!this.table.TryGetValue(HEADER_KEY, out header))
        {
            return -1;
        }
        for (int i = 0; i < header.Length; i++)
        {
            if (string.Equals(header[i].Trim(), _language, StringComparison.OrdinalIgnoreCase))
            {
                return i;
            }
        }
        return -1;
    }

    private static string GetColumn(string[] _texts, int _column)
    {
        return _column >= 0 && _column < _texts.Length ? _texts[_column] : null;
    }
}
