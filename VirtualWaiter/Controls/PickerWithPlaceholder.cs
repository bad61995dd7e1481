using Xamarin.Forms;

namespace VirtualWaiter.Controls
{
    /// <summary>
    /// Picker showing Placeholder while nothing is selected; the platform renderer shows it as the
    /// hint.
    /// </summary>
    public class PickerWithPlaceholder : Picker
    {
        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(PickerWithPlaceholder), null);

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }
    }
}
