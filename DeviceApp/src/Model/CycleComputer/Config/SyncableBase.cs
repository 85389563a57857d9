/*
 * Base class for a config that is synchronized between the app's cache and the cycle computer by
 * comparing update times. SyncCycleComputerAsync picks the direction from Value's
 * LastUpdateDateTime, the device's update time and the start time of the current sync. It then
 * calls the subclass's SyncFromCycleComputerAsync or SyncToCycleComputerAsync. Subclasses set
 * Value, and it must be set before LastUpdateDateTime is read or a sync runs.
 */
using System.Threading.Tasks;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.DataProvider;

namespace DeviceApp.Model.CycleComputer.Config
{
    /// <summary>
    /// サイクルコンピュータ同期対象のコンフィグを共通化するために使用する基底クラス。
    /// 継承を行う場合、WriteCharacteristicAsync（サイクルコンピュータにコンフィグ情報を送信する）、
    /// ReadCharacteristicAsync（サイクルコンピュータからコンフィグ情報を取得する）、
    /// SyncFromCycleComputerAsync・SyncToCycleComputerAsync（サイクルコンピュータと同期する）の処理も実装させる必要があります。
    /// </summary>
    /// <typeparam name="TABLE">継承先で使用する、サイクルゲージで利用する、テーブルクラス</typeparam>
    public abstract class SyncableBase<TABLE> : ISyncable where TABLE : class, ICycleComputerConfig, new()
    {
        public TABLE Value { get; protected set; }
        public string BleID { get; }
        public abstract CYCLE_COMPUTER_CONFIGS Configs { get; }
        public abstract Task<TABLE> ReadCharacteristicAsync();
        public abstract Task<ERROR_CODE> WriteCharacteristicAsync();
        public abstract Task<bool> SyncFromCycleComputerAsync();
        public abstract Task<ERROR_CODE> SyncToCycleComputerAsync();

        public global::System.DateTime LastUpdateDateTime => Value.LastUpdateDateTime;

        protected ICycleComputerBLEAccessor BleAccessor { get; } = CycleComputerAccessor.GetBLEAccessor();

        protected CacheDataProviderAccessor DataProvider { get; } = DataProviderAccessor.GetCacheDataProvider();

        public SyncableBase(string bleId)
        {
            BleID = bleId;
        }

        /// <summary>
        /// サイクルコンピュータとの同期を行います。
        /// </summary>
        /// <param name="cycleComputerUpdateDateTime">サイクルコンピュータの更新日時</param>
        /// <param name="syncDateTime">同期処理を行っているデバイスの同期データの取得開始時が書き込まれている</param>
        /// <param name="bikeId">バイクID（このメソッドを使用する時は1指定、サイクルゲージコンフィグでは使わないので、デフォルト値0）</param>
        /// <returns>成功した場合は、NO_ERRORが、失敗した場合は、ERROR CODE（ERROR_CODE）</returns>
        public virtual async Task<ERROR_CODE> SyncCycleComputerAsync(global::System.DateTime cycleComputerUpdateDateTime,
            global::System.DateTime syncDateTime, int bikeId = 0)
        {
            // A bike ID of 0 means no bike, so the bike part is left out of the log lines.
            var bikeIdMsg = bikeId == 0 ? string.Empty : $"BikeId:{bikeId} ";

            // Example: app 10:00, device 10:05 and sync start 10:03 pulls from the device. With a
            // sync start of 10:06, nothing is done and NO_ERROR is returned. App 10:05 and device
            // 10:05 pushes to the device, because equal times take the else branch.
            if (LastUpdateDateTime < cycleComputerUpdateDateTime)
            {
                if (syncDateTime < cycleComputerUpdateDateTime)
                {
                    DebugModeUtility.WriteILog(
                        $"Synchronize ControlApp <= CA600 [{Configs}] " +
                        $"{bikeIdMsg}ContApp[{LastUpdateDateTime.ToLocalTime()}] CA600[{cycleComputerUpdateDateTime.ToLocalTime()}] Sync[{syncDateTime.ToLocalTime()}]");
                    // The subclass returns only true or false, so a failed pull is reported as
                    // FAILED_COMMUNICATION.
                    return await SyncFromCycleComputerAsync() ? ERROR_CODE.NO_ERROR : ERROR_CODE.FAILED_COMMUNICATION;
                }
            }
            else
            {
                DebugModeUtility.WriteILog(
                    $"Synchronize ControlApp => CA600 [{Configs}] " +
                    $"{bikeIdMsg}ContApp[{LastUpdateDateTime.ToLocalTime()}] CA600[{cycleComputerUpdateDateTime.ToLocalTime()}] Sync[{syncDateTime.ToLocalTime()}]");
                return await SyncToCycleComputerAsync();
            }

            return ERROR_CODE.NO_ERROR;
        }

        public void CopyValue(ISyncable copyTarget)
        {
            // The argument must be a SyncableBase of the same TABLE, or the cast throws
            // InvalidCastException; CopyConfig then copies its Value into this one.
            Value.CopyConfig(((SyncableBase<TABLE>)copyTarget).Value);
        }
    }
}
