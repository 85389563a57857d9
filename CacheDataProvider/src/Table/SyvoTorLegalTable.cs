/*
 * Keeps legal version strings in rows whose ID SQLite assigns on insert.
 */
using CacheDataProvider;
using SQLite;

namespace CacheDataProvider.Table {
    /// <summary>
    /// SyvoTor legal table
    /// </summary>
    public class SyvoTorLegalTable {

        [AutoIncrement]
        [PrimaryKey]
        public int ID { get; set; }

        public string LegalVersion { get; set; }
    }
}
