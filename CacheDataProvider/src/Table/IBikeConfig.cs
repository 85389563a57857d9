/*
 * Bike config is the multi-row cycle computer config plus a read-only BikeID.
 */
using SQLite;

namespace CacheDataProvider.Table
{
    public interface IBikeConfig : ICycleComputerMultipleConfig, ICycleComputerConfig
    {
        int BikeID { get; }
    }
}
