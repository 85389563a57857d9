/*
 * MMP settings group synced through SyncableTableBase. It also exposes the table's LastUpdateDate,
 * stored as Unix milliseconds, as a DateTime.
 */
using System;
using System.Threading.Tasks;
using DeviceApp.Model.BLE;
using DeviceApp.Model.BLE.CycleComputer;
using System.Runtime.CompilerServices;
using DeviceApp.Common;

namespace DeviceApp.Model.CycleComputer.Config.System
{
    public class MMPConfig : SyncableTableBase<CacheDataProvider.Table.MMPTable>
    {
        public override CacheDataProvider.CYCLE_COMPUTER_CONFIGS Configs => CacheDataProvider.CYCLE_COMPUTER_CONFIGS.MMP;

        /// <summary>
        /// Converts between the stored Unix milliseconds and DateTime. For example, a stored
        /// 86400000 reads back as 1970-01-02 00:00 UTC. A Utc value that is set reads back equal to
        /// the millisecond, because any finer ticks are dropped by ToUnixTimeMilliseconds.
        /// </summary>
        public DateTime LastUpdateDate
        {
            get
            {
                // FromUnixTimeMilliseconds gives a UTC time, returned with Kind Utc;
                // 0 gives 1970-01-01 00:00.
                return DateTimeOffset.FromUnixTimeMilliseconds(this.Value.LastUpdateDate).UtcDateTime;
            }
            set
            {
                // new DateTimeOffset(value) treats a Utc value as UTC and a Local or Unspecified
                // value as local time.
                this.Value.LastUpdateDate = new DateTimeOffset(value).ToUnixTimeMilliseconds();
            }
        }

        public MMPConfig(int cycomId, string bleId) : base(cycomId, bleId)
        {
        }

        public async override Task<CacheDataProvider.Table.MMPTable> ReadCharacteristicAsync()
        {
            try
            {
                return await BleAccessor.ReadMMPAsync(BleID);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return null;
            }
        }

        public async override Task<ERROR_CODE> WriteCharacteristicAsync()
        {
            try
            {
                // The BLE write already returns an ERROR_CODE, which is passed on as it is; an
                // exception becomes FAILED_COMMUNICATION.
                var r = await BleAccessor.WriteMMPAsync(BleID, Value);
                return r;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return ERROR_CODE.FAILED_COMMUNICATION;
            }
        }
    }
}
