// Stand-in for the Plugin.BLE package (2.x API), which NuGet does not serve here: only the members this app calls.
// Value types, event arguments and exceptions, plus one placeholder each for the namespaces the app's usings name.
using System;
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE.Abstractions
{
    public enum DeviceState
    {
        Disconnected,
        Connecting,
        Connected,
        Limited,
    }

    /// <summary>Advertising data types; the values are the Bluetooth AD type codes.</summary>
    public enum AdvertisementRecordType
    {
        UuidsIncomplete128Bit = 0x06,
        UuidsComplete128Bit = 0x07,
        ManufacturerSpecificData = 0xFF,
    }

    public class AdvertisementRecord
    {
        public AdvertisementRecord(AdvertisementRecordType type, byte[] data)
        {
            Type = type;
            Data = data ?? new byte[0];
        }

        public AdvertisementRecordType Type { get; }
        public byte[] Data { get; }
    }

    public struct ConnectParameters
    {
        public ConnectParameters(bool autoConnect = false, bool forceBleTransport = false)
        {
            AutoConnect = autoConnect;
            ForceBleTransport = forceBleTransport;
        }

        public bool AutoConnect { get; }
        public bool ForceBleTransport { get; }
    }
}

namespace Plugin.BLE.Abstractions.EventArgs
{
    public class DeviceEventArgs : System.EventArgs
    {
        public IDevice Device;
    }

    public class DeviceErrorEventArgs : DeviceEventArgs
    {
    }

    public class CharacteristicUpdatedEventArgs : System.EventArgs
    {
        public CharacteristicUpdatedEventArgs(ICharacteristic characteristic)
        {
            Characteristic = characteristic;
        }

        public ICharacteristic Characteristic { get; set; }
    }
}

namespace Plugin.BLE.Abstractions.Exceptions
{
    public class DeviceConnectionException : Exception
    {
        public DeviceConnectionException(string message) : base(message) { }
    }

    public class DeviceDiscoverException : Exception
    {
        public DeviceDiscoverException() : base("Could not find the device.") { }
    }
}

// The app has `using`s for these two namespaces but uses nothing from them.
namespace Plugin.BLE.Abstractions.Enums
{
    internal static class Placeholder { }
}

namespace Plugin.BLE.Abstractions.Extensions
{
    internal static class Placeholder { }
}
