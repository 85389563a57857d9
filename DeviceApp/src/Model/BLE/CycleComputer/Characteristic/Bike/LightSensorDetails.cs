/*
 * Reads and writes one light's settings on a shared characteristic, where the light to read is
 * first selected by a write. Both operations run inside UsingSemaphore. The layout of the mode
 * fields depends on whether the firmware is older than CA600Version.V_20190611_03. A read checks
 * that the reply's bike and light IDs match the request, then decodes flags, battery, type, device
 * ID, modes, state and the length-prefixed manufacturer text followed by the name. A write returns
 * the device error code after a successful transfer.
 */
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer;
using static DeviceApp.View.FirmwareVersionChecker;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ICharacteristic = Plugin.BLE.Abstractions.Contracts.ICharacteristic;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Bike
{
    using Common = global::DeviceApp.Common;

    internal class LightSensorDetails : SerializedCharacteristicBase
    {
        public LightSensorDetails(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary> Select a bike. </summary>
        public async Task<BikeLightDetailsTable> ReadLightSensorDetailsAsync(int bikeId, int lightId, string firmwareVersion)
        {
            // The select write and the read sit in one lambda, since the read is only meaningful
            // for the light just selected.
            return await this.UsingSemaphore(async () =>
            {
                try
                {
                    // Select the light sensor
                    await WriteLightSelectAsync(lightId);

                    Common.Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");
                    byte[] hexData = await ReadCharacteristicAsync(TaskPriority.Middle);
                    if (IsEmptyArray(hexData)) return null;

                    var blockBikeId = hexData[BikeIdIdx];
                    if (bikeId != blockBikeId) return null;

                    var blockLightId = hexData[LightIdIdx];
                    if (lightId != blockLightId) return null;

                    // Byte 0 carries the flags, with bit 0 meaning enabled and bit 1 meaning
                    // connected, counted from the least significant bit.
                    BitArray bits = new BitArray(hexData.Take(WidthOf2Byte).ToArray());
                    // DeviceID is the two bytes at offset 12, read in platform byte order and
                    // formatted in decimal; for example 0x39 0x30 gives "12345" on a little-endian
                    // device.
                    var lightDetailsTable = new BikeLightDetailsTable
                    {
                        Enable = bits[IsEnableIdx],
                        BikeID = blockBikeId,
                        LightID = blockLightId,
                        BatteryState = EnumUtility.FindFirstOrDefault<BATTERY_STATUS>(hexData[BatteryStatusIdx]),
                        LightType = EnumUtility.FindFirstOrDefault<LIGHT_TYPE>(hexData[LightTypeIdx]),
                        DeviceID = BitConverter.ToUInt16(hexData, DeviceIdIdx).ToString(),
                    };
                    if(CycleComputerUtility.FirmwareVersionChecker.IsOlder(firmwareVersion, CA600Version.V_20190611_03))
                    {
                        // Old firmware uses a 16-bit mode flag at bytes 6-7 and the day and night
                        // modes as 16-bit enum values at bytes 8-9 and 10-11.
                        lightDetailsTable.AvailableModeFlag = BitConverter.ToUInt16(hexData, AvairableModeIdx);
                        lightDetailsTable.DaytimeMode = EnumUtility.FindFirstOrDefault<LIGHT_UP_MODE>(BitConverter.ToUInt16(hexData, DaytimeModeIdxForOldVersion));
                        lightDetailsTable.NighttimeMode = EnumUtility.FindFirstOrDefault<LIGHT_UP_MODE>(BitConverter.ToUInt16(hexData, NighttimeModeIdxForOldVersion));
                    }
                    else
                    {
                        // New firmware uses a 32-bit mode flag at bytes 6-9 and each mode as a
                        // one-byte enum index at bytes 10 and 11.
                        lightDetailsTable.AvailableModeFlag = BitConverter.ToUInt32(hexData, AvairableModeIdx);
                        lightDetailsTable.DaytimeMode = EnumUtility.FindFirstIndexOrDefault<LIGHT_UP_MODE>(hexData[DaytimeModeIdxForNewVersion]);
                        lightDetailsTable.NighttimeMode = EnumUtility.FindFirstIndexOrDefault<LIGHT_UP_MODE>(hexData[NighttimeModeIdxForNewVersion]);
                    }

                    // Device state
                    if (bits[IsConnectedIdx])
                    {
                        // Connected takes precedence; an enabled but unconnected light is
                        // DISCONNECTED and a disabled one is INVALID.
                        lightDetailsTable.DeviceState = DEVICE_STATUS.CONNECTED;
                    }
                    else if (lightDetailsTable.Enable)
                    {
                        lightDetailsTable.DeviceState = DEVICE_STATUS.DISCONNECTED;
                    }
                    else
                    {
                        lightDetailsTable.DeviceState = DEVICE_STATUS.INVALID;
                    }

                    byte textLength = hexData[ManufacturerIdLengthIdx];
                    // The name follows the manufacturer text; with a length byte of 3, the text is
                    // bytes 19-21 and the name runs from byte 22 to the end.
                    int nameIdx = ManufacturerIdIdx + textLength;
                    lightDetailsTable.MakerNumber = Encoding.UTF8.GetString(hexData, ManufacturerIdIdx, textLength);
                    lightDetailsTable.Name = Encoding.UTF8.GetString(hexData.Skip(nameIdx).ToArray());
                    return lightDetailsTable;
                }
                catch (Exception)
                {
                    // Any exception ends the read with null, including a failed select or a reply
                    // too short for the fixed offsets.
                    Common.Logger.D("LightSensorDetails Read Failure.");
                    return null;
                }
            });
        }

        /// <summary> Write the selected bike. This is a common characteristic for Bike1 - Bike3. </summary>
        public async Task<ERROR_CODE> WriteLightSensorDetailsAsync(BikeLightDetailsTable lightDetailsTable, string firmwareVersion)
        {
            return await this.UsingSemaphore(async () =>
            {
                // Bytes 0-3 are the write-mode marker, a zero, the bike ID and the light ID; both
                // branches below then pad so that the mode bytes end at offset 11.
                var hexData = new List<byte>
                {
                    WRITE_MODE,
                    0, // Reserved
                    (byte) lightDetailsTable.BikeID,
                    (byte) lightDetailsTable.LightID,
                };
                if(CycleComputerUtility.FirmwareVersionChecker.IsOlder(firmwareVersion, CA600Version.V_20190611_03))
                {
                    // The old layout has four zero bytes (4-7), then each mode as a 16-bit enum
                    // value, mirroring how the old read decodes them.
                    hexData.AddRange(new byte[4]);
                    hexData.AddRange(BitConverter.GetBytes((ushort)lightDetailsTable.DaytimeMode));
                    hexData.AddRange(BitConverter.GetBytes((ushort)lightDetailsTable.NighttimeMode));
                }
                else
                {
                    // The new layout has six zero bytes (4-9), then each mode's enum index at
                    // bytes 10 and 11.
                    hexData.AddRange(new byte[6]);
                    hexData.Add((byte)EnumUtility.IndexOf(lightDetailsTable.DaytimeMode));
                    hexData.Add((byte)EnumUtility.IndexOf(lightDetailsTable.NighttimeMode));
                }
                // Reserved
                hexData.AddRange(new byte[7]);
                // The name starts at byte 19 with no manufacturer length or text before it;
                // Encoding.UTF8.GetBytes throws on a null name.
                hexData.AddRange(Encoding.UTF8.GetBytes(lightDetailsTable.Name));

                Common.Logger.D($"[{this.Device.Name}:{this.Device.Id}] Write {this.GetType().Name}.");
                var result = await WriteCharacteristicAsync(hexData.ToArray(), TaskPriority.Middle);
                // A failed transfer maps to FAILED_COMMUNICATION without asking the device;
                // otherwise the result comes from GetErrorCode.
                return result ? await GetErrorCode() : ERROR_CODE.FAILED_COMMUNICATION;
            });
        }

        #region Private Members

        /// <summary> Write mode byte. Fixed value. </summary>
        private const byte WRITE_MODE = 1;

        private static readonly int IsEnableIdx = 0;
        private static readonly int IsConnectedIdx = 1;

        private static readonly int BikeIdIdx = 2;
        private static readonly int LightIdIdx = 3;
        private static readonly int BatteryStatusIdx = 4;
        private static readonly int LightTypeIdx = 5;
        private static readonly int AvairableModeIdx = 6;
        private static readonly int DaytimeModeIdxForOldVersion = 8;
        private static readonly int NighttimeModeIdxForOldVersion = 10;
        private static readonly int DaytimeModeIdxForNewVersion = 10;
        private static readonly int NighttimeModeIdxForNewVersion = 11;
        private static readonly int DeviceIdIdx = 12;

        private static readonly int ManufacturerIdLengthIdx = 18;
        private static readonly int ManufacturerIdIdx = 19;

        #endregion Private Members
    }
}
