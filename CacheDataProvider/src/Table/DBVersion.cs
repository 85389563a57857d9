using System;
using CacheDataProvider;
using SQLite;

namespace CacheDataProvider.Table {
    /// <summary>
    /// Local Cache (Clound Design) DBVersion table
    /// </summary>
    public class DBVersion {
        /// <summary>
        /// The Version number.
        /// </summary>
        [PrimaryKey]
        public int Version { get; set; }

        public DBVersion() { }

        public DBVersion(int version) {
            this.Version = version;
        }
    }
}
