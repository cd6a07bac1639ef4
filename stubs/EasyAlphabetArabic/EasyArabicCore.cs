// Stand-in for the EasyAlphabetArabic plug-in (EasyArabicCore): Arabic/Persian shaping for text
// components that draw glyphs left to right. Letters take their isolated, initial, medial or final
// presentation forms (with lam-alef ligatures), then each line is put in visual right-to-left order,
// keeping runs of Latin letters and digits left to right. Line wrapping by the component's width is
// not computed (the engine stand-in lays out no text): existing line breaks are kept.
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;

namespace EasyAlphabetArabic
{
    public static class EasyArabicCore
    {
        /// <summary>Presentation forms: isolated, final, initial, medial (0 where a letter has none).</summary>
        private static readonly Dictionary<char, char[]> Forms = BuildForms();

        private static Dictionary<char, char[]> BuildForms()
        {
            Dictionary<char, char[]> forms = new Dictionary<char, char[]>();
            // Letters joining only to the letter before them (two forms).
            char[] rightJoining = { '\u0622', '\u0623', '\u0624', '\u0625', '\u0627', '\u0629', '\u062F', '\u0630', '\u0631', '\u0632', '\u0648', '\u0649' };
            char[] rightForms = { '\uFE81', '\uFE83', '\uFE85', '\uFE87', '\uFE8D', '\uFE93', '\uFEA9', '\uFEAB', '\uFEAD', '\uFEAF', '\uFEED', '\uFEEF' };
            for (int i = 0; i < rightJoining.Length; i++)
            {
                forms[rightJoining[i]] = new char[] { rightForms[i], (char)(rightForms[i] + 1), '\0', '\0' };
            }
            // Letters joining on both sides (four consecutive forms).
            char[] dualJoining = { '\u0626', '\u0628', '\u062A', '\u062B', '\u062C', '\u062D', '\u062E', '\u0633', '\u0634', '\u0635', '\u0636', '\u0637', '\u0638', '\u0639', '\u063A', '\u0641', '\u0642', '\u0643', '\u0644', '\u0645', '\u0646', '\u0647', '\u064A' };
            char[] dualForms = { '\uFE89', '\uFE8F', '\uFE95', '\uFE99', '\uFE9D', '\uFEA1', '\uFEA5', '\uFEB1', '\uFEB5', '\uFEB9', '\uFEBD', '\uFEC1', '\uFEC5', '\uFEC9', '\uFECD', '\uFED1', '\uFED5', '\uFED9', '\uFEDD', '\uFEE1', '\uFEE5', '\uFEE9', '\uFEF1' };
            for (int i = 0; i < dualJoining.Length; i++)
            {
                forms[dualJoining[i]] = new char[] { dualForms[i], (char)(dualForms[i] + 1), (char)(dualForms[i] + 2), (char)(dualForms[i] + 3) };
            }
            // Persian letters.
            forms['\u067E'] = new char[] { '\uFB56', '\uFB57', '\uFB58', '\uFB59' };
            forms['\u0686'] = new char[] { '\uFB7A', '\uFB7B', '\uFB7C', '\uFB7D' };
            forms['\u0698'] = new char[] { '\uFB8A', '\uFB8B', '\0', '\0' };
            forms['\u06A9'] = new char[] { '\uFB8E', '\uFB8F', '\uFB90', '\uFB91' };
            forms['\u06AF'] = new char[] { '\uFB92', '\uFB93', '\uFB94', '\uFB95' };
            forms['\u06CC'] = new char[] { '\uFBFC', '\uFBFD', '\uFBFE', '\uFBFF' };
            forms['\u0621'] = new char[] { '\uFE80', '\0', '\0', '\0' };
            return forms;
        }

        /// <summary>Lam followed by one of these alefs becomes a ligature (isolated, final).</summary>
        private static readonly Dictionary<char, char[]> LamAlef = new Dictionary<char, char[]>
        {
            { '\u0622', new char[] { '\uFEF5', '\uFEF6' } },
            { '\u0623', new char[] { '\uFEF7', '\uFEF8' } },
            { '\u0625', new char[] { '\uFEF9', '\uFEFA' } },
            { '\u0627', new char[] { '\uFEFB', '\uFEFC' } },
        };

        private const char Lam = '\u0644';
        private const char Tatweel = '\u0640';

        public static string CorrectString(string _text)
        {
            if (string.IsNullOrEmpty(_text))
            {
                return _text;
            }
            string[] lines = Shape(_text).Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = ToVisualOrder(lines[i]);
            }
            return string.Join("\n", lines);
        }

        /// <summary>Shapes and orders the text line by line for the given component (its own line breaks kept).</summary>
        public static string CorrectWithLineWrapping(string _text, Text _textComponent)
        {
            return CorrectString(_text);
        }

        private static bool IsTransparent(char _c)
        {
            return (_c >= '\u064B' && _c <= '\u065F') || _c == '\u0670' || (_c >= '\u06D6' && _c <= '\u06ED');
        }

        private static bool JoinsToNext(char _c)
        {
            char[] forms;
            return _c == Tatweel || (Forms.TryGetValue(_c, out forms) && forms[2] != '\0');
        }

        private static bool JoinsToPrevious(char _c)
        {
            char[] forms;
            return _c == Tatweel || (Forms.TryGetValue(_c, out forms) && forms[1] != '\0');
        }

        /// <summary>The nearest letter before/after index `_i` that is not a transparent mark ('\0' if none).</summary>
        private static char Neighbour(string _text, int _i, int _direction)
        {
            for (int j = _i + _direction; j >= 0 && j < _text.Length; j += _direction)
            {
                if (!IsTransparent(_text[j]))
                {
                    return _text[j];
                }
            }
            return '\0';
        }

        private static string Shape(string _text)
        {
            StringBuilder shaped = new StringBuilder(_text.Length);
            for (int i = 0; i < _text.Length; i++)
            {
                char c = _text[i];
                char[] forms;
                if (!Forms.TryGetValue(c, out forms))
                {
                    shaped.Append(c);
                    continue;
                }
                char previous = Neighbour(_text, i, -1);
                bool joinsPrevious = JoinsToPrevious(c) && JoinsToNext(previous);
                if (c == Lam)
                {
                    int next = i + 1;
                    while (next < _text.Length && IsTransparent(_text[next]))
                    {
                        next++;
                    }
                    char[] ligature;
                    if (next < _text.Length && LamAlef.TryGetValue(_text[next], out ligature))
                    {
                        shaped.Append(joinsPrevious ? ligature[1] : ligature[0]);
                        shaped.Append(_text, i + 1, next - i - 1);
                        i = next;
                        continue;
                    }
                }
                bool joinsNext = JoinsToNext(c) && JoinsToPrevious(Neighbour(_text, i, 1));
                int form = joinsPrevious ? (joinsNext ? 3 : 1) : (joinsNext ? 2 : 0);
                shaped.Append(forms[form] != '\0' ? forms[form] : forms[0]);
            }
            return shaped.ToString();
        }

        private static bool IsRightToLeft(char _c)
        {
            bool digit = (_c >= '\u0660' && _c <= '\u0669') || (_c >= '\u06F0' && _c <= '\u06F9');
            return !digit && ((_c >= '\u0600' && _c <= '\u06FF') || (_c >= '\u0750' && _c <= '\u077F') || (_c >= '\uFB50' && _c <= '\uFDFF') || (_c >= '\uFE70' && _c <= '\uFEFF'));
        }

        private static bool IsLeftToRight(char _c)
        {
            return char.IsLetterOrDigit(_c) && !IsRightToLeft(_c);
        }

        private static char Mirror(char _c)
        {
            switch (_c)
            {
                case '(': return ')';
                case ')': return '(';
                case '[': return ']';
                case ']': return '[';
                case '{': return '}';
                case '}': return '{';
                case '<': return '>';
                case '>': return '<';
                default: return _c;
            }
        }

        /// <summary>One line from logical to visual order on a right-to-left base: runs of Latin letters and digits
        /// (with the spaces and marks between them) keep their order, everything else is reversed.</summary>
        private static string ToVisualOrder(string _line)
        {
            List<string> units = new List<string>();
            int i = 0;
            while (i < _line.Length)
            {
                if (!IsLeftToRight(_line[i]))
                {
                    units.Add(Mirror(_line[i]).ToString());
                    i++;
                    continue;
                }
                int end = i;
                int k = i;
                while (k < _line.Length && !IsRightToLeft(_line[k]))
                {
                    if (IsLeftToRight(_line[k]))
                    {
                        end = k;
                    }
                    k++;
                }
                units.Add(_line.Substring(i, end - i + 1));
                i = end + 1;
            }
            units.Reverse();
            return string.Concat(units);
        }
    }
}
