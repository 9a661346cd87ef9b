/*
 * Strips accents by decomposing text to FormD, dropping non-spacing marks and recomposing, so
 * "čšž" becomes "csz". Letters without a decomposition, such as "đ", stay unchanged.
 */
using System.Globalization;
using System.Text;

namespace miteRen.Common.Helpers
{
    public static class TextHelper
    {
        public static string RemoveDiacritics(this string text)
        {
            // Null, empty and whitespace-only input is returned as is.
            if (string.IsNullOrWhiteSpace(text))
            {
                return text;
            }

            var normalized = text.Normalize(NormalizationForm.FormD);
            var sb = new StringBuilder();

            foreach (var c in normalized)
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                {
                    sb.Append(c);
                }
            }

            return sb.ToString().Normalize(NormalizationForm.FormC);
        }
    }
}
