/*
 * Draws a small rounded frame that holds one centred label. The frame's background and the label's
 * text and colour follow the three bindable properties below, with white text on red unless the
 * caller sets other colours.
 */
using Xamarin.Forms;

namespace PelviTro.Controls
{
    /// <summary>
    /// Small rounded pill with a short text, e.g. the number of dishes in the cart.
    /// </summary>
    public class Badge : Frame
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(Badge), default(string));

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(Badge), Color.White);

        public static readonly BindableProperty BadgeColorProperty =
            BindableProperty.Create(nameof(BadgeColor), typeof(Color), typeof(Badge), Color.Red);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public Color BadgeColor
        {
            get => (Color)GetValue(BadgeColorProperty);
            set => SetValue(BadgeColorProperty, value);
        }

        public Badge()
        {
            Padding = new Thickness(4, 0);
            HasShadow = false;
            CornerRadius = 8;
            HeightRequest = 16;
            MinimumWidthRequest = 16;
            // Taps pass through to whatever lies underneath, so a badge laid over a button does
            // not catch the button's touches.
            InputTransparent = true;

            // The label's BindingContext is the badge itself, so the plain paths bound below
            // resolve against these properties and not against the page's view model.
            var label = new Label
            {
                FontSize = 10,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BindingContext = this
            };
            label.SetBinding(Label.TextProperty, nameof(Text));
            label.SetBinding(Label.TextColorProperty, nameof(TextColor));
            // The frame binds its own background with an explicit source, so it stays tied to
            // BadgeColor even if a caller replaces the badge's BindingContext.
            SetBinding(BackgroundColorProperty, new Binding(nameof(BadgeColor), source: this));
            Content = label;
        }
    }
}
