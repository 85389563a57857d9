/*
 * Syncs one bike's speed priority setting between the cached row, keyed by the bike ID as a
 * string, and the cycle computer over BLE.
 */
using System;
using System.Threading.Tasks;
using CacheDataProvider;
using Table = CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;

namespace DeviceApp.Model.CycleComputer.Config.Bikes
{
	public class BikeSpeedPriority : SyncableMultipleTableBase<Table.BikeSpeedPriorityTable>
	{
		public override CYCLE_COMPUTER_CONFIGS Configs => CYCLE_COMPUTER_CONFIGS.BIKE_SPEED_PRIORITY;

		public BikeSpeedPriority(int cycomId, int bikeId, string bleId)
			: base(cycomId, bikeId.ToString(), bleId)
		{
		}

		/// <summary>
		/// The read is keyed by Value.BikeID, and exceptions are logged and returned as null.
		/// </summary>
		public override async Task<Table.BikeSpeedPriorityTable> ReadCharacteristicAsync()
		{
			try
			{
				return await BleAccessor.ReadSpeedPriorityAsync(BleID, Value.BikeID);
			}
			catch (Exception e)
			{
				Logger.LogException(e);
				return null;
			}
		}

		/// <summary>
		/// Only a true result from the write maps to NO_ERROR; false or an exception both return
		/// FAILED_COMMUNICATION.
		/// </summary>
		public override async Task<ERROR_CODE> WriteCharacteristicAsync()
		{
			try
			{
				if (await BleAccessor.WriteSpeedPriorityAsync(BleID, Value))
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
