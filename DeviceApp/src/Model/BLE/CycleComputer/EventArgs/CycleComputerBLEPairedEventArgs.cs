/*
 * Reports whether a named device is paired; the constructor's id argument is stored as BleId.
 * Preserve(AllMembers) keeps every member from being stripped by the Xamarin linker.
 */
using System;
using Xamarin.Forms.Internals;

namespace DeviceApp.Model.BLE.CycleComputer.EventArgs
{
    [Preserve(AllMembers = true)]
    public class CycleComputerBLEPairedEventArgs : System.EventArgs
    {
        public string Name { get; }

        public string BleId { get; }

        public bool IsPaired { get; }

        public CycleComputerBLEPairedEventArgs(string name, string id, bool isPaired)
        {
            Name = name;
            BleId = id;
            IsPaired = isPaired;
        }

    }
}
