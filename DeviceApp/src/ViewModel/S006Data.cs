namespace DeviceApp.ViewModel
{
    /// <summary>
    /// The device information of one pedalling monitor sensor, as S006 shows it.
    /// </summary>
    public class S006Data
    {
        public string ModelNumber { get; set; }
        public string SerialNumber { get; set; }
        public string HardwareVersion { get; set; }
        public string FirmwareVersion { get; set; }
        public CacheDataProvider.PMS_MODE PMSMode { get; set; }
    }
}
