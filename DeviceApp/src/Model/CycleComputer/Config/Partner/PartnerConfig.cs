/*
 * Reads and writes the live partner alert setting (LivePartnerAlertTable) on the bike computer
 * over BLE, reported as the PARTNER config. A failed read gives null.
 */
using System;
using System.Threading.Tasks;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;

namespace DeviceApp.Model.CycleComputer.Config.Partner
{
    public class PartnerConfig : SyncableTableBase<LivePartnerAlertTable>
    {
        public override CYCLE_COMPUTER_CONFIGS Configs => CYCLE_COMPUTER_CONFIGS.PARTNER;
        public PartnerConfig(int cycomId, string bleId) :
            base(cycomId, bleId)
        {
        }

        override public async Task<LivePartnerAlertTable> ReadCharacteristicAsync()
        {
            try
            {
                var alert = await BleAccessor.ReadLivePartnerAlertAsync(BleID);
                return alert;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return null;
            }
        }

        public override async Task<ERROR_CODE> WriteCharacteristicAsync()
        {
            try
            {
                if (await BleAccessor.WriteLivePartnerAlertAsync(BleID, Value))
                {
                    return ERROR_CODE.NO_ERROR;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            // Reached both when the write returns false and when it throws.
            return ERROR_CODE.FAILED_COMMUNICATION;
        }
    }
}
