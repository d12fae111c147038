// Stand-in for the Xamarin.Forms Android platform (Forms.Init, FormsAppCompatActivity and the platform
// services behind Device), which is not served here: it runs the app headless on the main looper.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Android.Content.Context activity, Bundle bundle)
        {
            Device.PlatformServices = new Platform.Android.PlatformServices();
            Device.Info = new Platform.Android.HeadlessDeviceInfo();
            // The idiom is always Phone in this stub, whereas Forms.Init on Android picks Tablet
            // or Phone from the screen's smallest width.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new Platform.Android.SystemResourcesProvider());
            DependencyService.RegisterSingleton<IDeserializer>(new Platform.Android.PropertiesDeserializer());
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application application;
        Screen screen;

        protected void LoadApplication(Application app)
        {
            application = app;
            screen = new Screen(app);
            app.SendStart();
        }

        /// <summary>
        /// No OnResume override is given, so the app never receives SendResume after SendSleep,
        /// unlike FormsAppCompatActivity, which sends resume when the activity returns.
        /// </summary>
        protected override void OnStop()
        {
            application?.SendSleep();
        }

        protected override void OnDestroy()
        {
            screen?.Dispose();
        }
    }

    public class HeadlessDeviceInfo : DeviceInfo
    {
        static Xamarin.Essentials.DisplayInfo Display => Xamarin.Essentials.DeviceDisplay.MainDisplayInfo;

        public override Size PixelScreenSize => new Size(Display.Width, Display.Height);

        public override Size ScaledScreenSize => new Size(Display.Width / Display.Density, Display.Height / Display.Density);

        public override double ScalingFactor => Display.Density;
    }

    public class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// This stub gives an empty dictionary, so Device.Styles such as BodyStyle stay undefined,
        /// unlike the Android provider, which fills them from the theme.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Keeps Application.Properties in the app's private folder, as the Android platform does.</summary>
    public class PropertiesDeserializer : IDeserializer
    {
        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "PropertyStore.forms");

        static DataContractSerializer Serializer => new DataContractSerializer(typeof(Dictionary<string, object>));

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(FilePath))
                return Task.FromResult<IDictionary<string, object>>(null);
            using (var stream = File.OpenRead(FilePath))
                return Task.FromResult<IDictionary<string, object>>((Dictionary<string, object>)Serializer.ReadObject(stream));
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            using (var stream = File.Create(FilePath))
                Serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            return Task.CompletedTask;
        }
    }

    public class PlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

        public OSAppTheme RequestedTheme => Xamarin.Essentials.AppInfo.RequestedTheme == Xamarin.Essentials.AppTheme.Dark ? OSAppTheme.Dark : OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

        public Ticker CreateTicker() => new TimerTicker();

        public System.Reflection.Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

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
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// The cancellation token is ignored here, so cancelling does not stop the download as it
        /// does on Android.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri);

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

        /// <summary>
        /// The URI is only written to the console, whereas Android opens it in an external app such
        /// as the browser.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("[browser] " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Looper.MainLooper.Post(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication() => global::Android.App.ActivityThread.Stop();

        /// <summary>What a native view measures: text by its length and font size, controls by their usual size.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Sizes are estimated here from text length, font size and fixed control sizes,
            // whereas Android's renderers measure the real native view.
            Size size;
            switch (view)
            {
                case Label label:
                    size = MeasureText(label.Text ?? label.FormattedText?.ToString(), label.FontSize, widthConstraint, label.LineBreakMode);
                    break;
                case Button button:
                    size = MeasureText(button.Text, button.FontSize, double.PositiveInfinity, LineBreakMode.NoWrap);
                    size = new Size(size.Width + 32, Math.Max(48, size.Height + 24));
                    break;
                case Entry entry:
                    size = new Size(Math.Max(100, MeasureText(entry.Text ?? entry.Placeholder, entry.FontSize, double.PositiveInfinity, LineBreakMode.NoWrap).Width + 20), 48);
                    break;
                case Stepper _:
                    size = new Size(110, 40);
                    break;
                case WebView _:
                case ListView _:
                case CarouselView _:
                    size = new Size(double.IsInfinity(widthConstraint) ? 360 : widthConstraint, 300);
                    break;
                default:
                    size = new Size(24, 24);
                    break;
            }
            return new SizeRequest(new Size(Math.Min(size.Width, widthConstraint), Math.Min(size.Height, heightConstraint)));
        }

        static Size MeasureText(string text, double fontSize, double widthConstraint, LineBreakMode mode)
        {
            if (string.IsNullOrEmpty(text))
                return new Size(0, fontSize * 1.2);
            var width = text.Length * fontSize * 0.55;
            var lines = 1;
            if (mode == LineBreakMode.WordWrap || mode == LineBreakMode.CharacterWrap)
            {
                if (!double.IsInfinity(widthConstraint) && widthConstraint > 0 && width > widthConstraint)
                {
                    lines = (int)Math.Ceiling(width / widthConstraint);
                    width = widthConstraint;
                }
            }
            return new Size(width, lines * fontSize * 1.2);
        }

        /// <summary>The app's own storage: a folder in the app's private folder.</summary>
        sealed class AppStorage : IIsolatedStorageFile
        {
            static string Full(string path) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "isolated", path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        sealed class TimerTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer() => timer = new Timer(_ => Looper.MainLooper.Post(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }
    }
}
