/*
 * Average settings group synced through SyncableTableBase, using ReadAverageAsync and
 * WriteAverageAsync as its BLE read and write.
 */
using System;
using DeviceApp.Model.BLE;
using System.Threading.Tasks;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Common;
using System.Runtime.CompilerServices;

namespace DeviceApp.Model.CycleComputer.Config.System
{
    public class AverageConfig : SyncableTableBase<CacheDataProvider.Table.AverageTable>
    {
        public override CacheDataProvider.CYCLE_COMPUTER_CONFIGS Configs => CacheDataProvider.CYCLE_COMPUTER_CONFIGS.AVERAGE;

        public AverageConfig(int cycomId, string bleId)
            : base(cycomId, bleId)
        {
        }

        public override Task<CacheDataProvider.Table.AverageTable> ReadCharacteristicAsync()
        {
            // There is no try/catch here, so an exception from the BLE read propagates out of
            // SyncFromCycleComputerAsync instead of becoming null.
            return BleAccessor.ReadAverageAsync(this.BleID);
        }

        public async override Task<ERROR_CODE> WriteCharacteristicAsync()
        {
            try
            {
                // The device's ERROR_CODE is passed through unchanged, and only an exception
                // becomes FAILED_COMMUNICATION.
                return await BleAccessor.WriteAverageAsync(BleID, this.Value);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return ERROR_CODE.FAILED_COMMUNICATION;
            }
        }
    }
}
