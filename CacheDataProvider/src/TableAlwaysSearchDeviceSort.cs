/*
 * The rank used to order sensor types, and the source chosen for speed.
 */
using SQLite;

namespace CacheDataProvider
{
    /// <summary>
    /// Values set list order, with PMS left and right first and UNKNOWN last, so they do not match
    /// the SENSOR_TYPE codes.
    /// </summary>
    public enum SENSOR_TYPE_4_SORT
    {
        PMS_L = 0x00,
        PMS_R = 0x01,

        SPEED = 0x02,
        CADENCE = 0x03,
        SPEED_AND_CADENCE = 0x04,
        HEARTRATE = 0x05,

        POWER_METER = 0x06,

        DI2 = 0x07,
        SHIFTER = 0x08,

        SMART_TRAINER = 0x09,

        LIGHT = 0x0A,

        UNKNOWN = 0x0B,
    }

    public enum SPEED_PRIORITY
    {
        SPEED = 0,
        POWER = 1,
        SMART = 2,
        GPS = 3,
    }
}
