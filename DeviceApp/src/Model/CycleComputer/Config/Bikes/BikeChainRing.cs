/*
 * Reads and writes one bike's chain ring table on the cycle computer over BLE for the syncable
 * multi-table base, which is given the bike ID as a string key. The read targets whatever bike the
 * current row holds in Value.BikeID. Exceptions are logged and turned into null or
 * FAILED_COMMUNICATION. A write that returns false also yields FAILED_COMMUNICATION.
 */
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using System;
using System.Threading.Tasks;

namespace DeviceApp.Model.CycleComputer.Config.Bikes
{
    public class BikeChainRing : SyncableMultipleTableBase<BikeChainRingTable>
    {
        // Cycle Computerのデータ領域
        public override CYCLE_COMPUTER_CONFIGS Configs => CYCLE_COMPUTER_CONFIGS.BIKE_CHAINRING;

        public BikeChainRing(int cycomId, int bikeId, string bleId)
            : base(cycomId, bikeId.ToString(), bleId)
        {
        }

        public override async Task<BikeChainRingTable> ReadCharacteristicAsync()
        {
            try
            {
                return await this.BleAccessor.ReadChainRingAsync(this.BleID, this.Value.BikeID);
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
                if (await this.BleAccessor.WriteChainRingAsync(this.BleID, this.Value))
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
