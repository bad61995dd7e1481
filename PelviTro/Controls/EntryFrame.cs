/*
 * Builds a floating-label text field: a frame holding a one-cell grid in which a placeholder
 * label, a borderless entry and a validation message are stacked on top of each other. The entry
 * and both labels bind to the frame's own bindable properties, so setting Text, FontSize,
 * IsPassword, Keyboard or the validation properties on the frame flows into the children. The
 * placeholder rests at full size over an empty entry and rises 20 units at a smaller size once the
 * entry is focused or holds non-blank text. The focus handlers and OnTextChanged share that
 * placeholder work, and both treat whitespace-only text as empty. Validate only raises Validating;
 * an error is shown by setting ValidationErrorText and ValidationErrorIsVisible, which also
 * recolours the border.
 */
using System;
using Xamarin.Forms;

namespace PelviTro.Controls
{
    /// <summary>
    /// Layout, bindings and event wiring are all created in the constructor, so the child controls
    /// exist before any property-changed callback such as OnTextChanged can reach them.
    /// </summary>
    public class EntryFrame : CommandFrame
    {
        /// <summary>
        /// The single-cell grid that overlaps the three children; it becomes the frame's Content.
        /// </summary>
        private readonly Grid grid;
        private readonly EntryWithoutBorder entryControl;
        private readonly Label placeholderLabel;
        private readonly Label validationErrorLabel;
        /// <summary>
        /// Last values given to Capitalize and KeyboardType, kept so that their getters can return
        /// them; the keyboard actually used is the Keyboard property, which whichever setter ran
        /// last has overwritten.
        /// </summary>
        private KeyboardFlags capitalize;
        private KeyboardEnum keyboardType;

        /// <summary>
        /// Choices that KeyboardType maps to the built-in Keyboard instances; the mixed-case
        /// members are aliases with the same underlying values, so Email and EMAIL select the same
        /// case.
        /// </summary>
        public enum KeyboardEnum
        {
            CHAT, DEFAULT, EMAIL, NUMERIC, PLAIN, TELEPHONE, TEXT, URL,
            Email = EMAIL, Numeric = NUMERIC, Telephone = TELEPHONE, Text = TEXT
        }

        /// <summary>
        /// Members reuse the numeric values of the matching KeyboardFlags capitalization flags, so
        /// a value can be cast straight to KeyboardFlags; None is zero, meaning no flag.
        /// </summary>
        public enum CapitalizeType
        {
            None, CapitalizeSentence = (int)KeyboardFlags.CapitalizeSentence, CapitalizeWord = (int)KeyboardFlags.CapitalizeWord,
            CapitalizeCharacter = (int)KeyboardFlags.CapitalizeCharacter, CapitalizeNone = (int)KeyboardFlags.CapitalizeNone
        }

        public EntryFrame()
        {
            this.PlayStandardAnimation = false;

            // A tap anywhere on the frame moves focus into the entry, which in turn runs
            // OnEntryControlFocused and animates the placeholder.
            this.Tapped += (s, e) =>
            {
                entryControl.Focus();
            };

            Margin = new Thickness(12, 4);
            Padding = 0;
            // The 60-unit height matches the grid's single 60-unit row, which leaves room for the
            // placeholder to rise 20 units above the vertically centred entry.
            HeightRequest = 60;
            HasShadow = false;

            // InputTransparent lets touches fall through the label to the entry that shares its
            // cell.
            placeholderLabel = new Label()
            {
                InputTransparent = true,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            // With the binding context set to the frame itself, PlaceholderText and
            // PlaceholderMaxFontSize come from this control rather than from the page's context;
            // the focus and text handlers later set FontSize directly to switch between the max
            // and min sizes.
            placeholderLabel.SetBinding(Label.TextProperty, "PlaceholderText");
            placeholderLabel.SetBinding(Label.FontSizeProperty, "PlaceholderMaxFontSize");
            placeholderLabel.BindingContext = this;

            // The binding context is the frame itself, so each path below names one of
            // EntryFrame's own bindable properties.
            entryControl = new EntryWithoutBorder()
            {
                VerticalOptions = LayoutOptions.Center,
                BindingContext = this
            };

            // Entry.Text binds two-way by default, so typing updates EntryFrame.Text. That runs
            // OnTextChanged and, through TextProperty's own two-way default, updates any outer
            // binding.
            entryControl.SetBinding(Entry.TextProperty, "Text");
            entryControl.SetBinding(Entry.IsPasswordProperty, "IsPassword");
            entryControl.SetBinding(InputView.KeyboardProperty, "Keyboard");
            // Disabling the frame also disables the text input inside it.
            entryControl.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled");
            entryControl.SetBinding(Entry.FontSizeProperty, "FontSize");
            entryControl.SetBinding(Entry.TextColorProperty, "TextColor");

            // Both handlers animate the placeholder; the unfocus handler also forwards the event
            // through the frame's own Unfocused event.
            entryControl.Focused += OnEntryControlFocused;
            entryControl.Unfocused += OnEntryControlUnfocused;

            // Bottom-aligned with a 2-unit margin so that the message sits under the text inside
            // the same 60-unit cell; it stays hidden until ValidationErrorIsVisible becomes true.
            validationErrorLabel = new Label()
            {
                InputTransparent = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 0, 2),
                IsVisible = false
            };
            validationErrorLabel.SetBinding(Label.TextProperty, "ValidationErrorText");
            validationErrorLabel.SetBinding(VisualElement.IsVisibleProperty, "ValidationErrorIsVisible");
            validationErrorLabel.SetBinding(Label.FontSizeProperty, "ValidationFontSize");
            validationErrorLabel.SetBinding(Label.TextColorProperty, "ValidationTextColor");
            validationErrorLabel.BindingContext = this;

            // One star column and one fixed 60-unit row. Because it is the only column, the 100*
            // width fills the whole frame.
            grid = new Grid
            {
                Margin = 0,
                BackgroundColor = Color.Transparent,
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(100, GridUnitType.Star)
                    },
                },
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        Height = 60
                    }
                }
            };

            // Add order sets the stacking: the placeholder is drawn first, under the entry, and
            // the validation label last, on top. Both labels are input-transparent, so the entry
            // still receives touches.
            grid.Children.Add(this.placeholderLabel, 0, 0);
            grid.Children.Add(this.entryControl, 0, 0);
            grid.Children.Add(this.validationErrorLabel, 0, 0);

            base.Content = grid;
        }

        /// <summary>
        /// Raised with the frame as sender each time the inner entry loses focus, before the
        /// placeholder animation starts.
        /// </summary>
        public event EventHandler<FocusEventArgs> Unfocused;

        /// <summary>
        /// Raised by Validate with null event args, so handlers must not read e.
        /// </summary>
        public event EventHandler<EventArgs> Validating;

        #region Event Handling

        /// <summary>
        /// Forwards Unfocused first, then lowers the placeholder and returns it to full size, but
        /// only if the text is blank. In that case the colour change waits for the 250 ms animation
        /// to finish; when text is present, the colour changes at once and the placeholder stays
        /// raised.
        /// </summary>
        private async void OnEntryControlUnfocused(object sender, FocusEventArgs e)
        {
            this.Unfocused?.Invoke(this, e);
            
            if (string.IsNullOrWhiteSpace(entryControl.Text))
            {
                this.placeholderLabel.FontSize = PlaceholderMaxFontSize;
                await this.placeholderLabel.TranslateTo(0, 0, 250, Easing.SpringOut);
            }

            this.placeholderLabel.TextColor = PlaceholderUnfocusedColor;
        }

        /// <summary>
        /// With blank text, the placeholder shrinks to PlaceholderMinFontSize and rises 20 units
        /// over 250 ms before taking PlaceholderFocusedColor. Example with the defaults: font 14
        /// becomes 11, and Y moves from 0 to -20. With text present, OnTextChanged has already
        /// raised it, so only the colour changes.
        /// </summary>
        private async void OnEntryControlFocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(entryControl.Text))
            {
                this.placeholderLabel.FontSize = PlaceholderMinFontSize;
                await this.placeholderLabel.TranslateTo(0, -20, 250, Easing.SpringOut);
            }

            this.placeholderLabel.TextColor = PlaceholderFocusedColor;
        }

        #endregion Event Handling

        #region Properties

        #region ErrorBackgroundColor

        /// <summary>
        /// Border colour applied by OnErrorIsVisibleChanged when the error becomes visible; it
        /// defaults to red.
        /// </summary>
        public Color ErrorBackgroundColor
        {
            get => (Color)GetValue(ErrorBackgroundColorProperty);
            set => SetValue(ErrorBackgroundColorProperty, value);
        }

        #endregion ErrorBackgroundColor

        #region ValidationTextColor

        public Color ValidationTextColor
        {
            get => (Color)GetValue(ValidationTextColorProperty);
            set => SetValue(ValidationTextColorProperty, value);
        }

        #endregion ValidationTextColor

        #region TextColor

        /// <summary>
        /// Reaches the inner entry's TextColor through the constructor binding.
        /// </summary>
        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        #endregion TextColor

        #region FontSize

        /// <summary>
        /// Defaults to 14, the same as PlaceholderMaxFontSize, so the resting placeholder and the
        /// typed text match in size by default.
        /// </summary>
        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        #endregion FontSize

        #region ValidationFontSize

        /// <summary>
        /// Font size of the validation message, bound to the error label; it defaults to 12.
        /// </summary>
        public double ValidationFontSize
        {
            get => (double)GetValue(ValidationFontSizeProperty);
            set => SetValue(ValidationFontSizeProperty, value);
        }

        #endregion ValidationFontSize

        #region PlaceholderUnfocusedColor

        /// <summary>
        /// Applied only by the unfocus handler, so the placeholder keeps the label's default colour
        /// until the entry has been focused and then left.
        /// </summary>
        public Color PlaceholderUnfocusedColor
        {
            get => (Color)GetValue(PlaceholderUnfocusedColorProperty);
            set => SetValue(PlaceholderUnfocusedColorProperty, value);
        }

        #endregion PlaceholderUnfocusedColor

        #region PlaceholderFocusedColor

        /// <summary>
        /// Applied by the focus handler; it defaults to Color.Accent.
        /// </summary>
        public Color PlaceholderFocusedColor
        {
            get => (Color)GetValue(PlaceholderFocusedColorProperty);
            set => SetValue(PlaceholderFocusedColorProperty, value);
        }

        #endregion PlaceholderFocusedColor

        #region ErrorIsVisible

        /// <summary>
        /// Sets the border to ErrorBackgroundColor when the error is shown and to Color.Default
        /// when it is hidden. The colour is read only at that moment, so changing
        /// ErrorBackgroundColor while the error is showing leaves the border unchanged until
        /// visibility toggles again.
        /// </summary>
        private static void OnErrorIsVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (EntryFrame)bindable;
            control.BorderColor = (bool)newValue ? control.ErrorBackgroundColor : Color.Default;
        }

        /// <summary>
        /// Resting size of the placeholder: bound at construction and set again whenever the
        /// placeholder is lowered.
        /// </summary>
        public double PlaceholderMaxFontSize
        {
            get => (double)this.GetValue(PlaceholderMaxFontSizeProperty);
            set => this.SetValue(PlaceholderMaxFontSizeProperty, value);
        }

        /// <summary>
        /// Size of the raised placeholder, set by the focus handler and by OnTextChanged.
        /// </summary>
        public double PlaceholderMinFontSize
        {
            get => (double)this.GetValue(PlaceholderMinFontSizeProperty);
            set => this.SetValue(PlaceholderMinFontSizeProperty, value);
        }

        public object ValidationData
        {
            get => this.GetValue(ValidationDataProperty);
            set => this.SetValue(ValidationDataProperty, value);
        }

        /// <summary>
        /// Drives both the error label's visibility, through binding, and the border colour,
        /// through OnErrorIsVisibleChanged.
        /// </summary>
        public bool ValidationErrorIsVisible
        {
            get => (bool)GetValue(ValidationErrorIsVisibleProperty);
            set => SetValue(ValidationErrorIsVisibleProperty, value);
        }

        public string ValidationErrorText
        {
            get => (string)GetValue(ValidationErrorTextProperty);
            set => SetValue(ValidationErrorTextProperty, value);
        }

        /// <summary>
        /// Bound to the inner entry's keyboard. A later set of Capitalize or KeyboardType replaces
        /// any value assigned here directly.
        /// </summary>
        public Keyboard Keyboard
        {
            get => (Keyboard)this.GetValue(KeyboardProperty);
            set => this.SetValue(KeyboardProperty, value);
        }

        #endregion ErrorIsVisible

        #region IsPassword

        public bool IsPassword
        {
            get => (bool)GetValue(IsPasswordProperty);
            set => SetValue(IsPasswordProperty, value);
        }

        #endregion IsPassword

        #region Text

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string PlaceholderText
        {
            get => (string)GetValue(PlaceholderTextProperty);
            set => SetValue(PlaceholderTextProperty, value);
        }

        #endregion Text

        #region BindableProperty

        /// <summary>
        /// Two-way by default, so edits in the inner entry flow back to whatever binds Text.
        /// OnTextChanged moves the placeholder when the value crosses between blank and non-blank.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            propertyName: nameof(Text),
            returnType: typeof(string),
            declaringType: typeof(EntryFrame),
            defaultValue: default(string),
            defaultBindingMode: BindingMode.TwoWay,
            validateValue: null,
            propertyChanged: OnTextChanged);

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
            propertyName: nameof(FontSize),
            returnType: typeof(double),
            declaringType: typeof(EntryFrame),
            defaultValue: 14.0,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: null);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
                   propertyName: nameof(TextColor),
                   returnType: typeof(Color),
                   declaringType: typeof(EntryFrame),
                   defaultValue: default(Color),
                   defaultBindingMode: BindingMode.OneWay,
                   validateValue: null,
                   propertyChanged: null);

        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(
                    propertyName: nameof(IsPassword),
                    returnType: typeof(bool),
                    declaringType: typeof(EntryFrame),
                    defaultValue: false,
                    defaultBindingMode: BindingMode.OneWay,
                    validateValue: null,
                    propertyChanged: null);

        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(
                    propertyName: nameof(Keyboard),
                    returnType: typeof(Keyboard),
                    declaringType: typeof(EntryFrame),
                    defaultValue: null,
                    defaultBindingMode: BindingMode.OneWay,
                    validateValue: null,
                    propertyChanged: null);

        /// <summary>
        /// Default red border for the error state.
        /// </summary>
        public static readonly BindableProperty ErrorBackgroundColorProperty = BindableProperty.Create(
                    propertyName: nameof(ErrorBackgroundColor),
                    returnType: typeof(Color),
                    declaringType: typeof(EntryFrame),
                    defaultValue: Color.Red,
                    defaultBindingMode: BindingMode.OneWay,
                    validateValue: null,
                    propertyChanged: null);

        public static readonly BindableProperty ValidationFontSizeProperty = BindableProperty.Create(
                    propertyName: nameof(ValidationFontSize),
                    returnType: typeof(double),
                    declaringType: typeof(EntryFrame),
                    defaultValue: 12.0,
                    defaultBindingMode: BindingMode.OneWay,
                    validateValue: null,
                    propertyChanged: null);

        public static readonly BindableProperty ValidationTextColorProperty = BindableProperty.Create(
                    propertyName: nameof(ValidationTextColor),
                    returnType: typeof(Color),
                    declaringType: typeof(EntryFrame),
                    defaultValue: Color.Red,
                    defaultBindingMode: BindingMode.OneWay,
                    validateValue: null,
                    propertyChanged: null);

        public static readonly BindableProperty ValidationErrorTextProperty = BindableProperty.Create(
                    propertyName: nameof(ValidationErrorText),
                    returnType: typeof(string),
                    declaringType: typeof(EntryFrame),
                    defaultValue: null,
                    defaultBindingMode: BindingMode.OneWay,
                    validateValue: null,
                    propertyChanged: null);

        /// <summary>
        /// Its change callback recolours the border each time visibility changes.
        /// </summary>
        public static readonly BindableProperty ValidationErrorIsVisibleProperty = BindableProperty.Create(
                    propertyName: nameof(ValidationErrorIsVisible),
                    returnType: typeof(bool),
                    declaringType: typeof(EntryFrame),
                    defaultValue: false,
                    defaultBindingMode: BindingMode.OneWay,
                    validateValue: null,
                    propertyChanged: OnErrorIsVisibleChanged);

        public static readonly BindableProperty ValidationDataProperty = BindableProperty.Create(
                    propertyName: nameof(ValidationData),
                    returnType: typeof(object),
                    declaringType: typeof(EntryFrame),
                    defaultValue: null,
                    defaultBindingMode: BindingMode.OneWay,
                    validateValue: null,
                    propertyChanged: null);

        public static readonly BindableProperty PlaceholderTextProperty = BindableProperty.Create(
                    propertyName: nameof(PlaceholderText),
                    returnType: typeof(string),
                    declaringType: typeof(EntryFrame),
                    defaultValue: null,
                    defaultBindingMode: BindingMode.OneWay,
                    validateValue: null,
                    propertyChanged: null);

        public static readonly BindableProperty PlaceholderFocusedColorProperty = BindableProperty.Create(
                    propertyName: nameof(PlaceholderFocusedColor),
                    returnType: typeof(Color),
                    declaringType: typeof(EntryFrame),
                    defaultValue: Color.Accent,
                    defaultBindingMode: BindingMode.OneWay,
                    validateValue: null,
                    propertyChanged: null);

        public static readonly BindableProperty PlaceholderUnfocusedColorProperty = BindableProperty.Create(
                    propertyName: nameof(PlaceholderUnfocusedColor),
                    returnType: typeof(Color),
                    declaringType: typeof(EntryFrame),
                    defaultValue: default(Color),
                    defaultBindingMode: BindingMode.OneWay,
                    validateValue: null,
                    propertyChanged: null);

        /// <summary>
        /// Together with the 14.0 maximum, this makes the raised placeholder shrink from 14 to 11.
        /// </summary>
        public static readonly BindableProperty PlaceholderMinFontSizeProperty = BindableProperty.Create(
                    propertyName: nameof(PlaceholderMinFontSize),
                    returnType: typeof(double),
                    declaringType: typeof(EntryFrame),
                    defaultValue: 11.0,
                    defaultBindingMode: BindingMode.OneWay,
                    validateValue: null,
                    propertyChanged: null);

        public static readonly BindableProperty PlaceholderMaxFontSizeProperty = BindableProperty.Create(
            propertyName: nameof(PlaceholderMaxFontSize),
            returnType: typeof(double),
            declaringType: typeof(EntryFrame),
            defaultValue: 14.0,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: null);

        #endregion BindableProperty

        /// <summary>
        /// Moves the placeholder only when the text crosses between blank and non-blank, with
        /// whitespace counted as blank, using 20 ms animations that are not awaited. For example,
        /// "" to "a" raises it, "a" to "ab" does nothing, and "a" to " " lowers it unless the entry
        /// is focused.
        /// </summary>
        private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var ctrl = (EntryFrame)bindable;

            if (string.IsNullOrWhiteSpace((string)newValue) && !string.IsNullOrWhiteSpace((string)oldValue))
            {
                // A field cleared while it has focus keeps its raised placeholder; the unfocus
                // handler lowers it later.
                if (ctrl.entryControl.IsFocused) return;
                ctrl.placeholderLabel.FontSize = ctrl.PlaceholderMaxFontSize;
                ctrl.placeholderLabel.TranslateTo(0, 0, 20);
            }
            else if (string.IsNullOrWhiteSpace((string)oldValue) && !string.IsNullOrWhiteSpace((string)newValue))
            {
                // There is no focus check here, so text set in code on an unfocused field also
                // raises the placeholder.
                ctrl.placeholderLabel.FontSize = ctrl.PlaceholderMinFontSize;
                ctrl.placeholderLabel.TranslateTo(0, -20, 20);
            }
        }

        #endregion Properties

        #region Keyboard

        /// <summary>
        /// Builds a new keyboard from the capitalization flags and replaces Keyboard, discarding
        /// any choice made through KeyboardType.
        /// </summary>
        public KeyboardFlags Capitalize
        {
            get { return capitalize; }
            set
            {
                capitalize = value;
                Keyboard = Keyboard.Create(value);
            }
        }

        /// <summary>
        /// Maps each enum value to a built-in keyboard and replaces Keyboard. The aliases share
        /// values, so every member hits a case, and a later Capitalize set undoes the choice.
        /// </summary>
        public KeyboardEnum KeyboardType
        {
            get
            {
                return keyboardType;
            }
            set
            {
                keyboardType = value;
                switch (value)
                {
                    case KeyboardEnum.CHAT:
                        Keyboard = Keyboard.Chat;
                        break;

                    case KeyboardEnum.DEFAULT:
                        Keyboard = Keyboard.Default;
                        break;

                    case KeyboardEnum.EMAIL:
                        Keyboard = Keyboard.Email;
                        break;

                    case KeyboardEnum.NUMERIC:
                        Keyboard = Keyboard.Numeric;
                        break;

                    case KeyboardEnum.PLAIN:
                        Keyboard = Keyboard.Plain;
                        break;

                    case KeyboardEnum.TELEPHONE:
                        Keyboard = Keyboard.Telephone;
                        break;

                    case KeyboardEnum.TEXT:
                        Keyboard = Keyboard.Text;
                        break;

                    case KeyboardEnum.URL:
                        Keyboard = Keyboard.Url;
                        break;
                }
            }
        }

        #endregion Keyboard

        /// <summary>
        /// Each call attaches another MaskedBehavior to the inner entry; masks added earlier stay
        /// attached.
        /// </summary>
        public void AddMask(string mask)
        {
            entryControl.AddMask(mask);
        }

        /// <summary>
        /// Raises Validating synchronously; any visible result comes from what the handlers set on
        /// the validation properties.
        /// </summary>
        public void Validate()
        {
            this.Validating?.Invoke(this, null);
        }
    }
}
