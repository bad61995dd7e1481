// Stand-in for the Forms platform of Xamarin.Forms.Platform.Android: Forms.Init gives Xamarin.Forms
// its platform services on the main looper, and FormsAppCompatActivity starts the application.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            if (IsInitialized)
                return;
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneDeviceInfo();
            // Always Phone here, whereas Xamarin.Forms on Android picks Tablet when the screen's
            // smallest width is at least 600 dp.
            Device.SetIdiom(TargetIdiom.Phone);
            // The accent of the Material light theme that the activities use.
            Color.SetAccent(Color.FromHex("#009688"));
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            // Renderers from [assembly: ExportRenderer] and services from [assembly: Dependency].
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }

        sealed class PlatformServices : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient();

            public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// Always Light in this stub; Xamarin.Forms on Android reads the device's night mode
            /// setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

            public Ticker CreateTicker() => new LooperTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            /// <summary>
            /// Android's text sizes in sp.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Title: return 24;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                var response = await http.GetAsync(uri, cancellationToken);
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync() : null;
            }

            public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorage();

            /// <summary>
            /// The phone hands tel:, mailto: and web links to another app; here they are printed.
            /// </summary>
            public void OpenUriAction(Uri uri) => Console.WriteLine("open: " + uri);

            public void QuitApplication() => Console.WriteLine("app closed");

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Looper.MainLooper.Post(() =>
                {
                    if (!callback())
                        timer.Dispose();
                }), null, interval, interval);
            }

            /// <summary>
            /// Nothing is drawn here, so a view is as big as it asks to be, or 40 by a line of text.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                var width = view.WidthRequest >= 0 ? view.WidthRequest : Math.Min(widthConstraint, 40);
                var height = view.HeightRequest >= 0 ? view.HeightRequest : Math.Min(heightConstraint, 20);
                return new SizeRequest(new Size(width, height));
            }
        }

        /// <summary>
        /// Sends the animation signals on the main looper about 60 times a second while enabled.
        /// </summary>
        sealed class LooperTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer()
            {
                timer = new Timer(_ => Looper.MainLooper.Post(() => SendSignals()), null, 0, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }

        sealed class PhoneDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// A fixed 1080 by 2340 pixel screen at 2.625 scale, so the scaled size is about 411 by
            /// 891; the real device info reads the display metrics and updates them when the screen
            /// rotates.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 2340);

            public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 2340 / ScalingFactor);

            public override double ScalingFactor => 2.625;
        }

        sealed class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                var resources = new ResourceDictionary();
                void Add(string key, double size) => resources.Add(key, new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } });
                Add(Device.Styles.TitleStyleKey, 24);
                Add(Device.Styles.SubtitleStyleKey, 16);
                Add(Device.Styles.BodyStyleKey, 16);
                Add(Device.Styles.CaptionStyleKey, 12);
                Add(Device.Styles.ListItemTextStyleKey, 16);
                Add(Device.Styles.ListItemDetailTextStyleKey, 14);
                return resources;
            }
        }

        /// <summary>
        /// The app's own storage, a folder under its files directory.
        /// </summary>
        sealed class IsolatedStorage : IIsolatedStorageFile
        {
            static string Full(string path) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".forms", path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Full(path), mode, access));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>
        /// Starts the application as Android does: it becomes current, its main page is shown and
        /// OnStart runs.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            // No native renderers are built for the main page, which is only marked
            // platform-enabled, and SendStart runs at once instead of when the activity reaches
            // its started state, as it does in Xamarin.Forms.
            Application.Current = application;
            if (application.MainPage != null)
                application.MainPage.IsPlatformEnabled = true;
            application.SendStart();
        }
    }
}
