/*
 * Shows a time as two-digit hours and minutes, with buttons above and below each column, and keeps
 * the value in the bindable Time property. Clicks go to HourChange or MinuteChanged, which compute
 * a new TimeSpan and clamp it to MinimumTime and MaximumTime. When a value is clamped, they pass
 * the affected label's background from the error color to transparent via ColorTo, and then they
 * assign Time. Time's change callback then rewrites both labels. HoursBlocked and MinutesBlocked
 * make a column's buttons do nothing, and MinutesInterval sets the minute step.
 */
using System;
using Xamarin.Forms;

namespace PelviTro.Controls
{
    public class TimePickerFrame : CommandFrame
    {
        public TimePickerFrame() {
            // The down buttons reuse the up glyph, turned 180 degrees.
            hourUpButton = new Button { Text = "⌃" }; hourUpButton.BackgroundColor = Color.WhiteSmoke; hourUpButton.CornerRadius = 22; hourUpButton.TextColor = Color.Accent;
            hourDownButton = new Button { Text = "⌃", Rotation = 180 }; hourDownButton.BackgroundColor = Color.WhiteSmoke; hourDownButton.CornerRadius = 22; hourDownButton.TextColor = Color.Accent;
            minutesUpButton = new Button { Text = "⌃" }; minutesUpButton.BackgroundColor = Color.WhiteSmoke; minutesUpButton.CornerRadius = 22; minutesUpButton.TextColor = Color.Accent;
            minutesDownButton = new Button { Text = "⌃", Rotation=180}; minutesDownButton.BackgroundColor = Color.WhiteSmoke; minutesDownButton.CornerRadius = 22; minutesDownButton.TextColor = Color.Accent;
            IsClickable = false;
            // Labels start at "00" because the default Time of zero never raises the change
            // callback that fills them.
            hoursLabel = new ClickableLabel {  Text = "00", FontSize = 28, HorizontalOptions=LayoutOptions.Center};
            minutesLabel = new ClickableLabel { Text = "00", FontSize = 28, HorizontalOptions = LayoutOptions.Center };
            // Each click passes a unit step; MinuteChanged multiplies it by MinutesInterval.
            hourUpButton.Clicked += (s, e) => HourChange(1);
            hourDownButton.Clicked += (s, e) => HourChange(-1);
            minutesUpButton.Clicked += (s, e) => MinuteChanged(1);
            minutesDownButton.Clicked += (s, e) => MinuteChanged(-1);

            // A 3x3 layout: hours go in column 0, the colon in column 1 and minutes in column 2;
            // row 0 holds the up buttons, row 1 the values and row 2 the down buttons.
            grid = new Grid {BindingContext = this, BackgroundColor=Color.White,HorizontalOptions=LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, ColumnDefinitions = { new ColumnDefinition { Width = 44 }, new ColumnDefinition { Width = 32 }, new ColumnDefinition { Width = 44 } }, RowDefinitions = { new RowDefinition { Height = 44 }, new RowDefinition { Height = 44 },new RowDefinition { Height = 44 } } };
            grid.Children.Add(hoursLabel, 0,1);
            grid.Children.Add(new Label { Text = ":",FontSize=28, HorizontalOptions = LayoutOptions.Center }, 1, 1);
            grid.Children.Add(minutesLabel,2,1);

            grid.Children.Add(hourUpButton, 0, 0);
            grid.Children.Add(hourDownButton, 0, 2);
            grid.Children.Add(minutesUpButton, 2, 0);
            grid.Children.Add(minutesDownButton, 2, 2);

            Content = grid;
        }

        void MinuteChanged(int step)
        {
            if (MinutesBlocked) return;
            step *= MinutesInterval;
            var time = new TimeSpan();
            // Only the minute component is checked, so the minutes wrap within the current hour
            // and never carry into it.
            var newMinute = Time.Minutes + step;
            if (newMinute >= 0 && newMinute <= 59)
            {
                time = Time.Add(TimeSpan.FromMinutes(step));
            }
            // время ушло в -
            else if (newMinute < 0)
            {
                // Going below zero adds 60 minus MinutesInterval minutes, whatever the current
                // minute. With interval 15, 10:00 becomes 10:45 and 10:05 becomes 10:50.
                time = Time.Add(TimeSpan.FromMinutes(60 - MinutesInterval));
            }
            else if (newMinute >= 60)
            {
                // Past 59, the step is added and one hour is taken back: 10:50 plus 15 minutes is
                // 11:05, which then becomes 10:05.
                time = Time.Add(TimeSpan.FromMinutes(step));
                time = time.Add(TimeSpan.FromHours(-1));
            }
            // Clamps to MinimumTime..MaximumTime, reading the error color from
            // App.Current.Resources by its key.
            if (time < MinimumTime)
            {
                time = MinimumTime;
                minutesLabel.ColorTo((Color)PelviTro.App.Current.Resources["ErrorBackgroundColor"], Color.Transparent, c => minutesLabel.BackgroundColor = c, 250);
            }
            else if (time > MaximumTime)
            {
                minutesLabel.ColorTo((Color)PelviTro.App.Current.Resources["ErrorBackgroundColor"], Color.Transparent, c => minutesLabel.BackgroundColor = c, 250);
                time = MaximumTime;
            }
            // When the value differs, setting Time runs OnTimeChanged, which refreshes both
            // labels.
            Time = time;
        }

        void HourChange(int step)
        {
            if (HoursBlocked) return;
            // TimeSpan does not wrap at 24 hours, so the clamp below bounds the result. With the
            // default limits, 23:30 plus one hour is 24:30, which is above MaximumTime, so Time
            // becomes 23:59:59.999 and shows 23:59.
            var time = Time.Add(TimeSpan.FromHours(step));
            if (time < MinimumTime)
            {
                hoursLabel.ColorTo((Color)PelviTro.App.Current.Resources["ErrorBackgroundColor"], Color.Transparent, c => hoursLabel.BackgroundColor = c, 250);
                time = MinimumTime;
            }
            else if (time > MaximumTime)
            {
                hoursLabel.ColorTo((Color)PelviTro.App.Current.Resources["ErrorBackgroundColor"], Color.Transparent, c => hoursLabel.BackgroundColor = c, 250);
                time = MaximumTime;
            }
            Time = time;
        }

        static void OnTimeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var timePicker = (TimePickerFrame)bindable;
            var time = (TimeSpan)newValue;
            // Shows only the Hours and Minutes components, padded to two digits. Days and seconds
            // are dropped, so 1.02:05 shows 02:05.
            if (time.Hours < 10)
                timePicker.hoursLabel.Text = $"0{ time.Hours}";
            else
                timePicker.hoursLabel.Text = time.Hours.ToString();
            if (time.Minutes < 10)
                timePicker.minutesLabel.Text = $"0{ time.Minutes}";
            else
                timePicker.minutesLabel.Text = time.Minutes.ToString();
        }

        /// <summary>
        /// When true, HourChange ignores the hour buttons.
        /// </summary>
        public bool HoursBlocked
        {
            get => (bool)GetValue(HoursBlockedProperty);
            set => SetValue(HoursBlockedProperty, value);
        }

        static void OnMinutesIntervalChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var picker = (TimePickerFrame)bindable;
            var interval = (int)newValue;
            // Pushes out-of-range values into 1..30: 0 becomes 1 and 45 becomes 30. The
            // reassignment re-enters this callback with an in-range value, which it leaves alone.
            if (interval < 1)
                picker.MinutesInterval = 1;
            else if (interval > 30)
                picker.MinutesInterval = 30;
        }

        public int MinutesInterval
        {
            get => (int)GetValue(MinutesIntervalProperty);
            set => SetValue(MinutesIntervalProperty, value);
        }

        /// <summary>
        /// When true, MinuteChanged ignores the minute buttons.
        /// </summary>
        public bool MinutesBlocked
        {
            get => (bool)GetValue(MinutesBlockedProperty);
            set => SetValue(MinutesBlockedProperty, value);
        }

        public TimeSpan MinimumTime
        {
            get => (TimeSpan)GetValue(MinimumTimeProperty);
            set => SetValue(MinimumTimeProperty, value);
        }

        public TimeSpan MaximumTime
        {
            get => (TimeSpan)GetValue(MaximumTimeProperty);
            set => SetValue(MaximumTimeProperty, value);
        }      

        public TimeSpan Time
        {
            get => (TimeSpan)GetValue(TimeProperty);
            set => SetValue(TimeProperty, value);
        }

        /// <summary>
        /// TwoWay, so changes made in the picker flow back to a bound source; OnTimeChanged keeps
        /// the labels in sync.
        /// </summary>
        public static readonly BindableProperty TimeProperty = BindableProperty.Create(nameof(Time), typeof(TimeSpan), typeof(TimePickerFrame), default(TimeSpan), BindingMode.TwoWay, null, OnTimeChanged);
        /// <summary>
        /// The default maximum is one day minus a millisecond (23:59:59.999), the latest value
        /// below 24:00; the default minimum is zero.
        /// </summary>
        public static readonly BindableProperty MaximumTimeProperty = BindableProperty.Create(nameof(MaximumTime), typeof(TimeSpan), typeof(TimePickerFrame), TimeSpan.FromDays(1).Add(TimeSpan.FromMilliseconds(-1)), BindingMode.TwoWay);
        public static readonly BindableProperty MinimumTimeProperty = BindableProperty.Create(nameof(MinimumTime), typeof(TimeSpan), typeof(TimePickerFrame), default(TimeSpan), BindingMode.TwoWay);

        public static readonly BindableProperty MinutesBlockedProperty = BindableProperty.Create(nameof(MinutesBlocked), typeof(bool), typeof(TimePickerFrame), false, BindingMode.TwoWay);

        /// <summary>
        /// Defaults to one-minute steps; OnMinutesIntervalChanged keeps the value within 1..30.
        /// </summary>
        public static readonly BindableProperty MinutesIntervalProperty = BindableProperty.Create(nameof(MinutesInterval), typeof(int), typeof(TimePickerFrame), 1, BindingMode.TwoWay, null, OnMinutesIntervalChanged);

        public static readonly BindableProperty HoursBlockedProperty = BindableProperty.Create(nameof(HoursBlocked), typeof(bool), typeof(TimePickerFrame), false, BindingMode.TwoWay);

        readonly Grid grid;
        readonly ClickableLabel hoursLabel;
        readonly ClickableLabel minutesLabel;
        readonly Button hourUpButton;
        readonly Button hourDownButton;
        readonly Button minutesUpButton;
        readonly Button minutesDownButton;
    }
}
