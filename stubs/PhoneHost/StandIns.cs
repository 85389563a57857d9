// Stand-ins for the services that the Android project (DeviceApp.Droid) hands the shared code through
// DependencyService and nothing in DeviceApp implements: ILocalize, IAppVersionAndBuild,
// IBluetoothValidator, ILocationValidator, INativeNavigateService, ISleepScreen, IANCSFork,
// IDFUService, IAltimeter, IPluginDevice. Each answers from this machine's state where it has one;
// where the phone would open a system screen, the line it prints says so.
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using CacheDataProvider;
using DeviceApp;
using DeviceApp.Model;
using DeviceApp.Model.ANCS;
using DeviceApp.Model.BLE;
using DeviceApp.Model.BLE.PMS;
using DeviceApp.Model.CycleComputer.Config.Device;
using DeviceApp.ViewModel;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.StandIn;
using Xamarin.Forms;

namespace PhoneHost
{
    public static class StandIns
    {
        public static void Register()
        {
            DependencyService.RegisterSingleton<ILocalize>(new Localize());
            DependencyService.RegisterSingleton<IAppVersionAndBuild>(new AppVersionAndBuild());
            DependencyService.RegisterSingleton<IBluetoothValidator>(new BluetoothValidator());
            DependencyService.RegisterSingleton<ILocationValidator>(new LocationValidator());
            DependencyService.RegisterSingleton<INativeNavigateService>(new NativeNavigateService());
            DependencyService.RegisterSingleton<ISleepScreen>(new SleepScreen());
            DependencyService.RegisterSingleton<IANCSFork>(new ANCSFork());
            DependencyService.RegisterSingleton<IDFUService>(new DFUService());
            DependencyService.RegisterSingleton<IAltimeter>(new Altimeter());
            DependencyService.RegisterSingleton<IPluginDevice>(new PluginDevice());
        }
    }

    /// <summary>The phone's language: this machine's culture.</summary>
    sealed class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo() => CultureInfo.CurrentUICulture;

        public void SetLocale(CultureInfo culture)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = culture;
        }
    }

    /// <summary>The package's version (the DeviceApp assembly's), and an Android phone named after this machine.</summary>
    sealed class AppVersionAndBuild : IAppVersionAndBuild
    {
        static readonly Version Version = typeof(IAppVersionAndBuild).Assembly.GetName().Version;

        public string AppVersion => Version.ToString(3);
        public string BuildNumber => Version.Revision.ToString();
        public string AppVersionAndBuildNumber => AppVersion + "." + BuildNumber;
        // The code reads the Android major version from the text after "Android ".
        public string OSVersion => "Android 13";
        public string Model => "PhoneHost";
        public string AppName => "DeviceApp";
        public string PlatformUniqueID => File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
        public string DeviceName => Environment.MachineName;
    }

    /// <summary>DeviceApp.Droid's BluetoothValidator asks the user to turn Bluetooth on and reports true.</summary>
    sealed class BluetoothValidator : IBluetoothValidator
    {
        public bool Validate()
        {
            Console.WriteLine("(the phone asks to turn Bluetooth on)");
            return true;
        }

        public Task<bool> Refresh() => Task.FromResult(Validate());
    }

    /// <summary>Location is on and allowed here, so nothing is asked.</summary>
    sealed class LocationValidator : ILocationValidator
    {
        public bool IsEnableLocationSetting => true;
        public bool IsPermittedLocationAccess => true;
        public Task PermitLocationAccess() => Task.CompletedTask;
        public Task EnableLocationSetting() => Task.CompletedTask;
    }

    /// <summary>This machine's time zone and screen; no drawables and no battery optimisation here.</summary>
    sealed class NativeNavigateService : INativeNavigateService
    {
        public string LocalTimeZoneId => TimeZoneInfo.Local.Id;
        public bool IsIgnoringBatteryOptimizationsForAndroid => true;
        public float GetDeviceFontScale() => 1f;
        public float GetDeviceDensity() => (float)Device.Info.ScalingFactor;
        public bool ExistsResource(string image) => false;
        public void CheckDozeWhiteList() { }
        public void ShowWebPageWithExternalBrowzer(string url) => Browser.Open(url);

        public bool OpenPDFWithOtherViewerForAndroid(string uri)
        {
            Console.WriteLine("(the phone's PDF viewer opens " + uri + ")");
            return true;
        }

        // An unknown id gives GMT, as Java's TimeZone does.
        public string ConvertTimeZoneIdToDisplayName(string timeZoneId) =>
            TimeZoneInfo.TryFindSystemTimeZoneById(timeZoneId, out var zone) ? zone.StandardName : "GMT";
    }

    /// <summary>DeviceApp.Droid's SleepScreen holds a wake lock: here only the state is kept.</summary>
    sealed class SleepScreen : ISleepScreen
    {
        public bool KeptOn { get; private set; }
        public void EnableSleep() => KeptOn = false;
        public void DisableSleep() => KeptOn = true;
    }

    /// <summary>DeviceApp.Droid's ANCSAgentFork: notification access is granted; notifications are delivered while listening.</summary>
    sealed class ANCSFork : IANCSFork
    {
        public event EventHandler<NotificationEventArgs> Notification;
        public bool EnableAccessToNotification => true;
        public bool Listening { get; private set; }

        public void Start(IncomingNotification incommingNotification) => Listening = incommingNotification != null && incommingNotification.Value.Validation;
        public void ToSetting() => Console.WriteLine("(the phone opens the notification access settings)");

        /// <summary>As ANCSAgentFork.Notify, which MyNotificationReceiver calls while the fork listens.</summary>
        public void Notify(ANCS_CATEGORY category, string title, string content, string displayName) =>
            Notification?.Invoke(this, new NotificationEventArgs(category, title, content, displayName));
    }

    /// <summary>
    /// The phone's DFU library (Nordic's, outside code): sends the package's image (manifest.json names
    /// the .bin and the .dat init packet) in 20-byte packets, reporting the share sent, then validates it
    /// as the sensor's bootloader does: the init packet's CRC-16 must match the image. A valid image
    /// leaves the sensor running the init packet's application version (1002: "1.002"); any other
    /// package ends aborted, reported as the caller's own failures are.
    /// </summary>
    sealed class DFUService : IDFUService
    {
        DFUState state = DFUState.INIT;
        public event EventHandler<FirmwareUpdateBLEEventArgs> ProgressEvent;

        public async Task<bool> UpdateFirmwareAsync(string filePath, IAdapter adapter, IDevice device)
        {
            void Report(PMS_OPERATION operation, int progress, ERROR error)
                => ProgressEvent?.Invoke(this, new FirmwareUpdateBLEEventArgs(device.Id.ToString(), device.Name, operation, progress, error, new PMSError()));
            byte[] image = null, init = null;
            try
            {
                using (var zip = ZipFile.OpenRead(filePath))
                {
                    var application = JsonNode.Parse(zip.GetEntry("manifest.json").Open())["manifest"]["application"];
                    image = Read(zip, (string)application["bin_file"]);
                    init = Read(zip, (string)application["dat_file"]);
                }
            }
            catch (Exception e) { Console.Error.WriteLine("DFU: " + e.Message); }
            // Init packet: device type, revision (u16 each), application version (u32), soft-device count
            // and list (u16 each), CRC-16 of the image.
            if (image == null || init == null || init.Length < 12 || init.Length != 12 + 2 * BitConverter.ToUInt16(init, 8))
            {
                state = DFUState.Aborted;
                Report(PMS_OPERATION.PMS_OPE_START, int.MaxValue, ERROR.UNKNOWN_ERROR);
                return false;
            }
            state = DFUState.Uploading;
            Report(PMS_OPERATION.PMS_OPE_START, 0, ERROR.SUCCESS);
            for (int sent = 0; sent < image.Length; )
            {
                await Task.Delay(20);
                int before = sent * 100 / image.Length;
                sent = Math.Min(image.Length, sent + 20);
                if (sent * 100 / image.Length != before) Report(PMS_OPERATION.PMS_OPE_NOTIFY, sent * 100 / image.Length, ERROR.SUCCESS);
            }
            state = DFUState.Validating;
            if (Crc16(image) != BitConverter.ToUInt16(init, init.Length - 2))
            {
                state = DFUState.Aborted;
                Report(PMS_OPERATION.PMS_OPE_START, int.MaxValue, ERROR.UNKNOWN_ERROR);
                return false;
            }
            uint version = BitConverter.ToUInt32(init, 4);
            if (device is PedallingSensorStandIn sensor)
            {
                sensor.FirmwareVersion = $"{version / 1000}.{version % 1000:000}";
                sensor.Save();
            }
            state = DFUState.Completed;
            Report(PMS_OPERATION.PMS_OPE_STOP, 100, ERROR.SUCCESS);
            return true;
        }

        static byte[] Read(ZipArchive zip, string name)
        {
            using (var stream = new MemoryStream())
            {
                zip.GetEntry(name).Open().CopyTo(stream);
                return stream.ToArray();
            }
        }

        // CRC-16-CCITT (initial 0xFFFF), as the DFU bootloader computes it.
        static ushort Crc16(byte[] data)
        {
            ushort crc = 0xFFFF;
            foreach (byte b in data)
            {
                crc = (ushort)((crc >> 8) | (crc << 8));
                crc ^= b;
                crc ^= (ushort)((crc & 0xFF) >> 4);
                crc ^= (ushort)(crc << 12);
                crc ^= (ushort)((crc & 0xFF) << 5);
            }
            return crc;
        }

        public void DeviceDisconnected() { }
        public DFUState GetDFUState() => state;
    }

    /// <summary>No pressure sensor here: double.MaxValue, the caller's "no reading".</summary>
    sealed class Altimeter : IAltimeter
    {
        public Task<double> GetPressureAsync() => Task.FromResult(double.MaxValue);
    }

    /// <summary>The phone's list of paired cycle computers: none on this machine.</summary>
    sealed class PluginDevice : IPluginDevice
    {
        public bool IsDeviceExists(string uuid) => false;
    }
}
