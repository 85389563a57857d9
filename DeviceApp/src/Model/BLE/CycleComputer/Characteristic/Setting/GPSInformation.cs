/*
 * Reads a GPS status record from the device: one flag byte, followed by up to three 4-byte
 * integers whose presence the flag bits announce. ReadGPSInformationAsync decodes the enable bit,
 * a two-bit status field and the three presence bits. It then reads each present value in the
 * order longitude, latitude, altitude, and advances its offset only for values that are present.
 * There is no write method.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using CacheDataProvider;
using CacheDataProvider.Table;
using Plugin.BLE.Abstractions.Contracts;

using DeviceApp.Common;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Setting
{
    class GPSInformation : CharacteristicBase
    {
        static readonly int EnableGPSIdx = 0;
        static readonly int PresentLongnitudeIdx = 3;
        static readonly int PresentLatitudeIdx = 4;
        static readonly int PresentAltitudeIdx = 5;
        /// <summary>
        /// Divisor for the raw longitude and latitude integers, equal to 100000. For example, a raw
        /// value of 3512345 becomes 35.12345.
        /// </summary>
        static readonly double llConst = 1000.0 * 100.0;

        static readonly byte GPSStatusMask = 0b00000110;
        static readonly int GPSStatusBitShift = 1;

        public GPSInformation(ICharacteristic characteristic) : base(characteristic)
        {
        }

        // 1byte [Bit0(EnableGPS)]
        //       [Bit1-2(GPSStatus)]
        //       [Bit3]Longitude[Bit4]Latitude[Bit5]Altitude ([x]bit is presence or absence)
        public async Task<GPSInformationTable> ReadGPSInformationAsync()
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");
            var bytes = await ReadCharacteristicAsync(TaskPriority.Middle);
            if (IsEmptyArray(bytes))
            {
                return null;
            }

            var bitArray = new BitArray(bytes.Take(WidthOf1Byte).ToArray());
            // idx starts after the flag byte and each present value takes WidthOf4Byte bytes.
            // Latitude therefore sits at byte 1 when longitude is absent, and right after
            // longitude's bytes when it is present.
            var idx = 1;
            // GPSStatus comes from bits 1-2. A first byte of 0b00000101 masks to 0b100 and shifts
            // to 2 before EnumUtility maps it to GPS_STATUS.
            var table = new GPSInformationTable
            {
                EnableGPS = bitArray[EnableGPSIdx],
                GPSStatus = EnumUtility.FindFirstOrDefault<GPS_STATUS>((bytes[0] & GPSStatusMask) >> GPSStatusBitShift),
                PresentLongnitude = bitArray[PresentLongnitudeIdx],
                PresentLatitude = bitArray[PresentLatitudeIdx],
                PresentAltitude = bitArray[PresentAltitudeIdx]
            };
            if (table.PresentLongnitude)
            {
                table.Longitude = BitConverter.ToInt32(bytes, idx) / llConst;
                idx += WidthOf4Byte;
            }
            if (table.PresentLatitude)
            {
                table.Latitude = BitConverter.ToInt32(bytes, idx) / llConst;
                idx += WidthOf4Byte;
            }
            if (table.PresentAltitude)
            {
                // Altitude is stored as the raw integer with no division, unlike longitude and
                // latitude.
                table.Altitude = BitConverter.ToInt32(bytes, idx);
                idx += WidthOf4Byte;
            }
            return table;
        }
    }
}
