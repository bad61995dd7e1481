/*
 * Builds a content-view control with a left SVG icon, a text label and a right SVG icon in one
 * row, and a 1-unit colored line beneath spanning all three. Text, text margin, icon sources,
 * underline color and the right icon's click settings are bindable properties. The constructor
 * passes these to the child views through bindings whose context is this control. The two icon
 * colors work differently: they write straight to each icon's IconStroke. Only the right icon is
 * given clickability, a command and a parameter.
 */
using Xamarin.Forms;
using System.Windows.Input;
using System;

namespace PelviTro.Controls
{

    public class ButtonTwoIcons : CommandContentView
    {


        private readonly Label label;
        private readonly Grid grid;
        private readonly SvgIcon leftIcon;
        private readonly SvgIcon rightIcon;
        private readonly BoxView underline;

        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ButtonTwoIcons), null, BindingMode.TwoWay);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ButtonTwoIcons), null, BindingMode.TwoWay);
        /// <summary>
        /// Bound to the label's Margin, so it shifts the text within its middle column.
        /// </summary>
        public static readonly BindableProperty TextMarginProperty = BindableProperty.Create(nameof(TextMargin), typeof(Thickness), typeof(ButtonTwoIcons), null, BindingMode.TwoWay);
        public static readonly BindableProperty LeftIconSourceProperty = BindableProperty.Create(nameof(LeftIconSource), typeof(ImageSource), typeof(ButtonTwoIcons), null, BindingMode.TwoWay);
        public static readonly BindableProperty RightIconSourceProperty = BindableProperty.Create(nameof(RightIconSource), typeof(ImageSource), typeof(ButtonTwoIcons), null, BindingMode.TwoWay);
        public static readonly BindableProperty UnderlineColorProperty = BindableProperty.Create(nameof(UnderlineColor), typeof(Color), typeof(ButtonTwoIcons), null, BindingMode.TwoWay);
        /// <summary>
        /// This and the next two properties pass through to the right SvgIcon's IsClickable,
        /// Command and CommandParameter. That lets the right icon carry its own command, separate
        /// from the control as a whole.
        /// </summary>
        public static readonly BindableProperty RightIconIsClickableProperty = BindableProperty.Create(nameof(RightIconIsClickable), typeof(bool), typeof(ButtonTwoIcons), null, BindingMode.TwoWay);
        public static readonly BindableProperty RightIconCommandProperty = BindableProperty.Create(nameof(RightIconCommand), typeof(ICommand), typeof(ButtonTwoIcons), null, BindingMode.TwoWay);
        public static readonly BindableProperty RightIconCommandParameterProperty = BindableProperty.Create(nameof(RightIconCommandParameter), typeof(Object), typeof(ButtonTwoIcons), null, BindingMode.TwoWay);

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
        public Thickness TextMargin
        {
            get { return (Thickness)GetValue(TextMarginProperty); }
            set { SetValue(TextMarginProperty, value); }
        }
        public ImageSource RightIconSource

        {
            get { return (ImageSource)GetValue(RightIconSourceProperty); }
            set { SetValue(RightIconSourceProperty, value); }
        }
        public ImageSource LeftIconSource

        {
            get { return (ImageSource)GetValue(LeftIconSourceProperty); }
            set { SetValue(LeftIconSourceProperty, value); }
        }
        /// <summary>
        /// Unlike the other properties, this is a plain property over leftIcon.IconStroke with no
        /// BindableProperty behind it. It cannot be the target of a Binding, and its value is
        /// stored only on the icon.
        /// </summary>
        public Color LeftIconColor

        {
            get => leftIcon.IconStroke;
            set => leftIcon.IconStroke = value;
        }
        /// <summary>
        /// Works the same way as LeftIconColor, but reads and writes the right icon's IconStroke.
        /// </summary>
        public Color RightIconColor

        {
            get => rightIcon.IconStroke;
            set => rightIcon.IconStroke = value;
        }
        public Color UnderlineColor
        {
            get { return (Color)GetValue(UnderlineColorProperty); }
            set { SetValue(UnderlineColorProperty, value); }
        }

        public bool RightIconIsClickable
        {
            get { return (bool)GetValue(RightIconIsClickableProperty); }
            set { SetValue(RightIconIsClickableProperty, value); }
        }
        public ICommand RightIconCommand
        {
            get { return (ICommand)GetValue(RightIconCommandProperty); }
            set { SetValue(RightIconCommandProperty, value); }
        }
        public object RightIconCommandParameter
        {
            get { return GetValue(RightIconCommandParameterProperty); }
            set { SetValue(RightIconCommandParameterProperty, value); }
        }
        public ButtonTwoIcons()
        {

            label = new Label
            {
                VerticalOptions = LayoutOptions.Center
            };
            // Each child's BindingContext is set to this control so these paths resolve here
            // rather than against whatever context the control itself inherits.
            label.SetBinding(Label.TextProperty, "Text");
            label.SetBinding(Label.TextColorProperty, "TextColor");
            label.SetBinding(Label.MarginProperty, "TextMargin");
            label.BindingContext = this;

            leftIcon = new SvgIcon();
            // The left icon only gets its source bound; its color comes through LeftIconColor and
            // it has no command of its own.
            leftIcon.SetBinding(SvgIcon.SourceProperty, "LeftIconSource");
            leftIcon.BindingContext = this;

            rightIcon = new SvgIcon();
            rightIcon.SetBinding(SvgIcon.SourceProperty, "RightIconSource");
            // Clickability, command and parameter all come from this control, so changing
            // RightIconCommand at runtime rebinds what a tap on the icon runs.
            rightIcon.SetBinding(SvgIcon.IsClickableProperty, "RightIconIsClickable");
            rightIcon.SetBinding(SvgIcon.CommandProperty, "RightIconCommand");
            rightIcon.SetBinding(SvgIcon.CommandParameterProperty, "RightIconCommandParameter");
            rightIcon.BindingContext = this;

            // The line seen on screen is this BoxView's background color; its height comes from
            // the 1-unit grid row it is placed in.
            underline = new BoxView
            {
                Margin = 0
            };
            underline.SetBinding(BoxView.BackgroundColorProperty, "UnderlineColor");
            underline.BindingContext = this;

            // Columns share the width left after column spacing in a 10:80:10 ratio, so 200 units
            // give 20, 160 and 20. Row 0 sizes to the tallest of the label and icons, row 1 is 1
            // unit tall, and RowSpacing 10 separates the text from the underline.
            grid = new Grid
            {
                RowSpacing = 10,
                ColumnDefinitions =
                {
                    new ColumnDefinition{Width = new GridLength (10, GridUnitType.Star) },
                    new ColumnDefinition{Width = new GridLength (80, GridUnitType.Star) },
                    new ColumnDefinition{Width = new GridLength (10, GridUnitType.Star) },
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength (1) }
                }
            };
            // Places the left icon, label and right icon in columns 0, 1 and 2 of row 0.
            grid.Children.Add(leftIcon, 0, 0);
            grid.Children.Add(label, 1, 0);
            grid.Children.Add(rightIcon, 2, 0);
            // The arguments are left, right, top and bottom: columns 0 up to 3 and row 1 up to 2,
            // so the underline spans all three columns in the 1-unit row.
            grid.Children.Add(underline, 0, 3, 1, 2);
            // The grid becomes the control's only content, and all children are already bound at
            // this point.
            Content = grid;
        }
    }
}
