/*
 * Reads and writes one bike's GPS settings as a BikeGPSTable over BLE, tagged BIKE_GPS. The bike
 * ID reaches the base as a string. Errors are logged, not thrown: a read gives null and a write
 * gives FAILED_COMMUNICATION.
 */
using System;
using System.Threading.Tasks;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;

namespace DeviceApp.Model.CycleComputer.Config.Bikes
{
    public class BikeGPSConfig : SyncableMultipleTableBase<BikeGPSTable>
    {
        public override CYCLE_COMPUTER_CONFIGS Configs => CYCLE_COMPUTER_CONFIGS.BIKE_GPS;

        public BikeGPSConfig(int cycomId, int bikeId, string bleId) : base(cycomId, bikeId.ToString(), bleId)
        {
        }

        public override async Task<BikeGPSTable> ReadCharacteristicAsync()
        {
            try
            {
                // The bike ID used for the read comes from Value, not the constructor.
                return await BleAccessor.ReadGPSAsync(BleID, Value.BikeID);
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
                // A false result and an exception both end as FAILED_COMMUNICATION.
                if (await BleAccessor.WriteGPSAsync(BleID, Value))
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
