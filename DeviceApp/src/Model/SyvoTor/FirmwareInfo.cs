using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Model.SyvoTor.JSON;

namespace DeviceApp.Model.SyvoTor
{
    /// <seealso cref="DeviceApp.Model.SyvoTor.JSON.FirmwareJson" />
    public class FirmwareInfo : FirmwareJson
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareInfo"/> class.
        /// </summary>
        public FirmwareInfo() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareInfo"/> class.
        /// </summary>
        /// <param name="json">The json.</param>
        public FirmwareInfo(FirmwareJson json) : base(json) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareInfo" /> class.
        /// </summary>
        /// <param name="table">The table.</param>
        public FirmwareInfo(FirmwareTable table)
        {
            // Copies the cached table row field by field, so a field added to FirmwareJson stays
            // at its default here until it is also copied from FirmwareTable. Table must not be
            // null.
            description = table.description;
            file_size = table.file_size;
            firmware_version = table.firmware_version;
            model_number = table.model_number;
            release_date = table.release_date;
            status = table.status;
        }
    }
}
