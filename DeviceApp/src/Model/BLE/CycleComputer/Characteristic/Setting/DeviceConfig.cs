/*
 * Reads and writes the cycle computer's power and altitude options. The layout is a flag byte,
 * then one byte for each enabled option, then a fixed tail with all three values. ReadDeviceAsync
 * walks the variable part by the flags and, when the reply is longer, reads the tail, whose values
 * replace those from the variable part. WriteDeviceAsync builds the same layout. Both methods must
 * keep the option order EnergySaving, AutoSleep, AutoPowerOff, or the byte offsets stop lining up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CacheDataProvider.Table;
using Plugin.BLE.Abstractions.Contracts;

using DeviceApp.Common;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Setting
{
    class DeviceConfig : CharacteristicBase
    {
        //([Bit5]Unused, [Bit4]Unused, [Bit3]AutoGPSAltitudeCorrection,
        //  [Bit2]AutoPowerOff, [Bit1]AutoSleep, [Bit0]EnergySaving)
        static readonly int EnergySavingIdx = 0;
        static readonly int AutoSleepIdx = 1;
        static readonly int AutoPowerOffIdx = 2;
        static readonly int AutoAltitudeCorrectionIdx = 3;

        public DeviceConfig(ICharacteristic characteristic) : base(characteristic)
        {
        }

        public async Task<CycleComputerDeviceTable> ReadDeviceAsync()
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");
            var bytes = await ReadCharacteristicAsync(TaskPriority.Middle);
            if (IsEmptyArray(bytes))
            {
                return null;
            }

            var bitArray = new BitArray(bytes.Take(WidthOf1Byte).ToArray());
            // idx starts just after the flag byte and advances one byte for each enabled option,
            // so where a value sits depends on which flags are set.
            var idx = 1;
            var table = new CycleComputerDeviceTable
            {
                AutoGPSAltitudeCorrection = bitArray[AutoAltitudeCorrectionIdx],
                EnergySaving = bitArray[EnergySavingIdx],
                AutoSleep = bitArray[AutoSleepIdx],
                AutoPowerOff = bitArray[AutoPowerOffIdx]
            };
            // Example: flag byte 0b0101 (EnergySaving and AutoPowerOff) puts the threshold at byte
            // 1 and the power-off time at byte 2, leaving idx at 3. AutoSleepTime is not set in
            // this part.
            if (table.EnergySaving)
            {
                table.EnergySavingThreshold = (int)Convert.ToByte(bytes[idx]);
                idx += WidthOf1Byte;
            }
            if (table.AutoSleep)
            {
                table.AutoSleepTime = (int)Convert.ToByte(bytes[idx]);
                idx += WidthOf1Byte;
            }
            if (table.AutoPowerOff)
            {
                table.AutoPowerOffTime = (int)Convert.ToByte(bytes[idx]);
                idx += WidthOf1Byte;
            }

            // When more bytes follow the variable part, the three-byte tail is read and overwrites
            // all three values. With the example above, a six-byte reply reads the tail from bytes
            // 3, 4 and 5.
            if (bytes.Length > idx)
            {
                table.EnergySavingThreshold = (int)Convert.ToByte(bytes[idx]);
                idx += WidthOf1Byte;
                table.AutoSleepTime = (int)Convert.ToByte(bytes[idx]);
                idx += WidthOf1Byte;
                table.AutoPowerOffTime = (int)Convert.ToByte(bytes[idx]);
            }
            return table;
        }

        public async Task<bool> WriteDeviceAsync(CycleComputerDeviceTable deviceTable)
        {
            var bitArray = new BitArray(BitsOfByte * WidthOf1Byte);
            // Values for enabled options are collected in order first. The flag byte is inserted
            // at index 0 afterwards, giving the flag byte followed by the variable part.
            var bytes = new List<byte>();
            if (deviceTable.EnergySaving)
            {
                bitArray[EnergySavingIdx] = true;
                // Each (byte) cast only carries settings from 0 to 255 intact, because a larger
                // value does not fit in one byte.
                bytes.Add((byte)deviceTable.EnergySavingThreshold);
            }
            if (deviceTable.AutoSleep)
            {
                bitArray[AutoSleepIdx] = true;
                bytes.Add((byte)deviceTable.AutoSleepTime);
            }
            if (deviceTable.AutoPowerOff)
            {
                bitArray[AutoPowerOffIdx] = true;
                bytes.Add((byte)deviceTable.AutoPowerOffTime);
            }
            bitArray[AutoAltitudeCorrectionIdx] = deviceTable.AutoGPSAltitudeCorrection;
            bytes.InsertRange(0, ConvertToByteArray(bitArray));

            // The tail always carries all three values, whether or not each option is enabled,
            // which is what ReadDeviceAsync reads after the variable part.
            bytes.Add((byte)deviceTable.EnergySavingThreshold);
            bytes.Add((byte)deviceTable.AutoSleepTime);
            bytes.Add((byte)deviceTable.AutoPowerOffTime);

            Logger.D($"[{Device.Name}:{Device.Id}] Write {GetType().Name}.");
            return await WriteCharacteristicAsync(bytes.ToArray(), TaskPriority.Middle);
        }
    }
}
