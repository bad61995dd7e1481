/*
 * An SVG image that can act as a tap target: a tap runs an optional press animation, then raises
 * Tapped and executes Command when the command allows it. IconFill and IconStroke recolor the SVG
 * by putting a regex replacement into the image's ReplaceStringMap and reloading the image.
 * IsClickable gates taps and is mirrored into InputTransparent, while IsBusy keeps a second tap
 * from starting during the animation.
 */
using System;
using System.Windows.Input;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using PelviTro.Helpers;

namespace PelviTro.Controls
{
    /// <summary>
    /// Extends FFImageLoading's SvgCachedImage, whose ReplaceStringMap and ReloadImage do the
    /// recoloring.
    /// </summary>
    public class SvgIcon : SvgCachedImage
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SvgIcon), default(ICommand),
                defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(SvgIcon), default(object),
                defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty IconStrokeProperty =
            BindableProperty.Create(nameof(IconStroke), typeof(Color), typeof(SvgIcon), null,
                defaultBindingMode: BindingMode.TwoWay, propertyChanged: ChangeStroke);

        public static readonly BindableProperty IconFillProperty =
            BindableProperty.Create(nameof(IconFill), typeof(Color), typeof(SvgIcon), null,
                defaultBindingMode: BindingMode.TwoWay, propertyChanged: ChangeFill);

        public static readonly BindableProperty IsClickableProperty =
            BindableProperty.Create(nameof(IsClickable), typeof(bool), typeof(SvgIcon), null,
                defaultBindingMode: BindingMode.TwoWay, propertyChanged: ChangeIsClickable);

        /// <summary>
        /// Defaults to true, so OnTapped awaits TapAnimation before running the command unless a
        /// caller turns it off.
        /// </summary>
        public static readonly BindableProperty PlayStandardAnimationProperty =
            BindableProperty.Create(nameof(PlayStandardAnimation), typeof(bool), typeof(SvgIcon), true,
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Created once in the constructor, and its Tapped event is routed to OnTapped.
        /// </summary>
        private readonly TapGestureRecognizer tapGestureRecognizer;

        /// <summary>
        /// True only while the tap animation runs; protected so subclasses can read or reset it.
        /// </summary>
        protected bool IsBusy { get; set; }

        public SvgIcon()
        {
            tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnTapped;
            GestureRecognizers.Add(tapGestureRecognizer);
            
            // Set directly as well as through IsClickable, because the IsClickable callback only
            // runs when the value actually changes from the property's default.
            InputTransparent = false;
            IsClickable = true;
        }

        /// <summary>
        /// Raised before Command.Execute, and only when there is no command or its CanExecute
        /// returns true.
        /// </summary>
        public event EventHandler<EventArgs> Tapped;
        
        /// <summary>
        /// An async void event handler; exceptions thrown outside the try block, by CanExecute,
        /// Tapped handlers or Execute, are not caught here.
        /// </summary>
        private async void OnTapped(object sender, EventArgs args)
        {
            if (!IsClickable)
                return;
            
            // With the animation on, a tap that arrives while an earlier animation is still
            // running is dropped entirely, with no Tapped event and no command. With it off,
            // IsBusy never blocks a tap.
            if (PlayStandardAnimation)
            {
                if (IsBusy)
                    return;

                IsBusy = true;
                // An animation failure is swallowed so the tap still reaches the command, and
                // finally clears IsBusy either way so later taps are not blocked.
                try
                {
                    // Play tap animation (if any)
                    await this.TapAnimation();
                }
                catch (Exception)
                {
                    // swallow the exception
                }
                finally
                {
                    IsBusy = false;
                }
            }


            // Falls back to the tap's EventArgs when no CommandParameter is set, and the same
            // value is passed to both CanExecute and Execute.
            var resolvedParameter = CommandParameter ?? args;
            // A null Command counts as executable, so Tapped still fires for icons that only use
            // the event.
            if (Command?.CanExecute(resolvedParameter) ?? true)
            {
                Tapped?.Invoke(this, args);
                Command?.Execute(resolvedParameter);
            }
            
        }
        
        public bool PlayStandardAnimation
        {
            get => (bool)GetValue(PlayStandardAnimationProperty);
            set => SetValue(PlayStandardAnimationProperty, value);
        }
        
        /// <summary>
        /// Inverts the value: clickable icons receive input, and non-clickable ones let touches
        /// fall through to the view beneath.
        /// </summary>
        private static void ChangeIsClickable(BindableObject bindable, object oldValue, object newValue)
        {
            var icon = (SvgIcon)bindable;
            icon.InputTransparent = !(bool)newValue;
        }

        /// <summary>
        /// Returns early when the color has not changed, which avoids a needless reload.
        /// </summary>
        private static void ChangeFill(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue.Equals(newValue))
                return;

            var icon = (SvgIcon)bindable;
            // The key is "regex:" followed by a pattern from RegexUtil. Any earlier fill rule
            // under that key is removed first, so the map keeps one fill entry and Add does not
            // fail on a duplicate key.
            var option = "regex:" + RegexUtil.SvgReplaceMap("fill");
            if (icon.ReplaceStringMap.ContainsKey(option))
                icon.ReplaceStringMap.Remove(option);

            var fillHex = Rgb.GetHexFill("fill", (Color)newValue);
            icon.ReplaceStringMap.Add(option, fillHex);

            // The replacement only takes effect when the SVG is loaded again, so the image is
            // reloaded after each color change.
            icon.ReloadImage();
        }

        /// <summary>
        /// Same steps as ChangeFill but for "stroke"; the two build different keys, so fill and
        /// stroke rules sit side by side in the map.
        /// </summary>
        private static void ChangeStroke(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue.Equals(newValue))
                return;

            var icon = (SvgIcon)bindable;
            var option = "regex:" + RegexUtil.SvgReplaceMap("stroke");
            if (icon.ReplaceStringMap.ContainsKey(option))
                icon.ReplaceStringMap.Remove(option);

            var strokeHex = Rgb.GetHexFill("stroke", (Color)newValue);
            icon.ReplaceStringMap.Add(option, strokeHex);
            icon.ReloadImage();
        }

        public Color IconStroke
        {
            get => (Color)GetValue(IconStrokeProperty);
            set => SetValue(IconStrokeProperty, value);
        }

        public Color IconFill
        {
            get => (Color)GetValue(IconFillProperty);
            set => SetValue(IconFillProperty, value);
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

        public bool IsClickable
        {
            get => (bool)GetValue(IsClickableProperty);
            set => SetValue(IsClickableProperty, value);
        }
    }
}
