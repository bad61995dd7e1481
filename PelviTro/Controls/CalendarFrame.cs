/*
 * Draws a one-month calendar inside a frame: a heading with a full date, a row with previous and
 * next buttons around the month name, a Monday-first weekday header, and a 7×6 grid of day cells.
 * RefreshCalendar empties all 42 cells and refills them for displayingMonth through
 * AddDayToCalendar, which styles each day from the busy and holiday collections, MinDate and
 * MaxDate, today and Date. A tapped cell is either rejected, with an optional shake and flash, or
 * written to Date, whose change callback runs SelectDay to move the highlight. The month buttons,
 * the date bounds and the two date collections all lead back to RefreshCalendar, and every path
 * reads or rewrites the shared grid and selectedDayFrame.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelviTro.Controls
{
    public class CalendarFrame : CommandFrame
    {
        #region constructor
        /// <summary>
        /// Builds the whole visual tree, then draws the first month. The grid must exist before
        /// RefreshCalendar runs, because it looks cells up in grid.Children.
        /// </summary>
        public CalendarFrame()
        {
            HolidayDates = new ObservableCollection<DateTime>();
            BusyDates = new ObservableCollection<DateTime>();

            Margin = new Thickness(4, 8);
            Padding = 0;


            // The outer frame keeps IsClickable off; only day cells that hold a number get it
            // switched on, in AddDayToCalendar.
            IsClickable = false;

            CornerRadius = 2;
            WidthRequest = 320;
            HorizontalOptions = LayoutOptions.Center;
            stackLayout = new StackLayout
            {
                BindingContext = this,
                BackgroundColor = Color.Accent,
                Spacing = 0
            };


            titleLabel = new Label()
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                FontSize = 21,
                Margin = new Thickness(8, 12),
                TextColor = Color.GhostWhite,
                Style = (Style)App.Current.Resources["RobotoBold"]
            };
            // The heading starts from today; SelectDay later rebuilds it from Date.
            // displayingMonth is already today here, because field initializers run before the
            // constructor body.
            titleLabel.Text = $"{DayOfWeekToPolish(DateTime.Today.DayOfWeek)}, {DateTime.Today.Day} {IntToMonth(displayingMonth.Month, true)} {displayingMonth.Year}";

            // Row 0 holds navigation, row 1 the weekday letters, and rows 2 to 7 six weeks of
            // days. Six rows are enough for any month, as traced in RefreshCalendar.
            grid = new Grid
            {
                BindingContext = this,
                BackgroundColor = Color.White,
                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width = GridLength.Star },
                    new ColumnDefinition{ Width = GridLength.Star },
                    new ColumnDefinition{ Width = GridLength.Star },
                    new ColumnDefinition{ Width = GridLength.Star },
                    new ColumnDefinition{ Width = GridLength.Star },
                    new ColumnDefinition{ Width = GridLength.Star },
                    new ColumnDefinition{ Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition{ Height = 48 },
                    new RowDefinition{ Height = 24 },
                    new RowDefinition{ Height = 40 },
                    new RowDefinition{ Height = 40 },
                    new RowDefinition{ Height = 40 },
                    new RowDefinition{ Height = 40 },
                    new RowDefinition{ Height = 40 },
                    new RowDefinition{ Height = 40 }
                }
            };

            // The faint button is the tap target, and the arrow label is laid over it in the same
            // cell.
            var previousMonthButton = new Button
            {
                Margin = new Thickness(0, 4),
                BackgroundColor = Color.LightGray,
                CornerRadius = 22,
                Opacity = 0.2
                
            };
            previousMonthButton.Clicked += PreviousMonthButtonClicked;

            grid.Children.Add(previousMonthButton, 0, 0);

            // InputTransparent lets taps on the arrow pass through to the button underneath.
            grid.Children.Add(new Label
            {
                TextColor = Color.Black,
                FontSize = 28,
                Text = @"‹",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                InputTransparent = true
            }, 0, 0);

            monthLabel = new Label()
            {
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            monthLabel.Text = $"{IntToMonth(displayingMonth.Month, false)} {displayingMonth.Year}";

            // Spans columns 1 to 5 of row 0, between the two buttons.
            grid.Children.Add(monthLabel, 1, 6, 0, 1);

            var nextMonthButton = new Button
            {
                Margin = new Thickness(0, 4),
                BackgroundColor = Color.LightGray,
                CornerRadius = 22,
                Opacity = 0.2
            };

            nextMonthButton.Clicked += NextMonthButtonClicked;

            grid.Children.Add(nextMonthButton, 6, 0);

            grid.Children.Add(new Label
            {
                TextColor = Color.Black,
                FontSize = 28,
                Text = @"›",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                InputTransparent = true
            }, 6, 0);

            // The header is Monday-first, which matches the column formula in RefreshCalendar.
            grid.Children.Add(new Label { HorizontalTextAlignment = TextAlignment.Center, Text = "Pn" }, 0, 1);
            grid.Children.Add(new Label { HorizontalTextAlignment = TextAlignment.Center, Text = "Wt" }, 1, 1);
            grid.Children.Add(new Label { HorizontalTextAlignment = TextAlignment.Center, Text = "Śr" }, 2, 1);
            grid.Children.Add(new Label { HorizontalTextAlignment = TextAlignment.Center, Text = "Cz" }, 3, 1);
            grid.Children.Add(new Label { HorizontalTextAlignment = TextAlignment.Center, Text = "Pt" }, 4, 1);
            grid.Children.Add(new Label { HorizontalTextAlignment = TextAlignment.Center, Text = "S" }, 5, 1);
            grid.Children.Add(new Label { HorizontalTextAlignment = TextAlignment.Center, Text = "N" }, 6, 1);
             

            // Creates 42 cells, one per column for rows 2 to 7. Each is the only child at its row
            // and column, which the SingleOrDefault lookups in SelectDay and AddDayToCalendar rely
            // on.
            for (int i = 0; i < 7; i++)
                for (int j = 2; j < 8; j++)
                {
                    var label = new Label
                    {
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Center
                    };

                    var contentFrame = new CommandFrame
                    {
                        Content = label,
                        CornerRadius = 20,
                        Padding = new Thickness(0, 6),
                        HasShadow = false,
                        BackgroundColor = Color.Transparent
                    };
                    // Every cell shares one handler; the tapped cell is told apart by its label
                    // text.
                    contentFrame.Tapped += DayContentTapped;

                    grid.Children.Add(contentFrame, i, j);

                }

            var gridView = new ContentView
            {
                BackgroundColor = grid.BackgroundColor,
                Content = grid
            };

                stackLayout.Children.Add(titleLabel);
                stackLayout.Children.Add(gridView);

            // Fills the cells once now; later redraws come from month changes, bounds changes and
            // date-collection changes.
            RefreshCalendar();
            Content = stackLayout;
        }

        private async void NextMonthButtonClicked(object sender, EventArgs e)
        {
            await SwapMonth(1);
        }

        private async void PreviousMonthButtonClicked(object sender, EventArgs e)
        {
            await SwapMonth(-1);
        }


        /// <summary>
        /// value is +1 or -1. The label slides 80 units in the direction of travel and fades out,
        /// the grid is redrawn while the label is invisible, and the label then comes back in from
        /// the opposite side.
        /// </summary>
        async Task SwapMonth(int value)
        {
            // AddMonths clamps the day, so 31 January becomes 28 or 29 February. Only Year and
            // Month of displayingMonth are ever read, so the drifting day has no effect.
            displayingMonth = displayingMonth.AddMonths(value);
            monthLabel.Text = $"{IntToMonth(displayingMonth.Month, false)} {displayingMonth.Year}";

            await Task.WhenAll(
                monthLabel.TranslateTo((-80 * value), 0, 100),
                monthLabel.FadeTo(0, 80)
            );

            // Redrawing here also resets selectedDayFrame, so a selected day in another month is
            // no longer highlighted.
            RefreshCalendar();

            // Example: for value 1 the label left to -80 and now jumps to +80, so it slides back
            // in from the right.
            monthLabel.TranslationX = (value * 80);

            await Task.WhenAll(
                monthLabel.TranslateTo(0, 0, 100),
                monthLabel.FadeTo(1, 80)
            );
        }

        #endregion

        #region eventhandlers

        /// <summary>
        /// Redraws so days outside the new range turn grey or lose their grey.
        /// </summary>
        private static void OnMinDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (CalendarFrame)bindable;
            control.RefreshCalendar();
        }

        private static void OnMaxDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (CalendarFrame)bindable;
            control.RefreshCalendar();
        }

        /// <summary>
        /// Redraws the days when a busy or holiday collection is set or its dates change. The
        /// constructor sets both before the grid exists and draws once it is built; a binding sets
        /// null until its source is there, which is not drawn.
        /// </summary>
        private static void OnDatesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Dropping the handler from the replaced collection stops it from redrawing this
            // control after it has been swapped out.
            var control = (CalendarFrame)bindable;
            if (oldValue is ObservableCollection<DateTime> oldDates)
                oldDates.CollectionChanged -= control.DatesCollectionChanged;
            if (newValue is ObservableCollection<DateTime> newDates)
                newDates.CollectionChanged += control.DatesCollectionChanged;
            if (control.grid != null && newValue != null)
                control.RefreshCalendar();
        }

        void DatesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => RefreshCalendar();

        /// <summary>
        /// The old value is passed along so SelectDay can redraw the previous cell with its own day
        /// number.
        /// </summary>
        private static void OnDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (CalendarFrame)bindable;
            control.SelectDay((DateTime)oldValue);
        }



        /// <summary>
        /// Updates the heading and moves the highlight to Date. The highlight is only moved when
        /// Date lies in the displayed month; otherwise the old highlight is removed.
        /// </summary>
        void SelectDay(DateTime oldDate)
        {
            // The day-of-week name and the declined month form are built from Date.
            titleLabel.Text = $"{DayOfWeekToPolish(Date.DayOfWeek)}, {Date.Day} {IntToMonth(Date.Month, true)} {Date.Year}";
            if (displayingMonth.Year == Date.Year && displayingMonth.Month == Date.Month)
            {
                for (int i = 0; i < 7; i++)
                {
                    for (int j = 2; j < 8; j++)
                    {


                        // Rows 2 to 7 hold only day frames, so at most one view matches.
                        var view = grid.Children.Where(c => Grid.GetRow(c) == j && Grid.GetColumn(c) == i).SingleOrDefault();
                        if (view != null)
                        {
                            var frame = view as CommandFrame;
                            var lbl = frame.Content as Label;
                            // Cells outside the month have empty text and are skipped.
                            if (!String.IsNullOrEmpty(lbl.Text))
                            {
                                int day = int.Parse(lbl.Text);


                                if (Date.Day == day)
                                {
                                    lbl.TextColor = Color.White;
                                    frame.BackgroundColor = Color.Accent;
                                    if (selectedDayFrame != null)
                                    {
                                        // The previous cell is drawn again as an unselected day,
                                        // in its holiday, busy, grey or default colour.
                                        AddDayToCalendar(oldDate.Day.ToString(), Grid.GetColumn(selectedDayFrame), Grid.GetRow(selectedDayFrame));
                                    }
                                    selectedDayFrame = frame;

                                }
                            }
                        }
                    }
                }
            }
            else if (selectedDayFrame != null)
            {
                // Date left the displayed month, so its old cell is drawn unselected.
                AddDayToCalendar(oldDate.Day.ToString(), Grid.GetColumn(selectedDayFrame), Grid.GetRow(selectedDayFrame));
                selectedDayFrame = null;
            }
        }

        #endregion


        #region public properties
        public ObservableCollection<DateTime> BusyDates { get => (ObservableCollection<DateTime>)GetValue(BusyDatesProperty); set => SetValue(BusyDatesProperty, value); }
        public bool AnimationsEnabled { get => (bool)GetValue(AnimationsEnabledProperty); set => SetValue(AnimationsEnabledProperty, value); }
        public DateTime MaxDate { get => (DateTime)GetValue(MaxDateProperty); set => SetValue(MaxDateProperty, value); }
        public DateTime MinDate { get => (DateTime)GetValue(MinDateProperty); set => SetValue(MinDateProperty, value); }

        public ObservableCollection<DateTime> HolidayDates { get => (ObservableCollection<DateTime>)GetValue(HolidayDatesProperty); set => SetValue(HolidayDatesProperty, value); }
        public bool SundaysBlocked { get => (bool)GetValue(SundaysBlockedProperty); set => SetValue(SundaysBlockedProperty, value); }
        public DateTime Date { get => (DateTime)GetValue(DateProperty); set => SetValue(DateProperty, value); }
        #endregion

        #region public methods
        /// <summary>
        /// Example: a 31-day month starting on Sunday puts day 1 in column 6 of row 2. Days 2 to 8
        /// fill row 3 and 9 to 29 fill rows 4 to 6, which leaves 30 and 31 in row 7, the last row.
        /// </summary>
        public void RefreshCalendar()
        {

            int year = displayingMonth.Year;
            int month = displayingMonth.Month;
            DateTime firstDayOfMonth = new DateTime(year, month, 1);
            // DayOfWeek counts from Sunday = 0, so subtracting 1 gives Monday = 0. Sunday's -1
            // wraps to column 6; for example, Wednesday = 3 gives column 2.
            int column = (int)firstDayOfMonth.DayOfWeek - 1;
            if (column < 0)
                column = 6;
            int row = 2;
            // Cleared here, then set again by AddDayToCalendar if Date falls in this month.
            selectedDayFrame = null;
            // Only day cells are CommandFrames; the buttons and labels in rows 0 and 1 are left
            // alone.
            var dayFrames = grid.Children.Where(c => c is CommandFrame).ToList();
            foreach (var child in dayFrames)
            {
                var frame = child as CommandFrame;
                frame.IsClickable = false;
                frame.BackgroundColor = Color.Transparent;
                var label = frame.Content as Label;
                label.Text = string.Empty;
            }
            for (int i = 1; i <= DateTime.DaysInMonth(year, month); i++)
            {
                AddDayToCalendar(i.ToString(), column, row);
                column++;
                if (column > 6)
                {
                    column = 0;
                    row++;
                }
            }
        }

        /// <summary>
        /// Styles one cell. The checks run from busy through range, today and Sunday or holiday to
        /// selected, and each later match overrides the colour of an earlier one. For example, a
        /// busy holiday ends up red without an underline, and the selected day is always white on
        /// accent.
        /// </summary>
        public void AddDayToCalendar(string number, int column, int row)
        {

            // If no cell exists at that row and column, the method does nothing.
            var view = grid.Children.Where(c => Grid.GetRow(c) == row && Grid.GetColumn(c) == column).SingleOrDefault();
            if (view != null)
            {
                var frame = view as CommandFrame;
                frame.IsClickable = true;
                var label = frame.Content as Label;

                label.Text = number;
                int day = int.Parse(label.Text);

                // currentDate is at midnight, so the comparisons below only match dates with no
                // time part.
                DateTime currentDate = new DateTime(displayingMonth.Year, displayingMonth.Month, day);
                frame.BackgroundColor = Color.Transparent;
                label.TextColor = default;
                label.TextDecorations = TextDecorations.None;
                label.Style = (Style)App.Current.Resources["RobotoRegular"];

                if (DateIsBusy(currentDate))
                {
                    label.TextColor = Color.Orange;
                    label.TextDecorations = TextDecorations.Underline;
                }

                // A MinDate later than midnight on its own day also greys that day, since midnight
                // compares as earlier.
                if (currentDate < MinDate || currentDate > MaxDate)
                {
                    label.Style = (Style)App.Current.Resources["RobotoLight"];
                    label.TextColor = Color.Gray;
                }

                if (currentDate.Equals(DateTime.Today))
                    label.Style = (Style)App.Current.Resources["RobotoBold"];

                // Column 6 is Sunday under the Monday-first layout, so every Sunday is drawn red
                // whether or not SundaysBlocked is set.
                if (column == 6 || DateIsHoliday(currentDate))
                {
                    label.TextColor = (Color)App.Current.Resources["ErrorColor"];
                    label.TextDecorations = TextDecorations.None;
                }

                // Equals compares exact ticks, so a Date with a time part never matches any cell.
                if (currentDate.Equals(Date))
                {
                    selectedDayFrame = frame;
                    frame.BackgroundColor = Color.Accent;
                    label.TextColor = Color.White;
                }
            }
        }



        /// <summary>
        /// Both collections must be non-null here, because Contains is called on them directly.
        /// DateTime equality compares ticks, so an entry only matches if it is at midnight.
        /// </summary>
        bool DateIsBusy(DateTime currentDate)
        {
            return BusyDates.Contains(currentDate) || (currentDate.DayOfWeek.Equals(DayOfWeek.Sunday) && SundaysBlocked);
        }

        /// <summary>
        /// When SundaysBlocked is true, a Sunday counts as both busy and a holiday.
        /// </summary>
        bool DateIsHoliday(DateTime currentDate)
        {
            return HolidayDates.Contains(currentDate) || (currentDate.DayOfWeek.Equals(DayOfWeek.Sunday) && SundaysBlocked);
        }

        /// <summary>
        /// Rejects a tap on a blocked or out-of-range day; otherwise it writes the tapped date to
        /// Date, which triggers OnDateChanged and then SelectDay.
        /// </summary>
        private async void DayContentTapped(object sender, EventArgs e)
        {
            // IsBusy stops a second tap from running while the rejection animation is still being
            // awaited.
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                var contentFrame = (CommandFrame)sender;
                // Tapping the highlighted cell again changes nothing.
                if (contentFrame.Equals(selectedDayFrame))
                    return;

                var label = contentFrame.Content as Label;
                // A cell with empty text makes int.Parse throw. The catch below ignores that, and
                // finally clears IsBusy.
                int day = int.Parse(label.Text);
                DateTime tappedDate = new DateTime(displayingMonth.Year, displayingMonth.Month, day);
                // This uses the same rules that AddDayToCalendar uses for colouring, so red,
                // orange and grey days cannot be chosen.
                if (DateIsBusy(tappedDate) || DateIsHoliday(tappedDate) || tappedDate < MinDate || tappedDate > MaxDate)
                {
                    if (AnimationsEnabled)
                        await Task.WhenAll(
                            grid.Shake(),
                            contentFrame.ColorTo((Color)App.Current.Resources["ErrorBackgroundColor"], Color.Transparent, c => contentFrame.BackgroundColor = c)
                        );
                    return;
                }

                // With a TwoWay binding this also pushes the date back to the source.
                Date = tappedDate;
            }
            catch (Exception)
            {
                
            }
            finally
            {
                // IsBusy is cleared on every exit path, including the early returns and the
                // ignored exceptions.
                IsBusy = false;
            }
        }

        /// <summary>
        /// The default is DateTime.Today as evaluated once, when the static field is first
        /// initialized.
        /// </summary>
        public static readonly BindableProperty DateProperty = BindableProperty.Create(
            propertyName: nameof(Date),
            returnType: typeof(DateTime),
            declaringType: typeof(CalendarFrame),
            defaultBindingMode: BindingMode.TwoWay,
            defaultValue: DateTime.Today,
            propertyChanged: OnDateChanged);


        
        /// <summary>
        /// There is no change callback, so toggling this takes effect only at the next redraw.
        /// </summary>
        public static readonly BindableProperty SundaysBlockedProperty = BindableProperty.Create(
           propertyName: nameof(SundaysBlocked),
           returnType: typeof(bool),
           declaringType: typeof(CalendarFrame),
           defaultBindingMode: BindingMode.TwoWay,
           defaultValue: false);


        /// <summary>
        /// The null default is replaced by an empty collection in the constructor.
        /// </summary>
        public static readonly BindableProperty HolidayDatesProperty = BindableProperty.Create(
           propertyName: nameof(HolidayDates),
           returnType: typeof(ObservableCollection<DateTime>),
           declaringType: typeof(CalendarFrame),
           defaultBindingMode: BindingMode.TwoWay,
           defaultValue: null,
           propertyChanged: OnDatesChanged);


        public static readonly BindableProperty BusyDatesProperty = BindableProperty.Create(
            propertyName: nameof(BusyDates),
            returnType: typeof(ObservableCollection<DateTime>),
            declaringType: typeof(CalendarFrame),
            defaultBindingMode: BindingMode.TwoWay,
            defaultValue: null,
            propertyChanged: OnDatesChanged);

        /// <summary>
        /// Both bounds are inclusive. The defaults allow today onward with no upper limit.
        /// </summary>
        public static readonly BindableProperty MinDateProperty = BindableProperty.Create(
            propertyName: nameof(MinDate),
            returnType: typeof(DateTime),
            declaringType: typeof(CalendarFrame),
            propertyChanged: OnMinDateChanged,
            defaultBindingMode: BindingMode.TwoWay,
            defaultValue: DateTime.Today);

        public static readonly BindableProperty MaxDateProperty = BindableProperty.Create(
            propertyName: nameof(MaxDate),
            returnType: typeof(DateTime),
            declaringType: typeof(CalendarFrame),
            propertyChanged: OnMaxDateChanged,
            defaultBindingMode: BindingMode.TwoWay,
            defaultValue: DateTime.MaxValue);


        /// <summary>
        /// This gates only the rejection shake and flash; the month slide always animates.
        /// </summary>
        public static readonly BindableProperty AnimationsEnabledProperty = BindableProperty.Create(
           propertyName: nameof(AnimationsEnabled),
           returnType: typeof(bool),
           declaringType: typeof(CalendarFrame),
           defaultBindingMode: BindingMode.TwoWay,
           defaultValue: true);

        #endregion

        #region helper methods
        /// <summary>
        /// With declination true it returns the lower-case form that follows a day number in the
        /// heading; with false, the capitalised name shown above the grid. Values outside 1 to 12
        /// give an empty string.
        /// </summary>
        public string IntToMonth(int month, bool declination) => month switch
        {
            1 => declination ? "stycznia" : "Styczeń",
            2 => declination ? "lutego" : "Luty",
            3 => declination ? "marca" : "Marzec",
            4 => declination ? "kwietnia" : "Kwiecień",
            5 => declination ? "maja" : "Maj",
            6 => declination ? "czerwca" : "Czerwiec",
            7 => declination ? "lipca" : "Lipiec",
            8 => declination ? "sierpnia" : "Sierpień",
            9 => declination ? "września" : "Wrzesień",
            10 => declination ? "października" : "Październik",
            11 => declination ? "listopada" : "Listopad",
            12 => declination ? "grudnia" : "Grudzień",
            _ => "",
        };

        /// <summary>
        /// The shortcut forms are the same two-letter labels written into the header row.
        /// </summary>
        public string DayOfWeekToPolish(DayOfWeek dayOfWeek, bool shortcut = false) => dayOfWeek switch
        {
            DayOfWeek.Monday => shortcut ? "Pn" : "Poniedziałek",
            DayOfWeek.Tuesday => shortcut ? "Wt" : "Wtorek",
            DayOfWeek.Wednesday => shortcut ? "Śr" : "Środa",
            DayOfWeek.Thursday => shortcut ? "Cz" : "Czwartek",
            DayOfWeek.Friday => shortcut ? "Pt" : "Piątek",
            DayOfWeek.Saturday => shortcut ? "S" : "Sobota",
            DayOfWeek.Sunday => shortcut ? "N" : "Niedziela",
            _ => "",
        };

        #endregion

        #region private fields
        readonly StackLayout stackLayout;
        readonly Grid grid;
        readonly Label titleLabel;
        readonly Label monthLabel;
        /// <summary>
        /// This is the cell currently drawn as selected, or null when Date is not in the displayed
        /// month.
        /// </summary>
        CommandFrame selectedDayFrame;
        /// <summary>
        /// Only Year and Month are read; they pick the month that RefreshCalendar draws.
        /// </summary>
        DateTime displayingMonth = DateTime.Today;
        #endregion
    }
}
