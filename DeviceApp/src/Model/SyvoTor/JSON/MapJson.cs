/*
 * Carries one map entry's fields as settable properties, and its copy constructor builds a new
 * instance holding each of the ten values of another.
 */
using CacheDataProvider.Table;

namespace DeviceApp.Model.SyvoTor.JSON
{
    public class MapJson
    {
        public string continent_code { get; set; }
        public string continent_name { get; set; }
        public string description { get; set; }
        public long file_size { get; set; }
        public string map_version { get; set; }
        public string quality { get; set; }
        public string region_code { get; set; }
        public string region_name { get; set; }
        public long release_date { get; set; }
        public int status { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapJson"/> class.
        /// </summary>
        public MapJson() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapJson"/> class.
        /// </summary>
        /// <param name="json">The json.</param>
        public MapJson(MapJson json)
        {
            // Copies field by field, so the copy shares the same string references and any later
            // field added to the class must also be copied here; a null json throws
            // NullReferenceException.
            continent_code = json.continent_code;
            continent_name = json.continent_name;
            description = json.description;
            file_size = json.file_size;
            map_version = json.map_version;
            quality = json.quality;
            region_code = json.region_code;
            region_name = json.region_name;
            release_date = json.release_date;
            status = json.status;

        }
    }
}
