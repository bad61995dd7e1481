/*
 * Builds a two-option toggle from SVG images and two labels on a 100×25 two-column grid, with a
 * button image that slides between the columns. Taps and left/right swipes on the grid run
 * commands that flip the bool `state` and animate the button over 250 ms. `state` and `isBusy` are
 * raised through the control's own `PropertyChanged` event via `SetProperty`, so bound code sees a
 * new `state` value before the slide finishes.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using PelviTro.Controls;
using System.ComponentModel;
using System.Windows.Input;

namespace VirtualWaiter.Controls
{
    /// <summary>
    /// Grid subclass whose two star columns split its 100-unit width into two 50-unit halves;
    /// `state` false means the button covers column 0, true means column 1.
    /// </summary>
    public class SwitchControl : Grid, INotifyPropertyChanged
    {
        bool _isBusy;
        /// <summary>
        /// Set only by the tap path, to drop taps that arrive while an animation is running.
        /// </summary>
        public bool isBusy { get => _isBusy; set => SetProperty(ref _isBusy, value); }

        bool _state;
        /// <summary>
        /// Flipped before each animation starts, so PropertyChanged for it fires immediately rather
        /// than after the slide.
        /// </summary>
        public bool state { get => _state; set => SetProperty(ref _state, value); }

        SvgIcon background, border, button;

        Label dostawa, odbior;

        ICommand command { get; set; }
        ICommand commandSwipe { get; set; }
        public SwitchControl()        {
            //init Components
            background = new SvgIcon()
            {
                Source = "switchbackground.svg",
                WidthRequest = 95,
                HeightRequest = 20,
                Aspect = Aspect.AspectFill,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = 0,
                InputTransparent = true
            };

            border = new SvgIcon()
            {
                Source = "switchborder.svg",
                WidthRequest = 100,
                HeightRequest = 25,
                Aspect = Aspect.AspectFill,
                Margin = 0,
                InputTransparent = true,

            };

            button = new SvgIcon()
            {
                Source = "switchbutton.svg",
                WidthRequest = 50,
                HeightRequest = 20,
                Aspect = Aspect.AspectFill,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = 0,
                InputTransparent = true
            };

            dostawa = new Label()
            {
                Text = "DOSTAWA",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontSize = 10,
                InputTransparent = true
            };

            odbior = new Label()
            {
                Text = "ODBIÓR",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontSize = 10,
                InputTransparent = true
            };

            HeightRequest = 25;
            WidthRequest = 100;
            RowSpacing = 0;
            ColumnSpacing = 0;
            ColumnDefinitions = new ColumnDefinitionCollection()
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star }
            };

            command = new Command(() => {
               TapCommand();
            });

            commandSwipe = new Command((p) => {
              SwipeCommand(p);
            });

            // Later children draw on top, so border, then background, then labels, then the button
            // covering one label. All are InputTransparent, so touches reach the grid's own
            // gesture recognizers.
            Children.Add(border, 0, 2, 0, 1);
            Children.Add(background, 0, 2, 0, 1);
            Children.Add(dostawa, 0, 0);
            Children.Add(odbior, 1, 0);    
            Children.Add(button, 0, 0);

            var tapGestureRecognizer = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = command

            };

            // Both swipe recognizers share one command and pass their direction as
            // CommandParameter, which SwipeCommand casts back to SwipeDirection.
            var swipeGestureRecognizerLewo = new SwipeGestureRecognizer
            {
                Direction = SwipeDirection.Left,
                Command = commandSwipe,
                CommandParameter = SwipeDirection.Left
            };

            var swipeGestureRecognizerPrawo = new SwipeGestureRecognizer
            {
                Direction = SwipeDirection.Right,
                Command = commandSwipe,
                CommandParameter = SwipeDirection.Right
            };

            GestureRecognizers.Add(tapGestureRecognizer);
            GestureRecognizers.Add(swipeGestureRecognizerLewo);
            GestureRecognizers.Add(swipeGestureRecognizerPrawo);
        }

        /// <summary>
        /// Acts only when the swipe moves toward the other side: right while `state` is false, left
        /// while it is true; any other case does nothing. Unlike TapCommand, it neither checks nor
        /// sets `isBusy`.
        /// </summary>
        private async void SwipeCommand(object o)
        {
            SwipeDirection direction = (SwipeDirection)o;

            if (direction == SwipeDirection.Right)
            {
                if (!state)
                {
                    state = !state;
                    // Sends the button to translation AnchorX + 50, one column width to the right,
                    // matching TapCommand's "true" position.
                    await button.TranslateTo(button.AnchorX + 50, button.AnchorY, 250);
                    return;
                }
            }

            if (direction == SwipeDirection.Left)
            {
                if (state)
                {
                    state = !state;
                    await button.TranslateTo(button.AnchorX, button.AnchorY, 250);
                    return;
                }
            }

        }

        /// <summary>
        /// A tap arriving while `isBusy` is true is ignored. Otherwise it flips `state` and slides
        /// the button to the matching column, then clears `isBusy` once the await completes.
        /// </summary>
        private async void TapCommand() {          

            if (isBusy)
            {
                return;
            }

            isBusy = true;
            state = !state;

            if (state)
            {
                await button.TranslateTo(button.AnchorX+50, button.AnchorY, 250);
            }
            else
            {
                await button.TranslateTo(button.AnchorX, button.AnchorY, 250);
            }

            isBusy = false;
        }

        /// <summary>
        /// Returns false and raises nothing when the value equals the stored one, so repeated
        /// identical sets cause no notification. On change, it stores the value, runs onChanged,
        /// then notifies, in that order.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value,
           [CallerMemberName] string propertyName = "",
           Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot make the invoke hit null.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
