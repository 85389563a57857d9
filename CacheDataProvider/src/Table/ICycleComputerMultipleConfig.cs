/*
 * Extends the cycle computer config with an ID and a SecondaryID.
 */
using SQLite;

namespace CacheDataProvider.Table
{
    public interface ICycleComputerMultipleConfig : ICycleComputerConfig
    {
        int ID { get; set; }
        string SecondaryID { get; set; }
    }
}
