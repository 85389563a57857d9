/*
 * Carries a notified position as latitude and longitude doubles. Both are stored exactly as
 * passed, without range checks.
 */
using DeviceApp.Model.BLE.CycleComputer.Data;
using System;

namespace DeviceApp.Model.BLE.CycleComputer.EventArgs
{
    public class LocationNotifiedEventArgs : System.EventArgs
    {
        public double Latitude { get; }

        public double Longitude { get; }

        public LocationNotifiedEventArgs(double lat, double lon)
        {
            Latitude = lat;
            Longitude = lon;
        }
    }
}
