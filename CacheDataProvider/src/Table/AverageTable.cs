/*
 * Stores three averaging choices; only cadence gets an explicit default, while power and speed
 * start at their enum's zero value.
 */
namespace CacheDataProvider.Table
{
    public class AverageTable : CycleComputerConfig
    {
        public AVERAGE_TYPE AveragePower { get; set; }
        public AVERAGE_TYPE AverageSpeed { get; set; }
        public AVERAGE_TYPE AverageCadence { get; set; } = AVERAGE_TYPE.WITHOUT_ZERO_VALUE;


        public AverageTable() : base() { }
    }
}
