/*
 * Carries a discovered live partner's device number and address string, both fixed at
 * construction.
 */
namespace DeviceApp.Model.BLE.CycleComputer.EventArgs
{
    public class LivePartnerDiscoveredEventArgs : System.EventArgs
    {
        public int DeviceNumber { get; }

        public string Address { get; }

        public LivePartnerDiscoveredEventArgs(int deviceNumber, string address)
        {
            DeviceNumber = deviceNumber;
            Address = address;
        }
    }
}
