/*
 * Reads a sensor's model number. Under the base class semaphore it writes the sensor type, then
 * reads the bike ID at byte 0, the sensor type at byte 1, and a UTF-8 model number in the
 * remaining bytes. It returns null for an empty read or when either echoed value differs from the
 * request.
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
    class SensorModelNumber : SerializedCharacteristicBase
    {
        public SensorModelNumber(ICharacteristic characteristic) : base(characteristic) { }

        private static readonly int BikeIdIdx = 0;
        private static readonly int SensorTypeIdx = 1;
        private static readonly int ModelNumberIdx = 2;

        public async Task<BikeSensorModelNumberData> ReadSensorModelNumberAsync(int bikeId, SENSOR_TYPE sensorType)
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

                // bikeId is compared with a byte, so values above 255 never match and always
                // return null.
                if (bikeId != bikeIdClient || sensorType != sensorTypeClient)
                {
                    return null;
                }

                // There is no length field: the model number is bytes 2 through the end, and it is
                // empty if the value has only two bytes.
                var modelNumber = Encoding.UTF8.GetString(value, ModelNumberIdx, value.Length - ModelNumberIdx);

                return new BikeSensorModelNumberData(sensorType, modelNumber);
            });
        }
    }
}
