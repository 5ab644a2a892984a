/*
 * Stand-in for Xamarin.Forms.Platform.Android's platform services on a headless 360 x 640 phone:
 * Device.PlatformServices, Device.Info, the animation ticker, the system styles, the store of
 * Application.Properties and the rough measuring of native views.
 */
namespace GarriNia.DeviceStandIn
{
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

    class PlatformServices : IPlatformServices
    {
        readonly MainLoop loop;

        public PlatformServices(MainLoop loop)
        {
            this.loop = loop;
        }

        public bool IsInvokeRequired
        {
            get { return !loop.IsMainThread; }
        }

        /// <summary>
        /// Always Light in this stub, whatever the system says; on Android it follows the system's
        /// dark-theme setting.
        /// </summary>
        public OSAppTheme RequestedTheme
        {
            get { return OSAppTheme.Light; }
        }

        public string RuntimePlatform
        {
            get { return Xamarin.Forms.Device.Android; }
        }

        /// <summary>
        /// Actions posted by work of a quit app are dropped without a trace, while Android's main
        /// looper runs each action posted to it.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action)
        {
            // what a quit app left running reaches no main thread
            if (Phone.IsFromQuitApp)
            {
                return;
            }
            loop.Post(action);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            loop.StartTimer(interval, callback);
        }

        public Ticker CreateTicker()
        {
            return new PhoneTicker(loop);
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies().Concat(new[] { typeof(App).Assembly }).Distinct().ToArray();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }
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
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default:
                    return typeof(InputView).IsAssignableFrom(targetElementType) ? 18 : 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        // The phone's network reaches this machine only.
        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            // A URI that is not loopback fails with HttpRequestException before any request goes
            // out, where Android fetches from any reachable address.
            if (!uri.IsLoopback)
            {
                throw new HttpRequestException("No route to " + uri.Host);
            }
            using (var client = new HttpClient())
            {
                var bytes = await client.GetByteArrayAsync(uri, cancellationToken);
                return new MemoryStream(bytes);
            }
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new IsolatedStorage();
        }

        /// <summary>
        /// Only records the URI and shows it as a browser note; Android would start an activity to
        /// view it instead.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            Phone.Record(Phone.openedUrls, "browser", uri.ToString());
        }

        public void QuitApplication()
        {
            Phone.Note("the app quit");
        }

        /// <summary>
        /// Sizes here come from text length and fixed sizes for each kind of view, not from native
        /// views measuring themselves as on Android.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return NativeSize.Measure(view, widthConstraint, heightConstraint);
        }
    }

    // A 360 x 640 dp portrait phone at three pixels to the dp.
    class PhoneInfo : DeviceInfo
    {
        public override Size PixelScreenSize
        {
            get { return new Size(ScaledScreenSize.Width * ScalingFactor, ScaledScreenSize.Height * ScalingFactor); }
        }

        public override Size ScaledScreenSize
        {
            get { return Phone.ScreenSize; }
        }

        public override double ScalingFactor
        {
            get { return 3; }
        }
    }

    // Drives animations from the main loop about sixty times a second.
    class PhoneTicker : Ticker
    {
        readonly MainLoop loop;
        int generation;

        public PhoneTicker(MainLoop loop)
        {
            this.loop = loop;
        }

        protected override void EnableTimer()
        {
            var current = ++generation;
            loop.Animating = true;
            loop.StartTimer(TimeSpan.FromMilliseconds(16), () =>
            {
                if (current != generation)
                {
                    return false;
                }
                SendSignals();
                return current == generation;
            }, keepOnClear: true);
        }

        protected override void DisableTimer()
        {
            generation++;
            loop.Animating = false;
        }
    }

    // The named text styles of Device.Styles, with Android's sizes.
    class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            resources[Xamarin.Forms.Device.Styles.TitleStyleKey] = TextStyle(24);
            resources[Xamarin.Forms.Device.Styles.SubtitleStyleKey] = TextStyle(16);
            resources[Xamarin.Forms.Device.Styles.BodyStyleKey] = TextStyle(16);
            resources[Xamarin.Forms.Device.Styles.CaptionStyleKey] = TextStyle(12);
            resources[Xamarin.Forms.Device.Styles.ListItemTextStyleKey] = TextStyle(16);
            resources[Xamarin.Forms.Device.Styles.ListItemDetailTextStyleKey] = TextStyle(14);
            return resources;
        }

        static Style TextStyle(double size)
        {
            return new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
        }
    }

    // Keeps Application.Properties in a file in the app's personal folder, as Android's store does.
    class PropertiesStore : IDeserializer
    {
        static readonly object fileLock = new object();

        static string FilePath
        {
            get { return Path.Combine(Phone.PersonalFolder, "PropertyStore.forms"); }
        }

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            lock (fileLock)
            {
                if (!File.Exists(FilePath))
                {
                    return Task.FromResult<IDictionary<string, object>>(null);
                }
                using (var stream = File.OpenRead(FilePath))
                {
                    var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                    return Task.FromResult<IDictionary<string, object>>((Dictionary<string, object>)serializer.ReadObject(stream));
                }
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            lock (fileLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                using (var stream = File.Create(FilePath))
                {
                    var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                    serializer.WriteObject(stream, new Dictionary<string, object>(properties));
                }
            }
            return Task.CompletedTask;
        }
    }

    // The app's isolated storage: a folder in its personal folder.
    class IsolatedStorage : IIsolatedStorageFile
    {
        static string Full(string path)
        {
            return Path.Combine(Phone.PersonalFolder, "IsolatedStorage", path);
        }

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path)
        {
            return Task.FromResult(Directory.Exists(Full(path)));
        }

        public Task<bool> GetFileExistsAsync(string path)
        {
            return Task.FromResult(File.Exists(Full(path)));
        }

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
        {
            return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
        {
            return OpenFileAsync(path, mode, access, FileShare.Read);
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    // What the native views would measure: text at about half its font size a character.
    static class NativeSize
    {
        public static SizeRequest Measure(VisualElement view, double widthConstraint, double heightConstraint)
        {
            Size size;
            if (view is Label label)
            {
                var wraps = label.LineBreakMode == LineBreakMode.WordWrap || label.LineBreakMode == LineBreakMode.CharacterWrap;
                var text = label.FormattedText != null ? label.FormattedText.ToString() : label.Text;
                size = Text(text, label.FontSize, widthConstraint - label.Padding.HorizontalThickness, wraps);
                size = new Size(size.Width + label.Padding.HorizontalThickness, size.Height + label.Padding.VerticalThickness);
            }
            else if (view is Button button)
            {
                size = Text(button.Text, button.FontSize, double.PositiveInfinity, false);
                size = new Size(Math.Max(64, size.Width + 32), Math.Max(48, size.Height + 24));
            }
            else if (view is SearchBar)
            {
                size = new Size(double.IsInfinity(widthConstraint) ? 200 : widthConstraint, 48);
            }
            else if (view is Entry entry)
            {
                var text = Text(string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text, entry.FontSize, double.PositiveInfinity, false);
                size = new Size(Math.Max(80, text.Width + 16), 48);
            }
            else if (view is Editor editor)
            {
                var text = Text(editor.Text, editor.FontSize, widthConstraint - 16, true);
                size = new Size(Math.Max(80, text.Width + 16), Math.Max(48, text.Height + 16));
            }
            else if (view is Picker picker)
            {
                var text = Text(picker.SelectedItem?.ToString() ?? picker.Title, picker.FontSize, double.PositiveInfinity, false);
                size = new Size(Math.Max(80, text.Width + 16), 48);
            }
            else if (view is Switch)
            {
                size = new Size(52, 32);
            }
            else if (view is Slider)
            {
                size = new Size(100, 32);
            }
            else if (view is Image image)
            {
                size = image.Source == null || image.Source.IsEmpty ? new Size(0, 0) : new Size(48, 48);
            }
            else if (view is WebView)
            {
                size = new Size(100, 100);
            }
            else
            {
                size = new Size(40, 40);
            }
            size = new Size(Math.Min(size.Width, widthConstraint), Math.Min(size.Height, heightConstraint));
            return new SizeRequest(size, new Size(Math.Min(size.Width, 10), size.Height));
        }

        /// <summary>
        /// Each character counts as half the font size wide and each line as 1.2 times it high,
        /// whatever the font. For example, "Hello" at size 14 gives 5 × 7 = 35 wide and ceil(16.8)
        /// = 17 high. A 100-unit line that wraps in 40 takes ceil(2.5) = 3 lines.
        /// </summary>
        static Size Text(string text, double fontSize, double widthConstraint, bool wraps)
        {
            if (string.IsNullOrEmpty(text))
            {
                return new Size(0, fontSize * 1.2);
            }
            var charWidth = fontSize * 0.5;
            double width = 0;
            int lines = 0;
            foreach (var line in text.Split('\n'))
            {
                var lineWidth = line.Length * charWidth;
                if (wraps && lineWidth > widthConstraint && widthConstraint > charWidth)
                {
                    lines += (int)Math.Ceiling(lineWidth / widthConstraint);
                    lineWidth = widthConstraint;
                }
                else
                {
                    lines++;
                }
                width = Math.Max(width, lineWidth);
            }
            return new Size(Math.Ceiling(width), Math.Ceiling(lines * fontSize * 1.2));
        }
    }
}
