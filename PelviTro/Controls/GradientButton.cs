/*
 * A button made of a text label layered over a stretched SVG background, inside a clipped
 * CommandFrame. One grid with a single star row and a single star column holds both children in
 * the same cell. The background image is added first, so the label is drawn on top of it. The
 * label's text, color and font size, and the background's source, are bound one-way to this
 * control's properties. This works because each child's BindingContext is set to the button.
 */
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace PelviTro.Controls
{
    public class GradientButton : CommandFrame
    {
        private readonly Label label;

        private readonly SvgCachedImage
            background;

        private readonly Grid
            grid;


        /// <summary>
        /// No default value is passed, so Text and BackgroundSource start as null until a value is
        /// set.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text),
            typeof(string),
            typeof(GradientButton),
            defaultBindingMode: BindingMode.OneWay
        );

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            nameof(TextColor),
            typeof(Color),
            typeof(GradientButton),
            defaultBindingMode: BindingMode.OneWay
        );

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
            nameof(FontSize),
            typeof(double),
            typeof(GradientButton),
            defaultBindingMode: BindingMode.OneWay
        );

        public static readonly BindableProperty BackgroundSourceProperty = BindableProperty.Create(
            nameof(BackgroundSource),
            typeof(ImageSource),
            typeof(GradientButton),
            defaultBindingMode: BindingMode.OneWay
        );


        public string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor
        {
            get => (Color) GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public double FontSize
        {
            get => (double) GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public ImageSource BackgroundSource
        {
            get => (ImageSource) GetValue(BackgroundSourceProperty);
            set => SetValue(BackgroundSourceProperty, value);
        }


        public GradientButton()
        {
            // Clipping keeps the stretched background from drawing past the frame's bounds.
            IsClippedToBounds = true;
            Padding = 0;
            Margin = 0;

            // A single star row and column make every child fill the whole button, so the children
            // overlap instead of stacking.
            grid = new Grid
            {
                Margin = 0,
                Padding = 0,

                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        Width = GridLength.Star
                    }
                },

                RowDefinitions =
                {
                    new RowDefinition
                    {
                        Height = GridLength.Star
                    }
                }
            };

            Content = grid;

            label = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            label.SetBinding(
                Label.TextProperty,
                nameof(Text)
            );

            label.SetBinding(
                Label.TextColorProperty,
                nameof(TextColor)
            );

            label.SetBinding(
                Label.FontSizeProperty,
                nameof(FontSize)
            );

            // Binding to this control, rather than to an inherited context, is what makes the
            // label follow Text, TextColor and FontSize.
            label.BindingContext = this;

            // Aspect.Fill stretches the SVG to the button's exact size and ignores its aspect
            // ratio.
            background = new SvgCachedImage
            {
                Margin = 0,

                Aspect = Aspect.Fill
            };

            background.SetBinding(
                SvgCachedImage.SourceProperty,
                nameof(BackgroundSource));

            background.BindingContext = this;

            // Children in the same cell are drawn in the order they are added. Adding the
            // background before the label keeps the text visible.
            grid.Children.Add(background, 0, 0);
            grid.Children.Add(label, 0, 0);
        }
    }
}
