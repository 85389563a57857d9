/*
 * Keeps the rider profile (name, gender, birthday, weight and FTP) in step among the cycle
 * computer over BLE, the cached CycleComputerRiderTable in Value, and the SyvoTor user record in
 * User. SyncWithSyvoTorAsync fetches the user and merges it into Value with SyncFromSyvoTorCache.
 * If the cache changed, it uploads the merged record and writes Value to the device.
 * SyncToSyvoTorCache copies Value into User for SyncToSyvoTorAsync. For weight and FTP the side
 * with the later update time wins, while the other fields are simply overwritten.
 */
using System;
using System.Threading.Tasks;
using DeviceApp.Model.SyvoTor;
using DeviceApp.Common;
using DeviceApp.Model.Common;
using CacheDataProvider;
using CacheDataProvider.Table;

using ERROR_CODE = DeviceApp.Model.BLE.CycleComputer.ERROR_CODE;

namespace DeviceApp.Model.CycleComputer.Config.System
{
    public class RiderConfig : SyncableTableBase<CycleComputerRiderTable>
	{
		/// <summary>
		/// Holds the last user record fetched from SyvoTor or returned by it; it is kept unchanged
		/// during maintenance and is null until a fetch succeeds while an account is signed in.
		/// </summary>
		private Users User { set; get; }

		public override CYCLE_COMPUTER_CONFIGS Configs => CYCLE_COMPUTER_CONFIGS.RIDER;

	    /// <summary>
	    /// Exposes the stored Unix-millisecond stamp as a UTC DateTime, so 0 reads back as the Unix
	    /// epoch; the setter goes through DateTimeOffset, which treats a Local or Unspecified value
	    /// as local time.
	    /// </summary>
	    public DateTime FTPUpdateDateTime
	    {
	        get => DateTimeOffset.FromUnixTimeMilliseconds(Value.FTPLastUpdateDate).UtcDateTime;
            set => Value.FTPLastUpdateDate = new DateTimeOffset(value).ToUnixTimeMilliseconds();
        }

        public DateTime WeightUpdateDateTime
	    {
	        get => DateTimeOffset.FromUnixTimeMilliseconds(Value.WeightLastUpdateDate).UtcDateTime;
	        set => Value.WeightLastUpdateDate = new DateTimeOffset(value).ToUnixTimeMilliseconds();
	    }

		public RiderConfig(int cycomId, string bleId, CycleComputerRiderTable table) : base(cycomId, bleId, table)
		{
		}

		public RiderConfig(int cycomId, string bleId) : base(cycomId, bleId)
		{
		}

		public override async Task<CycleComputerRiderTable> ReadCharacteristicAsync()
		{
			try
			{
				return await BleAccessor.ReadRiderInformationAsync(BleID);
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
				return await BleAccessor.WriteRiderInformationAsync(BleID, Value);
			}
			catch (Exception e)
			{
				Logger.LogException(e);
			}
			return ERROR_CODE.FAILED_COMMUNICATION;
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

		public async Task SyncWithSyvoTorAsync()
		{
			try
			{
				// During maintenance the previously fetched User is reused, so a first call made
				// during maintenance returns below with nothing synced.
				if (!SyvoTorAccessor.IsMaintenanceNow)
				{
					User = await GetUsersAsync();
				}
				if (User == null)
				{
					return;
				}
				// The upload comes before the device write, and both run only when the cached
				// values changed.
				if (SyncFromSyvoTorCache(User))
				{
					await SyncToSyvoTorAsync(User);
					await SyncToCycleComputerAsync();
				}
			}
			catch (Exception e)
			{
				Logger.LogException(e);
				throw;
			}
		}

		public async Task<bool> SyncToSyvoTorAsync(Users user)
		{
			try
			{
				if (!SyvoTorAccessor.IsMaintenanceNow)
				{
					User = await App.GetSyvoTorAccessor().PutUsers(user);
				}
			}
			catch (Exception e)
			{
				Logger.LogException(e);
				throw;
			}
			return true;
		}

		/// <summary>
		/// Needs User from an earlier SyncWithSyvoTorAsync; without it there is nothing to upload
		/// and the call still reports success.
		/// </summary>
		public async Task<bool> SyncToSyvoTorAsync()
		{
			try
			{
				if (User == null)
				{
					return true;
				}
				if (SyncToSyvoTorCache(User))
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

		public bool SyncFromSyvoTorCache(Users users)
		{
			var sync = false;
			if (Value.Name != users.Nickname)
			{
				sync = true;
			}
			Value.Name = users.Nickname;

			if (Value.Gender != users.Gender)
			{
				sync = true;
			}
			Value.Gender = users.Gender;

			// Throws if Birthday is null or not exactly yyyy-MM-dd (for example 1990-4-1), and the
			// exception propagates to the caller.
			var time = DateTime.ParseExact(users.Birthday, "yyyy-MM-dd", null);
			if (Value.BirthdayYear != time.Year ||
			    Value.BirthdayMonth != time.Month ||
			    Value.BirthdayDay != time.Day)
			{
				sync = true;
			}
			Value.BirthdayYear = time.Year;
			Value.BirthdayMonth = time.Month;
			Value.BirthdayDay = time.Day;

			// If SyvoTor's weight update is later, its value and date replace the cached ones;
			// otherwise the cached weight is copied into users without flagging a change, so equal
			// times keep the device value.
			if (Utility.ConvertUnixMilliTimeToDateTime(Value.WeightLastUpdateDate) < users.WeightUpdate)
			{
				Value.WeightLastUpdateDate = Utility.ConvertDateTimeToUnixMilliTime(users.WeightUpdate);
				Value.Weight = users.WeightValue;
				sync = true;
			}
			else
			{
				users.WeightValue = Value.Weight;
			}

			if (Utility.ConvertUnixMilliTimeToDateTime(Value.FTPLastUpdateDate) < users.FtpUpdate)
			{
				Value.FTPLastUpdateDate = Utility.ConvertDateTimeToUnixMilliTime(users.FtpUpdate);
				Value.FTP = users.FtpValue;
				sync = true;
			}
			else
			{
				users.FtpValue = Value.FTP;
			}

			return sync;
		}

		public bool SyncToSyvoTorCache(Users users)
		{
			var sync = false;
			// A null name on either side counts as a change, so the name is copied even when both
			// are null.
			if ((Value.Name == null) || (users.Nickname == null) || (!Value.Name.Equals(users.Nickname)))
			{
				sync = true;
				users.Nickname = Value.Name;
			}
			
			if (Value.Gender != users.Gender)
			{
				sync = true;
				users.Gender = Value.Gender;
			}

			var time = DateTime.ParseExact(users.Birthday, "yyyy-MM-dd", null);
			if (Value.BirthdayYear != time.Year ||
			    Value.BirthdayMonth != time.Month ||
			    Value.BirthdayDay != time.Day)
			{
				sync = true;
				users.Birthday = Value.Birthday.ToString("yyyy-MM-dd");
			}

			if (Utility.ConvertUnixMilliTimeToDateTime(Value.WeightLastUpdateDate) > users.WeightUpdate)
			{
				users.WeightValue = Value.Weight;
				sync = true;
			}

			if (Utility.ConvertUnixMilliTimeToDateTime(Value.FTPLastUpdateDate) > users.FtpUpdate)
			{
				users.FtpValue = Value.FTP;
				sync = true;
			}

			return sync;
		}
	}
}
