/*
 * Live segment settings group synced through SyncableTableBase, reading and writing the table with
 * the device's live-segment BLE calls.
 */
using System;
using System.Threading.Tasks;
using DeviceApp.Model.BLE;
using DeviceApp.Model.BLE.CycleComputer;
using CacheDataProvider;
using System.Runtime.CompilerServices;
using CacheDataProvider.Table;
using DeviceApp.Common;

namespace DeviceApp.Model.CycleComputer.Config.System
{
    public class LiveSegmentConfig : SyncableTableBase<CacheDataProvider.Table.LiveSegmentTable>
    {
        public override CacheDataProvider.CYCLE_COMPUTER_CONFIGS Configs => CacheDataProvider.CYCLE_COMPUTER_CONFIGS.LIVE_SEGMENT;

        public LiveSegmentConfig(int cycomId, string bleId) : base(cycomId, bleId)
        {
        }

        public async override Task<LiveSegmentTable> ReadCharacteristicAsync()
        {
            try
            {
                // Read errors are logged and returned as null, so SyncFromCycleComputerAsync
                // returns false and leaves Value as it was.
                return await BleAccessor.ReadLiveSegmentAsync(this.BleID);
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
                var r = await BleAccessor.WriteLiveSegmentAsync(BleID, Value);
                // True from the BLE write maps to NO_ERROR, and both false and an exception reach
                // the FAILED_COMMUNICATION return below.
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
