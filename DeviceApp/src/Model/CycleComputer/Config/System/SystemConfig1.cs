/*
 * Keeps the unit system consistent among the cycle computer's System1Table in Value, the app's
 * DeviceAppConfig and the SyvoTor user's measurement unit, and sets first-run defaults from the
 * serial number. SyncWithSyvoTorAndDeviceAppConfigAsync loads the app config and the user, takes
 * SyvoTor's unit into Value and onto the device, then into the app config. SyncToSyvoTorAsync and
 * SyncToDeviceAppConfig push Value's unit out the other way. DeviceAppConfig must be loaded, by
 * that sync or by ReloadDeviceAppConfig, before either push runs, because every comparison reads
 * it.
 */
using System;
using System.Threading.Tasks;
using DeviceApp.Model.SyvoTor;
using DeviceApp.Common;
using Xamarin.Forms;
using CacheDataProvider;
using CacheDataProvider.Table;

using ERROR_CODE = DeviceApp.Model.BLE.CycleComputer.ERROR_CODE;
using DeviceApp.Model.DeviceApp;

namespace DeviceApp.Model.CycleComputer.Config.System
{
    public class SystemConfig1 : SyncableTableBase<System1Table>
	{
		private Users User { set; get; }
		private DeviceAppConfig DeviceAppConfig { set; get; }

		public override CYCLE_COMPUTER_CONFIGS Configs => CYCLE_COMPUTER_CONFIGS.SYSTEM1;

		public SystemConfig1(int cycomId, string bleId) : base(cycomId, bleId)
		{
		}

		public override async Task<System1Table> ReadCharacteristicAsync()
		{
			try
			{
                return await BleAccessor.ReadSystemConfig1Async(BleID);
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
				if (await BleAccessor.WriteSystemConfig1Async(BleID, Value))
				{
					return ERROR_CODE.NO_ERROR;
				}
			}
			catch (Exception e)
			{
				Logger.LogException(e);
			}
			return ERROR_CODE.FAILED_COMMUNICATION;
		}

		public void Initialize(string serialNumber)
		{
			// A serial number ending in JP gets SI units and Japanese; any other gets non-SI units
			// and English. A null serial number throws.
			if (serialNumber.EndsWith("JP"))
			{
				Value.UnitType = UNIT_TYPE.SI;
				Value.Launguage = LANGUAGE.JAPANESE;
			}
			else
			{
				Value.UnitType = UNIT_TYPE.NOT_SI;
				Value.Launguage = LANGUAGE.ENGLISH;
			}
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
				// The two SyncFromSyvoTorCache calls resolve by argument type: the Users overload
				// updates Value, and the DeviceAppConfig overload updates the app config property.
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
				// Needs User from an earlier sync; without it the call uploads nothing and still
				// returns true.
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

		private bool SyncFromSyvoTorCache(Users users)
		{
            var sync = false;
		    var unitType = Users.ConvertToDeviceAppUnitType(users.MeasurementUnit);
		    // A change is flagged when either the device cache or the app config differs from
		    // SyvoTor, but only Value is written here.
		    if (Value.UnitType != unitType || DeviceAppConfig.UnitType != unitType)
		    {
		        sync = true;
		    }
		    Value.UnitType = unitType;
		    return sync;
		}

		private bool SyncToSyvoTorCache(System1Table config)
		{
            var sync = false;

		    // User's measurement unit is always overwritten with the unit in config; the return
		    // value only decides whether SyncToSyvoTorAsync uploads it.
		    var unitType = Users.ConvertToDeviceAppUnitType(User.MeasurementUnit);
		    if (config.UnitType != unitType || DeviceAppConfig.UnitType != config.UnitType)
		    {
		        sync = true;
		    }
		    User.MeasurementUnit = Users.ConvertToCycleSphereUnitType(config.UnitType);

			return sync;
		}

        private bool SyncFromSyvoTorCache(DeviceAppConfig config)
	    {
	        var sync = false;
	        var unitType = Users.ConvertToDeviceAppUnitType(User.MeasurementUnit);
	        if (DeviceAppConfig.UnitType != unitType)
	        {
	            sync = true;
	        }
	        DeviceAppConfig.UnitType = unitType;
	        return sync;
	    }

		private bool SyncFromCycleComputer(DeviceAppConfig config)
		{
		    return SyncToDeviceAppConfigCache(Value);
		}

		/// <summary>
		/// Copies the unit into the app config and reports whether it differed, which decides
		/// whether SyncToDeviceAppConfig saves the config.
		/// </summary>
		private bool SyncToDeviceAppConfigCache(System1Table config)
		{
            var sync = false;
			if (DeviceAppConfig.UnitType != config.UnitType)
			{
				sync = true;
			}
			DeviceAppConfig.UnitType = config.UnitType;
			return sync;
		}
	}
}
