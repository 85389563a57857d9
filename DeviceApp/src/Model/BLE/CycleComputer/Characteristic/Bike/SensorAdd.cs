/*
 * Serializes a sensor registration and writes it under the base class semaphore. It returns the
 * device's error code, or FAILED_COMMUNICATION if the write itself fails. The byte order is flag
 * field, bike ID, sensor type, device ID, then the UTF-8 name, with bike ID and sensor type cut to
 * one byte each.
 */
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.Data;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CacheDataProvider;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Bike
{
    class SensorAdd : SerializedCharacteristicBase
    {
        public SensorAdd(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary>
        /// Bit position in the flag field: set means BLE, clear means ANT.
        /// </summary>
        static readonly int DeviceTypeIdx = 0;
        public async Task<ERROR_CODE> WriteSensorAddAsync(BikeSensorAddData bikeSensorAddData)
        {
            return await UsingSemaphore(async () =>
            {
                var isBLEDevice = bikeSensorAddData.DeviceType == DEVICE_TYPE.BLE;

                var bitField = new BitArray(BitsOfByte * WidthOf1Byte) { [DeviceTypeIdx] = isBLEDevice };

                var bytes = new List<byte>()
                {
                    (byte)bikeSensorAddData.BikeID,
                    (byte)bikeSensorAddData.SensorType
                };
                // Inserting at 0 puts the flag bytes ahead of bike ID and sensor type.
                bytes.InsertRange(0, ConvertToByteArray(bitField));

                if (isBLEDevice)
                {
                    bytes.AddRange(bikeSensorAddData.TransformBLEDeviceIDToBytes());
                }
                else
                {
                    // ANT IDs take two bytes in platform byte order. The cast keeps only the low
                    // 16 bits, so 70000 is sent as 4464.
                    bytes.AddRange(BitConverter.GetBytes((ushort)bikeSensorAddData.ANTDeviceID));
                }

                // The name has no length prefix and runs to the end of the payload, so it must be
                // added last.
                bytes.AddRange(Encoding.UTF8.GetBytes(bikeSensorAddData.SensorName));

                Logger.D($"[{Device.Name}:{Device.Id}] Write {GetType().Name}.");

                return await WriteCharacteristicAsync(bytes.ToArray()) ? await GetErrorCode() : ERROR_CODE.FAILED_COMMUNICATION;
            });
        }
    }
}
