/*
 * GPS information that is only read from the cycle computer through ReadOnlyConfigBase and is
 * never written back.
 */
using System;
using System.Threading.Tasks;
using DeviceApp.Model.BLE;
using System.Runtime.CompilerServices;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;

namespace DeviceApp.Model.CycleComputer.Config.System
{
    public class GpsInformationConfig : ReadOnlyConfigBase<CacheDataProvider.Table.GPSInformationTable>
    {
        public GpsInformationConfig(int cycomId, string bleId) : base(cycomId, bleId)
        {
        }

        protected override async Task<CacheDataProvider.Table.GPSInformationTable> ReadCharacteristicAsync()
        {
            try
            {
                // Exceptions are logged and returned as null instead of reaching the caller.
                return await BleAccessor.ReadGPSInformationAsync(this.BleID);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return null;
            }
        }
    }

}
