using System;
using Xamarin.Forms;

namespace PelviTro.Helpers
{
    public static class Rgb
    {
        /// <summary>
        /// The attribute with the colour as #RRGGBB, e.g. fill="#FF0000"; alpha is dropped.
        /// </summary>
        public static string GetHexFill(string attributeName, Color color)
        {
            return $"{attributeName}=\"#{ToByte(color.R):X2}{ToByte(color.G):X2}{ToByte(color.B):X2}\"";
        }

        // Color.Default holds -1 in every channel, which counts as 0.
        private static int ToByte(double channel) => (int)Math.Round(Math.Max(0, Math.Min(1, channel)) * 255);
    }
}
