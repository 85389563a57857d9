/*
 * Carries a Wi-Fi access point and a result code to event handlers; both are set once at
 * construction.
 */
using System;
using DeviceApp.Model.CycleComputer.Config.WiFi;

namespace DeviceApp.Model.CycleComputer.WiFi
{
    public class WifiEventArgs : EventArgs
    {
        public WifiAccessPoint AccessPoint { get; }

        public ERROR Error { get; }

        public WifiEventArgs(WifiAccessPoint accessPoint, ERROR error)
        {
            AccessPoint = accessPoint;
            Error = error;
        }
    }
}
