/*
 * Device settings group synced through SyncableTableBase, with reads and writes going through
 * ReadDeviceConfigAsync and WriteDeviceConfigAsync.
 */
using DeviceApp.Common;
using DeviceApp.Model.BLE;
using DeviceApp.Model.BLE.CycleComputer;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace DeviceApp.Model.CycleComputer.Config.System
{
    /// <summary>
    /// time difference gmt offset config
    /// </summary>
    public class DeviceConfig : SyncableTableBase<CacheDataProvider.Table.CycleComputerDeviceTable>
    {
        public override CacheDataProvider.CYCLE_COMPUTER_CONFIGS Configs => CacheDataProvider.CYCLE_COMPUTER_CONFIGS.DEVICE;

        public DeviceConfig(int cycomId, string bleId) : base(cycomId, bleId)
        {
        }

        public async override Task<CacheDataProvider.Table.CycleComputerDeviceTable> ReadCharacteristicAsync()
        {   
            try
            {
                // An exception is logged and turned into null, so a sync from the device reports
                // false and keeps the old Value.
                return await BleAccessor.ReadDeviceConfigAsync(this.BleID);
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
                var r = await BleAccessor.WriteDeviceConfigAsync(BleID, Value);
                // The BLE write gives a bool. True becomes NO_ERROR, while false or an exception
                // falls through to FAILED_COMMUNICATION.
                if (r)
                {
                    return ERROR_CODE.NO_ERROR;
                }
            }
            catch(Exception e)
            {
                Logger.LogException(e);
            }
            return ERROR_CODE.FAILED_COMMUNICATION;
        }
    }
}
