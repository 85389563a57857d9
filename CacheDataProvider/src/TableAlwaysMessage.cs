/*
 * Reminder intervals and message display times, where each value is that length in seconds.
 */
using SQLite;

namespace CacheDataProvider
{
    public enum REMINDER_INTERVAL
    {
        SEC_10 = 10,
        SEC_30 = 30,
        SEC_60 = 60,
    }

    public enum MESSAGE_TIME
    {
        SEC_1 = 1,
        SEC_3 = 3,
        SEC_5 = 5,
    }
}
