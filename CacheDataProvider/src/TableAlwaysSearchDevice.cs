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

        /// <summary>
        /// Sensor models that the sensor detail screens name (battery and vendor rows); no code
        /// here sends them, so they only need codes apart from the groups above.
        /// </summary>
        S610 = 0x80,
        S620 = 0x81,
        S630 = 0x82,
        SC710 = 0x83,
        SC810 = 0x84,
        SC711 = 0x85,
        SC811 = 0x86,
        O600 = 0x87,
    }
}
