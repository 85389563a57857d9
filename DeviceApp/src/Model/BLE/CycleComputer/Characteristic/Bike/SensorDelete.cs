using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CacheDataProvider;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Bike
{
    class SensorDelete : SerializedCharacteristicBase
    {
        public SensorDelete(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary>
        /// The payload is bike ID and sensor type, each cut to one byte. lightId is used only for
        /// LIGHT and is ignored for every other type.
        /// </summary>
        public async Task<ERROR_CODE> WriteSensorDeleteAsync(int bikeId, SENSOR_TYPE sensorType, int lightId)
        {
            return await UsingSemaphore(async () =>
            {
                var bytes = new List<byte>()
                {
                    (byte)bikeId,
                    (byte)sensorType
                };
                // The light number is appended only for auto lights, so the payload is three bytes
                // for lights and two bytes for everything else.
                if (sensorType == SENSOR_TYPE.LIGHT)
                {
                    bytes.Add((byte)lightId);
                }

                Logger.D($"[{Device.Name}:{Device.Id}] Write {GetType().Name}.");

                return await WriteCharacteristicAsync(bytes.ToArray()) ? await GetErrorCode() : ERROR_CODE.FAILED_COMMUNICATION;
            });
        }
    }
}
