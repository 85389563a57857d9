/*
 * The cloud services an account can link to, and the states of an upload to one of them.
 */
using SQLite;

namespace CacheDataProvider
{
    public enum SERVICE_KIND
    {
        TRAINING_PEAKS = 0,
        STRAVA,
        RIDE_WITH_GPS,
    }

    /// <summary>
    /// LOADING is zero, so it is the default status.
    /// </summary>
    public enum UPLOAD_STATUS
    {
        LOADING = 0x00,
        NOT_LOADING = 0x01,
        FAILED = 0x02,
        INVALID = 0x03,
        LOADED = 0x04,
        FAILED_LOGIN = 0x05,
        NETWORK_UNAVAILABLE = 0x06,
    }
}
