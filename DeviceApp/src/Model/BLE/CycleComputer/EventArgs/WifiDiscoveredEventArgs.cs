/*
 * Describes a discovered Wi-Fi access point: connection, encryption and registration flags, signal
 * level and name. Only AccessPointName has a public setter, so handlers can change it after
 * construction; the other values stay fixed.
 */
namespace DeviceApp.Model.BLE.CycleComputer.EventArgs
{
    public class WifiDiscoveredEventArgs : System.EventArgs
    {
        public bool IsConnected { get; }
        public bool IsEncrypted { get; }
        public bool IsRegistered { get; }
        public int SignalLevel { get; }
        public string AccessPointName { get; set; }

        public WifiDiscoveredEventArgs(bool connected, bool encrypted, bool isRegistered, int signalLevel, string name)
        {
            IsConnected = connected;
            IsEncrypted = encrypted;
            IsRegistered = isRegistered;
            SignalLevel = signalLevel;
            AccessPointName = name;
        }
    }
}
