/*
 * Int-backed codes where SUCCESS is 0 and each later member is one more, so AVAILABLE_UPDATE is
 * 13.
 */
namespace DeviceApp.Model
{
    public enum ERROR : int
    {
        SUCCESS = 0,
        ACCEPT,
        UNKNOWN_ERROR,
        DB_ERROR,
        NETWORK_ERROR,
        NETWORK_UNAVAILABLE,
        DISCONNECTED_ERROR,
        TIMEOUT_ERROR,
        MAGNET_CALIBRATION,
        BLE_CONNECTION_LOST,
        MODE_CHANGE_DUAL_POWER,
        INVALID_FILE,
        SERVICE_NOT_FOUND,
        AVAILABLE_UPDATE
    }
}
