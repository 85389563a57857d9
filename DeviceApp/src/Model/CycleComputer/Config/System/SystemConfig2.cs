/*
 * Reads and writes the cycle computer's System2Table over BLE, and sets the label pattern default
 * from the serial number before caching it. After logging, a read failure returns null, and a
 * failed or refused write returns FAILED_COMMUNICATION.
 */
using System;
using System.Threading.Tasks;
using DeviceApp.Common;
using CacheDataProvider;
using CacheDataProvider.Table;

using ERROR_CODE = DeviceApp.Model.BLE.CycleComputer.ERROR_CODE;

namespace DeviceApp.Model.CycleComputer.Config.System
{
    public class SystemConfig2 : SyncableTableBase<System2Table>
	{
		public override CYCLE_COMPUTER_CONFIGS Configs => CYCLE_COMPUTER_CONFIGS.SYSTEM2;

		public SystemConfig2(int cycomId, string bleId) : base(cycomId, bleId)
		{
		}

		public override async Task<System2Table> ReadCharacteristicAsync()
		{
			try
			{
				return await BleAccessor.ReadSystemConfig2Async(BleID);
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
				if (await BleAccessor.WriteSystemConfig2Async(BleID, Value))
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
			// Serial numbers ending in "JP" default to label pattern 1, all others to
			// pattern 2.
			if (serialNumber.EndsWith("JP"))
			{
				Value.LabelPattern = LABEL_PATTERN.PATTERN1;
			}
			else
			{
				Value.LabelPattern = LABEL_PATTERN.PATTERN2;
			}
			// Stores the defaults only in the local cache; nothing is sent to the device here.
			DataProvider.RegisterCycleComputerConfig(Value, DateTime.MinValue);
		}
	}
}
