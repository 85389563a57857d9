/*
 * Reads and writes one bike's virtual power settings on the cycle computer over BLE for the
 * syncable multi-table base, which is given the bike ID as a string key. The constructor also
 * looks up the registered cycle computer whose ID matches. Reads log any exception and return
 * null, and the read targets the bike held in Value.BikeID.
 */
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DeviceApp.Model.CycleComputer.Config.Device
{
    public class VirtualPowerSetting : SyncableMultipleTableBase<VirtualPowerSettingTable>
    {
        private readonly CycleComputer cycleComputer;

        // Cycle Computerのデータ領域
        public override CYCLE_COMPUTER_CONFIGS Configs => CYCLE_COMPUTER_CONFIGS.VIRTUAL_POWER_SETTING;

        public VirtualPowerSetting(int cycomId, int bikeId, string bleId)
            : base(cycomId, bikeId.ToString(), bleId)
        {
            // FirstOrDefault leaves the field null when no registered cycle computer has this ID.
            this.cycleComputer = App.GetCycleComputerAccessor().GetRegisteredCycleComputer().FirstOrDefault(c => c.ID == cycomId);
        }

        public override async Task<VirtualPowerSettingTable> ReadCharacteristicAsync()
        {   
            try
            {
                return await this.BleAccessor.ReadVirtualPowerSettingAsync(this.BleID, this.Value.BikeID);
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
                var result = await this.BleAccessor.WriteVirtualPowerSettingAsync(this.BleID, this.Value);
                // The accessor's own error code is returned unchanged, so any code it reports
                // reaches the caller; only an exception maps to FAILED_COMMUNICATION.
                return result.GenericErrorCode;
            }
            catch(Exception e)
            {
                Logger.LogException(e);
            }
            return ERROR_CODE.FAILED_COMMUNICATION;
        }
    }
}
