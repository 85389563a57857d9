/*
 * Reads which lights of a bike exist and whether each one is connected. Under the base class
 * semaphore it writes the LIGHT sensor type, reads the characteristic and returns
 * LightDetailsExtendsData keyed by light number. An empty read or a bike mismatch gives null. Any
 * exception thrown inside, such as from a value shorter than four bytes, is logged and also turned
 * into null.
 */
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.Data;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CacheDataProvider;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Bike
{
    class SensorDetailsExtends : SerializedCharacteristicBase
    {
        public SensorDetailsExtends(ICharacteristic characteristic) : base(characteristic) { }

        private static readonly int BikeIdIdx = 0;
        /// <summary>
        /// Byte offsets: 0 is the bike ID, 2 is the present-lights bitmask and 3 is the connection
        /// bitmask; byte 1 is not read.
        /// </summary>
        private static readonly int LightNumbersIdx = 2;
        private static readonly int LightStatusIdx = 3;

        public async Task<LightDetailsExtendsData> ReadLightDetailsExtendsAsync(int bikeId)
        {
            return await UsingSemaphore(async () =>
            {
                try
                {
                    await WriteSensorTypeAsync(SENSOR_TYPE.LIGHT);

                    Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");

                    var value = await ReadCharacteristicAsync();
                    if (IsEmptyArray(value))
                    {
                        return null;
                    }
                    var bikeIdClient = value[BikeIdIdx];
                    if (bikeId != bikeIdClient) return null;
                    var lightNumbers = value[LightNumbersIdx];
                    var status = value[LightStatusIdx];
                    var lightNumberBits = new BitArray(new byte[] { lightNumbers });
                    var lightStatusBits = new BitArray(new byte[] { status });
                    var keyValuePair = new Dictionary<int, DEVICE_STATUS>();
                    // Bit i of both masks describes light i+1, so lights are numbered from 1. With
                    // masks 0b101 and 0b001 and MAX_LIGHTS at least 3, the result is {1:
                    // CONNECTED, 3: DISCONNECTED}.
                    for (int i = 0; i < CacheDataProvider.Define.MAX_LIGHTS; i++)
                    {
                        if (lightNumberBits[i])
                        {
                            keyValuePair.Add(i + 1, lightStatusBits[i] ? DEVICE_STATUS.CONNECTED : DEVICE_STATUS.DISCONNECTED);
                        }
                    }
                    return new LightDetailsExtendsData(bikeId, keyValuePair);
                }
                catch (Exception)
                {
                    Logger.D("LightDetailsExtends Read Failure.");
                    return null;
                }
            });
        }
    }
}
