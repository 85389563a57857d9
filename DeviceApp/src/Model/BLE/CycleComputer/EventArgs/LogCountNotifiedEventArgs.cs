/*
 * Reports a device's name and ID with its count of unuploaded logs. Preserve(AllMembers) keeps all
 * members through Xamarin linking.
 */
using System;
using Xamarin.Forms.Internals;

namespace DeviceApp.Model.BLE.CycleComputer.EventArgs
{
    [Preserve(AllMembers = true)]
    public class LogCountNotifiedEventArgs : System.EventArgs
    {
        public string Name { get; }
        public string Id { get; }

        public int UnuploadedLogCount { get; }

        public LogCountNotifiedEventArgs(string name, string id, int logCount)
        {
            Name = name;
            Id = id;
            UnuploadedLogCount = logCount;
        }
    }
}
