/*
 * Stores four on/off alert switches for live partner riding per cycle computer config, all enabled
 * by default. Instances can be made empty, bound to a cycle computer ID through the base
 * constructor, or cloned. Copy and CopyConfig run the base step and then copy the four switches
 * from a source of the same type.
 */
using System;

namespace CacheDataProvider.Table
{
    public class LivePartnerAlertTable : CycleComputerConfig
    {
        public bool DistanceAlert { get; set; } = true;
        public bool IntensityNinetyAlert { get; set; } = true;
        public bool IntensityEightyyAlert { get; set; } = true;
        public bool IntensitySeventyAlert { get; set; } = true;

        public LivePartnerAlertTable() : base() { }

        /// <summary>
        /// Passes the ID straight to the base constructor; the four switches keep their true
        /// defaults.
        /// </summary>
        public LivePartnerAlertTable(Int32 cyleComputerID) : base(cyleComputerID) {}

        public LivePartnerAlertTable(LivePartnerAlertTable table) : base(table)
        {
            this.DistanceAlert = table.DistanceAlert;
            this.IntensityNinetyAlert = table.IntensityNinetyAlert;
            this.IntensityEightyyAlert = table.IntensityEightyyAlert;
            this.IntensitySeventyAlert = table.IntensitySeventyAlert;
        }

        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            // Any other config type casts to null, so only the base copy applies.
            LivePartnerAlertTable t = table as LivePartnerAlertTable;
            if (t != null)
            {
                this.DistanceAlert = t.DistanceAlert;
                this.IntensityNinetyAlert = t.IntensityNinetyAlert;
                this.IntensityEightyyAlert = t.IntensityEightyyAlert;
                this.IntensitySeventyAlert = t.IntensitySeventyAlert;
            }
        }

        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            // Mirrors Copy for the four switches.
            LivePartnerAlertTable t = table as LivePartnerAlertTable;
            if (t != null)
            {
                this.DistanceAlert = t.DistanceAlert;
                this.IntensityNinetyAlert = t.IntensityNinetyAlert;
                this.IntensityEightyyAlert = t.IntensityEightyyAlert;
                this.IntensitySeventyAlert = t.IntensitySeventyAlert;
            }
        }

    }
}
