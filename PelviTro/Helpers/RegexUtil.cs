namespace PelviTro.Helpers
{
    public static class RegexUtil
    {
        /// <summary>
        /// Pattern matching an SVG attribute with its quoted value, e.g. fill="#000"; the same text
        /// for the same attribute, so it can be used as a map key.
        /// </summary>
        public static string SvgReplaceMap(string attributeName)
        {
            return attributeName + "=\"[^\"]*\"";
        }
    }
}
