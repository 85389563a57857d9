/*
 * Reads and writes a single byte of live segment options using bit masks rather than a BitArray.
 * Bits 0, 1 and 2 are on/off flags and bits 3-4 hold a two-bit auto-lap value. Read and write
 * share the same masks and offset, so changing one changes both directions.
 */
using System.Threading.Tasks;
using CacheDataProvider;
using CacheDataProvider.Table;
using Plugin.BLE.Abstractions.Contracts;

using DeviceApp.Common;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Setting
{
    class LiveSegment : CharacteristicBase
    {
        static readonly int LiveSegmentModeMask = 0b00000001;
        static readonly int AutoPageTrasitionMask = 0b00000010;
        static readonly int SegmentAlertMask = 0b00000100;
        /// <summary>
        /// Two-bit field at bits 3-4, paired with SegmentAutoLapOffset to move it to and from bit
        /// 0.
        /// </summary>
        static readonly int SegmentAutoLapMask = 0b00011000;
        static readonly int SegmentAutoLapOffset = 3;

        public LiveSegment(ICharacteristic characteristic) : base(characteristic)
        {
        }

        public async Task<LiveSegmentTable> ReadLiveSegmentAsync()
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");
            var bytes = await ReadCharacteristicAsync(TaskPriority.Middle);
            if (IsEmptyArray(bytes))
            {
                return null;
            }

            // Example: a first byte of 0x0D (0b01101) gives Validation true, AutoPage false, Alert
            // true, and an auto-lap value of 1 that is passed to EnumUtility.
            var table = new LiveSegmentTable
            {
                Validation = (bytes[0] & LiveSegmentModeMask) != 0,
                AutoPage = (bytes[0] & AutoPageTrasitionMask) != 0,
                Alert = (bytes[0] & SegmentAlertMask) != 0,
                AutoLap = EnumUtility.FindFirstOrDefault<THREE_STATE>((bytes[0] & SegmentAutoLapMask) >> SegmentAutoLapOffset),
            };
            return table;
        }

        public async Task<bool> WriteLiveSegmentAsync(LiveSegmentTable liveSegmentTable)
        {
            var value = 0;
            value |= liveSegmentTable.Validation ? LiveSegmentModeMask : 0;
            value |= liveSegmentTable.AutoPage ? AutoPageTrasitionMask : 0;
            value |= liveSegmentTable.Alert ? SegmentAlertMask : 0;
            // The AutoLap enum value is shifted into place and masked, so only its low two bits
            // survive. For example, 5 becomes 40 & 24 = 8, which reads back as 1. Bits 5-7 are
            // always written as zero.
            value |= (((int)liveSegmentTable.AutoLap << SegmentAutoLapOffset) & SegmentAutoLapMask);

            Logger.D($"[{Device.Name}:{Device.Id}] Write {GetType().Name}.");
            return await WriteCharacteristicAsync(new byte[] { (byte)value }, TaskPriority.Middle);
        }
    }
}
