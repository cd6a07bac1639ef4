/*
 * Adds string and UI Text extensions that reshape Arabic text through EasyArabicCore when any
 * character falls in four code-point ranges. For Text components the work is deferred to the end
 * of the frame through a coroutine. Rich text tag spans are swapped for placeholder characters
 * before the line-wrapping correction and put back afterwards, so the tags themselves are not
 * reshaped.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using EasyAlphabetArabic;
using System.Collections.Generic;
using System.Text;

public static class RebornLocalizationExt
{
	public static string ArabicFix (this string _text)
	{
		string t = _text;
		// Text without matching characters is returned as given.
		if (HasArabicGlyphs(t))
		{
			t = EasyArabicCore.CorrectString(_text);
		}
		return t;
	}
	
	public static void ArabicFix (this Text textComponent)
	{
		if (HasArabicGlyphs(textComponent.text))
		{
			// Runs through CoroutineManager because the text is read and rewritten only after the
			// frame ends.
			CoroutineManager.Instance.StartCoroutine(WaitForWrite(textComponent));
		}
	}
	
	private static IEnumerator WaitForWrite (Text textComponent)
	{
		yield return new WaitForEndOfFrame();
		string text = textComponent.text;
		List<string> richText = new List<string>();
		bool hasRichText = false;
		// Only text with a closing tag is scanned. Each span from an opening tag through its
		// closing tag, e.g. "<b>xy</b>" in "a<b>xy</b>c", is cached whole, while the result gets
		// one _SP1 marker plus one _SP2 per character inside the tags, giving "a", _SP1, _SP2,
		// _SP2, "c".
		if (textComponent.supportRichText && text.Contains("</"))
		{
			hasRichText = true;
			StringBuilder result = new StringBuilder();
			StringBuilder cache = new StringBuilder();
			richText.Capacity = 10;
			int length = text.Length;
			bool isInTag = false;
			bool isEndTag = false;
			bool cacheOpenTag = false;
			for (int i = 0; i < length; i++)
			{
				// Check if the character is the start of an opening rich text tag
				if (!isInTag && i < length-1 && text[i] == '<' && text[i+1] != ' ')
				{
					result.Append(_SP1);
					isInTag = true;
					cacheOpenTag = false;
					isEndTag = false;
				}
				if (isInTag && !isEndTag && i < length-1 && text[i] == '<' && text[i+1] == '/')
				{
					isEndTag = true;
					cacheOpenTag = false;
				}
				
				// Marks the first character after the opening tag's '>', from which each cached
				// character also puts an _SP2 into the result.
				if (isInTag && !isEndTag && !cacheOpenTag && i > 2 && text[i-1] == '>' && text[i-2] != ' ')
				{
					cacheOpenTag = true;
				}
				
				// Check if the character is the end of a rich text tag
				if (isEndTag && i > 1 && text[i] == '>' && text[i-1] != ' ')
				{
					cache.Append(text[i]);
					richText.Add(cache.ToString());
					cache.Remove(0, cache.Length);
					isInTag = false;
				}
				else if (!isInTag)
				{
					result.Append(text[i]);
				}
				else
				{
					if (cacheOpenTag)
					{
						result.Append(_SP2);
					}
					cache.Append(text[i]);
				}
			}
			text = result.ToString();
		}
		
		// The placeholder text is assigned first so that wrapping is measured against the
		// component with its current settings.
		textComponent.text = text;
		text = EasyArabicCore.CorrectWithLineWrapping(text, textComponent);
		
		// Drops the filler characters, then replaces each character with code 65533 by the next
		// cached tag span in order, as long as any remain.
		if (hasRichText)
		{
			text = text.Replace(_SP2.ToString(), string.Empty);
			StringBuilder result = new StringBuilder();
			int length = text.Length;
			int index = 0;
			for (int i = 0; i < length; i++)
			{
				if (text[i] == 65533 && index < richText.Count)
				{
					result.Append(richText[index]);
					++index;
				}
				else
				{
					result.Append(text[i]);
				}
			}
			text = result.ToString();
		}
		textComponent.text = text;
	}
	
	/// <summary>
	/// Stops at the first character inside any of the four ranges; an empty string gives false.
	/// </summary>
	public static bool HasArabicGlyphs (this string text)
	{
		char[] chars = text.ToCharArray();
		foreach (char c in chars)
		{
			if (c >= 0x600 && c <= 0x6FF)
				return true;
			if (c >= 0x750 && c <= 0x77F)
				return true;
			if (c >= 0xFB50 && c <= 0xFC3F)
				return true;
			if (c >= 0xFE70 && c <= 0xFEFC)
				return true;
		}
		return false;
	}

	/// <summary>
	/// One _SP1 stands for each tag span and one _SP2 for each character enclosed by it.
	/// </summary>
	const char _SP1 = '�';
	const char _SP2 = '□';
	
}
