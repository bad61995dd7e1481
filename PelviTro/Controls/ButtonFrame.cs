/*
 * Builds a tappable row control on top of CommandFrame with a title and an optional subtitle on
 * the left, and either a chevron icon or a switch on the right. Every child label, icon and switch
 * sets its BindingContext to the control itself, so setting the public bindable properties updates
 * the visuals through bindings. The subtitle row is added to or removed from the grid as its text
 * becomes non-blank or blank. SwitchIsVisible drives the switch through a binding and hides the
 * chevron through a change callback, so the two share one grid cell without showing together.
 */
using System;
using Xamarin.Forms;

namespace PelviTro.Controls
{
    public class ButtonFrame : CommandFrame
    {
        /// <summary>
        /// No default is given for the title and subtitle texts and colors, so they use the type
        /// defaults; only the font sizes have explicit defaults, 16 for the title and 12 for the
        /// subtitle.
        /// </summary>
        public static readonly BindableProperty TitleTextProperty = BindableProperty.Create(nameof(TitleText), typeof(String), typeof(ButtonFrame));
        public static readonly BindableProperty TitleFontSizeProperty = BindableProperty.Create(nameof(TitleFontSize), typeof(double), typeof(ButtonFrame), 16.0);
        public static readonly BindableProperty TitleTextColorProperty = BindableProperty.Create(nameof(TitleTextColor), typeof(Color), typeof(ButtonFrame));
        public static readonly BindableProperty SubtitleTextProperty = BindableProperty.Create(nameof(SubtitleText), typeof(String), typeof(ButtonFrame), null, BindingMode.OneWay, null, SubtitleChanged);
        public static readonly BindableProperty SubtitleFontSizeProperty = BindableProperty.Create(nameof(SubtitleFontSize), typeof(double), typeof(ButtonFrame), 12.0);
        public static readonly BindableProperty SubtitleTextColorProperty = BindableProperty.Create(nameof(SubtitleTextColor), typeof(Color), typeof(ButtonFrame));
        public static readonly BindableProperty RightIconColorProperty = BindableProperty.Create(nameof(RightIconColor), typeof(Color), typeof(ButtonFrame));
        /// <summary>
        /// The callback runs only when the value changes, so while the switch stays at its default
        /// false the chevron keeps its own default visibility.
        /// </summary>
        public static readonly BindableProperty SwitchIsVisibleProperty = BindableProperty.Create(nameof(SwitchIsVisible), typeof(bool), typeof(ButtonFrame), defaultValue: false, propertyChanged: SwitchVisibilityChanged);

        private readonly Label title;
        private readonly Label subtitle;
        private readonly Grid grid;
        private readonly SvgIcon rightIcon;
        private readonly ColorSwitch colorSwitch;

        public ButtonFrame()
        {
            Padding = 0;
            Margin = 0;

            title = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10,0,0,0)
            };

            title.SetBinding(Label.TextProperty, nameof(TitleText));
            title.SetBinding(Label.TextColorProperty, nameof(TitleTextColor));
            title.SetBinding(Label.FontSizeProperty, nameof(TitleFontSize));
            // Pointing the BindingContext at the control makes the bindings above read this
            // control's properties instead of any context inherited from the page.
            title.BindingContext = this;

            subtitle = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10,0,0,5),
                Style = (Style)App.Current.Resources["RobotoLight"]
            };

            subtitle.SetBinding(Label.TextProperty, nameof(SubtitleText));
            subtitle.SetBinding(Label.TextColorProperty, nameof(SubtitleTextColor));
            subtitle.SetBinding(Label.FontSizeProperty, nameof(SubtitleFontSize));

            subtitle.BindingContext = this;

            rightIcon = new SvgIcon
            {
                Source = "chevron_right.svg",
                WidthRequest = 24,
                HeightRequest = 24,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                InputTransparent = true
            };

            rightIcon.SetBinding(SvgIcon.IconStrokeProperty, nameof(RightIconColor));

            rightIcon.BindingContext = this;

            colorSwitch = new ColorSwitch
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsVisible = false,
            };

            // Binding overrides the false initializer, so the switch's visibility always follows
            // SwitchIsVisible from here on.
            colorSwitch.SetBinding(IsVisibleProperty, nameof(SwitchIsVisible));
            colorSwitch.BindingContext = this;

            // The star widths split the row 80/20, so the right cell is a quarter of the title
            // width. The first row is fixed at 48, while the auto second row collapses to nothing
            // when the subtitle is absent.
            grid = new Grid
            {
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star)}
                },
                RowDefinitions =
                {
                    new RowDefinition{ Height = 48},
                    new RowDefinition{ Height = GridLength.Auto}
                }
            };

            grid.Children.Add(title, 0, 0);
            // The subtitle is placed only when it has text; any later change to the text is
            // handled by SubtitleChanged.
            if (!string.IsNullOrWhiteSpace(SubtitleText))
                grid.Children.Add(subtitle, 0, 1);

            grid.Children.Add(rightIcon, 1, 0);
            // The switch occupies the same cell as the chevron, and SwitchVisibilityChanged keeps
            // only one of them visible.
            grid.Children.Add(colorSwitch, 1, 0);

            Content = grid;
        }

        private static void SwitchVisibilityChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (ButtonFrame)bindable;
            var isVisible = (Boolean)newValue;
            // The chevron is shown exactly when the switch is hidden. For example, setting
            // SwitchIsVisible to true shows the switch through its binding and hides the chevron
            // here.
            control.rightIcon.IsVisible = !isVisible;
        }

        public bool SwitchIsVisible
        {
            get => (bool)GetValue(SwitchIsVisibleProperty);
            set => SetValue(SwitchIsVisibleProperty, value);
        }

        public Color RightIconColor
        {
            get => (Color)GetValue(RightIconColorProperty);
            set => SetValue(RightIconColorProperty, value);
        }

        public Color SubtitleTextColor
        {
            get => (Color)GetValue(SubtitleTextColorProperty);
            set => SetValue(SubtitleTextColorProperty, value);
        }

        public double SubtitleFontSize
        {
            get => (double)GetValue(SubtitleFontSizeProperty);
            set => SetValue(SubtitleFontSizeProperty, value);
        }

        public string SubtitleText
        {
            get => (string)GetValue(SubtitleTextProperty);
            set => SetValue(SubtitleTextProperty, value);
        }

        public Color TitleTextColor
        {
            get => (Color)GetValue(TitleTextColorProperty);
            set => SetValue(TitleTextColorProperty, value);
        }

        public double TitleFontSize
        {
            get => (double)GetValue(TitleFontSizeProperty);
            set => SetValue(TitleFontSizeProperty, value);
        }

        public string TitleText
        {
            get => (string)GetValue(TitleTextProperty);
            set => SetValue(TitleTextProperty, value);
        }

        /// <summary>
        /// By the time this runs, SubtitleText already returns the new value. Blank or whitespace
        /// text removes the label. Non-blank text adds it to row 1 only if it is missing, so
        /// changing "A" to "B" leaves it in place while its binding updates the text.
        /// </summary>
        private static void SubtitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (ButtonFrame)bindable;

            if (String.IsNullOrWhiteSpace(control.SubtitleText))
                control.grid.Children.Remove(control.subtitle);
            else if (!control.grid.Children.Contains(control.subtitle))
                control.grid.Children.Add(control.subtitle, 0, 1);
        }

    }
}
