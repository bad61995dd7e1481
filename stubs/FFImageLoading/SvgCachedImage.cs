// Stand-in for FFImageLoading.Svg.Forms.SvgCachedImage: a cached image for SVG files, holding the
// text replacements to apply to the SVG before it is drawn.
using System.Collections.Generic;
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
        /// <summary>
        /// Keys are texts to find ("regex:" in front for a pattern), values their replacements.
        /// </summary>
        public Dictionary<string, string> ReplaceStringMap { get; set; } = new Dictionary<string, string>();
    }
}
