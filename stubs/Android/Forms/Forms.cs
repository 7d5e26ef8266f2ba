// Stand-in for Xamarin.Forms' Android platform start-up (Forms.Init and its platform services).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Newtonsoft.Json;
using StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static Context Context { get; private set; }

        /// <summary>The folder where Application.Properties are kept.</summary>
        internal static string StorageFolder;

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesFile>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            PhoneNetwork.Connect();
        }

        class PlatformServices : IPlatformServices
        {
            static readonly string[] schemes = { "http", "https", "sms", "tel", "mailto", "geo", "market" };

            public bool IsInvokeRequired => !MainThread.IsMain;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// Always Light here, whatever the system's dark mode setting; Xamarin.Forms on Android
            /// reads the device's night mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public void BeginInvokeOnMainThread(Action action) => MainThread.Post(action);
            public Ticker CreateTicker() => new PhoneTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }

            /// <summary>
            /// Fixed sizes that ignore the element type and useOldSizes: Micro gives 10, Small 12,
            /// Large 22, and Default, Medium and any other 16; Xamarin.Forms on Android takes both
            /// into account.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
                size == NamedSize.Micro ? 10 : size == NamedSize.Small ? 12 : size == NamedSize.Large ? 22 : 16;

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
                await PhoneNetwork.Client.GetStreamAsync(uri, cancellationToken);

            public IIsolatedStorageFile GetUserStoreForApplication() => new AppStore();

            /// <summary>An intent for the URI: the phone's apps handle these schemes; any other has no app.</summary>
            public void OpenUriAction(Uri uri)
            {
                // No activity starts here: a scheme in the fixed list only leaves a note in
                // PhoneState, where Xamarin.Forms starts an intent for the URI.
                if (!schemes.Contains(uri.Scheme))
                    throw new InvalidOperationException("No Activity found to handle " + uri);
                PhoneState.Show("Opened " + uri);
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback) => MainThread.StartTimer(interval, callback);
            public void QuitApplication() { }

            /// <summary>A rough measure: 8 units a character on one line, 40 units square for views without text.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                // Xamarin.Forms measures the native view; here only the text counts, so a Label
                // with text Hello gives 40 by 20 under a width of 300, and 30 by 20 under a width
                // of 30.
                var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text;
                var size = text == null ? new Size(40, 40) : new Size(Math.Min(widthConstraint, 8 * text.Length), 20);
                return new SizeRequest(size);
            }
        }

        /// <summary>The app's private files (Forms keeps its image cache there), in the phone's storage folder.</summary>
        class AppStore : IIsolatedStorageFile
        {
            static string Full(string path) => System.IO.Path.Combine(StorageFolder, "files", path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult((DateTimeOffset)File.GetLastWriteTime(Full(path)));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        class PhoneTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer() =>
                timer = new Timer(_ => MainThread.Post(() => SendSignals(16)), null, 16, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }

        class PhoneDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// Fixed screen figures, rather than the device's display metrics.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>Keeps Application.Properties in a file of the phone's storage folder, with each value's type.</summary>
        class PropertiesFile : IDeserializer
        {
            static string Path => System.IO.Path.Combine(StorageFolder, "properties.json");

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                IDictionary<string, object> properties = new Dictionary<string, object>();
                if (File.Exists(Path))
                    foreach (var entry in JsonConvert.DeserializeObject<Dictionary<string, string[]>>(File.ReadAllText(Path)))
                        properties[entry.Key] = Convert.ChangeType(entry.Value[1], Type.GetType(entry.Value[0]));
                return Task.FromResult(properties);
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                var entries = properties.Where(p => p.Value != null).ToDictionary(p => p.Key, p => new[] { p.Value.GetType().FullName, Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture) });
                File.WriteAllText(Path, JsonConvert.SerializeObject(entries));
                return Task.CompletedTask;
            }
        }
    }
}
