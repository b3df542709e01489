// A stand-in for the game's engine, written from the Creator's calls: the game's dynamic text, in
// the stand-in's own plain syntax, where {Name} marks a parameter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Telmetra.StarDynasties.Engine.Text
{
    public class ParsingManager
    {
        /// <summary>
        /// Appends each parameter name of the text once, in order of first appearance. A brace
        /// that is never closed ends the scan; AppendParsedText reports it.
        /// </summary>
        public void AppendExpectedParameters(string text, List<string> parameters)
        {
            int pos = 0, open;
            string name;
            while ((name = NextParameter(text, ref pos, out open)) != null)
            {
                if (!parameters.Contains(name))
                    parameters.Add(name);
            }
        }

        /// <summary>
        /// Replaces each {Name} with its value: a collection as a series ("A, B and C"), anything
        /// else by ToString. A parameter with no value and a brace that is never closed throw.
        /// </summary>
        public StringBuilder AppendParsedText(string text, Dictionary<string, object> values)
        {
            var sb = new StringBuilder();
            int pos = 0;
            while (true)
            {
                int start = pos, open;
                string name = NextParameter(text, ref pos, out open);
                if (name == null)
                {
                    if (open != -1)
                        throw new FormatException("The brace at position " + open + " is never closed.");
                    return sb.Append(text, start, text.Length - start);
                }
                object value;
                if (!values.TryGetValue(name, out value) || value == null)
                    throw new KeyNotFoundException("The parameter {" + name + "} has no value.");
                sb.Append(text, start, open - start);
                sb.Append(value is IEnumerable && !(value is string) ? ((IEnumerable)value).ToSeriesSentencePart() : value.ToString());
            }
        }

        /// <summary>
        /// Returns the name of the next {Name} from pos and moves pos past it. Null when no brace
        /// opens (open is then -1) or when the one at open is never closed.
        /// </summary>
        static string NextParameter(string text, ref int pos, out int open)
        {
            open = text.IndexOf('{', pos);
            int close = open == -1 ? -1 : text.IndexOf('}', open);
            if (close == -1)
                return null;
            pos = close + 1;
            return text.Substring(open + 1, close - open - 1);
        }
    }

    public static class TextExtensions
    {
        public static string UpperFirst(this string text)
        {
            return string.IsNullOrEmpty(text) ? text : char.ToUpper(text[0]) + text.Substring(1);
        }

        /// <summary>
        /// "A", "A and B", "A, B and C"; "" for none.
        /// </summary>
        public static string ToSeriesSentencePart(this IEnumerable items)
        {
            var names = items.Cast<object>().Select(i => i.ToString()).ToList();
            if (names.Count < 2)
                return names.Count == 0 ? "" : names[0];
            return string.Join(", ", names.Take(names.Count - 1)) + " and " + names[names.Count - 1];
        }
    }
}
