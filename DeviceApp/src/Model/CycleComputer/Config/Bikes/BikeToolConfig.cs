/*
 * Syncs one bike's tool settings with the cycle computer over BLE. A read also fills the row's ANT
 * and BLE device numbers from separate reads.
 */
using System;
using System.Threading.Tasks;
using CacheDataProvider;
using Table = CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;

namespace DeviceApp.Model.CycleComputer.Config.Bikes
{
	public class BikeToolConfig : SyncableMultipleTableBase<Table.BikeToolTable>
	{
		public override CYCLE_COMPUTER_CONFIGS Configs => CYCLE_COMPUTER_CONFIGS.BIKE_TOOL;

		public BikeToolConfig(int cycomId, int bikeId, string bleId)
			: base(cycomId, bikeId.ToString(), bleId)
		{
		}

		/// <summary>
		/// Combines three reads into one row, and any of them failing returns null. A tool row of
		/// null, an ANT number of 0 or a BLE number of null each count as failure, so a partly
		/// filled row is never returned.
		/// </summary>
		public override async Task<Table.BikeToolTable> ReadCharacteristicAsync()
		{
			try
			{
				Table.BikeToolTable toolTable = await BleAccessor.ReadToolAsync(BleID, Value.BikeID);
				if (toolTable == null)
				{
					Logger.W("Failed to read bike tool.");
					return null;
				}

				int antDeviceNumber = await BleAccessor.ReadReSenderANTDeviceAsync(BleID);
				if (antDeviceNumber == 0)
				{
					Logger.W("Failed to read ANT device number.");
					return null;
				}

				string bleDeviceNumber = await BleAccessor.ReadReSenderBLEDeviceAsync(BleID);
				if (bleDeviceNumber == null)
				{
					Logger.W("Failed to read BLE device number.");
					return null;
				}

				toolTable.ANTDeviceNumber = antDeviceNumber.ToString();
				toolTable.BLEDeviceNumber = bleDeviceNumber;

				return toolTable;
			}
			catch (Exception e)
			{
				Logger.LogException(e);
				return null;
			}
		}

		public override async Task<ERROR_CODE> WriteCharacteristicAsync()
		{
			try
			{
				if (await BleAccessor.WriteToolAsync(BleID, Value))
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

		/// <summary>
		/// Refreshes only the two device numbers on the current Value and saves it with
		/// DateTime.MinValue. Unlike ReadCharacteristicAsync, it does not check for 0 or null, and
		/// exceptions reach the caller.
		/// </summary>
		public async Task ReadDeviceNumbersAsync()
		{
			Value.BLEDeviceNumber = await BleAccessor.ReadReSenderBLEDeviceAsync(BleID);
			Value.ANTDeviceNumber = (await BleAccessor.ReadReSenderANTDeviceAsync(BleID)).ToString();
			DataProvider.RegisterCycleComputerMultipleConfig(Value, DateTime.MinValue);
		}
	}
}
