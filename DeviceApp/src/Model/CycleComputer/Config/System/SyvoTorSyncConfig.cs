/*
 * Device sync settings group synced through SyncableTableBase, reporting CYCLO_SPHERE_SYNC as its
 * Configs kind and using the SyvoTor sync BLE read and write.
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
    /// Settings group for SyvoTor sync on the device.
    /// </summary>
    public class SyvoTorSyncConfig : SyncableTableBase<CacheDataProvider.Table.SyvoTorSyncConfigTable>
    {
        public override CacheDataProvider.CYCLE_COMPUTER_CONFIGS Configs => CacheDataProvider.CYCLE_COMPUTER_CONFIGS.CYCLO_SPHERE_SYNC;

        public SyvoTorSyncConfig(int cycomId, string bleId)
            : base(cycomId, bleId)
        {
        }

        public override async Task<CacheDataProvider.Table.SyvoTorSyncConfigTable> ReadCharacteristicAsync()
        {
            try
            {
                // An exception is logged and returns null, which makes the sync from the device
                // return false before Value or the cache is touched.
                return await BleAccessor.ReadSyvoTorSyncConfigAsync(this.BleID);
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
                // The device's ERROR_CODE is returned unchanged, and only an exception is mapped
                // to FAILED_COMMUNICATION.
                return await BleAccessor.WriteSyvoTorSyncConfigAsync(BleID, Value);
            }
            catch(Exception e)
            {
                Logger.LogException(e);
                return ERROR_CODE.FAILED_COMMUNICATION;
            }
        }
    }
}
