/*
 * Stores a single Route switch per cycle computer config, which starts false because it has no
 * initializer. Cloning and both copy overrides run the base step first and then copy Route from a
 * source of the same type.
 */
namespace CacheDataProvider.Table
{
    public class RideWithGPSTable : CycleComputerConfig
    {
        public bool Route { get; set; }

        public RideWithGPSTable() : base() { }

        public RideWithGPSTable(RideWithGPSTable table) : base(table)
        {
            this.Route = table.Route;
        }

        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            RideWithGPSTable t = table as RideWithGPSTable;
            if (t != null)
            {
                this.Route = t.Route;
            }
        }

        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            RideWithGPSTable t = table as RideWithGPSTable;
            if (t != null)
            {
                this.Route = t.Route;
            }
        }
    }
}
