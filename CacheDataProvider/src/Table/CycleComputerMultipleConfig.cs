using System;
using SQLite;

namespace CacheDataProvider.Table {
    /// <summary>
    /// Local Cache (Clound Design) CycleComputerMultipleConfig configuration table
    /// </summary>
    public abstract class CycleComputerMultipleConfig
        : ICycleComputerMultipleConfig, IEquatable<CycleComputerMultipleConfig> {

        [AutoIncrement, PrimaryKey]
        public int ID { get; set; }

        /// <summary>
        /// The cycle computer identifier.
        /// </summary>
        public int CycleComputerID { get; set; }

        public DateTime LastUpdateDateTime { get; set; }

        /// <summary>
        /// The secondary identifier for SQLite
        /// </summary>
        /// <value>The SQLite identifier.</value>
        [Ignore]
        public abstract string SecondaryID { get; set; }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="CycleComputerMultipleConfig"/> class.
        /// </summary>
        public CycleComputerMultipleConfig() { }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="CycleComputerMultipleConfig"/> class.
        /// </summary>
        /// <param name="cycomId">Cycle computer identifier.</param>
        public CycleComputerMultipleConfig(int cycomId) {
            this.CycleComputerID = cycomId;
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="CycleComputerMultipleConfig"/> class copying from the specified table.
        /// </summary>
        /// <param name="table">Table.</param>
        public CycleComputerMultipleConfig(CycleComputerMultipleConfig table) {
            this.ID = table.ID;
            this.CycleComputerID = table.CycleComputerID;
        }

        /// <summary>
        /// Copy from the specified table.
        /// </summary>
        /// <param name="table">Table.</param>
        public virtual void Copy(ICycleComputerConfig table) {
            this.CycleComputerID = table.CycleComputerID;

            var multi = table as CycleComputerMultipleConfig;
            if (multi != null) {
                this.ID = multi.ID;
            }
        }

        /// <summary>
        /// Copies configurations from file.
        /// </summary>
        /// <param name="table">Table.</param>
        public virtual void CopyConfig(ICycleComputerConfig table) {
            this.LastUpdateDateTime = table.LastUpdateDateTime;
        }

        public override bool Equals(object obj) {
            return this.Equals(obj as CycleComputerMultipleConfig);
        }

        /// <summary>
        /// Compares SecondaryID and CycleComputerID but not ID, so an unsaved row can equal a
        /// stored one.
        /// </summary>
        public bool Equals(CycleComputerMultipleConfig other) {
            return other != null &&
                   this.SecondaryID == other.SecondaryID &&
                   this.CycleComputerID == other.CycleComputerID;
        }

        /// <summary>
        /// SecondaryID must not be null here, or GetHashCode throws.
        /// </summary>
        public override int GetHashCode() {
            var hashCode = 1022398881;
            hashCode = hashCode * -1521134295 + this.SecondaryID.GetHashCode();
            hashCode = hashCode * -1521134295 + CycleComputerID.GetHashCode();
            return hashCode;
        }
    }
}
