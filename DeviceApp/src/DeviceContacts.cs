/*
 * Plain holder of five settable strings describing one device, with no logic or validation.
 */
namespace DeviceApp
{
    public class DeviceContacts
    {
        public string image { get; set; }
        public string modelNumber { get; set; }
        public string deviceId { get; set; }
        public string statusImgae { get; set; }
        public string status { get; set; }
    }
}
