/*
 * Reads the list of sensor types registered to one bike. Unlike the serialized reads, it uses no
 * semaphore and does no sensor type write first. The value holds the bike ID, a count N, then N
 * sensor type bytes; an empty read or another bike's ID gives null.
 */
using DeviceApp.Model.BLE.CycleComputer.Data;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CacheDataProvider;
using DeviceApp.Common;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Bike
{
    class SensorNumbers : CharacteristicBase
    {
        public SensorNumbers(ICharacteristic characteristic) : base(characteristic) { }

        private static readonly int BikeIdIdx = 0;
        private static readonly int NumberOfSensorsIdx = 1;

        public async Task<BikeSensorNumbersData> ReadSensorNumbersAsync(int bikeId)
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");

            var value = await ReadCharacteristicAsync();
            if (IsEmptyArray(value))
            {
                return null;
            }
            var bikeIdClient = Convert.ToByte(value[BikeIdIdx]);
            if (bikeId != bikeIdClient) return null;

            // Type bytes start after the two header bytes, so [bike, 2, a, b] yields the types
            // decoded from a and b, and a count of 0 gives an empty list.
            int idx = WidthOf2Byte;

            var numberOfSensors = Convert.ToByte(value[NumberOfSensorsIdx]);

            var sensorTypeClientList = new List<SENSOR_TYPE>(numberOfSensors);
            for (int i = 0; i < numberOfSensors; i++)
            {
                sensorTypeClientList.Add(value[idx + i].FindFirstOrDefault<SENSOR_TYPE>());
            }

            return new BikeSensorNumbersData(bikeId, sensorTypeClientList);
        }
    }
}
