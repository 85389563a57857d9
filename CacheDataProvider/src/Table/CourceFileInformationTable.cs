/*
 * Describes one course file in a row keyed by AutoIncrementId, which SQLite assigns on insert. Id
 * is a separate string field, not a key, and the constructor initializes it so a new instance does
 * not hold null there.
 */
using CacheDataProvider;
using SQLite;

namespace CacheDataProvider.Table {
    public class CourceFileInformationTable {
        [PrimaryKey]
        [AutoIncrement]
        public int AutoIncrementId { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }  // old type -> TextBlob QuickSerialize
        public COURSE_SOURCE Sourse { get; set; }
        public uint Distance { get; set; }
        public int Elevation { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string UpdatedAt { get; set; } // old type -> IsoDateTime
        public uint ChangedFlag { get; set; }

        public CourceFileInformationTable() {
            this.Id = "";
        }
    }
}
