/*
 * Pairs a bike ID with a read-only list of its sensor types. The list is kept as the caller passed
 * it.
 */
using CacheDataProvider;
using System.Collections.Generic;

namespace DeviceApp.Model.BLE.CycleComputer.Data
{
    public class BikeSensorNumbersData
    {
        public int BikeID { get; }
        public IReadOnlyList<SENSOR_TYPE> SensorTypes { get; }

        public BikeSensorNumbersData(int bikeId, IReadOnlyList<SENSOR_TYPE> sensorTypes)
        {
            BikeID = bikeId;
            SensorTypes = sensorTypes;
        }
    }
}
