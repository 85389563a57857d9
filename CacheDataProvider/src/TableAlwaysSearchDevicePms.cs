/*
 * Enums for the PMS sensor detail mode, the partner type, and the direction in which pedal
 * settings copy between sides.
 */
using SQLite;

namespace CacheDataProvider
{
    public enum PMS_DETAIL_MODE
    {
        UNKNOWN = 0,
        POWER_ONE_SIDE_RIGHT = 1,
        POWER_ONE_SIDE_LEFT = 2,
        POWER_MAIN = 3,
        POWER_SUB = 4,
        PEDALING_RIGHT = 5,
        PEDALING_LEFT = 6,
        POWER_MAIN_WITHOUT_SUB = 7,
        /// <summary>
        /// The _HS and PRIVATE_ variants follow the main modes at codes 8 through 13.
        /// </summary>
        PEDALING_RIGHT_HS = 8,
        PEDALING_LEFT_HS = 9,
        PRIVATE_PEDALING_RIGHT = 10,
        PRIVATE_PEDALING_LEFT = 11,
        PRIVATE_PEDALING_RIGHT_HS = 12,
        PRIVATE_PEDALING_LEFT_HS = 13,
    }

    public enum PARTNER_TYPE
    {
        COARCH = 0,
        PARTNER = 1,
    }

    public enum PEDAL_COPY_TYPE
    {
        /// <summary>
        /// AUTO is zero, so it is the default; the two copy directions and DISABLE follow as 1, 2
        /// and 3.
        /// </summary>
        AUTO = 0,
        COPY_L_TO_R,
        COPy_R_TO_L,
        DISABLE,
    }
}
