/*
 * Reads and writes one bike's sound settings over a BLE characteristic as three bytes: a flags
 * byte whose bit 0 is the key click sound, then the bike ID, then the volume.
 */
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Bike
{
    internal class Sound : CharacteristicBase, IDisposable
    {
        private static readonly int KeySoundIdx = 0;
        private static readonly int BikeIdIdx = 1;
        private static readonly int VolumeIdx = 2;

        /// <summary>
        /// Writes go through this executor's RunLastOneAsync; it is released in Dispose.
        /// </summary>
        private readonly LastTaskExecutor<bool> executor = new LastTaskExecutor<bool>();

        public Sound(ICharacteristic characteristic) : base(characteristic) { }

        public async Task<BikeSoundTable> ReadSoundAsync(int bikeId)
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read " + GetType().Name + ".");

            var data = await ReadCharacteristicAsync(TaskPriority.Middle);
            if (IsEmptyArray(data))
            {
                return null;
            }

            // BitArray numbers bits from the least significant bit of the first byte, so index 0
            // is the low bit of byte 0.
            var bits = new BitArray(Enumerable.Take(data, WidthOf1Byte).ToArray());
            var result = new BikeSoundTable()
            {
                ClickSound = bits[KeySoundIdx],
                BikeID = Convert.ToByte(data[BikeIdIdx]),
                Volume = Convert.ToByte(data[VolumeIdx])
            };

            // A reply for a different bike yields null, the same as an empty reply, so callers see
            // both as no data.
            return result.BikeID == bikeId ? result : null;
        }

        public Task<Boolean> WriteSoundAsync(BikeSoundTable soundTable)
        {
            return executor.RunLastOneAsync(() =>
            {
                // Only the click flag is set in this bit field, and the first byte of its packed
                // form becomes the flags byte of the payload.
                var bits = new BitArray(BitsOfByte * WidthOf1Byte);
                bits[KeySoundIdx] = soundTable.ClickSound;

                var dataBytes = new List<byte>() {
                    ConvertToByteArray(bits)[0],
                    (byte)soundTable.BikeID,
                    (byte)soundTable.Volume
                };

                Logger.D($"[{Device.Name}:{Device.Id}] Write {GetType().Name}.");
                return WriteCharacteristicAsync(dataBytes.ToArray(), TaskPriority.Middle);
            });
        }

        public void Dispose()
        {
            executor.Dispose();
        }
    }
}
