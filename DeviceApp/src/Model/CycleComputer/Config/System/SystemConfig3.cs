/*
 * Manages the cycle computer's System3Table. The date format is kept in step among Value, the
 * app's DeviceAppConfig and the SyvoTor user, and the 24-hour clock only between Value and
 * SyvoTor. SyncWithSyvoTorAndDeviceAppConfigAsync pulls from SyvoTor into Value and onto the
 * device, then into the app config; SyncToSyvoTorAsync and SyncToDeviceAppConfig push Value
 * outward. DeviceAppConfig must first be loaded by that sync or by ReloadDeviceAppConfig. The time
 * zone comes from the OS in Initialize and, when automatic, in RegisterTimeZoneFromOS.
 */
using System;
using System.Threading.Tasks;
using DeviceApp.Model.SyvoTor;
using DeviceApp.Common;

using Xamarin.Forms;
using DeviceApp.Model.DeviceApp;
using CacheDataProvider;
using CacheDataProvider.Table;

using ERROR_CODE = DeviceApp.Model.BLE.CycleComputer.ERROR_CODE;

namespace DeviceApp.Model.CycleComputer.Config.System
{
    public class SystemConfig3 : SyncableTableBase<System3Table>
    {
        /// <summary>
        /// Set by SyncWithSyvoTorAndDeviceAppConfigAsync; SyncToSyvoTorAsync uploads nothing while
        /// it is null.
        /// </summary>
        private Users User { set; get; }
        /// <summary>
        /// Must be non-null before any of the cache sync helpers run, since each one reads it.
        /// </summary>
        private DeviceAppConfig DeviceAppConfig { set; get; }

        public override CYCLE_COMPUTER_CONFIGS Configs => CYCLE_COMPUTER_CONFIGS.SYSTEM3;

        public SystemConfig3(int cycomId, string bleId) : base(cycomId, bleId)
        {
        }

        public override async Task<System3Table> ReadCharacteristicAsync()
        {
            try
            {
                var table = await BleAccessor.ReadSystemConfig3Async(BleID);
                // When the device reports NONE for the automatic time zone, the cached setting is
                // kept instead. A null table throws here, which is caught and turned into a null
                // result.
                if (table.AutoTimeZone == THREE_STATE.NONE)
                {
                    table.AutoTimeZone = Value.AutoTimeZone;
                }
                return table;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return null;
        }

        public override async Task<ERROR_CODE> WriteCharacteristicAsync()
        {
            try
            {
                return await BleAccessor.WriteSystemConfig3Async(BleID, Value);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return ERROR_CODE.FAILED_COMMUNICATION;
        }

        public void Initialize(string serialNumber)
        {
            if (serialNumber.EndsWith("JP"))
            {
                // JP serials get year-month-day order, and all others get month-day-year.
                Value.DateType = DATE_TYPE.YYYYMMDD;
            }
            else
            {
                Value.DateType = DATE_TYPE.MMDDYYYY;
            }

            // The time zone ID comes from the platform service registered with Xamarin's
            // DependencyService.
            Value.TimeZone = DependencyService.Get<INativeNavigateService>().LocalTimeZoneId;

            DataProvider.RegisterCycleComputerConfig(Value, DateTime.MinValue);
        }

        private async Task<Users> GetUsersAsync()
        {
            var account = App.GetSyvoTorAccessor().GetAccount();
            Users users = null;
            if (account != null)
            {
                try
                {
                    users = await App.GetSyvoTorAccessor().GetUsersAsync();
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    throw;
                }
            }
            return users;
        }

        private DeviceAppConfig GetDeviceAppConfig()
        {
            return App.GetDeviceAppConfigAccessor().GetDeviceAppConfig();
        }

        public void ReloadDeviceAppConfig()
        {
            DeviceAppConfig = GetDeviceAppConfig();
        }

        public async Task SyncWithSyvoTorAndDeviceAppConfigAsync()
        {
            try
            {
                DeviceAppConfig = GetDeviceAppConfig();
                if (!SyvoTorAccessor.IsMaintenanceNow)
                {
                    User = await GetUsersAsync();
                }
                if (User != null)
                {
                    if (SyncFromSyvoTorCache(User))
                    {
                        await SyncToCycleComputerAsync();
                    }
                    if (SyncFromSyvoTorCache(DeviceAppConfig))
                    {
                        SyncToDeviceAppConfig();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                throw;
            }
        }

        public async Task<bool> SyncToSyvoTorAsync()
        {
            try
            {
                if (User == null)
                {
                    return true;
                }
                if (SyncToSyvoTorCache(Value))
                {
                    if (!SyvoTorAccessor.IsMaintenanceNow)
                    {
                        User = await App.GetSyvoTorAccessor().PutUsers(User);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                throw;
            }
            return true;
        }

        public bool SyncToDeviceAppConfig()
        {
            if (SyncToDeviceAppConfigCache(Value))
            {
                App.GetDeviceAppConfigAccessor().RegisteredDeviceAppConfig(DeviceAppConfig);
            }
            return true;
        }

        public bool SyncFromSyvoTorCache(Users users)
        {
            var sync = false;

            var dateType = Users.ConvertToDeviceAppDateType(users.DateFormat);
	        // A stale date format in either the device cache or the app config flags a change, but
	        // only Value is written here. The clock setting is compared against Value alone.
	        if (Value.DateType != dateType || DeviceAppConfig.DateType != dateType)
	        {
	            sync = true;
	        }
	        Value.DateType = dateType;

	        var timeType = Users.ConvertToSystem3ConfigTimeFormat(users.TimeFormat);
	        if (Value.TwentyFourHourClock != timeType)
	        {
	            sync = true;
	        }
	        Value.TwentyFourHourClock = timeType;
            return sync;
        }

        public bool SyncToSyvoTorCache(System3Table config)
        {
            var sync = false;

            var dateType = Users.ConvertToDeviceAppDateType(User.DateFormat);
            // User's date and time formats are always overwritten from config; the flag only
            // decides whether SyncToSyvoTorAsync uploads them.
            if (config.DateType != dateType || DeviceAppConfig.DateType != config.DateType)
            {
                sync = true;
            }
	        User.DateFormat = Users.ConvertToCycleSphereDateType(config.DateType);

	        // Converts SyvoTor's time format to System3 terms before comparing it with the
	        // device's 24-hour setting.
	        var timeType = Users.ConvertToSystem3ConfigTimeFormat(User.TimeFormat);
	        if (config.TwentyFourHourClock != timeType)
	        {
	            sync = true;
	        }
            User.TimeFormat = Users.ConvertToSyvoTorTimeFormat(config.TwentyFourHourClock);

			return sync;
        }

        /// <summary>
        /// Called instead of the Users overload when a DeviceAppConfig is passed; it reads and
        /// writes the DeviceAppConfig property.
        /// </summary>
        private bool SyncFromSyvoTorCache(DeviceAppConfig config)
        {
            var sync = false;
            var dateType = Users.ConvertToDeviceAppDateType(User.DateFormat);
            if (DeviceAppConfig.DateType != dateType)
            {
                sync = true;
            }
            DeviceAppConfig.DateType = dateType;
            return sync;
        }

        private bool SyncFromCycleComputer(DeviceAppConfig config)
        {
            return SyncToDeviceAppConfigCache(Value);
        }

        private bool SyncToDeviceAppConfigCache(System3Table config)
        {
            var sync = false;
            if (DeviceAppConfig.DateType != config.DateType)
            {
                sync = true;
            }
            DeviceAppConfig.DateType = config.DateType;
            return sync;
        }

        public bool RegisterTimeZoneFromOS()
        {
            // Only ON refreshes the zone from the OS, and then the result is whether the cache
            // write succeeded. OFF or NONE leave the zone unchanged and report success.
            if (Value.AutoTimeZone == THREE_STATE.ON)
            {
                var os = DependencyService.Get<INativeNavigateService>();
                var timeZone = os.LocalTimeZoneId;
                Value.TimeZone = timeZone;
                return DataProvider.RegisterCycleComputerConfig(Value, DateTime.MinValue);
            }
            return true;
        }
    }
}
