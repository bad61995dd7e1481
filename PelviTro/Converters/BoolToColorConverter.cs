/*
 * Maps a bound value to one of two settable colours, black for true and grey otherwise by default.
 * A null or non-bool value counts as false, and converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PelviTro.Converters
{
    /// <summary>
    /// true gives TrueColor, anything else FalseColor.
    /// </summary>
    public class BoolToColorConverter : IValueConverter
    {
        public Color TrueColor { get; set; } = Color.Black;
        public Color FalseColor { get; set; } = Color.Gray;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? TrueColor : FalseColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
