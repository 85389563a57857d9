using SQLite;

namespace CacheDataProvider
{
    public enum PAGE_SET_TYPE
    {
        TRAINING = 0,
        NORMAL = 1,
    }

    /// <summary>
    /// Values are stored codes with gaps between groups, so a cast from an unlisted number still
    /// compiles but names no member.
    /// </summary>
    public enum SENSOR_TYPE
    {
        UNKNOWN = 0x00,

        DI2 = 0x01,
        POWER_METER = 0x0B,
        SMART_TRAINER = 0x11,

        SHIFTER = 0x22,
        LIGHT = 0x23,

        PMS_R = 0x40,
        PMS_L = 0x41,

        HEARTRATE = 0x78,
        SPEED_AND_CADENCE = 0x79,
        CADENCE = 0x7A,
        SPEED = 0x7B,
    }
}
