/*
 * Syncs one bike's sound settings between the cached row, keyed by the bike ID as a string, and
 * the cycle computer over BLE.
 */
using System;
using System.Threading.Tasks;
using CacheDataProvider;
using Table = CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;

namespace DeviceApp.Model.CycleComputer.Config.Bikes
{
	public class BikeSoundConfig : SyncableMultipleTableBase<Table.BikeSoundTable>
	{
		public override CYCLE_COMPUTER_CONFIGS Configs => CYCLE_COMPUTER_CONFIGS.BIKE_SOUND;

		public BikeSoundConfig(int cycomId, int bikeId, string bleId)
			: base(cycomId, bikeId.ToString(), bleId)
		{
		}

		/// <summary>
		/// The read uses the BikeID of the current Value, and any exception is logged and turned
		/// into null.
		/// </summary>
		public override async Task<Table.BikeSoundTable> ReadCharacteristicAsync()
		{
			try
			{
				return await BleAccessor.ReadSoundAsync(BleID, Value.BikeID);
			}
			catch (Exception e)
			{
				Logger.LogException(e);
				return null;
			}
		}

		/// <summary>
		/// A false result from the write and an exception both come back as FAILED_COMMUNICATION;
		/// only a true result gives NO_ERROR.
		/// </summary>
		public override async Task<ERROR_CODE> WriteCharacteristicAsync()
		{
			try
			{
				if (await BleAccessor.WriteSoundAsync(BleID, Value))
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
	}
}
