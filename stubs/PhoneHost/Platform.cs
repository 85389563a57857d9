// The part of Xamarin.Forms' Android platform that the shared code needs when no renderer exists
// (what Forms.Init and LoadApplication set up on the phone): the platform services on the UI
// thread, a ticker, the device info, the system resources, Application.Properties in a file,
// the alert / action-sheet / prompt dialogs, IsPlatformEnabled on every page as it is added, and
// the scroll a ScrollView asks its renderer for.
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

namespace PhoneHost
{
    public static class Platform
    {
        public static UiThread Ui { get; private set; }

        /// <summary>The open dialogs (AlertArguments, ActionSheetArguments, PromptArguments), the last on top.</summary>
        public static readonly List<object> Dialogs = new List<object>();

        /// <summary>What Forms.Init does on the phone; the app's data go under dataFolder.</summary>
        public static void Init(string dataFolder)
        {
            // .NET reads LocalApplicationData from XDG_DATA_HOME: the app's own folder, as on the phone.
            Directory.CreateDirectory(dataFolder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataFolder);
            Ui = new UiThread();
            Device.PlatformServices = new Services();
            Device.Info = new Screen360x640();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new List<string>());
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertyStore>();
            MessagingCenter.Subscribe<Page, AlertArguments>(Dialogs, Page.AlertSignalName, (p, a) => Open(a, a.Result.Task));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Dialogs, Page.ActionSheetSignalName, (p, a) => Open(a, a.Result.Task));
            MessagingCenter.Subscribe<Page, PromptArguments>(Dialogs, Page.PromptSignalName, (p, a) => Open(a, a.Result.Task));
        }

        static void Open(object dialog, Task answered)
        {
            lock (Dialogs) Dialogs.Add(dialog);
            answered.ContinueWith(_ => { lock (Dialogs) Dialogs.Remove(dialog); }, TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>Marks the element and all below it as shown on the platform, and what is added to it later.</summary>
        public static void EnableAll(Element element)
        {
            element.DescendantAdded -= OnDescendantAdded;
            element.DescendantAdded += OnDescendantAdded;
            Enable(element);
        }

        static void OnDescendantAdded(object sender, ElementEventArgs e) => Enable(e.Element);

        static void OnScrollToRequested(object sender, ScrollToRequestedEventArgs e)
        {
            var scroll = (ScrollView)sender;
            var to = e.Mode == ScrollToMode.Element ? scroll.GetScrollPositionForElement((VisualElement)e.Element, e.Position) : new Point(e.ScrollX, e.ScrollY);
            ((IScrollViewController)scroll).SetScrolledPosition(to.X, to.Y);
            ((IScrollViewController)scroll).SendScrollFinished();
        }

        static void Enable(Element element)
        {
            if (element is VisualElement visual)
                visual.IsPlatformEnabled = true;
            if (element is ScrollView scroll)
            {
                // The scroll renderer's part: a requested scroll moves there and reports it done.
                scroll.ScrollToRequested -= OnScrollToRequested;
                scroll.ScrollToRequested += OnScrollToRequested;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Enable(child);
        }

        sealed class Services : IPlatformServices
        {
            public bool IsInvokeRequired => !Ui.IsCurrent;
            public string RuntimePlatform => Device.Android;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public void BeginInvokeOnMainThread(Action action) => Ui.Post(action);
            public Ticker CreateTicker() => new UiTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage here");
            public void OpenUriAction(Uri uri) => Console.WriteLine("(the phone opens " + uri + ")");
            public void QuitApplication() => Console.WriteLine("(the app quits)");

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Ui.Post(() =>
                {
                    if (callback())
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else
                        timer.Dispose();
                }), null, interval, Timeout.InfiniteTimeSpan);
            }

            // Android's sizes for the named font sizes.
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
                NamedSize.Caption => 12, NamedSize.Title => 24, NamedSize.Header => 14, _ => 16,
            };

            // No native controls measure here: a text takes 8 by 20 a character, anything else 20 by 20.
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as InputView)?.Text;
                var width = Math.Min(widthConstraint, text == null ? 20 : 8 * text.Length);
                return new SizeRequest(new Size(width, 20));
            }
        }

        /// <summary>Drives animations: while any runs, signals every 16 ms on the UI thread.</summary>
        sealed class UiTicker : Ticker
        {
            Timer timer;
            int pending;

            protected override void EnableTimer() => timer = new Timer(_ =>
            {
                if (Interlocked.Exchange(ref pending, 1) == 0)
                    Ui.Post(() => { pending = 0; SendSignals(-1); });
            }, null, 0, 16);

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }

        sealed class Screen360x640 : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        sealed class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>Application.Properties in the app's data folder, written as Forms' Android store writes it.</summary>
        sealed class PropertyStore : IDeserializer
        {
            static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PropertyStore.forms");
            static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

            public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.Run(() =>
            {
                if (!File.Exists(FilePath))
                    return (IDictionary<string, object>)null;
                try
                {
                    using (var stream = File.OpenRead(FilePath))
                        return (IDictionary<string, object>)Serializer.ReadObject(stream);
                }
                catch (Exception e)
                {
                    Log.Warning("PropertyStore", "Could not read the Application properties: " + e.Message);
                    return null;
                }
            });

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                var copy = new Dictionary<string, object>(properties);
                return Task.Run(() =>
                {
                    try
                    {
                        using (var stream = File.Create(FilePath + ".tmp"))
                            Serializer.WriteObject(stream, copy);
                        File.Move(FilePath + ".tmp", FilePath, true);
                    }
                    catch (Exception e)
                    {
                        // As on the phone: a value that can't be written leaves the last file as it was.
                        Log.Warning("PropertyStore", "Could not write the Application properties: " + e.Message);
                    }
                });
            }
        }
    }
}
