/*
 * Carries a cycle computer and a result code, and optionally a device status, to event handlers
 * such as the accessor's discovery, selection and deletion events. The two-argument constructor
 * leaves State at its enum default.
 */
using System;
using DeviceApp.Model.BLE.CycleComputer;

namespace DeviceApp.Model.CycleComputer
{
    /// <summary>
    /// CycleComputer EventArgs
    /// </summary>
    public class CycleComputerEventArgs : EventArgs
    {
        public CycleComputer Cycom { get; }
        public CacheDataProvider.DEVICE_STATUS State { get; }
        public ERROR Error { get; }

        public CycleComputerEventArgs(CycleComputer cycom, ERROR error)
        {
            Cycom = cycom;
            Error = error;
        }

        public CycleComputerEventArgs(CycleComputer cycom, CacheDataProvider.DEVICE_STATUS state, ERROR error)
        {
            Cycom = cycom;
            State = state;
            Error = error;
        }
    }
}
