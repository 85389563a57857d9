/*
 * Reuses the cache maintenance table type here, adding only a parameterless and a copying
 * constructor.
 */
namespace DeviceApp.Model.BLE.PMS
{
    public class MaintenanceInfo : CacheDataProvider.Table.PMSMaintenanceTable
    {
        public MaintenanceInfo()
        {
        }

        /// <summary>
        /// Passes the source record to the base constructor unchanged.
        /// </summary>
        public MaintenanceInfo(MaintenanceInfo table) : base(table)
        {
        }
    }
}
