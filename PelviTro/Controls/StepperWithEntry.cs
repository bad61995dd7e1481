using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace PelviTro.Controls
{
    /// <summary>
    /// A bordered numeric stepper built from a minus button, a centred text field and a plus button
    /// in a three-column grid inside a Frame. Taps and committed edits all go through SetNumber,
    /// which clamps to MinValue and MaxValue, updates the field and notifies through ValueChanged
    /// and ValueChangedCommand. StartValue sets the value without notifying.
    /// </summary>
    public class StepperWithEntry : Frame
    {
        private readonly SvgIcon minusIcon;
        private readonly SvgIcon plusIcon;
        private readonly Button minusButton;
        private readonly Button plusButton;
        private readonly EntryWithoutBorderCenter entry;
        private readonly Grid grid;

        /// <summary>
        /// These are plain CLR properties, not bindable ones, so changing them later does not
        /// re-clamp CurrentValue. They only apply at the next StartValue change, tap or edit.
        /// </summary>
        public int MinValue { get; set; } = 0;
        public int MaxValue { get; set; } = int.MaxValue;

        /// <summary>
        /// Starts at 0, StartValueProperty's default, and the entry shows it, so a StartValue of 0,
        /// which runs no change callback, is already shown.
        /// </summary>
        public int CurrentValue { get; private set; } = 0;

        public StepperWithEntry()
        {
            BackgroundColor = Color.Transparent;
            // Clipping together with CornerRadius rounds the corners of the grid and the field
            // inside the frame.
            IsClippedToBounds = true;
            HasShadow = false;
            Padding = 0;
            Margin = 0;
            CornerRadius = 4f;
            // Two fixed 36-unit columns hold the buttons, and the star column gives the field all
            // the remaining width.
            grid = new Grid()
            {
                BackgroundColor = Color.Transparent,
                ColumnDefinitions = new ColumnDefinitionCollection()
                {
                      new ColumnDefinition(){ Width = 36 },
                      new ColumnDefinition(){ Width = new GridLength(1, GridUnitType.Star) },
                      new ColumnDefinition(){ Width = 36 }
                },
                RowDefinitions = new RowDefinitionCollection()
                     {
                        new RowDefinition(){ Height = new GridLength(1, GridUnitType.Star) }
                     },
                ColumnSpacing = 0
            };
            // The buttons carry no text or image; they are transparent tap targets beneath the
            // icons that share their cells.
            minusButton = new Button()
            {
                BindingContext = this,
                BackgroundColor = Color.Transparent
            };
            plusButton = new Button()
            {
                BindingContext = this,
                BackgroundColor = Color.Transparent
            };
            // The step is requested unclamped and SetNumber clamps it. With MinValue 0 and
            // CurrentValue 0, a minus tap asks for -1, gets 0 back and raises nothing. The
            // animation plays whether or not the value moved.
            minusButton.Clicked += (sender, e) =>
            {
                SetNumber(CurrentValue - 1);
                PlayAnimation();
            };
            plusButton.Clicked += (sender, e) =>
            {
                SetNumber(CurrentValue + 1);
                PlayAnimation();
            };
            // InputTransparent lets taps on the icon fall through to the button that was added to
            // the same cell before it.
            minusIcon = new SvgIcon()
            {
                Source = "minus.svg",
                HeightRequest = 18,
                WidthRequest = 18,
                BindingContext = this,
                InputTransparent = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // BindingContext is the stepper itself, so these paths bind to its IconStroke and
            // IconFill properties, and one setting recolors both icons together.
            minusIcon.SetBinding(SvgIcon.IconStrokeProperty, nameof(IconStroke));
            minusIcon.SetBinding(SvgIcon.IconFillProperty, nameof(IconFill));
            plusIcon = new SvgIcon()
            {
                Source = "plus.svg",
                HeightRequest = 18,
                WidthRequest = 18,
                BindingContext = this,
                InputTransparent = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            plusIcon.SetBinding(SvgIcon.IconStrokeProperty, nameof(IconStroke));
            plusIcon.SetBinding(SvgIcon.IconFillProperty, nameof(IconFill));
            entry = new EntryWithoutBorderCenter()
            {
                Keyboard = Keyboard.Numeric,
                HorizontalTextAlignment = TextAlignment.Center,
                BindingContext = this,
                Text = CurrentValue.ToString(),
            };
            // MaxLength defaults to 3, so by default at most three characters can be typed.
            entry.SetBinding(Entry.MaxLengthProperty, nameof(MaxLength));
            entry.SetBinding(Entry.BackgroundColorProperty, nameof(EntryBackgroundColor));
            entry.SetBinding(Entry.MarginProperty, nameof(EntryMargin));
            // Typed text is committed only when the field loses focus, not on each keystroke.
            entry.Unfocused += (object sender, FocusEventArgs e) =>
            {
                var text = ((Entry)sender).Text;
                // A cleared field counts as 0, which SetNumber then clamps. With MinValue 5 and
                // CurrentValue 8, clearing the field gives 5 and raises ValueChanged from 8 to 5.
                if (string.IsNullOrWhiteSpace(text)) text = "0";
                // Text that does not parse as an int, including numbers beyond int range, passes
                // CurrentValue instead. That returns at the equality check in SetNumber and raises
                // nothing.
                var valid = int.TryParse(text, out var parsedValue);
                SetNumber(valid ? parsedValue : CurrentValue);
            };
            // Each button is added before its icon so the icon is drawn on top of it in the same
            // cell.
            grid.Children.Add(minusButton, 0, 0);
            grid.Children.Add(minusIcon, 0, 0);
            grid.Children.Add(entry, 1, 0);
            grid.Children.Add(plusButton, 2, 0);
            grid.Children.Add(plusIcon, 2, 0);
            Content = grid;
        }

        /// <summary>
        /// Raised with this namespace's ValueChangedEventArgs, which carries int old and new
        /// values.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        /// <summary>
        /// EntryMargin, EntryBackgroundColor and MaxLength are bound onto the field in the
        /// constructor; IconFill and IconStroke are bound onto both icons.
        /// </summary>
        public Thickness EntryMargin
        {
            get { return (Thickness)GetValue(EntryMarginProperty); }
            set { SetValue(EntryMarginProperty, value); }
        }
        public Color EntryBackgroundColor
        {
            get { return (Color)GetValue(EntryBackgroundColorProperty); }
            set { SetValue(EntryBackgroundColorProperty, value); }
        }
        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }
        public Color IconFill
        {
            get { return (Color)GetValue(IconFillProperty); }
            set { SetValue(IconFillProperty, value); }
        }
        public Color IconStroke
        {
            get { return (Color)GetValue(IconStrokeProperty); }
            set { SetValue(IconStrokeProperty, value); }
        }
        public object ValueChangedParameter
        {
            get { return GetValue(ValueChangedParameterProperty); }
            set { SetValue(ValueChangedParameterProperty, value); }
        }

        public object ValueChangedCommandParameter
        {
            get { return GetValue(ValueChangedCommandParameterProperty); }
            set { SetValue(ValueChangedCommandParameterProperty, value); }
        }

        /// <summary>
        /// Runs after ValueChanged each time the value really changes. It receives
        /// ValueChangedCommandParameter as its argument rather than the new value, so a command
        /// that needs the number must get it from ValueChanged or CurrentValue.
        /// </summary>
        public ICommand ValueChangedCommand
        {
            get { return (ICommand)GetValue(ValueChangedCommandProperty); }
            set { SetValue(ValueChangedCommandProperty, value); }
        }

        public int StartValue
        {
            get { return (int)GetValue(StartValueProperty); }
            set { SetValue(StartValueProperty, value); }
        }

        /// <summary>
        /// The binding mode defaults to OneWay, so the stepper never writes taps or edits back to a
        /// bound StartValue source; read CurrentValue or listen to ValueChanged for those.
        /// </summary>
        public static readonly BindableProperty StartValueProperty = BindableProperty.Create(
            propertyName: "StartValue",
            returnType: typeof(int),
            defaultValue: 0,
            declaringType: typeof(StepperWithEntry),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnStartValueChanged);

        public static readonly BindableProperty ValueChangedParameterProperty = BindableProperty.Create(
           propertyName: "ValueChangedParameter",
           defaultValue: null,
           returnType: typeof(object),
           declaringType: typeof(StepperWithEntry),
           defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty ValueChangedCommandProperty = BindableProperty.Create(
            propertyName: "ValueChangedCommand",
            returnType: typeof(ICommand),
            declaringType: typeof(StepperWithEntry),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty ValueChangedCommandParameterProperty = BindableProperty.Create(
            propertyName: "ValueChangedCommandParameter",
            returnType: typeof(object),
            declaringType: typeof(StepperWithEntry),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty IconStrokeProperty = BindableProperty.Create(
           propertyName: "IconStroke",
           returnType: typeof(Color),
           declaringType: typeof(StepperWithEntry),
           defaultValue: default(Color));

        public static readonly BindableProperty IconFillProperty = BindableProperty.Create(
            propertyName: "IconFill",
            returnType: typeof(Color),
            declaringType: typeof(StepperWithEntry),
            defaultValue: default(Color));

        public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(
            propertyName: "MaxLength",
            returnType: typeof(int),
            defaultValue: 3,
            declaringType: typeof(StepperWithEntry));

        public static readonly BindableProperty EntryBackgroundColorProperty = BindableProperty.Create(
            propertyName: "EntryBackgroundColor",
            returnType: typeof(Color),
            defaultValue: Color.White,
            declaringType: typeof(StepperWithEntry));

        public static readonly BindableProperty EntryMarginProperty = BindableProperty.Create(
            propertyName: "EntryMargin",
            returnType: typeof(Thickness),
            defaultValue: new Thickness(1),
            declaringType: typeof(StepperWithEntry));

        /// <summary>
        /// Sets CurrentValue and the field directly instead of going through SetNumber, so a
        /// StartValue change never raises ValueChanged or runs the command. Clamping uses MinValue
        /// and MaxValue as they stand at that moment: with MaxValue 10 and StartValue 15, the field
        /// shows 10.
        /// </summary>
        private static void OnStartValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue == null) return;
            var stepper = (StepperWithEntry)bindable;
            var newInt = (int)newValue;
            if (newInt < stepper.MinValue) newInt = stepper.MinValue;
            if (newInt > stepper.MaxValue) newInt = stepper.MaxValue;
            stepper.CurrentValue = newInt;
            stepper.entry.Text = stepper.CurrentValue.ToString();
        }

        private void SetNumber(int value, bool invoke = true)
        {
            // The equality check runs before clamping, so a request that clamps to the current
            // value still rewrites the field, but raises ValueChanged and the command only when
            // the value really changed. Example: MaxValue 10, CurrentValue 10, a request of 11
            // puts 10 back in the field and fires nothing.
            if (value.Equals(CurrentValue)) return;
            if (value < MinValue) value = MinValue;
            if (value > MaxValue) value = MaxValue;
            // Built before CurrentValue is overwritten so that OldValue holds the previous value.
            var args = new ValueChangedEventArgs { OldValue = CurrentValue, NewValue = value };
            CurrentValue = value;
            entry.Text = CurrentValue.ToString();
            if (invoke && args.OldValue != args.NewValue)
            {
                ValueChanged?.Invoke(this, args);
                ValueChangedCommand?.Execute(ValueChangedCommandParameter);
            }
        }

        /// <summary>
        /// Declared async void so the click handlers can start it without waiting. The field dims
        /// to 85% opacity over 40 ms and then fades back to full over 210 ms; the second fade is
        /// not awaited.
        /// </summary>
        private async void PlayAnimation()
        {
            await entry.FadeTo(0.85, 40, Easing.Linear);
            entry.FadeTo(1, 210, Easing.Linear);
        }

        /// <summary>
        /// Returns the field's raw text, which can differ from CurrentValue while the user is still
        /// typing and before the field loses focus.
        /// </summary>
        public string GetText() => entry.Text;
    }

    /// <summary>
    /// Because it is declared here, the name refers to this int-valued class within this namespace
    /// rather than to the Xamarin.Forms type of the same name.
    /// </summary>
    public class ValueChangedEventArgs : EventArgs
    {
        public int OldValue { get; set; }
        public int NewValue { get; set; }
    }
}
