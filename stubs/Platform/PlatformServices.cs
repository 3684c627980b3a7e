// Stands in for Xamarin.Forms' Android platform services (Forms.Init): Device.PlatformServices, Device.Info,
// the animation ticker, the system resources, the Application.Properties store and the app's storage,
// on this machine and without a screen: RuntimePlatform is "Android", a phone display as in stubs/Essentials.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Bueffeln.Platform
{
    public class PlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => !PlatformInit.MainThread.IsMainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light in this stub, where Android's platform services read the light or dark mode
        /// from the system's UI settings.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => PlatformInit.MainThread.Post(_ => action(), null);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => PlatformInit.MainThread.StartTimer(interval, callback);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        /// <summary>The text sizes of an Android phone's default theme.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 18;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default in this stub, where Android's platform services look up
        /// the named platform colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync() : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

        public void OpenUriAction(Uri uri) => Xamarin.Essentials.Launcher.OpenAsync(uri);

        public void QuitApplication() => PlatformInit.Quit();

        /// <summary>No native control measures here: a text's size is estimated from its font size and length.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = (view.GetType().GetProperty("Text")?.GetValue(view) ?? (view as Label)?.FormattedText)?.ToString() ?? "";
            var fontSize = view.GetType().GetProperty("FontSize")?.GetValue(view) as double? ?? 14;
            return new SizeRequest(TextMeter.Estimate(text, widthConstraint, fontSize));
        }
    }

    class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Width, Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Height);

        public override Size ScaledScreenSize => new Size(PixelScreenSize.Width / ScalingFactor, PixelScreenSize.Height / ScalingFactor);

        public override double ScalingFactor => Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Density;
    }

    /// <summary>Animation frames about every 16 ms on the main thread, as the phone's choreographer gives them.</summary>
    class PhoneTicker : Ticker
    {
        Timer timer;
        int pending;

        protected override void EnableTimer()
        {
            timer = timer ?? new Timer(_ =>
            {
                if (Interlocked.Exchange(ref pending, 1) == 0)
                {
                    PlatformInit.MainThread.Post(__ => { pending = 0; SendSignals(); }, null);
                }
            }, null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            var sizes = new Dictionary<string, NamedSize>
            {
                { Device.Styles.TitleStyleKey, NamedSize.Large }, { Device.Styles.SubtitleStyleKey, NamedSize.Medium },
                { Device.Styles.BodyStyleKey, NamedSize.Default }, { Device.Styles.CaptionStyleKey, NamedSize.Small },
                { Device.Styles.ListItemTextStyleKey, NamedSize.Default }, { Device.Styles.ListItemDetailTextStyleKey, NamedSize.Small },
            };
            foreach (var entry in sizes)
            {
                // Only the font size is set on each style, taken from this stub's named sizes;
                // Android's resources provider builds these styles from the theme's text
                // appearances, text color included.
                var style = new Style(typeof(Label));
                style.Setters.Add(Label.FontSizeProperty, Device.GetNamedSize(entry.Value, typeof(Label)));
                resources[entry.Key] = style;
            }
            return resources;
        }
    }

    /// <summary>Application.Properties, kept in the app folder the way Forms keeps them on the phone.</summary>
    class Deserializer : IDeserializer
    {
        const string PropertyStoreFile = "PropertyStore.forms";
        static readonly object fileLock = new object();

        string FilePath => Path.Combine(PlatformInit.AppDataFolder, PropertyStoreFile);

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            lock (fileLock)
            {
                if (!File.Exists(FilePath))
                {
                    return Task.FromResult<IDictionary<string, object>>(null);
                }
                try
                {
                    using (var stream = File.OpenRead(FilePath))
                        return Task.FromResult((IDictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(stream));
                }
                catch (Exception ex)
                {
                    PlatformInit.Record("could not read the properties: " + ex.Message);
                    return Task.FromResult<IDictionary<string, object>>(null);
                }
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            lock (fileLock)
            {
                var temp = FilePath + ".tmp";
                using (var stream = File.Create(temp))
                    new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, new Dictionary<string, object>(properties));
                File.Move(temp, FilePath, true);
            }
            return Task.CompletedTask;
        }
    }

    /// <summary>The app's storage (image cache of Forms) in the app folder.</summary>
    class AppStorage : IIsolatedStorageFile
    {
        static string Full(string path) => Path.Combine(PlatformInit.AppDataFolder, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
