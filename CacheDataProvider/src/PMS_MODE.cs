/*
 * PMS operating modes: UNKNOWN at zero, then pedalling monitor, dual and single power meter.
 */
using SQLite;

namespace CacheDataProvider
{
    public enum PMS_MODE
    {
        UNKNOWN = 0x00,
        PEDALLING_MONITOR_MODE = 0x01,
        DUAL_POWER_METER = 0x02,
        SINGLE_POWER_METER = 0x03,
    }
}
