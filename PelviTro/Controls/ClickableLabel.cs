/*
 * A label that acts as a button. Its tap gesture can play a tap animation first, then raises
 * Tapped and executes Command with a resolved parameter. It can also force its text to upper case.
 * This happens once when ToUpper is turned on, and again on every later Text change while ToUpper
 * stays on.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace PelviTro.Controls
{
    public class ClickableLabel : Label
    {
        #region Properties

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ClickableLabel), default(ICommand), BindingMode.TwoWay);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ClickableLabel), default(object), BindingMode.TwoWay);

        public static readonly BindableProperty PlayStandardAnimationProperty =
            BindableProperty.Create(nameof(PlayStandardAnimation), typeof(bool), typeof(ClickableLabel), true, BindingMode.TwoWay);

        /// <summary>
        /// OnToUpperChanged runs on every change of this value and applies upper case at once when
        /// it becomes true.
        /// </summary>
        public static readonly BindableProperty ToUpperProperty =
            BindableProperty.Create(nameof(ToUpper), typeof(bool), typeof(ClickableLabel), false, BindingMode.TwoWay, propertyChanged: OnToUpperChanged);

        public bool ToUpper
        {
            get => (bool)GetValue(ToUpperProperty);
            set => SetValue(ToUpperProperty, value);
        }

        public bool PlayStandardAnimation
        {
            get => (bool)GetValue(PlayStandardAnimationProperty);
            set => SetValue(PlayStandardAnimationProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }
        #endregion
        #region Events
        public event EventHandler<EventArgs> Tapped;
        #endregion
        private readonly TapGestureRecognizer tapGesture = new TapGestureRecognizer();
        /// <summary>
        /// True only while the standard tap animation is running; guards against overlapping taps.
        /// </summary>
        private bool isBusy;

        public ClickableLabel()
        {
            // No horizontal padding and 2 units above and below the text.
            Padding = new Thickness(0, 2);
            tapGesture.Tapped += OnButtonTapped;
            GestureRecognizers.Add(tapGesture);
        }
        /// <summary>
        /// Order per tap: the optional animation, then parameter resolution, then the CanExecute
        /// check, then Tapped, then Execute.
        /// </summary>
        protected async void OnButtonTapped(object sender, EventArgs args)
        {
            if (PlayStandardAnimation)
            {
                // A tap that arrives during a running animation is dropped entirely, so no event
                // and no command run for it.
                if (isBusy) return;
                isBusy = true;

                // Exceptions from the animation are swallowed so the command still runs, and the
                // finally block always clears the guard.
                try { await this.TapAnimation(); }
                catch (Exception) { }
                finally { isBusy = false; }
            }
            // A set CommandParameter wins. Otherwise the tap's EventArgs become the parameter, so
            // with no CommandParameter, Execute receives the gesture's args object.
            object resolvedParameter;

            if (CommandParameter != null)
            {
                resolvedParameter = CommandParameter;
            }
            else
            {
                resolvedParameter = args;
            }

            // With no Command the check counts as true, so Tapped still fires. If Command refuses,
            // neither Tapped nor Execute happens.
            if (Command?.CanExecute(resolvedParameter) ?? true)
            {
                Tapped?.Invoke(this, args);
                Command?.Execute(resolvedParameter);
            }
        }

        /// <summary>
        /// Setting Text from here raises this method again for Text, but that second pass
        /// upper-cases text that is already upper case. Setting an equal value raises no further
        /// change, so the loop stops after one round.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Text set later, by code or a binding, is upper-cased too. Set as a renderer does, so
            // a binding or resource on Text stays and can update it again.
            if (propertyName == TextProperty.PropertyName && ToUpper) ((IElementController)this).SetValueFromRenderer(TextProperty, Text?.ToUpper());
        }

        static void OnToUpperChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue == null) return;

            var c = (ClickableLabel)bindable;
            // Only the true case acts. Turning ToUpper off leaves the current, already upper-cased
            // text as it is.
            if ((bool)newValue) ((IElementController)c).SetValueFromRenderer(TextProperty, c.Text?.ToUpper());
        }
    }
}
