/*
 * Defines two AGPS config types for one cycle computer. AGPSConfig is held only locally through
 * NonSyncableBase. AGPSTransferDateTimeConfig reads the device's AGPS transfer time over BLE,
 * wraps it in a table and hands it to the read-only base.
 */
using DeviceApp.Model.BLE;
using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;

namespace DeviceApp.Model.CycleComputer.Config.System
{
    public class AGPSConfig : NonSyncableBase<CacheDataProvider.Table.AGPSTable>
    {
        public AGPSConfig(int cycomId) :
            base(cycomId)
        {
        }
    }

    public class AGPSTransferDateTimeConfig : ReadOnlyConfigBase<CacheDataProvider.Table.AGPSTransferDateTimeTable>
    {
        public AGPSTransferDateTimeConfig(int cycomId, string bleId) : base(cycomId, bleId)
        {}

        protected override async Task<CacheDataProvider.Table.AGPSTransferDateTimeTable> ReadCharacteristicAsync()
        {
            try
            {
                var dt = await BleAccessor.ReadAGPSTransferDateTimeAsync(BleID);

                return new CacheDataProvider.Table.AGPSTransferDateTimeTable()
                {
                    TransferDateTime = dt
                };
            }
            catch (Exception e)
            {
                // Any exception from the BLE read is logged and turned into a null table instead
                // of propagating.
                Logger.LogException(e);
                return null;
            }
        }

        public async Task<DateTime> GetTranserDateTime()
        {
            // The device is read and the result registered before Value's transfer time is
            // returned.
            await ReadAndRegisterAsync();
            return Value.TransferDateTime;
        }
    }
}
