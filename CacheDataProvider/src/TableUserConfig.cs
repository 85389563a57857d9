/*
 * User settings for SI or other units, 12- or 24-hour clock, and login type; each enum's zero
 * value is its default.
 */
using SQLite;

namespace CacheDataProvider
{
    public enum UNIT_TYPE
    {
        SI = 0x00,
        NOT_SI = 0x01,
    }

    public enum TWENTYFOUR_HOUR_CLOCK
    {
        TWELVE = 0x00,
        TWENTY_FOUR = 0x01,
    }

    public enum LOGIN_TYPE
    {
        CYCLO_SPHERE = 0x00,
        GOOGLE,
        FACEBOOK,
    }
}
