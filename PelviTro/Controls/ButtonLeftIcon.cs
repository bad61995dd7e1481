/*
 * Builds a framed, button-like control that shows an SVG icon in a fixed 24-unit column to the
 * left of a text label. Public bindable properties hold the appearance settings. The constructor
 * creates the label, icon and grid once and binds each child back to this control's properties.
 * After that, setting Text, IconSource or any of the others updates the children with no further
 * code.
 */
using Xamarin.Forms;
using System;

namespace PelviTro.Controls
{
    public class ButtonLeftIcon : CommandFrame
    {


        /// <summary>
        /// Created once in the constructor and never replaced, so every later change reaches them
        /// only through their bindings.
        /// </summary>
        private readonly Label label;
        private readonly Grid grid;
        private readonly SvgIcon leftIcon;

        /// <summary>
        /// Every property here is registered TwoWay, so by default a page binding to one of them
        /// also writes changes made on this control back to its source.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ButtonLeftIcon), null, BindingMode.TwoWay);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ButtonLeftIcon), null, BindingMode.TwoWay);

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(ButtonLeftIcon), null, BindingMode.TwoWay);

        public static readonly BindableProperty IconSourceProperty = BindableProperty.Create(nameof(IconSource), typeof(ImageSource), typeof(ButtonLeftIcon), null, BindingMode.TwoWay);

        /// <summary>
        /// Reaches the icon as its IconStroke through the binding set up in the constructor.
        /// </summary>
        public static readonly BindableProperty IconColorProperty = BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(ButtonLeftIcon), default(Color), BindingMode.TwoWay);

        /// <summary>
        /// Feeds the grid's ColumnSpacing, the gap between the icon column and the text column.
        /// </summary>
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(ButtonLeftIcon), 0.0, BindingMode.TwoWay);

        public static readonly BindableProperty CharacterSpacingProperty = BindableProperty.Create(nameof(CharacterSpacing), typeof(double), typeof(ButtonLeftIcon), 0.0, BindingMode.TwoWay);

        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(ButtonLeftIcon), FontAttributes.None, BindingMode.TwoWay);

        public FontAttributes FontAttributes
        {
            get { return (FontAttributes)GetValue(FontAttributesProperty); }
            set { SetValue(FontAttributesProperty, value); }
        }
        public double CharacterSpacing
        {
            get { return (double)GetValue(CharacterSpacingProperty); }
            set { SetValue(CharacterSpacingProperty, value); }
        }
        public double Spacing
        {
            get { return (double)GetValue(SpacingProperty); }
            set { SetValue(SpacingProperty, value); }
        }
        public Color IconColor
        {
            get { return (Color)GetValue(IconColorProperty); }
            set { SetValue(IconColorProperty, value); }
        }
        public ImageSource IconSource

        {
            get { return (ImageSource)GetValue(IconSourceProperty); }
            set { SetValue(IconSourceProperty, value); }
        }
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }
        public ButtonLeftIcon()
        {
            // Clipping keeps the grid's children inside the control's bounds, and padding and
            // margin are zeroed so the grid fills it.
            IsClippedToBounds = true;
            Padding = 0;
            Margin = 0;

            label = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            // Paths such as "Text" resolve against the label's BindingContext, set to this control
            // below, so each label property mirrors the property of the same name here.
            label.SetBinding(Label.TextProperty, "Text");
            label.SetBinding(Label.TextColorProperty, "TextColor");
            label.SetBinding(Label.FontSizeProperty, "FontSize");
            label.SetBinding(Label.CharacterSpacingProperty, "CharacterSpacing");
            label.SetBinding(Label.FontAttributesProperty, "FontAttributes");
            // The explicit context stops the label from inheriting the control's own
            // BindingContext, such as a page view model, once it sits in Content; inherited, these
            // paths would resolve against the wrong object.
            label.BindingContext = this;

            leftIcon = new SvgIcon();
            // IconSource drives the SVG shown and IconColor its stroke, both resolved against this
            // control.
            leftIcon.SetBinding(SvgIcon.SourceProperty, "IconSource");
            leftIcon.SetBinding(SvgIcon.IconStrokeProperty, "IconColor");
            leftIcon.BindingContext = this;

            // Column 0 is a fixed 24 units for the icon, and column 1 takes all remaining width
            // for the label, which stays left-aligned inside it.
            grid = new Grid
            {
                Margin = 0,
                Padding = 0,
                ColumnSpacing = 16,
                ColumnDefinitions =
                {
                    new ColumnDefinition{Width = new GridLength(24)  },
                    new ColumnDefinition{Width = new GridLength(1,GridUnitType.Star)},
                },
                RowDefinitions=
                {
                    new RowDefinition { Height = GridLength.Star },
                }
            };
            // When the context is set on the next line, this binding replaces the ColumnSpacing of
            // 16 above with Spacing, so the gap is 0 unless Spacing is set.
            grid.SetBinding(Grid.ColumnSpacingProperty, "Spacing");
            grid.BindingContext = this;
            // Adds the icon at column 0, row 0 and the label at column 1, row 0; the grid is the
            // control's only content.
            grid.Children.Add(leftIcon, 0, 0);
            grid.Children.Add(label, 1, 0);
            Content = grid;
        }
    }
}
