/*
 * Known PMS models by code, with UNKNOWN placed after them at 0x02 rather than at zero.
 */
using SQLite;

namespace CacheDataProvider
{
    public enum PMS_MODEL
    {
        PM930 = 0x00,
        PW530 = 0x01,
        UNKNOWN = 0x02,
    }
}
