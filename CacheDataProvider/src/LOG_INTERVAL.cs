/*
 * Each logging interval's value is its length in seconds, and SEC_AUTO at zero is the automatic
 * setting.
 */
using SQLite;

namespace CacheDataProvider
{
    public enum LOG_INTERVAL
    {
        SEC_AUTO = 0,
        SEC_1 = 1,
        SEC_3 = 3,
        SEC_5 = 5,
        SEC_10 = 10,
    }
}
