/*
 * Reads and writes one bike's sprocket gear list over a BLE characteristic. The layout is a bike
 * ID byte, a count byte, then one byte for each entry.
 */
using CacheDataProvider.Table;
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Bike
{
    internal class SprocketGear: CharacteristicBase
    {

        private static readonly int BikeIdIdx = 0;
        private static readonly int GearModelIdx = 1;
        private static readonly int SprocketGearIdx = 2;

        public SprocketGear(ICharacteristic characteristic) : base(characteristic) { }

        public async Task<BikeSprocketGearTable> ReadSprocketGearAsync(int bikeId)
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read " + GetType().Name + ".");

            var data = await ReadCharacteristicAsync(TaskPriority.Middle);
            if (IsEmptyArray(data))
            {
                return null;
            }

            // The second byte gives the number of entries that follow. With GearModel 3, entries
            // are read from bytes 2, 3 and 4; a reply shorter than 2 + GearModel throws
            // IndexOutOfRangeException.
            var result = new BikeSprocketGearTable() { BikeID = Convert.ToByte(data[BikeIdIdx]), GearModel = Convert.ToByte(data[GearModelIdx]) };
            var sprocketGearList = new List<int>();
            for (var i = 0; i < result.GearModel; i++)
            {
                sprocketGearList.Add(Convert.ToByte(data[SprocketGearIdx + i]));
            }
            result.SetSprocketGear(sprocketGearList);

            // A reply for a different bike is discarded as null, the same as an empty one.
            return result.BikeID == bikeId ? result : null;
        }

        public async Task<Boolean> WriteSprocketGearAsync(BikeSprocketGearTable bikeSprocketGearTable)
        {
            // Exactly GearModel entries are written, even if the list holds more, and a shorter
            // list throws when indexed. Convert.ToByte throws OverflowException on out-of-range
            // values instead of truncating them.
            var dataBytes = new List<byte>() { Convert.ToByte(bikeSprocketGearTable.BikeID), Convert.ToByte(bikeSprocketGearTable.GearModel) };
            for (var i = 0; i < bikeSprocketGearTable.GearModel; ++i)
            {
                dataBytes.Add(Convert.ToByte(bikeSprocketGearTable.SprocketGearList[i]));
            }

            Logger.D($"[{Device.Name}:{Device.Id}] Write {GetType().Name}.");
            return await WriteCharacteristicAsync(dataBytes.ToArray(), TaskPriority.Middle);
        }
    }
}
