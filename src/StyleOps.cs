/*
 * Helpers for building PStyle values: Ov calls the mutation on the result of baseStyle.Clone()
 * rather than on baseStyle, and Make builds a PStyle from an East Asian font, size, exact-line
 * flag, line value and first-line chars.
 */
using System;

namespace FormatStudio
{
    internal static class StyleOps
    {
        public static PStyle Ov(PStyle baseStyle, Action<PStyle> mutate)
        {
            var r = baseStyle.Clone();
            mutate(r);
            return r;
        }

        public static PStyle Make(string eastAsia, double size, bool exact, double lineValue, double firstLineChars)
        {
            return new PStyle
            {
                Font = { EastAsia = eastAsia, Size = size },
                LineExact = exact,
                LineValue = lineValue,
                FirstLineChars = firstLineChars,
            };
        }
    }
}
