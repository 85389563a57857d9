/*
 * Reads and writes the cycle computer's training alert settings over BLE as a TrainingAlertTable.
 * Value comes from SyncableTableBase, and any exception is logged before a failure result is
 * returned.
 */
using System;
using System.Threading.Tasks;
using DeviceApp.Common;
using CacheDataProvider;
using CacheDataProvider.Table;

using ERROR_CODE = DeviceApp.Model.BLE.CycleComputer.ERROR_CODE;

namespace DeviceApp.Model.CycleComputer.Config.System
{
    public class TrainingAlertConfig : SyncableTableBase<TrainingAlertTable>
	{
        public override CYCLE_COMPUTER_CONFIGS Configs => CYCLE_COMPUTER_CONFIGS.TRAINING_ALERT;

	    public TrainingAlertConfig(int cycomId, string bleId) : base(cycomId, bleId)
		{
		}

		public override async Task<TrainingAlertTable> ReadCharacteristicAsync()
		{
			try
			{
				return await BleAccessor.ReadTrainingAlertAsync(BleID);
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
				// The accessor returns a bool, so only true becomes NO_ERROR; false and exceptions
				// both become FAILED_COMMUNICATION, while a read failure yields null.
				if (await BleAccessor.WriteTrainingAlertAsync(BleID, Value))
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
