/*
 * Reads a sensor's manufacturer name. Under the base class semaphore it writes the sensor type,
 * then reads a value laid out as bike ID, sensor type, and a UTF-8 name filling the rest. An empty
 * read, or a reply whose bike ID or sensor type differs from the request, yields null.
 */
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Text;
using System.Threading.Tasks;
using CacheDataProvider;
using CacheDataProvider.Table;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Bike
{
    class SensorManufacturerName : SerializedCharacteristicBase
    {
        public SensorManufacturerName(ICharacteristic characteristic) : base(characteristic) { }

        private static readonly int BikeIdIdx = 0;
        private static readonly int SensorTypeIdx = 1;
        private static readonly int ManufacturerNameIdx = 2;

        public async Task<BikeSensorManufacturerNameData> ReadSensorManufacturerNameAsync(int bikeId, SENSOR_TYPE sensorType)
        {
            return await UsingSemaphore(async () =>
            {
                await WriteSensorTypeAsync(sensorType);

                Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");

                var value = await ReadCharacteristicAsync();
                if (IsEmptyArray(value))
                {
                    return null;
                }
                var bikeIdClient = Convert.ToByte(value[BikeIdIdx]);
                //センサー種別は、Android/Windowsともに1origin
                var sensorTypeClient = value[SensorTypeIdx].FindFirstOrDefault<SENSOR_TYPE>();

                // Both echoed fields must match before the name is taken, so a reply about another
                // sensor is dropped.
                if (bikeId != bikeIdClient || sensorType != sensorTypeClient)
                {
                    return null;
                }
                // The name is every byte from index 2 to the end, so a two-byte value gives an
                // empty name.
                var manufacturerName = Encoding.UTF8.GetString(value, ManufacturerNameIdx, value.Length - ManufacturerNameIdx);

                return new BikeSensorManufacturerNameData(sensorType, manufacturerName);
            });
        }

    }
}
