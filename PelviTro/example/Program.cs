// PelviTro's example: creates each control the app does not use, works its behaviour once on the
// phone's Forms platform and prints what the control shows before and after.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.OS;
using FFImageLoading.Svg.Forms;
using PelviTro.Controls;
using Xamarin.Forms;

namespace PelviTro.Example
{
    public static class Program
    {
        public static void Main()
        {
            // Everything that touches Forms runs on the UI thread through Ui. Setup comes first
            // because each control built below reads these resources.
            Ui(() =>
            {
                // Forms.Init needs the Android context before any Application or view is created;
                // there is no saved state here, so null is passed.
                Forms.Init(Android.App.Application.Context, null);
                // The resources the controls read, as the app's App.xaml gives them.
                var app = new Application();
                // Add throws on a repeated key, so each colour key may appear only once in this
                // list.
                foreach (var (key, hex) in new[] { ("PrimaryColor", "#9AB51F"), ("SecondaryColor", "#798E17"),
                    ("ErrorColor", "#F00033"), ("ErrorBackgroundColor", "#FFCCCC") })
                    app.Resources.Add(key, Color.FromHex(hex));
                // Registers one Label style per weight, keyed Roboto plus the weight, each
                // pointing the font family at the file and face of the same name. For example,
                // RobotoBold uses Roboto-Bold.ttf#Roboto-Bold.
                foreach (var font in new[] { "Light", "Regular", "Bold" })
                {
                    var setter = new Setter { Property = Label.FontFamilyProperty, Value = $"Roboto-{font}.ttf#Roboto-{font}" };
                    app.Resources.Add("Roboto" + font, new Style(typeof(Label)) { Setters = { setter } });
                }
                // Hands the filled dictionary to the app-wide Init only after every colour and
                // style has been added.
                PelviTro.App.Current.Init(app.Resources);
            });
            var primary = Color.FromHex("#9AB51F");
            var link = Color.FromHex("#007ACC");

            // Each Example call names a control, builds it, optionally wires handlers that need
            // the built instance, and then runs the labelled steps in order on that same instance.
            Example("ButtonFrame", () => new ButtonFrame
            {
                TitleText = "Powiadomienia", SubtitleText = "Promocje i status zamówienia", SubtitleTextColor = Color.Gray,
                RightIconColor = primary, Command = Run(), CommandParameter = "notifications"
            }, null,
                ("tap", Tap),
                ("SwitchIsVisible = true, then the switch is tapped", c =>
                {
                    c.SwitchIsVisible = true;
                    // Single throws if the control's logical descendants hold no Switch or more
                    // than one, so the step fails loudly instead of toggling some other switch.
                    All(c).OfType<Switch>().Single().IsToggled = true;
                }));

            // The command is set in wire rather than in the initialiser because its action writes
            // to c, which exists only after create has returned.
            Example("ButtonLeftIcon", () => new ButtonLeftIcon
            {
                Text = "Wezwij kelnera", TextColor = primary, IconSource = "bell.svg", IconColor = primary, Spacing = 16, CommandParameter = "waiter"
            }, c => c.Command = Run(p => c.Text = "Kelner wezwany"),
                ("tap", Tap));

            Example("ButtonTwoIcons", () => new ButtonTwoIcons
            {
                Text = "ul. Floriańska 3", LeftIconSource = "pin.svg", LeftIconColor = Color.Gray, RightIconSource = "edit.svg",
                RightIconColor = primary, UnderlineColor = Color.LightGray, Command = Run(), CommandParameter = "address",
                RightIconIsClickable = true, RightIconCommand = Run(), RightIconCommandParameter = "edit address"
            }, null,
                ("tap", Tap),
                ("tap on the right icon", c => Tap(All(c).OfType<SvgIcon>().Last())));

            // For the day step, the cast to Label is applied to every CommandFrame other than the
            // calendar until one reads 15, before its text is compared.
            Example("CalendarFrame", () => new CalendarFrame(), null,
                ("next month", c => Click(All(c).OfType<Button>().Last())),
                ("tap day 15", c => Tap(All(c).OfType<CommandFrame>().First(f => f != c && ((Label)f.Content).Text == "15"))));

            Example("EditorFrame", () => new EditorFrame
            {
                PlaceholderText = "Uwagi do zamówienia", PlaceholderUnfocusedColor = Color.Gray, ValidationErrorText = "Wpisz uwagi"
            }, c => c.Validating += (s, e) => c.ValidationErrorIsVisible = string.IsNullOrWhiteSpace(c.Text),
                ("focus, Validate()", c =>
                {
                    // SetValueFromRenderer with the key changes IsFocused the way a platform
                    // renderer does, because the property cannot be set through an ordinary
                    // setter.
                    All(c).OfType<Editor>().Single().SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                    c.Validate();
                }),
                ("type \"Bez cebuli\", unfocus, Validate()", c =>
                {
                    var editor = All(c).OfType<Editor>().Single();
                    editor.Text = "Bez cebuli";
                    editor.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                    c.Validate();
                }));

            Example("FloatingButton", () => new FloatingButton
            {
                Source = "plus.svg", IconFill = Color.White, IconStroke = Color.White, BackgroundColor = primary, CommandParameter = "new order"
            }, c => c.Command = Run(p => c.Source = "close.svg"),
                ("tap", Tap));

            Example("GradientButton", () => new GradientButton
            {
                Text = "Zamów", TextColor = Color.White, FontSize = 18, BackgroundSource = "gradient.svg", CommandParameter = "order"
            }, c => c.Command = Run(p => c.Text = "Zamówiono"),
                ("tap", Tap));

            Example("HeaderLabel", () => new HeaderLabel { TitleText = "Rezerwacja", SubtitleText = "Wybierz datę i godzinę" }, null,
                ("SubtitleText = null", c => c.SubtitleText = null));

            // The command parses its parameter as a URI, so CommandParameter must be a string
            // holding an absolute address; any other type throws in the cast.
            Example("HyperLink", () => new HyperLink
            {
                Text = "Regulamin", TextColor = link, HyperLinkIconSource = "open_in_new.svg", HyperLinkIconColor = link,
                Command = Run(p => Device.OpenUri(new Uri((string)p))), CommandParameter = "https://dine-app.example/regulamin"
            }, null,
                ("tap", Tap));

            Example("SvgLabel", () => new SvgLabel { Text = "3", TextColor = Color.White, FontSize = 12, Source = "badge.svg" }, null,
                ("Text = \"4\", Source = badge_active.svg", c => { c.Text = "4"; c.Source = "badge_active.svg"; }));

            // Starts at 21:30, inside the 10:00 to 22:00 range, with 15-minute steps. The second
            // step pushes the hour past the maximum so the output shows how the picker treats that
            // bound.
            Example("TimePickerFrame", () => new TimePickerFrame
            {
                MinimumTime = new TimeSpan(10, 0, 0), MaximumTime = new TimeSpan(22, 0, 0), MinutesInterval = 15, Time = new TimeSpan(21, 30, 0)
            }, null,
                ("minutes down", c => Click(All(c).OfType<Button>().Last())),
                ("hour up, past MaximumTime", c => Click(All(c).OfType<Button>().First())));
        }

        /// <summary>
        /// Creates the control (then lets the caller wire it), prints what it shows, and after
        /// each step, once the UI thread is idle again, prints it again.
        /// </summary>
        static void Example<T>(string name, Func<T> create, Action<T> wire, params (string what, Action<T> step)[] steps) where T : View
        {
            Console.WriteLine("== " + name);
            // Building and inspecting run on the UI thread and hand their results back here, so
            // the printing itself happens off that thread.
            var control = Ui(() =>
            {
                var created = create();
                // Wiring runs after create so that handlers can capture the finished instance; a
                // null wire skips this step.
                wire?.Invoke(created);
                return created;
            });
            Console.WriteLine("   before: " + Ui(() => Shows(control)));
            foreach (var (what, step) in steps)
            {
                Console.WriteLine("   > " + what);
                Ui(() => step(control));
                // Without this wait, the after line could catch posted work such as animations or
                // async command bodies halfway through.
                WaitIdle();
                Console.WriteLine("   after:  " + Ui(() => Shows(control)));
            }
            Console.WriteLine();
        }

        /// <summary>
        /// The command a caller binds: it tells what it ran with, then does the caller's work.
        /// </summary>
        static Command Run(Action<object> then = null) => new Command(p =>
        {
            // Prints the parameter before anything else, so the output shows that the command ran
            // even when then is null.
            Console.WriteLine($"     command ran with \"{p}\"");
            then?.Invoke(p);
        });

        /// <summary>
        /// What the control shows: its visible labels, icons, switches, editors and lines, in
        /// layout order, plus the state the calendar, editor and time picker keep.
        /// </summary>
        static string Shows(View control)
        {
            var parts = new List<string>();
            // Depth-first walk over logical children that records only what the user would see.
            void Walk(Element element)
            {
                // Returning here also skips every descendant, so a hidden container removes its
                // whole subtree from the output.
                if (element is VisualElement visual && !visual.IsVisible)
                    return;
                switch (element)
                {
                    // Labels with empty text are skipped, and a colour is added only when it is
                    // not Color.Default.
                    case Label label when !string.IsNullOrEmpty(label.Text):
                        parts.Add($"\"{label.Text}\"{Hex(" ", label.TextColor)}");
                        break;
                    case SvgCachedImage image:
                        // Prints the file name first and then every replacement value in
                        // ReplaceStringMap. A source that is not a FileImageSource gives a null
                        // first entry, which Join prints as empty.
                        parts.Add($"[{string.Join(" ", image.ReplaceStringMap.Values.Prepend((image.Source as FileImageSource)?.File))}]");
                        break;
                    case Switch toggle:
                        parts.Add(toggle.IsToggled ? "[switch on]" : "[switch off]");
                        break;
                    case Editor editor:
                        parts.Add($"[editor \"{editor.Text}\"]");
                        break;
                    case BoxView line:
                        parts.Add($"[line{Hex(" ", line.BackgroundColor)}]");
                        break;
                }
                // Logical children come back in the order they were added, so a Grid's children
                // are re-sorted by row and then by column to match what the user sees.
                var children = ((IElementController)element).LogicalChildren.AsEnumerable();
                if (element is Grid)
                    children = children.OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn);
                foreach (var child in children)
                    Walk(child);
            }
            // A calendar is summarised rather than walked. The editor frame and the time picker
            // are walked and then get the extra state the walk cannot show.
            switch (control)
            {
                case CalendarFrame calendar:
                    // The title, the month, the days greyed before MinDate and the selected day.
                    var labels = All(calendar).OfType<Label>().ToList();
                    string Days(Color color)
                    {
                        // Collects the labels of one exact colour with non-empty text as sorted
                        // day numbers, for example 1 2 3. int.Parse throws on any such label whose
                        // text is not a number, and an empty set prints as none.
                        var days = labels.Where(l => l.TextColor == color && l.Text != "").Select(l => int.Parse(l.Text)).OrderBy(d => d).ToList();
                        return days.Count > 0 ? string.Join(" ", days) : "none";
                    }
                    // The title and month are taken by position, labels[0] and labels[2], in the
                    // depth-first order that All yields.
                    parts.Add($"\"{labels[0].Text}\", \"{labels[2].Text}\", greyed {Days(Color.Gray)}, selected {Days(Color.White)}");
                    parts.Add($"Date {calendar.Date:yyyy-MM-dd}");
                    break;
                case EditorFrame editorFrame:
                    Walk(editorFrame);
                    // The first label in walk order is treated as the hint; its font size and
                    // TranslationY are printed so that any move or shrink after a focus change
                    // shows up in the output.
                    var hint = All(editorFrame).OfType<Label>().First();
                    parts.Add($"hint size {hint.FontSize} y {hint.TranslationY}{Hex(", border ", editorFrame.BorderColor)}");
                    break;
                case TimePickerFrame picker:
                    Walk(picker);
                    parts.Add($"Time {picker.Time}");
                    break;
                default:
                    Walk(control);
                    break;
            }
            return string.Join(", ", parts);
        }

        /// <summary>
        /// Color.Default adds nothing; any other colour adds the prefix followed by the colour's
        /// hex form.
        /// </summary>
        static string Hex(string prefix, Color color) => color.IsDefault ? "" : prefix + color.ToHex();

        /// <summary>
        /// Lazily yields the element and then each descendant depth-first, parents before children.
        /// Unlike Walk, it ignores visibility.
        /// </summary>
        static IEnumerable<Element> All(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));

        /// <summary>
        /// A finger on the view, as the phone gives it: every tap recognizer on it fires.
        /// </summary>
        static void Tap(View view)
        {
            // ToList copies the recognizers first, so a handler that adds or removes recognizers
            // does not break the loop.
            foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                recognizer.SendTapped(view);
        }

        /// <summary>
        /// Goes through the controller interface so the button raises Clicked and runs its Command,
        /// as a real press would.
        /// </summary>
        static void Click(Button button) => ((IButtonController)button).SendClicked();

        /// <summary>
        /// Because it returns the function's result, this waits until the main looper has run the
        /// function.
        /// </summary>
        static T Ui<T>(Func<T> function) => Looper.MainLooper.Send(function);

        /// <summary>
        /// Wraps the action in a function that returns 0, so the same Send call serves both forms.
        /// </summary>
        static void Ui(Action action) => Looper.MainLooper.Send(() =>
        {
            action();
            return 0;
        });

        /// <summary>
        /// Waits until the UI thread has stayed idle a little while: taps, animations and async
        /// handlers are done.
        /// </summary>
        static void WaitIdle()
        {
            // Polls every 20 ms and counts consecutive idle checks, resetting to zero on any busy
            // check. It ends after five idle checks in a row, so after at least about 100 ms of
            // quiet, and keeps looping for as long as the UI thread stays busy.
            for (var quiet = 0; quiet < 5; quiet = Looper.MainLooper.IsIdle ? quiet + 1 : 0)
                Thread.Sleep(20);
        }
    }
}
