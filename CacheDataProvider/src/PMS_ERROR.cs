namespace CacheDataProvider
{
    /// <summary>
    /// Detail error codes that the pedalling monitor sensor reports with a failed zero
    /// calibration (PMSError.Error, an int, so these are int constants).
    /// </summary>
    public static class PMS_ERROR
    {
        public const int LOW_BATTERY = 0x01;
        public const int HARDWARE_TROUBLE = 0x02;
        public const int DISCONNECTION = 0x03;
        public const int EXTERNAL_NOISE = 0x04;
        public const int EXCESSIVE_TEMPERATURE = 0x05;
    }
}
