/*
 * Wi-Fi settings group synced through SyncableTableBase over the device's Wi-Fi config BLE read
 * and write.
 */
using System;
using System.Threading.Tasks;
using DeviceApp.Common;
using DeviceApp.Model.BLE;
using DeviceApp.Model.BLE.CycleComputer;

namespace DeviceApp.Model.CycleComputer.Config.WiFi
{
    public class WifiConfig : SyncableTableBase<CacheDataProvider.Table.WifiConfigTable>
    {
        public override CacheDataProvider.CYCLE_COMPUTER_CONFIGS Configs => CacheDataProvider.CYCLE_COMPUTER_CONFIGS.WIFI_CONFIG;

        public WifiConfig(int cycomId, string bleId) 
            : base(cycomId, bleId)
        {
        }

        public override async Task<CacheDataProvider.Table.WifiConfigTable> ReadCharacteristicAsync()
        {
            try
            {
                // Exceptions from the read are logged and become null, so a sync from the device
                // returns false.
                return await BleAccessor.ReadWifiConfigAsync(this.BleID);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return null;
            }
        }

        public override async Task<ERROR_CODE> WriteCharacteristicAsync()
        {
            // There is no exception handling here, so the device's ERROR_CODE is returned as is
            // and a BLE exception propagates out of SyncToCycleComputerAsync.
            var result = await BleAccessor.WriteWifiConfigAsync(this.BleID, this.Value);
            return result;
        }
    }
}
