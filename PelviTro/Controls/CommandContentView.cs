/*
 * Turns taps on a ContentView into a command call. A TapGestureRecognizer added in the constructor
 * routes each tap to OnTapped. That handler can play the tap animation, then resolves a parameter,
 * checks Command.CanExecute, raises Tapped and executes Command. IsClickable shuts off the whole
 * path, and the protected IsBusy flag drops taps that arrive while an animation is still running.
 * OnTapped is virtual, so subclasses can replace this flow.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace PelviTro.Controls
{
    public class CommandContentView : ContentView
    {
        #region Properties
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CommandContentView), default(ICommand), BindingMode.TwoWay);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(CommandContentView), default(object), BindingMode.TwoWay);

        public static readonly BindableProperty TappedParameterProperty =
            BindableProperty.Create(nameof(TappedParameter), typeof(object), typeof(CommandContentView), default(object), BindingMode.TwoWay);

        public static readonly BindableProperty PlayStandardAnimationProperty =
            BindableProperty.Create(nameof(PlayStandardAnimation), typeof(bool), typeof(CommandContentView), true, BindingMode.TwoWay);
        /// <summary>
        /// A plain property rather than a bindable one, so it can be set in code or XAML but not
        /// bound.
        /// </summary>
        public bool IsClickable { get; set; } = true;
        public bool PlayStandardAnimation
        {
            get => (bool)GetValue(PlayStandardAnimationProperty);
            set => SetValue(PlayStandardAnimationProperty, value);
        }


        public object TappedParameter
        {
            get => GetValue(TappedParameterProperty);
            set => SetValue(TappedParameterProperty, value);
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

        private readonly TapGestureRecognizer tapGesture;
        /// <summary>
        /// Protected so subclasses can read or share the animation guard.
        /// </summary>
        protected bool IsBusy { get; set; }
        public CommandContentView()
        {
            tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += OnTapped;
            GestureRecognizers.Add(tapGesture);
        }
        protected virtual async void OnTapped(object sender, EventArgs args)
        {
            // When false, a tap does nothing: no animation, no event and no command.
            if (IsClickable == false)
                return;

            if (PlayStandardAnimation)
            {
                // A tap that arrives during a running animation is dropped, including its command.
                if (IsBusy) return;
                IsBusy = true;

                try { await this.TapAnimation(); }
                catch (Exception) { }
                finally { IsBusy = false; }
            }

            // CommandParameter wins when set; otherwise the tap's EventArgs are passed to
            // CanExecute and Execute.
            object resolvedParameter;
            if (CommandParameter != null)
                resolvedParameter = CommandParameter;
            else
                resolvedParameter = args;

            // A missing Command counts as executable, so Tapped still fires on its own.
            if (Command?.CanExecute(resolvedParameter) ?? true)
            {
                Tapped?.Invoke(this, args);
                Command?.Execute(resolvedParameter);
            }
        }
    }
}
