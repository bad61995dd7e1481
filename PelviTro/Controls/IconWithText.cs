/*
 * Builds a horizontal row of an SVG icon followed by a label inside a CommandFrame, and exposes
 * every visual setting of that row as a bindable property on the control. The constructor creates
 * the children once and binds each of their properties back to the control with an explicit
 * source. Because of that, changing IconSize, Text or Spacing later updates the live children
 * without rebuilding them. The inner icon has IsClickable turned off, and the icon is square
 * because IconSize feeds both its width and its height request.
 */
using Xamarin.Forms;

namespace PelviTro.Controls
{
    /// <summary>
    /// SVG icon followed by a label; used as a section header or, while IsClickable, as a tappable
    /// toggle such as "see more".
    /// </summary>
    public class IconWithText : CommandFrame
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(IconWithText), default(string));

        /// <summary>
        /// Color.Default leaves the label with its platform text colour until a caller sets one.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(IconWithText), Color.Default);

        /// <summary>
        /// Fallback sizes: 14 for the text, 24 for the icon edge (below) and 16 between icon and
        /// text, used whenever the caller sets none.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(IconWithText), 14.0);

        public static readonly BindableProperty TextFontAttributeProperty =
            BindableProperty.Create(nameof(TextFontAttribute), typeof(FontAttributes), typeof(IconWithText), FontAttributes.None);

        public static readonly BindableProperty IconSourceProperty =
            BindableProperty.Create(nameof(IconSource), typeof(ImageSource), typeof(IconWithText), default(ImageSource));

        public static readonly BindableProperty IconFillProperty =
            BindableProperty.Create(nameof(IconFill), typeof(Color), typeof(IconWithText), Color.Default);

        public static readonly BindableProperty IconSizeProperty =
            BindableProperty.Create(nameof(IconSize), typeof(double), typeof(IconWithText), 24.0);

        public static readonly BindableProperty SpacingProperty =
            BindableProperty.Create(nameof(Spacing), typeof(double), typeof(IconWithText), 16.0);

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

        public FontAttributes TextFontAttribute
        {
            get => (FontAttributes)GetValue(TextFontAttributeProperty);
            set => SetValue(TextFontAttributeProperty, value);
        }

        public ImageSource IconSource
        {
            get => (ImageSource)GetValue(IconSourceProperty);
            set => SetValue(IconSourceProperty, value);
        }

        public Color IconFill
        {
            get => (Color)GetValue(IconFillProperty);
            set => SetValue(IconFillProperty, value);
        }

        public double IconSize
        {
            get => (double)GetValue(IconSizeProperty);
            set => SetValue(IconSizeProperty, value);
        }

        public double Spacing
        {
            get => (double)GetValue(SpacingProperty);
            set => SetValue(SpacingProperty, value);
        }

        public IconWithText()
        {
            // A Frame otherwise has a default inset of 20, so zeroing it lines the row's edges up
            // with the icon and text themselves.
            Padding = 0;

            // The children bind to this control, so values set here flow into the icon and label,
            // whatever BindingContext the caller gives the control.
            var icon = new SvgIcon { IsClickable = false, VerticalOptions = LayoutOptions.Center };
            icon.SetBinding(SvgIcon.SourceProperty, new Binding(nameof(IconSource), source: this));
            icon.SetBinding(SvgIcon.IconFillProperty, new Binding(nameof(IconFill), source: this));
            // IconSize drives both the width and height requests, so the icon stays square; with
            // the default value it asks for 24 by 24.
            icon.SetBinding(WidthRequestProperty, new Binding(nameof(IconSize), source: this));
            icon.SetBinding(HeightRequestProperty, new Binding(nameof(IconSize), source: this));

            var label = new Label { VerticalOptions = LayoutOptions.Center };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            label.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            label.SetBinding(Label.FontSizeProperty, new Binding(nameof(FontSize), source: this));
            label.SetBinding(Label.FontAttributesProperty, new Binding(nameof(TextFontAttribute), source: this));

            // The icon comes first and the label second. Both are centred vertically, so an icon
            // taller than the text does not push the text to the top of the row.
            var stack = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { icon, label } };
            // Spacing is bound after the stack is built, so later changes to Spacing widen or
            // narrow the gap in place.
            stack.SetBinding(StackLayout.SpacingProperty, new Binding(nameof(Spacing), source: this));
            Content = stack;
        }
    }
}
