/*
 * Fetches the full record for one sensor of one bike. Under the base class semaphore it first
 * writes the requested sensor type, then reads the characteristic and parses it into
 * BikeSensorDetailsData. The reply holds two flag bytes, bike ID, sensor type and battery status,
 * then type-specific fields gated by presence bits, then device ID and name. It returns null for
 * an empty read or for a reply about another bike or sensor type.
 */
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.Data;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CacheDataProvider;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Bike
{
    class SensorDetails : SerializedCharacteristicBase
    {
        public SensorDetails(ICharacteristic characteristic) : base(characteristic) {

        }

        /// <summary>
        /// These are bit indices into the 16-bit flag field built from bytes 0–1. Bit n of byte 0
        /// is index n, counting from the least significant bit, so indices 0–7 all come from byte
        /// 0.
        /// </summary>
        private static readonly int EnableSensorIdx = 0;
        private static readonly int ConnectedIdx = 1;
        private static readonly int DeviceTypeIdx = 2;
        /// <summary>
        /// Unlike the indices above, this is a byte index into the raw value. It points at byte 1,
        /// the second flag byte, whose low two bits hold the auto light type.
        /// </summary>
        private static readonly int AutoLightTypeIdx = 1;
        private static readonly byte AutoLightTypeMask = 0b00000011;
        private static readonly int PresentFirmwareVersionIdx = 3;
        private static readonly int PresentTorqueAdjustIdx = 4;
        private static readonly int PresentFrontAdjustIdx = 5;
        private static readonly int PresentRearAdjustIdx = 6;
        private static readonly int PresentDeviceIdIdx = 7;
        /// <summary>
        /// Firmware is sent as an integer in thousandths, so 1234 becomes 1.234.
        /// </summary>
        private static readonly int FirmwareVersionDenominator = 1000;

        public async Task<BikeSensorDetailsData> ReadSensorDetailsAsync(int bikeId, SENSOR_TYPE sensorType)
        {
            return await UsingSemaphore(async () =>
            {
                await WriteSensorTypeAsync(sensorType);

                Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");

                var value = await ReadCharacteristicAsync();
                if (IsEmptyArray(value))
                {
                    return null;
                }
                // 1byte目にBit情報が入ってます
                var bitField = new BitArray(value.Take(WidthOf2Byte).ToArray());
                // Parsing uses a running offset that starts after the two flag bytes; every field
                // read must advance it by its width.
                int idx = WidthOf2Byte;

                // センサーIDは、Android/Windowsともに1origin
                byte bikeBd = Convert.ToByte(value[idx]);
                idx += WidthOf1Byte;
                // A reply for a different bike is rejected. A bikeId above 255 can never equal a
                // byte.
                if (bikeId != bikeBd) return null;

                var deviceType = bitField[DeviceTypeIdx] ? DEVICE_TYPE.BLE : DEVICE_TYPE.ANT;

                var builder = new BikeSensorDetailsData.Builder(bikeBd)
                    .IsEnable(bitField[EnableSensorIdx])
                    .IsConnect(bitField[ConnectedIdx])
                    .DeviceType(deviceType);

                var isPresentFirmwareVersion = bitField[PresentFirmwareVersionIdx];
                var isPresentTorqueAdjust = bitField[PresentTorqueAdjustIdx];
                var isPresentFrontAdjust = bitField[PresentFrontAdjustIdx];
                var isPresentRearAdjust = bitField[PresentRearAdjustIdx];
                var isPresentDeviceId = bitField[PresentDeviceIdIdx];

                // センサー種別は、Android/Windowsともに1origin
                var sensorTypeClient = value[idx].FindFirstOrDefault<SENSOR_TYPE>();
                // The reply's sensor type must echo the one written above.
                if (sensorType != sensorTypeClient)
                {
                    return null;
                }
                builder.SensorType(sensorType);
                idx += WidthOf1Byte;

                // バッテリーステータスは、Android/Windowsともに0origin
                builder.BatteryStatus(value[idx].FindFirstOrDefault<BATTERY_STATUS>());
                idx += WidthOf1Byte;

                switch (sensorType)
                {
                    case SENSOR_TYPE.PMS_R:
                    case SENSOR_TYPE.PMS_L:
                        {
                            if (isPresentFirmwareVersion)
                            {
                                // These four bytes are read in platform byte order and only when
                                // their presence bit is set.
                                builder.FirmwareVersion((double)BitConverter.ToInt32(value, idx) / FirmwareVersionDenominator);
                                idx += WidthOf4Byte;
                            }
                            if (isPresentTorqueAdjust)
                            {
                                // The byte is read as signed, so 0xFF becomes -1 before it is
                                // divided by Resolution.
                                builder.TorqueAdjust((sbyte)value[idx] / Resolution);
                                idx += WidthOf1Byte;
                            }
                            // AutoZero has no presence bit and is always read for power meters;
                            // any nonzero byte counts as true.
                            builder.AutoZero(Convert.ToBoolean(value[idx]));
                            idx += WidthOf1Byte;
                            break;
                        }
                    case SENSOR_TYPE.DI2:
                    case SENSOR_TYPE.SHIFTER:
                        {
                            if (isPresentFrontAdjust)
                            {
                                builder.FrontAdjust((sbyte)value[idx]);
                                idx += WidthOf1Byte;
                            }
                            if (isPresentRearAdjust)
                            {
                                builder.RearAdjust((sbyte)value[idx]);
                                idx += WidthOf1Byte;
                            }
                            break;
                        }
                    case SENSOR_TYPE.SMART_TRAINER:
                        {
                            builder.TrainingLink(Convert.ToBoolean(value[idx]));
                            idx += WidthOf1Byte;
                            builder.CourseLink(Convert.ToBoolean(value[idx]));
                            idx += WidthOf1Byte;
                            break;
                        }
                    case SENSOR_TYPE.LIGHT:
                        {
                            // This reads from the flag byte and consumes no payload bytes, so idx
                            // stays where it is for the device ID.
                            builder.AutoLightType((value[AutoLightTypeIdx] & AutoLightTypeMask).FindFirstOrDefault<AUTO_LIGHT_TYPE>());
                            break;
                        }
                    // Other sensor types carry no extra fields, so the device ID directly follows
                    // the battery status.
                    default:
                        break;
                }

                if (deviceType == DEVICE_TYPE.ANT)
                {
                    // An ANT ID is two bytes shown as a decimal string; for example, bytes 0x39
                    // 0x30 give "12345" on a little-endian platform.
                    builder.DeviceID(BitConverter.ToUInt16(value, idx).ToString());
                    idx += WidthOf2Byte;
                }
                else
                {
                    // A BLE ID is six bytes in received order, rendered as hex pairs, so
                    // "AA-BB-CC-DD-EE-FF" becomes "AA:BB:CC:DD:EE:FF".
                    builder.DeviceID(BitConverter.ToString(value, idx, WidthOf6Byte).Replace("-", ":"));
                    idx += WidthOf6Byte;
                }
                // The name takes every remaining byte; when none remain, it is an empty string.
                builder.SensorName(Encoding.UTF8.GetString(value, idx, value.Length - idx));

                return builder.Build();
            });
        }
    }
}
