/*
 * Stores partner device entries for a cycle computer, one per ChannelID, which serves as
 * SecondaryID, so equality and hashing treat rows with the same cycle computer and channel as the
 * same entry whatever their other fields. Two read-only views are computed and not stored: a
 * P-prefixed device number text and a status derived from Connected and Enable. Copy also carries
 * the row ID and cycle computer through the base, while CopyConfig carries the same partner fields
 * but from the base only LastUpdateDateTime.
 */
using System;
using CacheDataProvider;
using SQLite;

namespace CacheDataProvider.Table {
    /// <summary>
    /// Local Cache (Clound Design) PartnerTable table
    /// </summary>
    public class PartnerTable : CycleComputerMultipleConfig, IEquatable<PartnerTable> {

        public bool Enable { get; set; } // old _Use

        public bool Connected { get; set; }

        public PARTNER_TYPE Type { get; set; }

        public int ChannelID { get; set; } // old _Number

        public int DeviceNumber { get; set; } // old _UnitNumber

        public int PartnerNumber { get; set; } // old _PartnerNumber

        public string Name { get; set; } // old _Name

        [Ignore]
        public string DeviceNumberText {
            // Pads DeviceNumber to at least six digits after P-, e.g. 42 gives P-000042 and
            // 1234567 gives P-1234567.
            get { return String.Format("P-{0:000000}", DeviceNumber); }
        }

        [Ignore]
        public DEVICE_STATUS DeviceStatus {
            // Connected is checked first, so a connected entry reports CONNECTED even when Enable
            // is false; enabled but not connected gives DISCONNECTED, and neither gives INVALID.
            get {
                if (this.Connected) {
                    return DEVICE_STATUS.CONNECTED;
                } else if (this.Enable) {
                    return DEVICE_STATUS.DISCONNECTED;
                } else {
                    return DEVICE_STATUS.INVALID;
                }
            }
        }

        [Ignore]
        public override string SecondaryID {
            get { return this.ChannelID.ToString(); }
            // Int32.Parse throws FormatException on non-numeric text and OverflowException beyond
            // the int range.
            set { ChannelID = Int32.Parse(value); }
        }

        public PartnerTable() : base() { }

        public PartnerTable(int cycomId) : base(cycomId) { }

        public PartnerTable(PartnerTable table) : base(table) {
            this.Enable = table.Enable;
            this.Connected = table.Connected;

            this.ChannelID = table.ChannelID;

            this.Type = table.Type;
            this.Name = table.Name;
            this.PartnerNumber = table.PartnerNumber;
            this.DeviceNumber = table.DeviceNumber;
        }

        public override void Copy(ICycleComputerConfig table) {
            base.Copy(table);
            var part = table as PartnerTable;
            if (part != null) {
                this.Enable = part.Enable;
                this.Connected = part.Connected;

                this.ChannelID = part.ChannelID;

                this.Type = part.Type;
                this.Name = part.Name;
                this.PartnerNumber = part.PartnerNumber;
                this.DeviceNumber = part.DeviceNumber;
            }
        }

        public override void CopyConfig(ICycleComputerConfig table) {
            base.CopyConfig(table);

            var part = table as PartnerTable;
            if (part != null) {
                this.Enable = part.Enable;
                this.Connected = part.Connected;

                this.ChannelID = part.ChannelID;

                this.Type = part.Type;
                this.Name = part.Name;
                this.PartnerNumber = part.PartnerNumber;
                this.DeviceNumber = part.DeviceNumber;
            }
        }

        public override bool Equals(object obj) {
            return this.Equals(obj as PartnerTable);
        }

        /// <summary>
        /// ChannelID is also inside base.Equals through SecondaryID, so equality comes down to the
        /// same cycle computer and the same channel.
        /// </summary>
        public bool Equals(PartnerTable other) {
            return other != null &&
                base.Equals(other) &&
                this.ChannelID == other.ChannelID;
        }

        public override int GetHashCode() {
            var hashCode = 817888080;
            hashCode = hashCode * -1521134295 + base.GetHashCode();
            hashCode = hashCode * -1521134295 + ChannelID.GetHashCode();
            return hashCode;
        }
    }
}
