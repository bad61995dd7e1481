/*
 * Builds a floating-label text editor as a Frame that stacks a placeholder label, a Xamarin.Forms
 * Editor and a validation-error label in one grid cell, all bound back to this control's own
 * bindable properties. Focus and unfocus events from the inner editor move the placeholder up and
 * shrink it, or move it back down and enlarge it, when the editor is empty. Text set from code
 * while the editor is unfocused goes through OnTextChanged, which snaps the placeholder without
 * animation. IsEnabled changes swap the background colour, and showing the error label colours the
 * frame border.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace PelviTro.Controls
{
    public class EditorFrame : Frame
    {
        /// <summary>
        /// Each member takes the same integer value as the KeyboardFlags member of the same name,
        /// so casting between the two types keeps the flag bits.
        /// </summary>
        public enum CapitalizeType
        {
            None = (int)KeyboardFlags.None,
            CapitalizeSentence = (int)KeyboardFlags.CapitalizeSentence,
            CapitalizeWord = (int)KeyboardFlags.CapitalizeWord,
            CapitalizeCharacter = (int)KeyboardFlags.CapitalizeCharacter,
            CapitalizeNone = (int)KeyboardFlags.CapitalizeNone
        }

        /// <summary>
        /// Holds the background colour from just before the control was last disabled, so that
        /// enabling it again can restore that colour.
        /// </summary>
        private Color oldBackgroundColor;

        private readonly Grid grid;
        private readonly Editor editorControl;
        private readonly Label placeholderLabel;
        private readonly Label validationErrorLabel;

        /// <summary>
        /// Only the Capitalize property reads or writes this field; it keeps the last value given
        /// to that setter.
        /// </summary>
        private KeyboardFlags capitalize = KeyboardFlags.None;


        public EditorFrame()
        {
            Margin = new Thickness(12, 4, 12, 4);
            Padding = 0;

            HasShadow = true;

            // InputTransparent lets taps pass through the placeholder to the editor beneath it in
            // the same grid cell.
            placeholderLabel = new Label
            {
                InputTransparent = true,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(8, 4, 0, 0),
                Style = (Style)App.Current.Resources["RobotoLight"],
                BindingContext = this
            };
            // Each child's BindingContext is this control, so a path such as PlaceholderText
            // resolves against the EditorFrame's own bindable property.
            placeholderLabel.SetBinding(Label.TextProperty, nameof(PlaceholderText));
            // With no PlaceholderStyle set, the label keeps the RobotoLight style above.
            placeholderLabel.SetBinding(Label.StyleProperty, new Binding(nameof(PlaceholderStyle)) { TargetNullValue = placeholderLabel.Style });
            placeholderLabel.SetBinding(Label.FontAttributesProperty, nameof(PlaceholderFontAttributes));

            editorControl = new Editor
            {
                TextColor = (Color)App.Current.Resources["PrimaryColor"],
                AutoSize = EditorAutoSizeOption.TextChanges,
                Margin = new Thickness(4, 8, 0, 0),
                BindingContext = this,
            };
            // Editor.Text binds two-way by default, so typing writes back into Text and raises
            // OnTextChanged, while values set on Text reach the editor.
            editorControl.SetBinding(Editor.TextProperty, nameof(Text));
            editorControl.SetBinding(Editor.KeyboardProperty, nameof(Keyboard));
            // Binding the inner editor's IsEnabled to the frame's IsEnabled disables editing
            // together with the disabled background handled in OnPropertyChanged.
            editorControl.SetBinding(Editor.IsEnabledProperty, nameof(IsEnabled));

            // These handlers drive the placeholder animation; the frame's own Unfocused event is
            // raised from the unfocus handler.
            editorControl.Focused += OnEditorControlFocused;
            editorControl.Unfocused += OnEditorControlUnfocused;

            validationErrorLabel = new Label
            {
                FontSize = 12,
                Style = (Style)App.Current.Resources["RobotoBold"],
                TextColor = Color.Red,
                InputTransparent = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 0, 2),
                IsVisible = false
            };
            validationErrorLabel.SetBinding(Label.TextProperty, nameof(ValidationErrorText));
            // Visibility follows ValidationErrorIsVisible, whose change callback also sets the
            // frame's border colour.
            validationErrorLabel.SetBinding(Label.IsVisibleProperty, nameof(ValidationErrorIsVisible));
            validationErrorLabel.BindingContext = this;

            // The single auto-height row and the single star column place all three children in
            // one cell, so they overlap rather than stack.
            grid = new Grid
            {
                BindingContext = this,
                Margin = new Thickness(0)
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(100, GridUnitType.Star)
            });
            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Auto)
            });
            // Children added later are drawn on top: the placeholder lies under the editor, and
            // the error label lies above both.
            grid.Children.Add(placeholderLabel, 0, 0);
            grid.Children.Add(editorControl, 0, 0);
            grid.Children.Add(validationErrorLabel, 0, 0);

            Content = grid;
        }

        private void OnEditorTextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.NewTextValue == Text)
                return;

            Text = e.NewTextValue;
        }

        public event EventHandler<FocusEventArgs> Unfocused;
        public event EventHandler<EventArgs> Validating;

        //EVENTS

        private async void OnEditorControlUnfocused(object sender, FocusEventArgs e)
        {
            // The public Unfocused event fires before the placeholder animation is awaited, so
            // subscribers run without waiting 250 ms.
            Unfocused?.Invoke(this, e);

            // Whitespace-only text counts as empty here, so the placeholder returns to the resting
            // position even if spaces remain.
            if (String.IsNullOrWhiteSpace(editorControl.Text))
            {
                placeholderLabel.VerticalOptions = LayoutOptions.Center;
                placeholderLabel.FontSize = PlaceholderMaxFontSize;

                // Moves the label back to zero translation, undoing the -20 offset applied by the
                // focus handler.
                await placeholderLabel.TranslateTo(0, 0, 250, Easing.SpringOut);
            }

            // The colour changes on every unfocus, even when text keeps the placeholder floated
            // and small.
            placeholderLabel.TextColor = PlaceholderUnfocusedColor;
        }

        private async void OnEditorControlFocused(object sender, FocusEventArgs e)
        {
            // With text already present, the placeholder is already small and at the top, set by
            // OnTextChanged, so only its colour changes.
            if (String.IsNullOrWhiteSpace(editorControl.Text))
            {
                placeholderLabel.FontSize = PlaceholderMinFontSize;

                // Lifts the label 20 units up over 250 ms; the label's vertical option stays
                // Center, so the lift comes only from the translation.
                await placeholderLabel.TranslateTo(0, -20, 250, Easing.SpringOut);
            }

            placeholderLabel.TextColor = PlaceholderFocusedColor;
        }


        //BINDABLE PROPERTIES

        public Color PlaceholderUnfocusedColor
        {
            get => (Color)GetValue(PlaceholderUnfocusedColorProperty);
            set => SetValue(PlaceholderUnfocusedColorProperty, value);
        }

        public Color PlaceholderFocusedColor
        {
            get => (Color)GetValue(PlaceholderFocusedColorProperty);
            set => SetValue(PlaceholderFocusedColorProperty, value);
        }

        public FontAttributes PlaceholderFontAttributes
        {
            get => (FontAttributes)GetValue(PlaceholderFontAttributesProperty);
            set => SetValue(PlaceholderFontAttributesProperty, value);
        }

        public Style PlaceholderStyle
        {
            get => (Style)GetValue(PlaceholderStyleProperty);
            set => SetValue(PlaceholderStyleProperty, value);
        }

        public double PlaceholderMaxFontSize
        {
            get => (double)GetValue(PlaceholderMaxFontSizeProperty);
            set => SetValue(PlaceholderMaxFontSizeProperty, value);
        }

        public double PlaceholderMinFontSize
        {
            get => (double)GetValue(PlaceholderMinFontSizeProperty);
            set => SetValue(PlaceholderMinFontSizeProperty, value);
        }

        public Color DisabledBackgroundColor
        {
            get => (Color)GetValue(DisabledBackgroundColorProperty);
            set => SetValue(DisabledBackgroundColorProperty, value);
        }

        /// <summary>
        /// Shows the error state on the frame border: Color.Accent while the error label is
        /// visible, Color.Default when it is hidden.
        /// </summary>
        private static void OnErrorIsVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            EditorFrame self = (EditorFrame)bindable;

            self.BorderColor = (bool)newValue ? Color.Accent : Color.Default;
        }

        public object ValidationData
        {
            get => GetValue(ValidationDataProperty);
            set => SetValue(ValidationDataProperty, value);
        }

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

        public Keyboard Keyboard
        {
            get => (Keyboard)GetValue(KeyboardProperty);
            set => SetValue(KeyboardProperty, value);
        }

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

        /// <summary>
        /// Handles only transitions between empty and non-empty, with whitespace counted as empty;
        /// a change such as "a" to "ab" does nothing here.
        /// </summary>
        private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            EditorFrame self = (EditorFrame)bindable;

            // For example, setting Text from "abc" to "" while unfocused resets the placeholder to
            // PlaceholderMaxFontSize (14 by default), centred with no translation.
            if (String.IsNullOrWhiteSpace((string)newValue)
                && !String.IsNullOrWhiteSpace((string)oldValue))
            {
                // While the editor has focus the placeholder stays floated, and
                // OnEditorControlUnfocused moves it back down when focus leaves.
                if (self.editorControl.IsFocused)
                    return;

                self.placeholderLabel.FontSize = self.PlaceholderMaxFontSize;
                self.placeholderLabel.VerticalOptions = LayoutOptions.Center;
                // Clears any leftover -20 offset from a focus animation, because this path does
                // not animate.
                self.placeholderLabel.TranslationY = 0;
            }
            else if (String.IsNullOrWhiteSpace((string)oldValue)
               && !String.IsNullOrWhiteSpace((string)newValue))
            {
                // Same rule: a focused editor has already floated the placeholder through
                // OnEditorControlFocused.
                if (self.editorControl.IsFocused)
                    return;

                // Text assigned while unfocused, such as a bound model value loaded into an empty
                // field, moves the placeholder to the top at PlaceholderMinFontSize (11 by
                // default) with no animation.
                self.placeholderLabel.FontSize = self.PlaceholderMinFontSize;
                self.placeholderLabel.VerticalOptions = LayoutOptions.Start;
            }
        }

        /// <summary>
        /// Setting this property replaces Keyboard with Keyboard.Create(value), which reaches the
        /// inner editor through the Keyboard binding; setting Keyboard directly later overrides it
        /// without changing this value.
        /// </summary>
        public KeyboardFlags Capitalize
        {
            get => capitalize;
            set
            {
                capitalize = value;
                Keyboard = Keyboard.Create(value);
            }
        }


        //METHODS

        public void Validate() //Manually calling for validation. Helps to implement user's validation delegate so we dont have to use Bindable Delegates
        {
            // Handlers receive null as the EventArgs argument, so they must not read it.
            Validating?.Invoke(this, null);
        }

        //NOTIFY PROPERTY CHANGED

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // The base call runs first; after that, only IsEnabled changes affect the background.
            if (propertyName == nameof(IsEnabled))
            {
                if (!IsEnabled)
                {
                    // Stores the current background colour so that re-enabling restores it, and
                    // DisabledBackgroundColor (#E8E8E8 by default) is shown while disabled.
                    oldBackgroundColor = BackgroundColor;
                    BackgroundColor = DisabledBackgroundColor;
                }
                else
                {
                    BackgroundColor = oldBackgroundColor;
                }
            }
        }

        #region BINDABLE PROPERTIES

        public static readonly BindableProperty PlaceholderTextProperty = BindableProperty.Create(
          nameof(PlaceholderText),
          typeof(string),
          typeof(EditorFrame),
          null,
          BindingMode.OneWay);

        /// <summary>
        /// Declared TwoWay so that a binding on Text receives what the user types in the inner
        /// editor.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text),
            typeof(string),
            typeof(EditorFrame),
            null,
            BindingMode.TwoWay,
            propertyChanged: OnTextChanged);

        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(
             nameof(Keyboard),
             typeof(Keyboard),
             typeof(EditorFrame),
             null,
             BindingMode.OneWay);

        public static readonly BindableProperty ValidationErrorTextProperty = BindableProperty.Create(
           nameof(ValidationErrorText),
           typeof(string),
           typeof(EditorFrame),
           null,
           BindingMode.OneWay);

        /// <summary>
        /// Defaults to false, matching the error label's initial IsVisible of false set in the
        /// constructor.
        /// </summary>
        public static readonly BindableProperty ValidationErrorIsVisibleProperty = BindableProperty.Create(
           nameof(ValidationErrorIsVisible),
           typeof(bool),
           typeof(EditorFrame),
           false,
           BindingMode.OneWay,
           propertyChanged: OnErrorIsVisibleChanged);

        public static readonly BindableProperty DisabledBackgroundColorProperty = BindableProperty.Create(
          nameof(DisabledBackgroundColor),
          typeof(Color),
          typeof(EditorFrame),
          Color.FromHex("#E8E8E8"),
          BindingMode.OneWay);

        public static readonly BindableProperty ValidationDataProperty = BindableProperty.Create(
          nameof(ValidationData),
          typeof(object),
          typeof(EditorFrame),
          null,
          BindingMode.OneWay);

        /// <summary>
        /// The minimum and maximum default to 11 and 14; these are the two sizes the placeholder
        /// switches between when it floats up and when it rests centred.
        /// </summary>
        public static readonly BindableProperty PlaceholderMinFontSizeProperty = BindableProperty.Create(
          nameof(PlaceholderMinFontSize),
          typeof(double),
          typeof(EditorFrame),
          11.0,
          BindingMode.OneWay);

        public static readonly BindableProperty PlaceholderMaxFontSizeProperty = BindableProperty.Create(
             nameof(PlaceholderMaxFontSize),
             typeof(double),
             typeof(EditorFrame),
             14.0,
             BindingMode.OneWay);

        public static readonly BindableProperty PlaceholderStyleProperty = BindableProperty.Create(
            nameof(PlaceholderStyle),
            typeof(Style),
            typeof(EditorFrame),
            null,
            BindingMode.OneWay);

        public static readonly BindableProperty PlaceholderFontAttributesProperty = BindableProperty.Create(
           nameof(PlaceholderFontAttributes),
           typeof(FontAttributes),
           typeof(EditorFrame),
           FontAttributes.None,
           BindingMode.OneWay);

        public static readonly BindableProperty PlaceholderFocusedColorProperty = BindableProperty.Create(
            nameof(PlaceholderFocusedColor),
            typeof(Color),
            typeof(EditorFrame),
            Color.Accent,
            BindingMode.OneWay);

        public static readonly BindableProperty PlaceholderUnfocusedColorProperty = BindableProperty.Create(
            nameof(PlaceholderUnfocusedColor),
            typeof(Color),
            typeof(EditorFrame),
            default(Color),
            BindingMode.OneWay);
        #endregion
    }
}
