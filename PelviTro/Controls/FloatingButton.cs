/*
 * A round floating action button that shows an SVG icon. It derives from CommandFrame and sizes
 * itself to 56 by 56, sitting toward the end and bottom of its parent layout. The icon's source,
 * fill and stroke are bound one-way to this button's own bindable properties, because the icon's
 * BindingContext is the button itself. Setting Source, IconFill or IconStroke on the button
 * therefore restyles the icon.
 */
using Xamarin.Forms;

namespace PelviTro.Controls
{
    public class FloatingButton : CommandFrame
    {
        private readonly SvgIcon icon;

        public static readonly BindableProperty SourceProperty = BindableProperty.Create(
            nameof(Source),
            typeof(ImageSource),
            typeof(FloatingButton),
            default(ImageSource),
            defaultBindingMode: BindingMode.OneWay
        );

        public static readonly BindableProperty IconFillProperty = BindableProperty.Create(
            nameof(IconFill),
            typeof(Color),
            typeof(FloatingButton),
            default(Color),
            defaultBindingMode: BindingMode.OneWay
        );

        public static readonly BindableProperty IconStrokeProperty = BindableProperty.Create(
            nameof(IconStroke),
            typeof(Color),
            typeof(FloatingButton),
            default(Color),
            defaultBindingMode: BindingMode.OneWay
        );

        public Color IconStroke
        {
            get => (Color) GetValue(IconStrokeProperty);
            set => SetValue(IconStrokeProperty, value);
        }

        public Color IconFill
        {
            get => (Color) GetValue(IconFillProperty);
            set => SetValue(IconFillProperty, value);
        }

        public ImageSource Source
        {
            get => (ImageSource) GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public FloatingButton()
        {
            // The 16-unit outer margin keeps the button away from the parent's edges.
            Margin = 16;
            Padding = 0;

            HeightRequest = 56;
            WidthRequest = 56;

            // 28 is half of the 56-unit width and height, so the frame is drawn as a circle.
            CornerRadius = 28;

            HorizontalOptions = LayoutOptions.EndAndExpand;
            VerticalOptions = LayoutOptions.EndAndExpand;

            // The icon ignores input and is not clickable, so taps pass through it to this frame.
            // Its own 16-unit margin leaves the drawn icon at 24 units inside the 56-unit circle.
            icon = new SvgIcon
            {
                Margin = 16,

                InputTransparent = true,
                IsClickable = false,

                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,

                BindingContext = this,
            };

            // These bindings resolve against the button, set as the icon's BindingContext above,
            // rather than against any inherited page context.
            icon.SetBinding(
                SvgIcon.SourceProperty,
                nameof(Source)
            );

            icon.SetBinding(
                SvgIcon.IconFillProperty,
                nameof(IconFill)
            );

            icon.SetBinding(
                SvgIcon.IconStrokeProperty,
                nameof(IconStroke)
            );

            Content = icon;
        }
    }
}
