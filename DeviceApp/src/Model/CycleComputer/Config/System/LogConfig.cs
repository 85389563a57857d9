/*
 * Log settings group synced through SyncableTableBase using the device's log BLE read and write.
 */
using DeviceApp.Common;
using DeviceApp.Model.BLE;
using DeviceApp.Model.BLE.CycleComputer;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace DeviceApp.Model.CycleComputer.Config.System
{
    public class LogConfig : SyncableTableBase<CacheDataProvider.Table.LogTable>
    {
        public override CacheDataProvider.CYCLE_COMPUTER_CONFIGS Configs => CacheDataProvider.CYCLE_COMPUTER_CONFIGS.LOG;

        // constructor
        public LogConfig(int cycomId, string bleId) : base(cycomId, bleId)
        {
        }

        public async override Task<CacheDataProvider.Table.LogTable> ReadCharacteristicAsync()
        {
            try
            {
                // A failing read is logged and becomes null, so a sync from the device returns
                // false and keeps the current Value.
                return await BleAccessor.ReadLogAsync(BleID);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return null;
            }
        }

        public async override Task<ERROR_CODE> WriteCharacteristicAsync()
        {
            try
            {
                var r = await BleAccessor.WriteLogAsync(BleID, this.Value);
                // The BLE write reports a bool. Only true gives NO_ERROR, and false or an
                // exception ends in FAILED_COMMUNICATION.
                if (r)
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
