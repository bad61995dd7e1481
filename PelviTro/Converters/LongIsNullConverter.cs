/*
 * Tests the bound value for null only, so 0 counts as present. Setting Negation flips the result:
 * for example, null gives false when Negation is true. Converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PelviTro.Converters
{
    /// <summary>
    /// true for a null long?; Negation flips the result.
    /// </summary>
    public class LongIsNullConverter : IValueConverter
    {
        public bool Negation { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value == null) != Negation;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
