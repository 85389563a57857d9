/*
 * Reads and writes the logging options. The layout is a 32-bit option word of flags and packed
 * enum fields, an auto-lap value whose size depends on the lap type, an optional auto-pause
 * threshold, and a fixed tail holding all four values. ReadLogAsync reads the variable part by lap
 * type and the AutoPause flag, and lets the tail replace those values when it is present.
 * WriteLogAsync emits the same sequence. Distances and the pause threshold travel as unsigned
 * 16-bit integers scaled by Resolution, and the interval time as a 32-bit integer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CacheDataProvider;
using CacheDataProvider.Table;
using Plugin.BLE.Abstractions.Contracts;

using DeviceApp.Common;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Setting
{
    class LogConfig : CharacteristicBase
    {
        // Common
        //  [Bit0]AutoLap, [Bit1,Bit2]AutoLap Type(Enum), [Bit3]LapLocation, [Bit4]StartLocation, [Bit5]RegisteredLocation, [Bit6]DetectSprint,
        //  [Bit7]Message, [Bit8]Sound, [Bit9]AutoPause,
        //  [Bit10,Bit11,Bit12]Log Interval(Enum), [Bit13]Reminder, [Bit14,Bit15]Reminder Interval(Enum)
        static readonly int AutoLapIdx = 0;
        static readonly int LapLocationIdx = 3;
        static readonly int StartLocationIdx = 4;
        static readonly int RegisteredLocationIdx = 5;
        static readonly int DetectSprintIdx = 6;
        static readonly int MessageIdx = 7;
        static readonly int SoundIdx = 8;
        static readonly int AutoPauseIdx = 9;
        static readonly int ReminderIdx = 13;

        /// <summary>
        /// Each enum field is a shift plus a mask over the 32-bit option word: lap type at bits
        /// 1-2, log interval at bits 10-12 and reminder interval at bits 14-15.
        /// </summary>
        static readonly int LapTypeBitShift = 1;
        static readonly int LapTypeMask = 0b11 << LapTypeBitShift;
        static readonly int LogIntervalBitShift = 10;
        static readonly int LogIntervalMask = 0b111 << LogIntervalBitShift;
        static readonly int ReminderIntervalBitShift = 14;
        static readonly int ReminderIntervalMask = 0b11 << ReminderIntervalBitShift;

        public LogConfig(ICharacteristic characteristic) : base(characteristic)
        {
        }

        public async Task<LogTable> ReadLogAsync()
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");
            var bytes = await ReadCharacteristicAsync(TaskPriority.Middle);
            if (IsEmptyArray(bytes))
            {
                return null;
            }

            // The flags come from a BitArray over the first WidthOf4Byte bytes, and the enum
            // fields come from the same bytes read as an int. idx 4 is where the variable part
            // begins.
            var bitArray = new BitArray(bytes.Take(WidthOf4Byte).ToArray());
            var option = BitConverter.ToInt32(bytes, 0);
            var idx = 4;
            // Example: an option word of 0x0C00 masked with LogIntervalMask (0x1C00) stays 0x0C00.
            // Shifting right by 10 gives 3, which goes to EnumUtility.FindFirstIndexOrDefault for
            // LOG_INTERVAL.
            var table = new LogTable
            {
                AutoLap = bitArray[AutoLapIdx],
                Sprint = bitArray[DetectSprintIdx],
                Message = bitArray[MessageIdx],
                Sound = bitArray[SoundIdx],
                AutoPause = bitArray[AutoPauseIdx],
                Reminder = bitArray[ReminderIdx],

                AutoLapPoint = bitArray[LapLocationIdx],
                AutoLapStartPoint = bitArray[StartLocationIdx],
                AutoLapUserPoint = bitArray[RegisteredLocationIdx],

                AutoLapType = EnumUtility.FindFirstOrDefault<AUTO_LAP_TYPE>((option & LapTypeMask) >> LapTypeBitShift),

                LogIntervalEnum = EnumUtility.FindFirstIndexOrDefault<LOG_INTERVAL>((option & LogIntervalMask) >> LogIntervalBitShift),
                ReminderIntervalEnum = EnumUtility.FindFirstIndexOrDefault<REMINDER_INTERVAL>((option & ReminderIntervalMask) >> ReminderIntervalBitShift),
            };
            // The variable part holds only one auto-lap value: one byte for POINT, an unsigned
            // 16-bit distance divided by Resolution for DISTANCE, and otherwise a 32-bit interval
            // time.
            if (table.AutoLapType == AUTO_LAP_TYPE.POINT)
            {
                table.TriggerAreaLocation = (int)Convert.ToByte(bytes[idx]);
                idx += WidthOf1Byte;
            }
            else if (table.AutoLapType == AUTO_LAP_TYPE.DISTANCE)
            {
                table.IntervalDistance = BitConverter.ToUInt16(bytes, idx) / Resolution;
                idx += WidthOf2Byte;
            }
            else
            {
                table.IntervalTime = BitConverter.ToInt32(bytes, idx);
                idx += WidthOf4Byte;
            }
            if (table.AutoPause)
            {
                table.AutoPauseThreshold = BitConverter.ToUInt16(bytes, idx) / Resolution;
                idx += WidthOf2Byte;
            }

            // The tail is 1 + 2 + 4 + 2 bytes, in the order trigger area, distance, time, pause
            // threshold, and its values replace any read above. Example: DISTANCE with AutoPause
            // on uses 4 + 2 + 2 bytes before the tail, so the tail starts at idx 8.
            if (bytes.Length > idx)
            {
                table.TriggerAreaLocation = (int)Convert.ToByte(bytes[idx]);
                idx += WidthOf1Byte;
                table.IntervalDistance = BitConverter.ToUInt16(bytes, idx) / Resolution;
                idx += WidthOf2Byte;
                table.IntervalTime = BitConverter.ToInt32(bytes, idx);
                idx += WidthOf4Byte;
                table.AutoPauseThreshold = BitConverter.ToUInt16(bytes, idx) / Resolution;
            }
            return table;
        }

        public async Task<bool> WriteLogAsync(LogTable logTable)
        {
            var bytes = new List<byte>();

            // Flags are packed through a 32-bit BitArray and converted to an int. Bits 1-2, 10-12
            // and 14-15 stay zero there, so the enum indices can be OR-ed in below.
            var option = BitConverter.ToInt32(ConvertToByteArray(new BitArray(BitsOfByte * WidthOf4Byte)
            {
                [AutoLapIdx] = logTable.AutoLap,
                [LapLocationIdx] = logTable.AutoLapPoint,
                [StartLocationIdx] = logTable.AutoLapStartPoint,
                [RegisteredLocationIdx] = logTable.AutoLapUserPoint,
                [DetectSprintIdx] = logTable.Sprint,
                [MessageIdx] = logTable.Message,
                [SoundIdx] = logTable.Sound,
                [AutoPauseIdx] = logTable.AutoPause,
                [ReminderIdx] = logTable.Reminder
            }), 0);
            // Each enum index is shifted into its field without masking. It must fit the field
            // width (0-3 for lap type and reminder interval, 0-7 for log interval), or it spills
            // into neighbouring bits.
            option |= (EnumUtility.IndexOf(logTable.AutoLapType) << LapTypeBitShift);
            option |= (EnumUtility.IndexOf(logTable.LogIntervalEnum) << LogIntervalBitShift);
            option |= (EnumUtility.IndexOf(logTable.ReminderIntervalEnum) << ReminderIntervalBitShift);
            bytes.AddRange(BitConverter.GetBytes(option));

            // Mirrors the read branches. TIME and any other lap type both write the 4-byte
            // interval time, matching the final else when reading.
            switch (logTable.AutoLapType)
            {
                case AUTO_LAP_TYPE.POINT:
                bytes.Add((byte)logTable.TriggerAreaLocation);
                break;
                case AUTO_LAP_TYPE.DISTANCE:
                // The distance is multiplied by Resolution and rounded before the 16-bit cast, the
                // inverse of the division on read.
                bytes.AddRange(BitConverter.GetBytes((UInt16)Math.Round(logTable.IntervalDistance * Resolution)));
                break;
                case AUTO_LAP_TYPE.TIME:
                default:
                bytes.AddRange(BitConverter.GetBytes(logTable.IntervalTime));
                break;
            }

            if (logTable.AutoPause)
            {
                bytes.AddRange(BitConverter.GetBytes((UInt16)Math.Round(logTable.AutoPauseThreshold * Resolution)));
            }

            // The tail is always written with all four values, whatever the lap type and AutoPause
            // flag, so it lines up with the trailing branch in ReadLogAsync.
            bytes.Add((byte)logTable.TriggerAreaLocation);
            bytes.AddRange(BitConverter.GetBytes((UInt16)Math.Round(logTable.IntervalDistance * Resolution)));
            bytes.AddRange(BitConverter.GetBytes(logTable.IntervalTime));
            bytes.AddRange(BitConverter.GetBytes((UInt16)Math.Round(logTable.AutoPauseThreshold * Resolution)));

            Logger.D($"[{Device.Name}:{Device.Id}] Write {GetType().Name}.");
            return await WriteCharacteristicAsync(bytes.ToArray(), TaskPriority.Middle);
        }
    }
}
