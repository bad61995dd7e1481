/*
 * Draws text over an SVG image. A single-cell grid stacks a cached SVG image and a centered Label,
 * and both inner views take their values by binding to this control's own bindable properties.
 * Setting Source, Text, TextColor or FontSize on the control therefore flows through those
 * bindings to the inner views, so no code updates them by hand.
 */
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace PelviTro.Controls
{
    public class SvgLabel : ContentView
    {
        public SvgLabel() {
            Padding = 0;
            Margin = 0;
            // Has one Auto-sized row and column; both children share cell (0,0), so the grid sizes
            // to the larger child and the label overlays the image.
            grid = new Grid() {
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width=GridLength.Auto}
                },
                RowDefinitions =
                {
                    new RowDefinition {Height=GridLength.Auto}
                }
            };

            svgBackground = new SvgCachedImage { BindingContext = this };
            // With the control itself as BindingContext, the path "Source" ties the image to
            // SourceProperty.
            svgBackground.SetBinding(SvgCachedImage.SourceProperty, "Source");

            label = new Label {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = 2
            };

            // These paths resolve against the control itself once BindingContext is set below, so
            // the label mirrors Text, TextColor and FontSize.
            label.SetBinding(Label.TextProperty, "Text");
            label.SetBinding(Label.TextColorProperty, "TextColor");
            label.SetBinding(Label.FontSizeProperty, "FontSize");

            label.BindingContext = this;

            grid.Children.Add(svgBackground, 0, 0);
            // Added after the image, so the label is drawn above it in the shared cell.
            grid.Children.Add(label, 0, 0);
            Content = grid;
        }

        /// <summary>
        /// Declared TwoWay, so a binding to any of these properties also writes changes back to its
        /// source.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(SvgLabel), null, BindingMode.TwoWay);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(SvgLabel), null, BindingMode.TwoWay);

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(SvgLabel), null, BindingMode.TwoWay);

        public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(ImageSource), typeof(SvgLabel), null, BindingMode.TwoWay);
        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }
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

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }
        readonly Grid grid;
        readonly Label label;
        readonly SvgCachedImage svgBackground;
    }
}
