/*
 * Int-backed result codes whose values count up from UNKNOWN_ERROR = 0, so NO_ERROR is 1.
 * Inserting a member shifts every later value.
 */
namespace DeviceApp.Model.BLE.CycleComputer
{
    public enum ERROR_CODE : int
    {
        UNKNOWN_ERROR = 0,
        NO_ERROR,
        LOGGING,
        INVALID_FORMAT,
        CONNECTION_FAILED,
        FILE_NOT_FOUND,
        SENSOR_NOT_FOUND,
        OUT_OF_FREE_SPACE,
        DOWNLOAD_ERROR,
        IN_DOWNLOAD_PROGRESS,
        NETWORK_NOT_CONNECTED,
        ALREADY_UPLOADED,
        UPLOADED_DISABLE,
        LOW_BATTERY,
        FAILED_COMMUNICATION,
        CHARACTERISTIC_NOT_FOUND,
        DESCRIPTOR_NOT_FOUND,
        TIME_OUT,
        SERVICE_NOT_FOUND,
        NO_CONNECTION
    }
}
