/*
 * Static regex helpers. ValidEmailAddress checks an address case-insensitively and rejects null,
 * SvgReplaceMap matches tag="value" attributes with an optional #, and AllCharacters captures a
 * whole line; each call builds a new Regex.
 */
using System.Text.RegularExpressions;

namespace VirtualWaiter.Helpers
{
    public static class RegexHelper
    {
        public static bool ValidEmailAddress(string text)
        {
            const string pattern = @"^[a-z0-9_.-]+@[a-z0-9_.-]+\.\w{2,4}$";
            return text != null && Regex.IsMatch(text, pattern, RegexOptions.IgnoreCase);
        }

        public static Regex SvgReplaceMap(string tag)
        {
            return new Regex("(" + tag + "=\"\\#{0,1}\\w*\\\")");
        }
        public static Regex AllCharacters()
        {
            return new Regex("(.*)");
        }
    }
}
