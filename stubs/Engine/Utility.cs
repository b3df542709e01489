// A stand-in for the game's engine, written from the Creator's calls: colours, text formatting,
// the game's text files and the shared empty list.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Telmetra.StarDynasties.Engine.Utility
{
    /// <summary>
    /// Each channel runs from 0 to 1.
    /// </summary>
    public struct RGBColor
    {
        const float Tolerance = 0.01f;

        public readonly float Red;
        public readonly float Green;
        public readonly float Blue;
        public readonly float Alpha;

        public RGBColor(float red, float green, float blue, float alpha = 1f)
        {
            Red = red;
            Green = green;
            Blue = blue;
            Alpha = alpha;
        }

        public static bool AreClose(RGBColor a, RGBColor b)
        {
            return Math.Abs(a.Red - b.Red) < Tolerance && Math.Abs(a.Green - b.Green) < Tolerance
                && Math.Abs(a.Blue - b.Blue) < Tolerance && Math.Abs(a.Alpha - b.Alpha) < Tolerance;
        }
    }

    public static class RGBColors
    {
        public static readonly RGBColor White = new RGBColor(1f, 1f, 1f);
    }

    public static class StringExtensions
    {
        /// <summary>
        /// Replaces each {Name} with the value that follows Name: "{N} done".Format("N", 3) gives
        /// "3 done".
        /// </summary>
        public static string Format(this string text, params object[] namesAndValues)
        {
            var sb = new StringBuilder(text);
            for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
            {
                sb.Replace("{" + namesAndValues[i] + "}", Convert.ToString(namesAndValues[i + 1]));
            }
            return sb.ToString();
        }
    }

    public static class TextFileHelper
    {
        static readonly char[] WordSeparators = { ' ', '\t', '\r', '\n' };

        public struct KeyTextPair
        {
            public readonly string Key;
            public readonly string Text;

            public KeyTextPair(string key, string text)
            {
                Key = key;
                Text = text;
            }
        }

        /// <summary>
        /// Reads the text elements of every *.csv file under both folders; a missing folder adds
        /// nothing. With listEachTextOnce, a text that an earlier key already has is left out.
        /// wordCount counts the words of the returned texts.
        /// </summary>
        public static List<KeyTextPair> GetText(string pathToCoreMod, string pathToConfigDir, out int wordCount, bool listEachTextOnce)
        {
            var list = new List<KeyTextPair>();
            var textSet = new HashSet<string>();
            wordCount = 0;
            foreach (string folder in new[] { pathToCoreMod, pathToConfigDir })
            {
                if (!Directory.Exists(folder))
                    continue;
                string[] files = Directory.GetFiles(folder, "*.csv", SearchOption.AllDirectories);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    foreach (KeyTextPair pair in ReadTextFile(File.ReadAllText(file)))
                    {
                        if (textSet.Add(pair.Text) || !listEachTextOnce)
                        {
                            list.Add(pair);
                            wordCount += pair.Text.Split(WordSeparators, StringSplitOptions.RemoveEmptyEntries).Length;
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// The header line "Key, Value" is skipped; each row is key,"text", where the text may
        /// span lines and doubles its quotes. A text without quotes runs to the end of its line.
        /// </summary>
        static IEnumerable<KeyTextPair> ReadTextFile(string content)
        {
            int pos = content.IndexOf('\n') + 1;
            while (pos > 0 && pos < content.Length)
            {
                int comma = content.IndexOf(',', pos);
                if (comma == -1)
                    yield break;
                string key = content.Substring(pos, comma - pos).Trim();
                var text = new StringBuilder();
                pos = comma + 1;
                if (pos < content.Length && content[pos] == '"')
                {
                    while (true)
                    {
                        int quote = content.IndexOf('"', pos + 1);
                        if (quote == -1)
                            throw new FormatException("The text of " + key + " has no closing quote.");
                        text.Append(content, pos + 1, quote - pos - 1);
                        pos = quote + 1;
                        if (pos >= content.Length || content[pos] != '"')
                            break;
                        text.Append('"');
                    }
                }
                int lineEnd = content.IndexOf('\n', pos);
                if (lineEnd == -1)
                    lineEnd = content.Length;
                text.Append(content, pos, lineEnd - pos);
                pos = lineEnd + 1;
                yield return new KeyTextPair(key, text.ToString().TrimEnd('\r'));
            }
        }
    }
}

namespace Telmetra.StarDynasties.Engine.UI
{
    using Telmetra.StarDynasties.Engine.Utility;

    public static class ColorLibrary
    {
        public static readonly RGBColor Red = new RGBColor(0.8f, 0.2f, 0.2f);
        public static readonly RGBColor Positive = new RGBColor(0.3f, 0.8f, 0.3f);
        public static readonly RGBColor Yellow = new RGBColor(0.9f, 0.8f, 0.2f);
        public static readonly RGBColor Cyan = new RGBColor(0.2f, 0.8f, 0.9f);
        public static readonly RGBColor Purple = new RGBColor(0.6f, 0.3f, 0.8f);
        public static readonly RGBColor RankRuler = new RGBColor(0.9f, 0.6f, 0.1f);
        public static readonly RGBColor RankNoble = new RGBColor(0.5f, 0.6f, 0.9f);
        public static readonly RGBColor Red2 = new RGBColor(0.6f, 0.1f, 0.1f);
        public static readonly RGBColor Yellow2 = new RGBColor(0.7f, 0.6f, 0.1f);
        public static readonly RGBColor Cyan2 = new RGBColor(0.1f, 0.6f, 0.7f);
        public static readonly RGBColor Purple2 = new RGBColor(0.4f, 0.2f, 0.6f);
        public static readonly RGBColor Red3 = new RGBColor(1f, 0.5f, 0.5f);
        public static readonly RGBColor Yellow3 = new RGBColor(1f, 0.95f, 0.5f);
        public static readonly RGBColor Cyan3 = new RGBColor(0.5f, 0.95f, 1f);
        public static readonly RGBColor Purple3 = new RGBColor(0.8f, 0.6f, 1f);
    }
}

namespace Telmetra.StarDynasties.Engine.Memory
{
    public static class MemoryHelper
    {
        /// <summary>
        /// A shared, read-only list with no items.
        /// </summary>
        public static IList<T> EmptyList<T>()
        {
            return Array.Empty<T>();
        }
    }
}
