/*
 * Reads and writes one bike's display settings over BLE as a BikeDisplayTable, keyed by the cycle
 * computer ID and the bike ID, which is passed to the base as a string. Failures are logged
 * instead of thrown: a failed read yields null and a failed write yields FAILED_COMMUNICATION.
 */
using System;
using System.Threading.Tasks;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;

namespace DeviceApp.Model.CycleComputer.Config.Bikes
{
    public class BikeDisplayConfig : SyncableMultipleTableBase<BikeDisplayTable>
    {
        public override CYCLE_COMPUTER_CONFIGS Configs => CYCLE_COMPUTER_CONFIGS.BIKE_DISPLAY;

        public BikeDisplayConfig(int cycomId, int bikeId, string bleId) : base(cycomId, bikeId.ToString(), bleId)
        {
        }

        public override async Task<BikeDisplayTable> ReadCharacteristicAsync()
        {
            try
            {
                // The bike ID is taken from the current Value, not from the constructor argument.
                return await BleAccessor.ReadDisplayAsync(BleID, Value.BikeID);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return null;
        }

        public override async Task<ERROR_CODE> WriteCharacteristicAsync()
        {
            try
            {
                // The accessor reports a bool, so false falls through to FAILED_COMMUNICATION, the
                // same code an exception gives.
                if (await BleAccessor.WriteDisplayAsync(BleID, Value))
                    return ERROR_CODE.NO_ERROR;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return ERROR_CODE.FAILED_COMMUNICATION;
        }

    }
}
