// The phone: launches the app's MainLauncher activity, runs its UI loop, shows alerts, popups and web
// pages, and carries out the user's commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost
{
    public sealed class Phone
    {
        static Phone current;
        static readonly HttpClient browser = new HttpClient();

        readonly Looper looper = Looper.MainLooper;
        readonly List<AlertArguments> alerts = new List<AlertArguments>();
        readonly Dictionary<WebView, string> loaded = new Dictionary<WebView, string>();
        readonly Dictionary<WebView, string> bodies = new Dictionary<WebView, string>();
        Screen screen;

        public bool IsClosed { get; private set; }

        /// <summary>
        /// Starts the app as Android does: the launcher activity of the app's Android head.
        /// </summary>
        public static Phone Start()
        {
            var launcher = typeof(VirtualWaiter.Droid.Resource).Assembly.GetTypes()
                .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            current?.Stop();
            // Android gives the app its files folder when it is installed.
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            var phone = current = new Phone();
            // Alerts are only recorded and printed here, while Xamarin.Forms on Android answers
            // the same message by showing an AlertDialog; each one waits until an ok, cancel or
            // back command settles it.
            MessagingCenter.Subscribe<Page, AlertArguments>(phone, Page.AlertSignalName, (page, alert) => phone.ShowAlert(alert));
            PopupNavigation.Instance.Pushed += phone.OnPopupPushed;
            Android.App.Application.Context.StartActivity(launcher);
            phone.WaitIdle();
            return phone;
        }

        void Stop()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            PopupNavigation.Instance.Pushed -= OnPopupPushed;
            looper.Send(() =>
            {
                while (PopupNavigation.Instance.PopupStack.Count > 0)
                    PopupNavigation.Instance.PopAsync(false);
                alerts.ForEach(a => a.SetResult(false));
                return 0;
            });
        }

        void ShowAlert(AlertArguments alert)
        {
            lock (alerts)
                alerts.Add(alert);
            Console.WriteLine($"alert: {alert.Title}: {alert.Message}");
        }

        void OnPopupPushed(object sender, PopupNavigationEventArgs e)
        {
            var popup = new Screen();
            popup.Page(e.Page);
            Console.WriteLine("popup: " + string.Join(" / ", popup.ToString().Split('\n').Skip(1).Select(l => l.Trim())));
        }

        /// <summary>
        /// Carries out one command and returns the screen after it.
        /// </summary>
        public string Do(string command)
        {
            var parts = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var verb = parts[0];
            try
            {
                switch (verb)
                {
                    case "tap":
                    case "type":
                    case "pick":
                        var item = screen?[int.Parse(parts[1])] ?? throw new ArgumentException("no element " + parts[1]);
                        var action = verb == "tap" ? item.Tap : verb == "type" ? Apply(item.Type, parts) : Apply(item.Pick, parts);
                        looper.Post(action ?? throw new ArgumentException($"element {parts[1]} cannot be used with {verb}"));
                        break;
                    case "back":
                        looper.Post(Back);
                        break;
                    case "menu":
                        looper.Post(() => ((Shell)Xamarin.Forms.Application.Current.MainPage).FlyoutIsPresented = true);
                        break;
                    case "go":
                        var route = parts[1];
                        looper.Post(async () =>
                        {
                            try { await Shell.Current.GoToAsync(route); }
                            catch (Exception e) { Console.WriteLine("go: " + e.Message); }
                        });
                        break;
                    case "scan":
                        var code = command.Trim().Substring(5);
                        var scanner = looper.Send(() => Shell.Current.CurrentPage as ZXing.Net.Mobile.Forms.ZXingScannerPage);
                        if (scanner == null)
                        {
                            Console.WriteLine("no camera is open");
                            break;
                        }
                        // As a camera does, the code is read on several frames in a row, off the UI thread.
                        try
                        {
                            for (var frame = 0; frame < 3; frame++)
                                scanner.RaiseScanResult(new ZXing.Result(code, null, null, ZXing.BarcodeFormat.QR_CODE));
                        }
                        catch (Exception e)
                        {
                            // As on the UI thread, the crash is shown.
                            Console.WriteLine("app crashed: " + e.GetType().Name + ": " + e.Message);
                        }
                        break;
                    case "ok":
                    case "cancel":
                        Answer(verb == "ok");
                        break;
                    default:
                        return "unknown command: " + command + Environment.NewLine + screen;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                return e.Message + Environment.NewLine + screen;
            }
            WaitIdle();
            return Screen();
        }

        static Action Apply(Action<string> action, string[] parts)
        {
            if (action == null)
                return null;
            var value = parts.Length > 2 ? parts[2] : "";
            return () => action(value);
        }

        void Answer(bool accept)
        {
            AlertArguments alert;
            lock (alerts)
            {
                alert = alerts.LastOrDefault() ?? throw new ArgumentException("no alert is open");
                alerts.Remove(alert);
            }
            looper.Post(() => alert.SetResult(accept));
        }

        /// <summary>
        /// The back key: it closes what is on top, or goes back in the app.
        /// </summary>
        void Back()
        {
            if (alerts.Count > 0)
            {
                Answer(false);
                return;
            }
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                if (!popups.Last().SendBackButtonPressed())
                    PopupNavigation.Instance.PopAsync();
                return;
            }
            var main = Xamarin.Forms.Application.Current.MainPage;
            if (main is Shell shell && shell.FlyoutIsPresented)
                shell.FlyoutIsPresented = false;
            else if (main.Navigation.ModalStack.Count > 0)
                main.Navigation.PopModalAsync();
            else if (!main.SendBackButtonPressed())
            {
                // The activity is not finished here, unlike Android, where a back press that
                // nothing handles closes it; the app keeps running and only IsClosed is set.
                IsClosed = true;
                Console.WriteLine("app closed");
            }
        }

        /// <summary>
        /// Waits until the app has nothing left to do: no work queued, no request running, and no
        /// async method unfinished unless it waits for an alert's answer.
        /// </summary>
        public void WaitIdle()
        {
            var watch = Stopwatch.StartNew();
            var quiet = 0;
            while (quiet < 5 && watch.Elapsed < TimeSpan.FromSeconds(30))
            {
                Thread.Sleep(10);
                bool waitingForAlert;
                lock (alerts)
                    waitingForAlert = alerts.Count > 0;
                quiet = looper.IsIdle || waitingForAlert && looper.IsWaitingForUser ? quiet + 1 : 0;
            }
        }

        /// <summary>
        /// The screen as text. Drawing a page can start its work (a page shown for the first time
        /// appears, a web page loads), so it is drawn again once that work is done.
        /// </summary>
        public string Screen()
        {
            for (var round = 0; round < 5; round++)
            {
                var startedWork = looper.Send(() =>
                {
                    var before = looper.WorkStarted;
                    screen = Draw();
                    var loads = screen.WebViews.Where(w => w.Source is UrlWebViewSource source && (!loaded.TryGetValue(w, out var url) || url != source.Url)).ToList();
                    loads.ForEach(Load);
                    return looper.WorkStarted != before;
                });
                if (!startedWork)
                    break;
                WaitIdle();
            }
            return screen.ToString();
        }

        Screen Draw()
        {
            var screen = new Screen();
            var main = Xamarin.Forms.Application.Current?.MainPage;
            AlertArguments alert;
            lock (alerts)
                alert = alerts.LastOrDefault();
            if (alert != null)
                screen.Alert(alert.Title, alert.Message, alert.Accept, alert.Cancel);
            else if (PopupNavigation.Instance.PopupStack.Count > 0)
                screen.Page(PopupNavigation.Instance.PopupStack.Last());
            else if (main == null)
                screen.Page(new ContentPage { Title = "(starting)" });
            else if (main.Navigation.ModalStack.Count > 0)
                screen.Page(main.Navigation.ModalStack.Last());
            else if (main is Shell shell)
            {
                shell.IsPlatformEnabled = true;
                if (shell.FlyoutIsPresented)
                    screen.Flyout(shell);
                else
                {
                    // The platform creates the current page when it shows it; that is when it appears.
                    var content = shell.CurrentItem?.CurrentItem?.CurrentItem;
                    if (content != null)
                        ((IShellContentController)content).GetOrCreateContent();
                    screen.ShellPage(shell, shell.CurrentPage);
                }
            }
            else
                screen.Page(main);
            return screen;
        }

        /// <summary>
        /// Loads a web view's page over the network (https pages as http, through the proxy),
        /// follows redirects, and tells the page where it ended up.
        /// </summary>
        void Load(WebView webView)
        {
            var url = ((UrlWebViewSource)webView.Source).Url;
            loaded[webView] = url;
            var controller = (IWebViewController)webView;
            // Only the script document.body.innerHTML is answered here, with the body fetched in
            // Load (null until it arrives); any other script gives null, whereas a real WebView
            // runs the script in the page.
            if (!bodies.ContainsKey(webView))
                controller.EvaluateJavaScriptRequested += script =>
                    Task.FromResult(script == "document.body.innerHTML" && bodies.TryGetValue(webView, out var body) ? body : null);
            bodies[webView] = null;
            controller.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, webView.Source, url));
            looper.Post(async () =>
            {
                var final = url;
                var result = WebNavigationResult.Success;
                try
                {
                    var response = await browser.GetAsync(Regex.Replace(url, "^https://", "http://"));
                    final = response.RequestMessage.RequestUri.ToString();
                    var html = await response.Content.ReadAsStringAsync();
                    var match = Regex.Match(html, "<body[^>]*>(.*)</body>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    bodies[webView] = match.Success ? match.Groups[1].Value : html;
                    Console.WriteLine("web: " + final);
                }
                catch (HttpRequestException e)
                {
                    result = WebNavigationResult.Failure;
                    Console.WriteLine("web: " + url + " failed: " + e.Message);
                }
                if (final != url)
                {
                    loaded[webView] = final;
                    webView.Source = final;
                }
                controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, webView.Source, final, result));
            });
        }
    }
}
