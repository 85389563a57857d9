/*
 * Ties StravaTable to a cycle computer ID through NonSyncableBase, adding no members of its own.
 */
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Model.BLE.CycleComputer;

namespace DeviceApp.Model.CycleComputer.Config.Device
{
    public class StravaConfig : NonSyncableBase<StravaTable>
    {
        public StravaConfig(int cycomId)
            : base(cycomId)
        {
        }
    }
}
