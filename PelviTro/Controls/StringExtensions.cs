/*
 * String helpers: a Contains that takes a comparison mode, and a regex-based tag stripper.
 */
using System;
using System.Text.RegularExpressions;

namespace PelviTro.Controls
{
    public static class StringExtensions
    {
        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            // With a null source the conditional call yields null, and null >= 0 is false, so the
            // method returns false.
            return source?.IndexOf(toCheck, comp) >= 0;
        }

        public static string StripHTML(this string input)
        {
            // The lazy pattern removes each shortest tag-like span, so "<b>Hi</b>" becomes "Hi".
            return Regex.Replace(input, "<.*?>", string.Empty);
        }
    }
}
