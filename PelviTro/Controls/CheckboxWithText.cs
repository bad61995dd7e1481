/*
 * Shows a checkbox with a text label inside a tappable frame, and toggles IsChecked when any part
 * of the frame is tapped. The inner CheckBox, Label and StackLayout use this control as their
 * BindingContext, so each styling or state property set here reaches the matching child property
 * through a binding. A tap goes through the base CommandFrame handling, which raises Tapped. That
 * flips IsChecked, the CheckBox follows through its binding, and the CheckBox's own CheckedChanged
 * is relayed outward and then plays the tap animation. The IsBusy flag inherited from CommandFrame
 * keeps a second animation from starting while one is running.
 */
using System;
using Xamarin.Forms;

namespace PelviTro.Controls
{
    public class CheckboxWithText : CommandFrame
    {
        #region Properties
        /// <summary>
        /// Two-way by default, so a bound view model sees each toggle made by tapping; starts
        /// unchecked.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckboxWithText), false, BindingMode.TwoWay);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(CheckboxWithText), null, BindingMode.TwoWay);

        public static readonly BindableProperty TextStyleProperty =
            BindableProperty.Create(nameof(TextStyle), typeof(Style), typeof(CheckboxWithText), null, BindingMode.TwoWay);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CheckboxWithText), default(Color), BindingMode.TwoWay);

        public static readonly BindableProperty TextMarginProperty =
            BindableProperty.Create(nameof(TextMargin), typeof(Thickness), typeof(CheckboxWithText), default(Thickness), BindingMode.TwoWay);

        public static readonly BindableProperty TextFontAttributeProperty =
            BindableProperty.Create(nameof(TextFontAttribute), typeof(FontAttributes), typeof(CheckboxWithText), FontAttributes.None, BindingMode.TwoWay);

        public static readonly BindableProperty CheckboxColorProperty =
            BindableProperty.Create(nameof(CheckboxColor), typeof(Color), typeof(CheckboxWithText), default(Color), BindingMode.TwoWay);

        /// <summary>
        /// Gap between the box and the label, bound to the StackLayout's Spacing; defaults to 6, as
        /// FontSize below defaults to 14.
        /// </summary>
        public static readonly BindableProperty SpacingProperty =
            BindableProperty.Create(nameof(Spacing), typeof(double), typeof(CheckboxWithText), 6d, BindingMode.TwoWay);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(CheckboxWithText), 14d, BindingMode.TwoWay);

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public FontAttributes TextFontAttribute
        {
            get => (FontAttributes)GetValue(TextFontAttributeProperty);
            set => SetValue(TextFontAttributeProperty, value);
        }

        public Style TextStyle
        {
            get => (Style)GetValue(TextStyleProperty);
            set => SetValue(TextStyleProperty, value);
        }

        public Thickness TextMargin
        {
            get => (Thickness)GetValue(TextMarginProperty);
            set => SetValue(TextMarginProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public double Spacing
        {
            get => (double)GetValue(SpacingProperty);
            set => SetValue(SpacingProperty, value);
        }

        public Color CheckboxColor
        {
            get => (Color)GetValue(CheckboxColorProperty);
            set => SetValue(CheckboxColorProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        #endregion
        #region Events
        /// <summary>
        /// Raised with the inner CheckBox's own event args whenever its checked state changes,
        /// whether the change came from a tap or from setting IsChecked in code.
        /// </summary>
        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;
        #endregion

        readonly CheckBox checkBox;
        readonly Label label;
        readonly StackLayout stackLayout;

        public CheckboxWithText()
        {
            // With the standard animation off, the base tap handler skips its own TapAnimation and
            // its IsBusy guard, so the only animation is the one played from the checked-change
            // handler below. The base handler still awaits PlayAnimation before it raises Tapped.
            PlayStandardAnimation = false;
            base.HasShadow = false;
            base.Padding = 0;
            // The base raises Tapped only when IsClickable is true and Command.CanExecute allows
            // it. With no Command set, that check counts as true.
            Tapped += OnCheckboxWithTextTapped;

            // InputTransparent keeps the box from handling taps itself, so every toggle goes
            // through the frame's tap path. Setting BindingContext to this makes the binding paths
            // below resolve against this control's properties, not an inherited context.
            checkBox = new CheckBox { InputTransparent = true, BindingContext = this };
            checkBox.SetBinding(CheckBox.IsCheckedProperty, nameof(IsChecked));
            checkBox.SetBinding(CheckBox.ColorProperty, nameof(CheckboxColor));
            // Binding IsEnabled disables the box together with the whole control.
            checkBox.SetBinding(CheckBox.IsEnabledProperty, nameof(IsEnabled));

            // Handles every checked-state change of the inner box, including ones made through the
            // IsChecked binding.
            checkBox.CheckedChanged += async (object s, CheckedChangedEventArgs e) =>
            {
                // Every change is raised at once, in order; only the animation is skipped while
                // one is still running.
                CheckedChanged?.Invoke(this, e);
                if (IsBusy) return;
                IsBusy = true;
                try
                {
                    await this.TapAnimation();
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    // Cleared in finally so a failing animation does not leave the control without
                    // any later one.
                    IsBusy = false;
                }
            };

            // Centred vertically so the text lines up with the box beside it.
            label = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                BindingContext = this
            };

            label.SetBinding(Label.TextProperty, nameof(Text));
            label.SetBinding(Label.FontSizeProperty, nameof(FontSize));
            label.SetBinding(Label.MarginProperty, nameof(TextMargin));
            label.SetBinding(Label.StyleProperty, nameof(TextStyle));
            label.SetBinding(Label.FontAttributesProperty, nameof(TextFontAttribute));
            label.SetBinding(Label.TextColorProperty, nameof(TextColor));

            // Horizontal stack with the box first and the label to its right; it becomes the
            // frame's whole Content.
            stackLayout = new StackLayout { Orientation = StackOrientation.Horizontal, BindingContext = this };
            stackLayout.SetBinding(StackLayout.SpacingProperty, nameof(Spacing));
            stackLayout.Children.Add(checkBox);
            stackLayout.Children.Add(label);
            Content = stackLayout;
        }

        /// <summary>
        /// Flips IsChecked and does nothing else. For example, false becomes true, the binding
        /// pushes true into the CheckBox, and its CheckedChanged then raises this control's event
        /// and starts the animation.
        /// </summary>
        void OnCheckboxWithTextTapped(object sender, EventArgs e)
        {
            IsChecked = !IsChecked;
        }
    }
}
