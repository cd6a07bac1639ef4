/*
 * Static helpers that fetch localized text from the LocalizationManager singleton, with different
 * handling of missing keys and placeholder substitution.
 */
using UnityEngine;

public class RebornLocalization
{
	public static string Get (string _key)
    {
		return GetRaw(_key);
	}
	
	/// <summary>
	/// A missing key returns the key itself; found text has each literal backslash-n turned into a
	/// real line break.
	/// </summary>
	public static string GetRaw (string _key)
	{
		LocalizationManager localizationManager = LocalizationManager.getInstance();
		string text = localizationManager.GetText(_key);
		if (text == null) {
			text = _key;
		} else {
			text = text.Replace ("\\n", "\n");
		}
		return text;
	}

	/// <summary>
	/// Unlike GetRaw, a missing key yields null here, and escape sequences are left as they are.
	/// </summary>
	public static string GetAndReplace (string _key, string _tag, string _replacement)
	{
		LocalizationManager localizationManager = LocalizationManager.getInstance();
		string text = localizationManager.GetText (_key);
		if (text != null) {
			text = text.Replace (_tag, _replacement);
		}
		return text;
	}

	/// <summary>
	/// Replaces "[VALUE]" with the first argument and "[VALUE1]", "[VALUE2]" and so on with later
	/// ones, so ("k", "5", "gold") fills [VALUE] and [VALUE1]. Null or empty text is returned
	/// untouched.
	/// </summary>
	public static string Get (string _key, params string[] _replacements)
	{
		LocalizationManager localizationManager = LocalizationManager.getInstance ();
		string text = localizationManager.GetText (_key);
		
		if (_replacements != null && !string.IsNullOrEmpty(text))
		{
			for (int i = 0; i < _replacements.Length; i++)
			{
				string key = string.Empty;
				if (i == 0)
				{
					key = "[VALUE]";
				}
				else
				{
					key = string.Format("[VALUE{0}]", i);
				}
				text = text.Replace (key, _replacements [i]);
			}
		}
		return text;
	}

    public static string[] GetAllText (string _key)
    {
        LocalizationManager localizationManager = LocalizationManager.getInstance();
        return localizationManager.GetAllText (_key);
    }

}
