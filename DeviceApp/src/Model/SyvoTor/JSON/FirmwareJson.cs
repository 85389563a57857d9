using CacheDataProvider.Table;

namespace DeviceApp.Model.SyvoTor.JSON
{
    public class FirmwareJson
    {
        public string description { get; set; }
        /// <summary>
        /// release_date is a long, unlike LegalJson.update_at, which is an int.
        /// </summary>
        public long file_size { get; set; }
        public string firmware_version { get; set; }
        public string model_number { get; set; }
        public long release_date { get; set; }
        public int status { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareJson"/> class.
        /// </summary>
        public FirmwareJson() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareJson"/> class.
        /// </summary>
        /// <param name="json">The json.</param>
        public FirmwareJson(FirmwareJson json)
        {
            // Field-by-field copy used by FirmwareInfo(FirmwareJson). New properties need a line
            // here as well, or FirmwareInfo will not get them.
            description = json.description;
            file_size = json.file_size;
            firmware_version = json.firmware_version;
            model_number = json.model_number;
            release_date = json.release_date;
            status = json.status;
        }
    }
}
