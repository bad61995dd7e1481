/*
 * Inverts a bound flag for one-way bindings. Null or any non-bool value counts as false and
 * therefore yields true, and converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PelviTro.Converters
{
    /// <summary>
    /// true gives false and false gives true.
    /// </summary>
    public class BoolToNegationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
