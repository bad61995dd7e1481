/*
 * Exercises the PelviTro custom controls, behaviours and converters on the phone's main looper
 * inside the test process. FormsPlatform initialises Forms and gives the app the colour and font
 * resources the controls read, and the xUnit collection shares one instance of it across these
 * tests. Ui builds controls on the main looper. Do runs user actions there and then waits until
 * the looper has stayed idle. All, Tap and Click find child elements and fire tap recognizers or
 * button clicks directly. Each test then reads back properties, events, command parameters or
 * converted values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.OS;
using FFImageLoading.Svg.Forms;
using PelviTro.Controls;
using PelviTro.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xunit;

namespace VirtualWaiter.Tests
{
    /// <summary>
    /// The phone's Forms platform in the test process, with the resources the controls read, as
    /// the PelviTro example sets them up.
    /// </summary>
    public sealed class FormsPlatform
    {
        public FormsPlatform()
        {
            // Send returns the function's result, so the constructor ends only after the platform
            // is set up on the main looper.
            Looper.MainLooper.Send(() =>
            {
                Forms.Init(Android.App.Application.Context, null);
                var app = new Xamarin.Forms.Application();
                // These values are the ones the tests compare against: header labels use the first
                // two, and holiday days use ErrorColor.
                foreach (var (key, hex) in new[] { ("PrimaryColor", "#9AB51F"), ("SecondaryColor", "#798E17"), ("ErrorColor", "#F00033"), ("ErrorBackgroundColor", "#FFCCCC") })
                    app.Resources.Add(key, Color.FromHex(hex));
                // Each Roboto weight is registered as a plain Label style under its key.
                foreach (var font in new[] { "Light", "Regular", "Bold" })
                    app.Resources.Add("Roboto" + font, new Style(typeof(Label)));
                PelviTro.App.Current.Init(app.Resources);
                // Send needs a result, so 0 is returned only to satisfy it.
                return 0;
            });
        }
    }

    /// <summary>
    /// Every class marked with this collection name shares the single FormsPlatform, created before
    /// the first of their tests runs.
    /// </summary>
    [CollectionDefinition("Forms platform")]
    public class FormsPlatformCollection : ICollectionFixture<FormsPlatform>
    {
    }

    [Collection("Forms platform")]
    public class PelviTroTests
    {
        [Fact]
        public void TapsRunTheCommandWithItsParameter()
        {
            var ran = new List<object>();
            var command = new Command(p => ran.Add(p));
            // The toggle starts non-clickable, so its first tap must not reach the Tapped handler.
            var toggle = Ui(() => new IconWithText { Text = "Zobacz więcej", IsClickable = false });
            toggle.Tapped += (s, e) => ran.Add("toggle");
            Do(() =>
            {
                // This button appears twice in the list: once for the button itself, and once for
                // its last SvgIcon, which is the right icon.
                var twoIcons = new ButtonTwoIcons { Text = "ul. Floriańska 3", Command = command, CommandParameter = "two icons", RightIconIsClickable = true, RightIconCommand = command, RightIconCommandParameter = "right icon" };
                foreach (var control in new View[]
                {
                    new ButtonFrame { TitleText = "Powiadomienia", Command = command, CommandParameter = "frame" },
                    new ButtonLeftIcon { Text = "Wezwij kelnera", Command = command, CommandParameter = "left icon" },
                    twoIcons, All(twoIcons).OfType<SvgIcon>().Last(), toggle,
                    new FloatingButton { Source = "plus.svg", Command = command, CommandParameter = "floating" },
                    new GradientButton { Text = "Zamów", Command = command, CommandParameter = "gradient" },
                    new HyperLink { Text = "Regulamin", Command = command, CommandParameter = "link" }
                })
                    Tap(control);
            });
            // The parameters are sorted because the order of firing is not checked; "toggle" is
            // absent because a non-clickable tap is ignored.
            Assert.Equal(new[] { "floating", "frame", "gradient", "left icon", "link", "right icon", "two icons" }, ran.OrderBy(p => p));
            Do(() =>
            {
                toggle.IsClickable = true;
                Tap(toggle);
            });
            // Once clickable, the toggle raises Tapped exactly once for one tap.
            Assert.Equal(1, ran.Count(p => (string)p == "toggle"));
        }

        [Fact]
        public void CalendarGoesToTheNextMonthAndSelectsADayInItsRange()
        {
            var next = DateTime.Today.AddMonths(1);
            var fifteenth = new DateTime(next.Year, next.Month, 15);
            // MaxDate is the 14th of next month, so the 15th lies outside the range.
            var calendar = Ui(() => new CalendarFrame { AnimationsEnabled = false, MaxDate = fifteenth.AddDays(-1) });
            Label Day(int day) => All(calendar).OfType<CommandFrame>().Select(f => f.Content).OfType<Label>().Single(l => l.Text == day.ToString());
            // The last Button moves the calendar to the next month.
            Do(() => Click(All(calendar).OfType<Button>().Last()));
            // The day's Label sits in a CommandFrame, whose tap recognizer is the one fired.
            Do(() => Tap(Day(15).Parent as View));
            // Tapping a day past MaxDate leaves Date unchanged and draws the day gray.
            Assert.Equal(DateTime.Today, calendar.Date);
            Assert.Equal(Color.Gray, Day(15).TextColor);
            Do(() =>
            {
                calendar.MaxDate = DateTime.MaxValue;
                Tap(Day(15).Parent as View);
            });
            Assert.Equal(fifteenth, calendar.Date);
            Assert.Equal(Color.White, Day(15).TextColor);
            // The first label is the selected-date header, which includes the day.
            Assert.Contains($", 15 ", All(calendar).OfType<Label>().First().Text);

            // Busy and holiday days given later are drawn at once; a Date in another month
            // leaves no highlight here.
            var monday = Enumerable.Range(1, 7).Select(d => fifteenth.AddDays(d)).First(d => d.DayOfWeek == DayOfWeek.Monday);
            Do(() =>
            {
                calendar.BusyDates.Add(monday);
                calendar.HolidayDates = new System.Collections.ObjectModel.ObservableCollection<DateTime> { monday.AddDays(1) };
                calendar.Date = DateTime.Today;
            });
            // The busy Monday is drawn orange and the holiday after it in ErrorColor.
            Assert.Equal(Color.Orange, Day(monday.Day).TextColor);
            Assert.Equal(Color.FromHex("#F00033"), Day(monday.Day + 1).TextColor);
            // With Date moved to today, which is in another month, the 15th loses its highlight.
            Assert.Equal(Color.Transparent, ((View)Day(15).Parent).BackgroundColor);
        }

        [Fact]
        public void StepperStepsUpFromAStartValueOfZero()
        {
            var stepper = Ui(() => new StepperWithEntry { MaxValue = 999, StartValue = 0 });
            var changes = new List<(int, int)>();
            stepper.ValueChanged += (s, e) => changes.Add((e.OldValue, e.NewValue));
            Assert.Equal("0", stepper.GetText());
            // The last Button is the increment; 0 becomes 1 and raises one change from 0 to 1.
            Do(() => Click(All(stepper).OfType<Button>().Last()));
            Assert.Equal(("1", 1), (stepper.GetText(), stepper.CurrentValue));
            Assert.Equal(new[] { (0, 1) }, changes);
        }

        [Fact]
        public void EditorFrameFloatsItsHintAndShowsItsValidationMessage()
        {
            var frame = Ui(() => new EditorFrame { PlaceholderText = "Uwagi do zamówienia", ValidationErrorText = "Wpisz uwagi" });
            // The handler makes the error visible only for blank text.
            frame.Validating += (s, e) => frame.ValidationErrorIsVisible = string.IsNullOrWhiteSpace(frame.Text);
            var editor = All(frame).OfType<Editor>().Single();
            var labels = All(frame).OfType<Label>().ToList();
            (double, double, bool, Color) Shows() => (labels[0].FontSize, labels[0].TranslationY, labels[1].IsVisible, frame.BorderColor);
            // IsFocused is read-only, so focus is set through its key, as a renderer would set it.
            void Focus(bool focused) => editor.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);

            Do(() =>
            {
                Focus(true);
                frame.Validate();
            });
            // Focused and blank: the hint floats small and raised, the error shows, and the border
            // takes the accent colour.
            Assert.Equal((11, -20, true, Color.Accent), Shows());
            Do(() =>
            {
                editor.Text = "Bez cebuli";
                Focus(false);
                frame.Validate();
            });
            Assert.Equal("Bez cebuli", frame.Text);
            // Once unfocused, text keeps the hint floated, and valid text hides the error and
            // resets the border.
            Assert.Equal((11, -20, false, Color.Default), Shows());
            Do(() =>
            {
                Focus(true);
                editor.Text = "";
                Focus(false);
            });
            // Leaving the editor empty puts the hint back at full size in place.
            Assert.Equal((14, 0, false, Color.Default), Shows());
        }

        [Fact]
        public void TimePickerStepsMinutesAndHoursWithinItsRange()
        {
            var picker = Ui(() => new TimePickerFrame { MinimumTime = new TimeSpan(10, 0, 0), MaximumTime = new TimeSpan(22, 0, 0), MinutesInterval = 15, Time = new TimeSpan(21, 30, 0) });
            // Hour up, hour down, minutes up, minutes down.
            var buttons = All(picker).OfType<Button>().ToList();
            // The picker's labels joined give the time as it is shown.
            string Shows() => string.Concat(All(picker).OfType<Label>().Select(l => l.Text));

            // Minutes down: 21:30 − 15 min = 21:15.
            Do(() => Click(buttons[3]));
            Assert.Equal(("21:15", new TimeSpan(21, 15, 0)), (Shows(), picker.Time));
            // Hour up would give 22:15, past MaximumTime, so the time stops at 22:00.
            Do(() => Click(buttons[0]));
            Assert.Equal(("22:00", new TimeSpan(22, 0, 0)), (Shows(), picker.Time));
            Do(() =>
            {
                picker.Time = new TimeSpan(10, 30, 0);
                // Hour down from 10:30 would give 09:30, before MinimumTime, so the time stops at
                // 10:00.
                Click(buttons[1]);
            });
            Assert.Equal(("10:00", new TimeSpan(10, 0, 0)), (Shows(), picker.Time));
            // Minutes down from 10:00 wraps within the hour to 10:45 instead of going to 09:45.
            Do(() => Click(buttons[3]));
            Assert.Equal(("10:45", new TimeSpan(10, 45, 0)), (Shows(), picker.Time));
        }

        [Fact]
        public void LabelsShowTheirValues()
        {
            var header = Ui(() => new HeaderLabel { TitleText = "Rezerwacja", SubtitleText = "Wybierz datę" });
            // Title and subtitle take the primary and secondary colours the fixture registered.
            Assert.Equal(new[] { ("Rezerwacja", Color.FromHex("#9AB51F")), ("Wybierz datę", Color.FromHex("#798E17")) }, header.Children.Cast<Label>().Select(l => (l.Text, l.TextColor)));
            Do(() => header.SubtitleText = null);
            // A null subtitle removes its label rather than leaving it empty.
            Assert.Equal("Rezerwacja", Assert.Single(header.Children.Cast<Label>()).Text);

            var svgLabel = Ui(() => new SvgLabel { Text = "3", Source = "badge.svg" });
            Do(() => svgLabel.Text = "4");
            Assert.Equal("4", All(svgLabel).OfType<Label>().Single().Text);
            // The SvgLabel passes its Source through as a file image source.
            Assert.Equal("badge.svg", ((FileImageSource)All(svgLabel).OfType<SvgCachedImage>().Single().Source).File);

            var badge = Ui(() => new Badge { Text = "99+" });
            Assert.Equal("99+", ((Label)badge.Content).Text);
        }

        [Fact]
        public void EntryAndSearchFramesWorkAsTheAppsXamlSetsThem()
        {
            var search = new SearchModel();
            // The XAML maps the zx prefix to the controls assembly, so these tests use the
            // controls as the app's own XAML declares them.
            var layout = Ui(() => new StackLayout { BindingContext = search }.LoadFromXaml(
                "<StackLayout xmlns=\"http://xamarin.com/schemas/2014/forms\" xmlns:zx=\"clr-namespace:PelviTro.Controls;assembly=PelviTro\">" +
                "<zx:EntryFrame KeyboardType=\"Text\" /><zx:EntryFrame KeyboardType=\"Telephone\" /><zx:EntryFrame KeyboardType=\"Email\" />" +
                "<zx:EntryFrame KeyboardType=\"Numeric\" /><zx:SearchBarFrame Text=\"{Binding Query}\" /></StackLayout>"));
            // Each EntryFrame passes its KeyboardType on to its inner Entry.
            Assert.Equal(new[] { Keyboard.Text, Keyboard.Telephone, Keyboard.Email, Keyboard.Numeric }, All(layout).OfType<Entry>().Select(e => e.Keyboard));

            var frame = layout.Children.OfType<SearchBarFrame>().Single();
            var searchBar = All(frame).OfType<SearchBar>().Single();
            object searched = null;
            // The event's sender is the frame, not the inner SearchBar.
            frame.SearchButtonPressed += (s, e) => searched = s;
            Do(() =>
            {
                searchBar.Text = "Floriańska";
                ((ISearchBarController)searchBar).OnSearchButtonPressed();
            });
            // Text typed into the inner bar reaches the bound model, and pressing search raises
            // the frame's own event.
            Assert.Equal(("Floriańska", frame), (search.Query, searched));
            // Setting the frame's Text reaches the inner bar as well.
            Do(() => frame.Text = "Grodzka");
            Assert.Equal("Grodzka", searchBar.Text);
        }

        [Fact]
        public void SvgIconColoursRecolourItsSvg()
        {
            var icon = Ui(() => new SvgIcon { Source = "bell.svg", IconFill = Color.Red, IconStroke = Color.FromHex("#9AB51F") });
            Do(() => icon.IconFill = Color.White);
            var svg = "<path fill=\"#000000\" stroke=\"none\" d=\"M0 0\"/>";
            // Each key carries a "regex:" prefix; stripping it gives the pattern that the rule
            // replaces.
            foreach (var rule in icon.ReplaceStringMap)
                svg = Regex.Replace(svg, rule.Key.Substring("regex:".Length), rule.Value);
            // Fill shows the later value, white, so the map was rebuilt after the change, and
            // stroke takes IconStroke.
            Assert.Equal("<path fill=\"#FFFFFF\" stroke=\"#9AB51F\" d=\"M0 0\"/>", svg);
        }

        [Fact]
        public void ConvertersGiveWhatTheBindingsExpect()
        {
            // Each value is converted with target type object, a null parameter and the invariant
            // culture.
            IEnumerable<object> Convert(IValueConverter converter, params object[] values) => values.Select(v => converter.Convert(v, typeof(object), null, CultureInfo.InvariantCulture));
            Assert.Equal(new object[] { false, true, true }, Convert(new BoolToNegationConverter(), true, false, null));
            // The default colours are black for true and gray for anything else, null included.
            Assert.Equal(new object[] { Color.Black, Color.Gray }, Convert(new BoolToColorConverter(), true, null));
            Assert.Equal(new object[] { Color.Red, Color.Green }, Convert(new BoolToColorConverter { TrueColor = Color.Red, FalseColor = Color.Green }, true, false));
            // The converter returns EqualityValue when the value matches Text and its negation
            // otherwise, and null matches "" here.
            Assert.Equal(new object[] { false, false, true }, Convert(new StringToBoolConverter { EqualityValue = false, Text = "" }, "", null, "Zupa"));
            Assert.Equal(new object[] { true, false }, Convert(new StringToBoolConverter { EqualityValue = true, Text = "card" }, "card", "cash"));
            Assert.Equal(new object[] { true, true, false }, Convert(new IsNullOrEmptyConverter(), null, "", "a"));
            Assert.Equal(new object[] { false, true }, Convert(new IsNullOrEmptyConverter { Negation = true }, "", "a"));
            Assert.Equal(new object[] { true, false }, Convert(new LongIsNullConverter(), null, 5L));
            Assert.Equal(new object[] { false, true }, Convert(new LongIsNullConverter { Negation = true }, null, 5L));
            // Only a non-zero value gives true; null and 0 both give false.
            Assert.Equal(new object[] { false, false, true }, Convert(new LongToBoolConverter(), null, 0L, 3L));
            // Decimals get two places, and null becomes an empty string.
            Assert.Equal(new object[] { "12.50", "" }, Convert(new DecimalToStringConverter(), 12.5m, null));
            // Tags are stripped and the text between them is kept.
            Assert.Equal(new object[] { "Zupa dnia", "" }, Convert(new HtmlToStringConverter(), "<p>Zupa <b>dnia</b></p>", null));
        }

        [Fact]
        public void CheckboxWithTextRaisesEveryChange()
        {
            var box = Ui(() => new CheckboxWithText { Text = "Akceptuję regulamin" });
            var raised = new List<bool>();
            box.CheckedChanged += (s, e) => raised.Add(e.Value);
            Do(() =>
            {
                Tap(box);
                // Two taps check the box and uncheck it again, raising one event for each change.
                Tap(box);
            });
            Assert.False(box.IsChecked);
            Assert.Equal(new[] { true, false }, raised);
        }

        [Fact]
        public void MaskedEntryFillsTheMaskAndTakesAReset()
        {
            var entry = Ui(() => new Entry { Behaviors = { new PelviTro.Behaviors.MaskedBehavior { Mask = "+48 XXX XXX XXX" } } });
            // Typing one digit also fills in the literal "+48 " prefix of the mask.
            Do(() => entry.Text = "6");
            Assert.Equal("+48 6", entry.Text);
            // Null passes through without a mask being applied.
            Do(() => entry.Text = null);
            Assert.Null(entry.Text);
        }

        /// <summary>
        /// A plain model for the Query binding, read back after the search.
        /// </summary>
        public class SearchModel
        {
            public string Query { get; set; }
        }

        /// <summary>
        /// Controls must be created on the main looper, and the result is handed back to the test
        /// thread.
        /// </summary>
        static T Ui<T>(Func<T> function) => Looper.MainLooper.Send(function);

        /// <summary>
        /// Runs the action on the UI thread, then waits until taps, animations and async handlers
        /// are done.
        /// </summary>
        static void Do(Action action)
        {
            // Send needs a result, so the action is wrapped in a function that returns 0.
            Ui(() =>
            {
                action();
                return 0;
            });
            // Sleeps 20 ms per round and counts idle checks in a row, resetting to 0 whenever the
            // looper is busy; it stops after 5 quiet rounds (at least 100 ms) or 500 rounds (about
            // 10 s).
            for (int quiet = 0, round = 0; quiet < 5 && round < 500; round++, quiet = Looper.MainLooper.IsIdle ? quiet + 1 : 0)
                Thread.Sleep(20);
        }

        /// <summary>
        /// Yields the element first and then all its logical descendants, depth first.
        /// </summary>
        static IEnumerable<Element> All(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));

        // A finger on the view: every tap recognizer on it fires.
        static void Tap(View view)
        {
            // ToList takes a copy first, so a handler that changes the recognizers does not break
            // the loop.
            foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                recognizer.SendTapped(view);
        }

        /// <summary>
        /// Raises Clicked as a renderer would, so the button's command and handlers run.
        /// </summary>
        static void Click(Button button) => ((IButtonController)button).SendClicked();
    }
}
