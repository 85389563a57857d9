/*
 * Ties a channel number to a partner's device number and address string, all set once in the
 * constructor.
 */
namespace DeviceApp.Model.BLE.CycleComputer.Data
{
    public class PartnerChannelData
    {
        public int Channel { get; }
        public int DeviceNumber { get; }
        public string Address { get; }

        public PartnerChannelData(int channel, int deviceNumber, string address)
        {
            Channel = channel;
            DeviceNumber = deviceNumber;
            Address = address;
        }

    }
}
