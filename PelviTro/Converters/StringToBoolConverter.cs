/*
 * Compares a bound string, case-sensitively and character by character, against a fixed Text to
 * produce a bool; it works one way only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PelviTro.Converters
{
    /// <summary>
    /// EqualityValue when the string equals Text, otherwise its negation; null counts as "".
    /// </summary>
    public class StringToBoolConverter : IValueConverter
    {
        public bool EqualityValue { get; set; }
        public string Text { get; set; } = "";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value, such as the number 5, also counts as "", so with Text at its
            // default it matches and yields EqualityValue.
            return (value as string ?? "") == (Text ?? "") ? EqualityValue : !EqualityValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
