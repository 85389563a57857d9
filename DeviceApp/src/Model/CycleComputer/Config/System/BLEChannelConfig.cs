/*
 * BLE channel settings group synced through SyncableTableBase. It adds a helper that switches one
 * of three live-partner flags and then writes the whole table to the device.
 */
using DeviceApp.Model.BLE;
using DeviceApp.Model.BLE.CycleComputer;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DeviceApp.Common;

namespace DeviceApp.Model.CycleComputer.Config.System
{
    public class BLEChannelConfig : SyncableTableBase<CacheDataProvider.Table.BLEChannelSettingTable>
    {
        public override CacheDataProvider.CYCLE_COMPUTER_CONFIGS Configs => CacheDataProvider.CYCLE_COMPUTER_CONFIGS.BLE_CHANNEL;

        public BLEChannelConfig(int cycomId, string bleId) : base(cycomId, bleId)
        {
        }

        public async Task<ERROR_CODE> SetPartnerChannelAsync(int channel, bool isEnable)
        {
            // Only channels 1 to 3 are accepted, and any other number throws NotSupportedException
            // before Value is changed or anything is sent. For example, channel 2 with false
            // clears IsEnableLivePartner2 and leaves partners 1 and 3 as they were.
            switch(channel)
            {
                case 1:
                    Value.IsEnableLivePartner1 = isEnable;
                    break;
                case 2:
                    Value.IsEnableLivePartner2 = isEnable;
                    break;
                case 3:
                    Value.IsEnableLivePartner3 = isEnable;
                    break;
                default:
                    throw new NotSupportedException();
            }

            // Sends the whole Value, not only the changed flag, and also stores it in the cache.
            return await this.SyncToCycleComputerAsync();
        }

        public async override Task<CacheDataProvider.Table.BLEChannelSettingTable> ReadCharacteristicAsync()
        {
            try
            {
                return await BleAccessor.ReadBLEChannelSettingAsync(this.BleID);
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
                var result = await BleAccessor.WriteBLEChannelSettingAsync(this.BleID, Value);
                // The BLE write reports a bool, so true maps to NO_ERROR, while both false and an
                // exception end in FAILED_COMMUNICATION.
                if (result)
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
