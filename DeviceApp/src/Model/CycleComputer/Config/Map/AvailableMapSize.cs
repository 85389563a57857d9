/*
 * Reads the map storage free space from the bike computer over BLE and wraps it in a read-only
 * table row. Any exception is logged and gives null instead of a row.
 */
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using System;
using System.Threading.Tasks;

namespace DeviceApp.Model.CycleComputer.Config.Map
{
    /// <summary>
    /// 地図の空き容量を扱うモデル
    /// </summary>
    public class AvailableMapSize : ReadOnlyConfigBase<AvailableMapSizeTable>
    {
        public AvailableMapSize(int cycomId, string bleId) : base(cycomId, bleId)
        {
        }

        protected override async Task<AvailableMapSizeTable> ReadCharacteristicAsync()
        {
            try
            {
                int size = await BleAccessor.ReadMapFreeSpaceAsync(BleID);
                return new AvailableMapSizeTable { AvailableSize = size };

            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                // Returning null keeps a failed read apart from a real free space of zero.
                return null;
            }

        }
    }
}
