/*
 * A setting that is ON, OFF or not set; NONE is zero, so it is the enum's default.
 */
using SQLite;

namespace CacheDataProvider
{
    public enum THREE_STATE
    {
        NONE,
        ON,
        OFF,
    }
}
