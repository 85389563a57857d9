/*
 * Encodes one bike's sensor settings into a single BLE characteristic write and returns the
 * device's resulting error code. The payload has five parts in order: a flags byte, the bike ID,
 * the sensor type, any type-specific bytes, and the sensor name in UTF-8 with no length prefix.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.Characteristic;
using DeviceApp.Model.BLE.CycleComputer.Data;
using Plugin.BLE.Abstractions.Contracts;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Bike
{
    internal class SensorSettings : SerializedCharacteristicBase
    {
        private static readonly int AutoLightTypeBitShift = 1;

        public SensorSettings(ICharacteristic characteristic) : base(characteristic) { }

        public async Task<ERROR_CODE> WriteSensorSettingsAsync(BikeSensorSettingsData bikeSensorSettingsData)
        {
            return await UsingSemaphore(async () =>
            {
                // Bit 0 is the enabled flag. For lights, the auto-light mode index is OR-ed in
                // from bit 1 upward; for example, enabled with index 2 gives 0x01 | (2 << 1) =
                // 0x05.
                var enableSensor = bikeSensorSettingsData.EnableSensor ? (byte)0x01 : (byte)0x00;
                var dataBytes = new List<byte>() { (byte)bikeSensorSettingsData.BikeID, (byte)bikeSensorSettingsData.SensorType };

                switch (bikeSensorSettingsData.SensorType)
                {
                    case SENSOR_TYPE.SMART_TRAINER:
                        {
                            dataBytes.Add(Convert.ToByte(bikeSensorSettingsData.TrainingLink));
                            dataBytes.Add(Convert.ToByte(bikeSensorSettingsData.CourseLink));
                            break;
                        }
                    case SENSOR_TYPE.LIGHT:
                        {
                            enableSensor |= (byte)(EnumUtility.IndexOf(bikeSensorSettingsData.AutoLightType) << AutoLightTypeBitShift);
                            break;
                        }
                    case SENSOR_TYPE.PMS_R:
                    case SENSOR_TYPE.PMS_L:
                        {
                            dataBytes.Add(Convert.ToByte(bikeSensorSettingsData.AutoZero));
                            // The scaled torque value is rounded and masked to its low 8 bits, so
                            // negative adjustments go out in two's complement; for example, a
                            // scaled -3 becomes 0xFD.
                            dataBytes.Add((byte)(0xFF & (int)Math.Round(bikeSensorSettingsData.TorqueAdjust * Resolution)));
                            break;
                        }
                    default: break;
                }

                // The flags byte is inserted at the front only after the switch, because the light
                // case modifies it.
                dataBytes.Insert(0, enableSensor);
                dataBytes.AddRange(Encoding.UTF8.GetBytes(bikeSensorSettingsData.SensorName));

                Logger.D($"[{Device.Name}:{Device.Id}] Write {GetType().Name}.");
                // A failed write maps to FAILED_COMMUNICATION; a successful one still returns
                // whatever status GetErrorCode reports afterwards.
                return (await WriteCharacteristicAsync(dataBytes.ToArray(), TaskPriority.Middle)) ? await GetErrorCode() : ERROR_CODE.FAILED_COMMUNICATION;
            });
        }
    }
}
