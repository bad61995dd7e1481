/*
 * Builds a text link with an icon from a Label and an SvgIcon placed side by side in a two-column
 * Grid. Each public bindable property is only a store: a binding on one of the two children
 * carries its value, with this control as the children's binding context. So a value set on the
 * HyperLink flows straight into the label or the icon. The grid is created after both children and
 * becomes the control's content last.
 */
using Xamarin.Forms;

namespace PelviTro.Controls
{
    /// <summary>
    /// Clickable line of text with a small vector icon to its right.
    /// </summary>
    public class HyperLink : CommandContentView
    {
        /// <summary>
        /// Receives Text, TextColor, FontSize and both text alignments through bindings made in the
        /// constructor.
        /// </summary>
        private readonly Label label;

        /// <summary>
        /// Receives only the icon source and stroke colour; the icon never handles clicks itself.
        /// </summary>
        private readonly SvgIcon hyperLinkIcon;

        /// <summary>
        /// The two-column layout that holds the label and the icon and becomes this control's
        /// content.
        /// </summary>
        private readonly Grid grid;

        /// <summary>
        /// No default value is given, so Text starts as null and the label stays empty until it is
        /// set.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text),
            typeof(string),
            typeof(HyperLink),
            defaultBindingMode: BindingMode.OneWay
        );

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            nameof(TextColor),
            typeof(Color),
            typeof(HyperLink),
            defaultBindingMode: BindingMode.OneWay
        );

        /// <summary>
        /// Left at its default of 0, this value is still pushed into the label's font size by the
        /// binding.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
            nameof(FontSize),
            typeof(double),
            typeof(HyperLink),
            defaultBindingMode: BindingMode.OneWay
        );

        /// <summary>
        /// Until this is set, the icon has no source and draws nothing in its column.
        /// </summary>
        public static readonly BindableProperty HyperLinkIconSourceProperty = BindableProperty.Create(
            nameof(HyperLinkIconSource),
            typeof(ImageSource),
            typeof(HyperLink),
            defaultBindingMode: BindingMode.OneWay
        );

        public static readonly BindableProperty HyperLinkIconColorProperty = BindableProperty.Create(
            nameof(HyperLinkIconColor),
            typeof(Color),
            typeof(HyperLink),
            defaultBindingMode: BindingMode.OneWay
        );

        /// <summary>
        /// Both text alignments default to Start; they set where the text sits inside the label,
        /// not where the label sits in its column.
        /// </summary>
        public static readonly BindableProperty VerticalTextAligmentProperty = BindableProperty.Create(
            nameof(VerticalTextAligment),
            typeof(TextAlignment),
            typeof(HyperLink),
            defaultValue: TextAlignment.Start,
            defaultBindingMode: BindingMode.OneWay
        );

        /// <summary>
        /// Shares the Start default of the vertical alignment, so unset text starts at the leading
        /// edge of the label.
        /// </summary>
        public static readonly BindableProperty HorizontalTextAligmentProperty =
            BindableProperty.Create(
                nameof(HorizontalTextAligment),
                typeof(TextAlignment),
                typeof(HyperLink),
                defaultValue: TextAlignment.Start,
                defaultBindingMode: BindingMode.OneWay
            );

        /// <summary>
        /// The registration and the label's binding both use nameof for this name, so renaming the
        /// property keeps the binding path in step; the field name does not follow it.
        /// </summary>
        public TextAlignment HorizontalTextAligment
        {
            get => (TextAlignment) GetValue(
                HorizontalTextAligmentProperty
            );

            set => SetValue(
                HorizontalTextAligmentProperty,
                value
            );
        }

        public TextAlignment VerticalTextAligment
        {
            get => (TextAlignment) GetValue(
                VerticalTextAligmentProperty
            );

            set => SetValue(
                VerticalTextAligmentProperty,
                value
            );
        }

        public string Text
        {
            get => (string) GetValue(
                TextProperty
            );

            set => SetValue(
                TextProperty,
                value
            );
        }

        public Color TextColor
        {
            get => (Color) GetValue(
                TextColorProperty
            );

            set => SetValue(
                TextColorProperty,
                value
            );
        }

        public double FontSize
        {
            get => (double) GetValue(
                FontSizeProperty
            );

            set => SetValue(
                FontSizeProperty,
                value
            );
        }

        public ImageSource HyperLinkIconSource
        {
            get => (ImageSource) GetValue(
                HyperLinkIconSourceProperty
            );

            set => SetValue(
                HyperLinkIconSourceProperty,
                value
            );
        }

        public Color HyperLinkIconColor
        {
            get => (Color) GetValue(
                HyperLinkIconColorProperty
            );

            set => SetValue(
                HyperLinkIconColorProperty,
                value
            );
        }

        /// <summary>
        /// The label and the icon each get this control as their binding context, so their bindings
        /// read this control's properties.
        /// </summary>
        public HyperLink()
        {
            // End pushes the label against the right of its column, beside the icon, and the
            // padding adds 2 units above and below the text.
            label = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Padding = new Thickness(0, 2)
            };

            // These bindings are declared before a context exists; they take effect once the
            // binding context is assigned further down.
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

            label.SetBinding(
                Label.VerticalTextAlignmentProperty,
                nameof(VerticalTextAligment)
            );

            label.SetBinding(
                Label.HorizontalTextAlignmentProperty,
                nameof(HorizontalTextAligment)
            );

            label.BindingContext = this;

            // Scale 1.2 draws the icon 20 percent larger without changing its layout size, so it
            // can spill slightly past its column; AspectFit keeps its proportions inside that
            // space.
            hyperLinkIcon = new SvgIcon
            {
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                Scale = 1.2,
                Margin = 0,

                IsClickable = false
            };

            hyperLinkIcon.SetBinding(
                SvgIcon.SourceProperty,
                nameof(HyperLinkIconSource)
            );

            // The single colour property is bound only to the icon's stroke; its fill stays at the
            // icon's own default.
            hyperLinkIcon.SetBinding(
                SvgIcon.IconStrokeProperty,
                nameof(HyperLinkIconColor)
            );

            hyperLinkIcon.BindingContext = this;

            // The star widths split the space left after spacing in an 85 to 15 ratio. For
            // example, 205 units wide gives 200 after the 5-unit gap, so 170 go to the text and 30
            // to the icon.
            grid = new Grid
            {
                Margin = 0,
                Padding = 0,

                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        // Star widths are relative weights, so only their 85 to 15 ratio matters,
                        // not the numbers themselves.
                        Width = new GridLength(
                            85,
                            GridUnitType.Star)
                    },

                    new ColumnDefinition
                    {
                        Width = new GridLength(
                            15,
                            GridUnitType.Star)
                    },
                },

                RowDefinitions =
                {
                    new RowDefinition
                    {
                        // One star row takes the full height, and both children centre themselves
                        // vertically within it.
                        Height = GridLength.Star
                    }
                },

                ColumnSpacing = 5
            };

            // The text goes in column 0 and the icon in column 1, so the icon always sits to the
            // right of the text.
            grid.Children.Add(label, 0, 0);
            // The column index is given before the row index, so (1, 0) places the icon in the
            // second column of the first row.
            grid.Children.Add(hyperLinkIcon, 1, 0);

            // Content is assigned only after both children are in the grid, so the tree it hands
            // over is already complete.
            Content = grid;
        }
    }
}
