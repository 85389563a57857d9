/*
 * Keeps two switches, LiveSegment and Route, both defaulting to true, on top of the shared config
 * fields.
 */
namespace CacheDataProvider.Table
{
    public class StravaTable : CycleComputerConfig
    {
        public bool LiveSegment { get; set; } = true;
        public bool Route { get; set; } = true;

        public StravaTable() : base() { }

        public StravaTable(StravaTable table) : base(table)
        {
            this.LiveSegment = table.LiveSegment;
            this.Route = table.Route;
        }

        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            // Only a StravaTable source supplies the two switches; any other type leaves them
            // unchanged after the base copy.
            StravaTable t = table as StravaTable;
            if (t != null)
            {
                this.LiveSegment = t.LiveSegment;
                this.Route = t.Route;
            }

        }

        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            // Mirrors Copy for the two switches.
            StravaTable t = table as StravaTable;
            if (t != null)
            {
                this.LiveSegment = t.LiveSegment;
                this.Route = t.Route;
            }

        }

    }
}
