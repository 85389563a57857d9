/*
 * Reads and writes the BikeInformation2Table of one bike over BLE, reported as the
 * BIKE_INFORMATION2 config. Exceptions are logged, and a failed read returns null.
 */
using System;
using System.Threading.Tasks;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;

namespace DeviceApp.Model.CycleComputer.Config.Bikes
{
    public class BikeDrivingInfo : SyncableMultipleTableBase<BikeInformation2Table>
    {
        public override CYCLE_COMPUTER_CONFIGS Configs => CYCLE_COMPUTER_CONFIGS.BIKE_INFORMATION2;

        public BikeDrivingInfo(int cycomId, int bikeId, string bleId) : base(cycomId, bikeId.ToString(), bleId)
        {
        }

        public override async Task<BikeInformation2Table> ReadCharacteristicAsync()
        {
            try
            {
                // The bike ID comes from the current Value rather than the constructor argument.
                return await BleAccessor.ReadBikeInformation2Async(BleID, Value.BikeID);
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
                // Unlike the display, GPS and gear configs, this accessor already returns an
                // ERROR_CODE, and that code is passed through unchanged. Only an exception yields
                // FAILED_COMMUNICATION.
                return await BleAccessor.WriteBikeInformation2Async(BleID, Value);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return ERROR_CODE.FAILED_COMMUNICATION;
        }

    }
}
