/*
 * Records one downloaded map per cycle computer and area. Equality uses CycleComputerID plus the
 * continent and area names, which SecondaryID joins with an underscore; Version and FileSize are
 * plain data, so a newer version of the same area compares equal to the older one. Copy carries
 * the row ID and cycle computer along with the map fields, while CopyConfig carries the map fields
 * and LastUpdateDateTime only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using CacheDataProvider;
using SQLite;

namespace CacheDataProvider.Table {
    /// <summary>
    /// Local Cache (Clound Design) DownloadedMaps table
    /// </summary>
    public class DownloadedMapsTable : CycleComputerMultipleConfig, IEquatable<DownloadedMapsTable> {
        #region Input Parameter Condition

        public string ContinentName { get; set; } // old _ContinentsName

        public string AreaName { get; set; } // old _AreasName

        public string Version { get; set; } // old _Version

        [Ignore]
        public string MapName {
            // Joins all three parts with underscores, e.g. continent A, area B and version 2 give
            // A_B_2; String.Join writes a null part as empty text.
            get {
                return String.Join("_", this.ContinentName, this.AreaName, this.Version);
            }
        }

        #endregion

        /// <summary>
        /// File Size
        /// </summary>
        /// <returns>The size.</returns>
        public long FileSize { get; set; } // old _FileSize

        [Ignore]
        public override string SecondaryID {
            get { return this.ContinentName + "_" + this.AreaName; }
            // Only the first two underscore-separated parts are read, so the round trip with the
            // getter holds only when neither name contains an underscore; a value with no
            // underscore makes spl[1] throw IndexOutOfRangeException.
            set {
                var spl = value.Split('_');
                this.ContinentName = spl[0];
                this.AreaName = spl[1];
            }
        }

        public DownloadedMapsTable() : base() { }

        public DownloadedMapsTable(int cycomId) : base(cycomId) { }

        public DownloadedMapsTable(DownloadedMapsTable table) : base(table) {
            this.ContinentName = table.ContinentName;
            this.AreaName = table.AreaName;
            this.Version = table.Version;
            this.FileSize = table.FileSize;
        }

        public override void Copy(ICycleComputerConfig table) {
            base.Copy(table);
            var other = table as DownloadedMapsTable;
            if (other != null) {
                this.ContinentName = other.ContinentName;
                this.AreaName = other.AreaName;
                this.Version = other.Version;
                this.FileSize = other.FileSize;
            }
        }

        public override void CopyConfig(ICycleComputerConfig table) {
            base.CopyConfig(table);
            var other = table as DownloadedMapsTable;
            if (other != null) {
                this.ContinentName = other.ContinentName;
                this.AreaName = other.AreaName;
                this.Version = other.Version;
                this.FileSize = other.FileSize;
            }
        }

        public override bool Equals(object obj) {
            return this.Equals(obj as DownloadedMapsTable);
        }

        /// <summary>
        /// Equal when the cycle computer, continent and area match; base.Equals covers
        /// CycleComputerID and SecondaryID, and Version and FileSize are not compared.
        /// </summary>
        public bool Equals(DownloadedMapsTable other) {
            return other != null &&
                   base.Equals(other) &&
                   this.ContinentName == other.ContinentName &&
                   this.AreaName == other.AreaName;
        }

        /// <summary>
        /// Mixes the base hash, taken from SecondaryID and CycleComputerID, with the two names, so
        /// rows equal under Equals hash alike; EqualityComparer gives 0 for a null name instead of
        /// throwing.
        /// </summary>
        public override int GetHashCode() {
            var hashCode = 1055591770;
            hashCode = hashCode * -1521134295 + base.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.ContinentName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.AreaName);
            return hashCode;
        }
    }
}
