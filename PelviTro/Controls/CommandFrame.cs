/*
 * Makes a Frame tappable. Each tap can play the standard tap animation or a subclass's
 * PlayAnimation, then checks Command.CanExecute, raises Tapped and executes Command. The parameter
 * is CommandParameter when set, and the tap's EventArgs otherwise. IsClickable switches all of
 * this off, and the protected IsBusy flag drops taps that arrive during the standard animation.
 * Subclasses such as CheckboxWithText react through the Tapped event and can reuse IsBusy for
 * their own guarding.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace PelviTro.Controls
{
    public class CommandFrame : Frame
    {
        #region Properties
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CommandFrame), default(ICommand), BindingMode.TwoWay);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(CommandFrame), default(object), BindingMode.TwoWay);

        public static readonly BindableProperty TappedParameterProperty =
            BindableProperty.Create(nameof(TappedParameter), typeof(object), typeof(CommandFrame), default(object), BindingMode.TwoWay);

        public static readonly BindableProperty PlayStandardAnimationProperty =
            BindableProperty.Create(nameof(PlayStandardAnimation), typeof(bool), typeof(CommandFrame), true, BindingMode.TwoWay);

        /// <summary>
        /// A plain property rather than a bindable one, so it cannot be a binding target.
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
        /// Set only around the standard animation here; subclasses can use it as their own guard,
        /// as CheckboxWithText does.
        /// </summary>
        protected bool IsBusy { get; set; }

        public CommandFrame()
        {
            tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += OnTapped;
            GestureRecognizers.Add(tapGesture);
        }

        /// <summary>
        /// Not virtual, so subclasses change behaviour through Tapped or by overriding
        /// PlayAnimation.
        /// </summary>
        protected async void OnTapped(object sender, EventArgs args)
        {
            if (IsClickable == false)
                return;

            if (PlayStandardAnimation)
            {
                // A tap that arrives during a running standard animation is dropped, including its
                // command.
                if (IsBusy) return;
                IsBusy = true;

                try { await this.TapAnimation(); }
                catch (Exception) { }
                finally { IsBusy = false; }
            }
            else
                await PlayAnimation();

            object resolvedParameter;
            if (CommandParameter != null)
                resolvedParameter = CommandParameter;
            else
                resolvedParameter = args;

            // A missing Command counts as executable, so Tapped still fires. A refusing Command
            // blocks both Tapped and Execute.
            if (Command?.CanExecute(resolvedParameter) ?? true)
            {
                Tapped?.Invoke(this, args);
                Command?.Execute(resolvedParameter);
            }
        }

        /// <summary>
        /// The default only waits one millisecond, so the tap goes on almost at once unless a
        /// subclass overrides it.
        /// </summary>
        protected virtual async Task PlayAnimation() { await Task.Delay(1); }
    }
}
