using Xamarin.Forms;

namespace VirtualWaiter.Controls
{
    /// <summary>
    /// Flyout item with a second line of text under its title.
    /// </summary>
    public class MyFlyoutItem : FlyoutItem
    {
        public static readonly BindableProperty SubtitleProperty =
            BindableProperty.Create(nameof(Subtitle), typeof(string), typeof(MyFlyoutItem), null);

        public string Subtitle
        {
            get => (string)GetValue(SubtitleProperty);
            set => SetValue(SubtitleProperty, value);
        }
    }
}
