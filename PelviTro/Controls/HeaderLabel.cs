/*
 * A two-line header that stacks a title Label over a subtitle Label, with each label's text, color
 * and font size bound to bindable properties on the control itself. The constructor wires the
 * bindings and sets default colors and sizes. Whenever either text property changes, the stack is
 * rebuilt so that only labels with non-empty text remain, and the title always stays above the
 * subtitle.
 */
using Xamarin.Forms;

namespace PelviTro.Controls
{
    public class HeaderLabel : StackLayout
    {
        /// <summary>
        /// Both labels are created once and reused. RefreshStackLayout re-adds these same
        /// instances, so the bindings set in the constructor are kept.
        /// </summary>
        readonly Label titleLabel = new Label();
        readonly Label subtitleLabel = new Label();

        public HeaderLabel()
        {
            titleLabel.SetBinding(Label.TextProperty, "TitleText");
            titleLabel.SetBinding(Label.TextColorProperty, "TitleColor");
            titleLabel.SetBinding(Label.FontSizeProperty, "TitleFontSize");
            // Pointing the binding context at the control makes the path strings resolve against
            // HeaderLabel's own properties instead of an inherited page context.
            titleLabel.BindingContext = this;
            // Application.Current must exist and its resources must hold this key as a Color, or
            // the lookup or the cast throws.
            TitleColor = (Color)Application.Current.Resources["PrimaryColor"];
            TitleFontSize = 20;

            subtitleLabel.SetBinding(Label.TextProperty, "SubtitleText");
            subtitleLabel.SetBinding(Label.TextColorProperty, "SubtitleColor");
            subtitleLabel.SetBinding(Label.FontSizeProperty, "SubtitleFontSize");
            subtitleLabel.BindingContext = this;
            SubtitleColor = (Color)Application.Current.Resources["SecondaryColor"];
            SubtitleFontSize = 16;

            // Both labels start in the stack even though their text is null. They are only pruned
            // once a text property changes.
            Children.Add(titleLabel);
            Children.Add(subtitleLabel);
        }

        public static readonly BindableProperty TitleTextProperty =
            BindableProperty.Create(nameof(TitleText), typeof(string), typeof(HeaderLabel), null,
                propertyChanged: OnTextChanged);

        public double TitleFontSize
        {
            get => (double)GetValue(TitleFontSizeProperty);
            set => SetValue(TitleFontSizeProperty, value);
        }

        public static readonly BindableProperty TitleFontSizeProperty =
            BindableProperty.Create(nameof(TitleFontSize), typeof(double), typeof(HeaderLabel));

        public string TitleText
        {
            get => (string)GetValue(TitleTextProperty);
            set => SetValue(TitleTextProperty, value);
        }

        public Color TitleColor
        {
            get => (Color)GetValue(TitleColorProperty);
            set => SetValue(TitleColorProperty, value);
        }

        public static readonly BindableProperty TitleColorProperty =
            BindableProperty.Create(nameof(TitleColor), typeof(Color), typeof(HeaderLabel));

        public double SubtitleFontSize
        {
            get => (double)GetValue(SubtitleFontSizeProperty);
            set => SetValue(SubtitleFontSizeProperty, value);
        }

        public static readonly BindableProperty SubtitleFontSizeProperty =
            BindableProperty.Create(nameof(SubtitleFontSize), typeof(double), typeof(HeaderLabel));

        public string SubtitleText
        {
            get => (string)GetValue(SubtitleTextProperty);
            set => SetValue(SubtitleTextProperty, value);
        }

        public static readonly BindableProperty SubtitleTextProperty =
            BindableProperty.Create(nameof(SubtitleText), typeof(string), typeof(HeaderLabel), null,
                propertyChanged: OnTextChanged);

        public Color SubtitleColor
        {
            get => (Color)GetValue(SubtitleColorProperty);
            set => SetValue(SubtitleColorProperty, value);
        }

        public static readonly BindableProperty SubtitleColorProperty =
            BindableProperty.Create(nameof(SubtitleColor), typeof(Color), typeof(HeaderLabel));

        /// <summary>
        /// Clearing first keeps the order fixed. For example, an empty title with subtitle "Step 2"
        /// leaves only the subtitle label.
        /// </summary>
        void RefreshStackLayout(bool addTitle, bool addSubtitle)
        {
            Children.Clear();
            if (addTitle) Children.Add(titleLabel);
            if (addSubtitle) Children.Add(subtitleLabel);
        }
        
        /// <summary>
        /// Shared by both text properties, this handler reads both current values, so a change to
        /// either one re-evaluates both labels.
        /// </summary>
        static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (HeaderLabel)bindable;
            control.RefreshStackLayout(!string.IsNullOrEmpty(control.TitleText),
                !string.IsNullOrEmpty(control.SubtitleText));
        }
    }
}
