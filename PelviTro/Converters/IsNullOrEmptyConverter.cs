using System;
using System.Globalization;
using Xamarin.Forms;

namespace PelviTro.Converters
{
    /// <summary>
    /// true for a null or empty string; Negation flips the result.
    /// </summary>
    public class IsNullOrEmptyConverter : IValueConverter
    {
        public bool Negation { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value?.ToString()) != Negation;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
