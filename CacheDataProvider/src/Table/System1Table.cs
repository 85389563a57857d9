/*
 * Stores the display language and unit system for a cycle computer; only these two properties
 * become columns. Altitude, temperature and weight units are computed from UnitType through
 * UnitTypeExtends on every read, so changing UnitType changes all three at once.
 */
using SQLite;

namespace CacheDataProvider.Table
{
    public class System1Table : CycleComputerConfig
    {
        public LANGUAGE Launguage { get; set; }
        /// <summary>
        /// Launguage has no initializer and starts at its enum's zero value; UnitType starts at
        /// NOT_SI.
        /// </summary>
        public UNIT_TYPE UnitType { get; set; } = UNIT_TYPE.NOT_SI;
        [Ignore]
        public DISTANCE_TYPE AltitudeType { get { return UnitTypeExtends.ToDistanceType(this.UnitType); } }
        [Ignore]
        public TEMPERATURE_UNIT AirTemperature { get { return UnitTypeExtends.ToTemperatureUnit(this.UnitType); } }
        [Ignore]
        public WEIGHT_UNIT WeightUnit { get { return UnitTypeExtends.ToWeightUnit(this.UnitType); } }

        public System1Table() : base() { }

        public System1Table(int cycomId) : base(cycomId)
        {
        }

        public System1Table(System1Table table) : base(table)
        {
            this.Launguage = table.Launguage;
            this.UnitType = table.UnitType;
        }

        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            // Another config type casts to null, keeping language and units as they were.
            System1Table t = table as System1Table;
            if (t != null)
            {
                this.Launguage = t.Launguage;
                this.UnitType = t.UnitType;
            }
        }

        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            System1Table t = table as System1Table;
            if (t != null)
            {
                this.Launguage = t.Launguage;
                this.UnitType = t.UnitType;
            }
        }
    }
}
