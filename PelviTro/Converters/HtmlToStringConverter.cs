/*
 * Makes display text by calling ToString and then the StripHTML extension brought in from
 * PelviTro.Controls. A null value, or a null result, gives an empty string, and converting back
 * throws.
 */
using System;
using System.Globalization;
using PelviTro.Controls;
using Xamarin.Forms;

namespace PelviTro.Converters
{
    /// <summary>
    /// HTML text with its tags removed; null gives "".
    /// </summary>
    public class HtmlToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString().StripHTML() ?? "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
