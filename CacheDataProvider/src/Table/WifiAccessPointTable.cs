/*
 * Represents one Wi-Fi access point among a cycle computer's multiple configs, with connection
 * state, SSID, signal level, encryption and registration flags. SecondaryID is routed to SSID and
 * kept out of the table, so the SSID column serves both names. Equality and hashing combine the
 * base comparison with the SSID only, so two entries for the same network compare equal even when
 * signal level or flags differ.
 */
using SQLite;
using System;
using System.Collections.Generic;

namespace CacheDataProvider.Table
{
    public class WifiAccessPointTable : CycleComputerMultipleConfig, IEquatable<WifiAccessPointTable>
    {
        public bool IsConncted { get; set; }
        public string SSID { get; set; }
        public int SignalLevel { get; set; }
        public bool IsEncrypted { get; set; }
        public bool IsRegistered { get; set; }

        /// <summary>
        /// Reading or writing SecondaryID goes straight to SSID, so Copy and CopyConfig change it
        /// as well when they copy SSID.
        /// </summary>
        [IgnoreAttribute]
        public override string SecondaryID
        {
            get { return SSID; }
            set { SSID = value; }
        }


        public WifiAccessPointTable() : base() { }

        public WifiAccessPointTable(int cycomId) : base(cycomId)
        {
        }

        public WifiAccessPointTable(WifiAccessPointTable table) : base(table)
        {
            this.IsConncted = table.IsConncted;
            this.SSID = table.SSID;
            this.SignalLevel = table.SignalLevel;
            this.IsEncrypted = table.IsEncrypted;
            this.IsRegistered = table.IsRegistered;
        }

        public override void Copy(ICycleComputerConfig table)
        {
            base.Copy(table);
            WifiAccessPointTable t = table as WifiAccessPointTable;
            if (t != null)
            {
                this.IsConncted = t.IsConncted;
                this.SSID = t.SSID;
                this.SignalLevel = t.SignalLevel;
                this.IsEncrypted = t.IsEncrypted;
                this.IsRegistered = t.IsRegistered;
            }
        }

        public override void CopyConfig(ICycleComputerConfig table)
        {
            base.CopyConfig(table);
            WifiAccessPointTable t = table as WifiAccessPointTable;
            if (t != null)
            {
                this.IsConncted = t.IsConncted;
                this.SSID = t.SSID;
                this.SignalLevel = t.SignalLevel;
                this.IsEncrypted = t.IsEncrypted;
                this.IsRegistered = t.IsRegistered;
            }

        }

        public override bool Equals(object obj)
        {
            // A null argument, or one that is not an access point, casts to null and yields false.
            return Equals(obj as WifiAccessPointTable);
        }

        public bool Equals(WifiAccessPointTable other)
        {
            // String == compares ordinally and case-sensitively, so "Home" and "home" are
            // different networks; two null SSIDs count as equal.
            return other != null &&
                   base.Equals(other) &&
                   SSID == other.SSID;
        }

        public override int GetHashCode()
        {
            var hashCode = 1082592886;
            hashCode = hashCode * -1521134295 + base.GetHashCode();
            // EqualityComparer<string>.Default returns 0 for a null SSID, so an entry without an
            // SSID can still be hashed.
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(SSID);
            return hashCode;
        }
    }
}
