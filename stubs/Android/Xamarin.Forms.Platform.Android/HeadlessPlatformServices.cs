// Stands in for the Android platform's IPlatformServices, DeviceInfo and Ticker: the main thread is
// the headless phone's UiThread, sizes are plain numbers, and animations finish at once.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Headless;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class HeadlessPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !UiThread.Main.IsCurrent;

        public OSAppTheme RequestedTheme => Phone.DarkMode ? OSAppTheme.Dark : OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => UiThread.Main.Post(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => UiThread.Main.StartTimer(interval, callback);

        public Ticker CreateTicker() => new InstantTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                var text = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                    text.Append(b.ToString("x2"));
                return text.ToString();
            }
        }

        // Android's sizes in dp.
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

        // Nothing draws images here, so nothing is downloaded.
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(null);

        public IIsolatedStorageFile GetUserStoreForApplication() =>
            new FolderStorage(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), ".isolated-storage"));

        /// <summary>
        /// Shows an overlay with the address instead of opening a browser, as Xamarin.Forms on
        /// Android does.
        /// </summary>
        public void OpenUriAction(Uri uri) =>
            Phone.Show(new Overlay(OverlayKind.Browser, null, uri?.ToString(), new[] { "Close" }, null, "Close"));

        public void QuitApplication() => Phone.RequestQuit();

        /// <summary>
        /// Always returns a zero size and measures nothing, whereas the Android platform measures
        /// the native view; a layout that depends on this gets 0 by 0.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(0, 0));

        // With SystemEnabled false Xamarin.Forms ends every animation at once, as on a phone with
        // animations switched off.
        sealed class InstantTicker : Ticker
        {
            public override bool SystemEnabled => false;

            protected override void EnableTimer() => UiThread.Main.Post(() => SendFinish());

            protected override void DisableTimer()
            {
            }
        }

        sealed class FolderStorage : IIsolatedStorageFile
        {
            readonly string root;

            public FolderStorage(string root)
            {
                this.root = root;
            }

            string Full(string path) => Path.Combine(root, path);

            public Task CreateDirectoryAsync(string path)
            {
                Directory.CreateDirectory(Full(path));
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) =>
                Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
                OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
                return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
            }
        }
    }

    // A phone-sized screen: 360 x 640 dp at 3 pixels per dp, held upright.
    public sealed class HeadlessDeviceInfo : DeviceInfo
    {
        public HeadlessDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        /// <summary>
        /// Fixed sizes, where Android's DeviceInfo reads the real display.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }
}
