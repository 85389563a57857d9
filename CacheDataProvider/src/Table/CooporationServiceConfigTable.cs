/*
 * Stores two flags in a row whose Id SQLite assigns on insert; the copy constructor takes the Id
 * too, so the copy maps to the same row.
 */
using SQLite;

namespace CacheDataProvider.Table {
    public class CooporationServiceConfigTable {
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        public bool TrainingMenu { get; set; }

        public bool Route { get; set; }

        public CooporationServiceConfigTable() { }

        public CooporationServiceConfigTable(CooporationServiceConfigTable table) {
            this.Id = table.Id;
            this.TrainingMenu = table.TrainingMenu;
            this.Route = table.Route;

        }
    }
}
