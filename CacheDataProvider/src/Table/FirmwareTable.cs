using System.IO;
using CacheDataProvider;
using SQLite;

namespace CacheDataProvider.Table {
    /// <summary>
    /// Local Cache (Clound Design) Firmware table
    /// </summary>
    public class FirmwareTable {

        /// <summary>
        /// The version string is the key, so each version is stored once.
        /// </summary>
        [PrimaryKey]
        public string firmware_version { get; set; }

        public string description { get; set; }

        /// <summary>
        /// File Size
        /// </summary>
        /// <returns>The size.</returns>
        public long file_size { get; set; }

        public string model_number { get; set; }

        /// <summary>
        /// Stored as a number rather than a DateTime, so its unit depends on the writer.
        /// </summary>
        public long release_date { get; set; }

        public int status { get; set; }

    }
}
