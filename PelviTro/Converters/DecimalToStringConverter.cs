using System;
using System.Globalization;
using Xamarin.Forms;

namespace PelviTro.Converters
{
    /// <summary>
    /// A price as text with two decimals, as the app shows prices ("{0:0.00}"); null gives "".
    /// </summary>
    public class DecimalToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? "" : string.Format(culture, "{0:0.00}", System.Convert.ToDecimal(value, culture));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
