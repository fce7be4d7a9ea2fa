using System.Text.RegularExpressions;

namespace FormatStudio
{
    /// <summary>标点规范化的结果：规范后的全文，以及改动的标点个数。</summary>
    internal sealed class PunctuationResult
    {
        public string Text = "";
        public int Count;
    }

    /// <summary>
    /// 中文语境（标点紧挨着汉字）里的半角标点改为全角标点；英文、数字、网址保持原样。
    /// </summary>
    internal static class Punctuation
    {
        private const RegexOptions O = RegexOptions.Compiled;
        private const string Half = ",;:?!()";
        private const string Full = "，；：？！（）";

        /// <summary>
        /// A marker such as "一." at a line's start is left as typed, so Parser still reads the
        /// line as a heading rather than as a sentence ending in 。.
        /// </summary>
        private static readonly Regex Marker = new Regex(@"^[ \t]*[一二三四五六七八九十百]{1,3}\.", RegexOptions.Multiline | O);
        private static readonly Regex Url = new Regex(@"(?:https?://|www\.)[^\s，。；：！？、“”（）]+", O);
        private static readonly Regex Parens = new Regex(@"\(([^()\n]*)\)", O);
        private static readonly Regex DoubleQuoted = new Regex("\"([^\"\\n]*)\"", O);
        private static readonly Regex SingleQuoted = new Regex(@"'([^'\n]*)'", O);

        public static PunctuationResult Normalize(string text, bool quotes)
        {
            string source = text ?? "";
            char[] chars = source.ToCharArray();
            bool[] kept = new bool[chars.Length];
            Keep(kept, Marker, source);
            Keep(kept, Url, source);

            // Brackets and quotes change as pairs, so "(1)" before Chinese text does not end up as
            // "(1）".
            int count = Pairs(chars, kept, Parens, source, '（', '）', false);
            if (quotes)
            {
                count += Pairs(chars, kept, DoubleQuoted, source, '“', '”', true);
                count += Pairs(chars, kept, SingleQuoted, source, '‘', '’', true);
            }

            // Neighbours are read from the text as the pairs left it, so a '.' after a converted
            // '）' ends a Chinese sentence, and the result does not depend on the order in which the
            // single marks are changed.
            source = new string(chars);
            for (int i = 0; i < chars.Length; i++)
            {
                if (kept[i]) continue;
                bool before = i > 0 && Parser.IsCjkBoundary(source[i - 1]);
                bool after = i + 1 < source.Length && Parser.IsCjkBoundary(source[i + 1]);
                int k = Half.IndexOf(chars[i]);
                if (k >= 0 && (before || after))
                {
                    chars[i] = Full[k];
                    count++;
                }
                else if (chars[i] == '.' && before && (after || i + 1 == source.Length || source[i + 1] == '\n' || source[i + 1] == '\r'))
                {
                    chars[i] = '。';
                    count++;
                }
            }
            return new PunctuationResult { Text = new string(chars), Count = count };
        }

        private static void Keep(bool[] kept, Regex regex, string source)
        {
            foreach (Match m in regex.Matches(source))
            {
                for (int i = m.Index; i < m.Index + m.Length; i++) kept[i] = true;
            }
        }

        /// <summary>
        /// Quotes change only around Chinese text; brackets also when Chinese stands directly
        /// outside them, as in "(1)检查".
        /// </summary>
        private static int Pairs(char[] chars, bool[] kept, Regex regex, string source, char open, char close, bool innerOnly)
        {
            int count = 0;
            foreach (Match m in regex.Matches(source))
            {
                int first = m.Index;
                int last = m.Index + m.Length - 1;
                if (kept[first] || kept[last]) continue;
                bool chinese = false;
                foreach (char ch in m.Groups[1].Value)
                {
                    if (Parser.IsCjkBoundary(ch)) chinese = true;
                }
                if (!innerOnly)
                {
                    chinese = chinese || (first > 0 && Parser.IsCjkBoundary(source[first - 1]))
                        || (last + 1 < source.Length && Parser.IsCjkBoundary(source[last + 1]));
                }
                if (!chinese) continue;
                chars[first] = open;
                chars[last] = close;
                kept[first] = true;
                kept[last] = true;
                count += 2;
            }
            return count;
        }
    }
}
