/*
 * Holds on/off flags for phone notification categories, a display-time setting and a Guid on top
 * of the CycleComputerConfig base. The constructors hand either an id or a source record to the
 * base constructor. The copy constructor and both copy overrides let the base handle the inherited
 * part first, then copy every field declared here. The overrides copy these fields only when the
 * source is an IncomingTable; otherwise only the base step acts.
 */
using System;

namespace CacheDataProvider.Table
{
    /// <summary>
    /// Phone notification settings. Everything starts off, or at default, because this class sets
    /// no initial values.
    /// </summary>
    public class IncomingTable : CycleComputerConfig
    {
        public bool Validation { get; set; }
        public bool Other { get; set; }
        public bool IncomingCall { get; set; }
        public bool MissedCall { get; set; }
        public bool Social { get; set; }
        public bool Schedule { get; set; }
        public bool Email { get; set; }
        public bool IsAndroid { get; set; }
        /// <summary>
        /// ANCSDisplayTime is copied by the copy constructor and the Copy methods.
        /// </summary>
        public ANCS_DISPLAY_TIME ANCSDisplayTime { get; set; }
        /// <summary>
        /// The Uuid value is copied. Guid is a value type, so the copy does not share anything with
        /// the source record.
        /// </summary>
        public Guid Uuid { get; set; }
        
        public IncomingTable() : base() { }

        /// <summary>
        /// Only the id goes to the base, so every flag here stays false and the Guid stays empty.
        /// </summary>
        public IncomingTable(Int32 cycleComputerId) : base(cycleComputerId) { }

        /// <summary>
        /// After the base copy, all ten fields declared in this class are assigned from the source.
        /// </summary>
        public IncomingTable(IncomingTable table) : base(table)
        {
            this.Validation = table.Validation;
            this.Other = table.Other;
            this.IncomingCall = table.IncomingCall;
            this.MissedCall = table.MissedCall;
            this.Social = table.Social;
            this.Schedule = table.Schedule;
            this.Email = table.Email;
            this.IsAndroid = table.IsAndroid;
            this.ANCSDisplayTime = table.ANCSDisplayTime;
            this.Uuid = table.Uuid;
        }

        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            // For a source of another config type, `as` gives null and the block is skipped, so
            // this record keeps its own notification fields.
            IncomingTable t = table as IncomingTable;
            if (t != null)
            {
                this.Validation = t.Validation;
                this.Other = t.Other;
                this.IncomingCall = t.IncomingCall;
                this.MissedCall = t.MissedCall;
                this.Social = t.Social;
                this.Schedule = t.Schedule;
                this.Email = t.Email;
                this.IsAndroid = t.IsAndroid;
                this.ANCSDisplayTime = t.ANCSDisplayTime;
                this.Uuid = t.Uuid;
            }
        }

        /// <summary>
        /// Copies the same ten fields as Copy; the two overrides differ only in which base method
        /// runs first.
        /// </summary>
        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            IncomingTable t = table as IncomingTable;
            if (t != null)
            {
                this.Validation = t.Validation;
                this.Other = t.Other;
                this.IncomingCall = t.IncomingCall;
                this.MissedCall = t.MissedCall;
                this.Social = t.Social;
                this.Schedule = t.Schedule;
                this.Email = t.Email;
                this.IsAndroid = t.IsAndroid;
                this.ANCSDisplayTime = t.ANCSDisplayTime;
                this.Uuid = t.Uuid;
            }
        }
    }
}
