/*
 * Reads and writes one bike's speed priority over a BLE characteristic. The payload is the bike ID
 * byte followed by the priority as a UTF-8 string that fills the rest.
 */
using CacheDataProvider.Table;
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Bike
{
    internal class SpeedPriority : CharacteristicBase
    {

        private static readonly int BikeIdIdx = 0;
        private static readonly int PriorityIdx = 1;

        public SpeedPriority(ICharacteristic characteristic) : base(characteristic) { }

        public async Task<BikeSpeedPriorityTable> ReadSpeedPriorityAsync(int bikeId)
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read " + GetType().Name + ".");

            var data = await ReadCharacteristicAsync(TaskPriority.Middle);
            if (IsEmptyArray(data))
            {
                return null;
            }

            // The string takes every byte after the ID, so a one-byte reply gives an empty
            // Priority. A reply for another bike returns null.
            var result = new BikeSpeedPriorityTable()
            {
                BikeID = Convert.ToByte(data[BikeIdIdx]),
                Priority = Encoding.UTF8.GetString(data, PriorityIdx, data.Length - PriorityIdx)
            };

            return result.BikeID == bikeId ? result : null;
        }

        public async Task<Boolean> WriteSpeedPriorityAsync(BikeSpeedPriorityTable bikeSpeedPriorityTable)
        {
            var dataBytes = new List<byte>() { (byte)bikeSpeedPriorityTable.BikeID };
            // The priority bytes follow the ID with no terminator or length, matching the read
            // side. Encoding.UTF8.GetBytes throws ArgumentNullException on a null Priority.
            dataBytes.AddRange(Encoding.UTF8.GetBytes(bikeSpeedPriorityTable.Priority));

            Logger.D($"[{Device.Name}:{Device.Id}] Write {GetType().Name}.");
            return await WriteCharacteristicAsync(dataBytes.ToArray(), TaskPriority.Middle);
        }
    }
}
