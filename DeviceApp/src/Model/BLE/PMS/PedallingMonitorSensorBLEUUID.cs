/*
 * Holds the GUIDs the app uses to find the sensor's GATT services, characteristics and descriptor.
 * Each of the two vendor groups shares one base UUID and differs only in the last digits of the
 * first segment: 00 for the service, 01 for its notify characteristic and 02 for its data
 * characteristic. The remaining entries use the Bluetooth base UUID form ending in 00805f9b34fb,
 * with a 16-bit value in the first segment.
 */
using System;

namespace DeviceApp.Model.BLE.PMS
{
    /// <summary>
    /// Every Guid.Parse runs once in the static initializer, so a malformed string here would throw
    /// when the class is first used and leave all of its members unavailable.
    /// </summary>
    public static class PedallingMonitorSensorBLEUUID
    {
        // メンテナンスサービスUUID
        public static readonly Guid MaintenanceServiceUUID = Guid.Parse("83481400-4741-49EF-B97E-1B850FB4243B");
        // メンテナンス通知UUID
        public static readonly Guid MaintenanceNotifyUUID = Guid.Parse("83481401-4741-49EF-B97E-1B850FB4243B");
        // メンテナンスUUID
        public static readonly Guid MaintenanceUUID = Guid.Parse("83481402-4741-49EF-B97E-1B850FB4243B");

        // PedallingMonitorSensorサービスUUID
        public static readonly Guid LivePedallingServiceUUID = Guid.Parse("E5FD1400-0D1A-41E8-A1C4-9CA68B089B42");
        // 通知UUID
        public static readonly Guid LivePedallingNotifyUUID = Guid.Parse("E5FD1401-0D1A-41E8-A1C4-9CA68B089B42");
        // PedallingMonitorSensorUUID
        public static readonly Guid LivePedallingUUID = Guid.Parse("E5FD1402-0D1A-41E8-A1C4-9CA68B089B42");

        // 通知設定UUID
        public static readonly Guid ClientCharacteristicConfigurationDescriptorUUID = Guid.Parse("00002902-0000-1000-8000-00805f9b34fb");

        // デバイスセンサ情報サービスUUID
        public static readonly Guid DeviceInformationServiceUUID = Guid.Parse("0000180A-0000-1000-8000-00805f9b34fb");
        // ManufacturerNameUUID
        public static readonly Guid ManufacturerNameUUID = Guid.Parse("00002a29-0000-1000-8000-00805f9b34fb");
        // HardwareRevisionUUID
        public static readonly Guid HardwareRevisionUUID = Guid.Parse("00002a27-0000-1000-8000-00805f9b34fb");
        // FirmwareRevisionUUID
        public static readonly Guid FirmwareRevisionUUID = Guid.Parse("00002a26-0000-1000-8000-00805f9b34fb");
        // SerialNumberUUID
        public static readonly Guid SerialNumberUUID = Guid.Parse("00002a25-0000-1000-8000-00805f9b34fb");
        // ModelNumberUUID
        public static readonly Guid ModelNumberUUID = Guid.Parse("00002a24-0000-1000-8000-00805f9b34fb");
        // DFU用ServiceUUID
        public static readonly Guid DFUServiceUUID = Guid.Parse("0000fe59-0000-1000-8000-00805f9b34fb");
    }
}
