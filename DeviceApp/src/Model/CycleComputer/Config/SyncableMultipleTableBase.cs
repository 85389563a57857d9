/*
 * Implements both sync directions for configs stored as several rows per cycle computer, told
 * apart by SecondaryID. A pull reads the config from the device, registers it with
 * DateTime.MinValue and replaces Value. A push writes Value to the device and stores it with a
 * time that depends on whether the write succeeded. After either direction, the registered cycle
 * computer's LastConfiguredDateTimeOfAllConfigs is set to the Unix epoch while it is connected,
 * and to the current UTC time otherwise.
 */
using System.Linq;
using System.Threading.Tasks;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Resource;
using DeviceApp.View.Popup;

namespace DeviceApp.Model.CycleComputer.Config
{
    /// <summary>
    ///  サイクルコンピュータ同期対象のコンフィグを共通化するために使用する基底クラス。<br />
    ///  主に、基底クラスのSyncCycleComputerAsync()を使用し、サイクルコンピュータとの同期を行うクラスの継承に使用します。<br />
    ///  継承を行う場合、WriteCharacteristicAsync（サイクルコンピュータにコンフィグ情報を送信する）、
    ///  ReadCharacteristicAsync（サイクルコンピュータからコンフィグ情報を取得する）の処理を実装させる必要があります。
    /// </summary>
    /// <typeparam name="TABLE">継承先で使用する、サイクルゲージで利用する、テーブルクラス</typeparam>
    public abstract class SyncableMultipleTableBase<TABLE> : SyncableBase<TABLE>
            where TABLE : class, ICycleComputerMultipleConfig, new()
    {
        public SyncableMultipleTableBase(int cycomId, string secondaryId, string bleId, TABLE table) : base(bleId)
        {
            // The given table becomes Value itself rather than a copy, so the owner and
            // SecondaryID set here also change the caller's object.
            Value = table;
            Value.CycleComputerID = cycomId;
            Value.SecondaryID = secondaryId;
        }

        public SyncableMultipleTableBase(int cycomId, string secondaryId, string bleId) : base(bleId)
        {
            var table = DataProvider.GetCycleComputerMultipleConfig<TABLE>(cycomId)
                                    .FirstOrDefault(t => t.SecondaryID == secondaryId);
            if (table == null)
            {
                table = new TABLE();
            }

            Value = table;
            Value.CycleComputerID = cycomId;
            Value.SecondaryID = secondaryId;
        }

        public override async Task<bool> SyncFromCycleComputerAsync()
        {
            var rtPowerData = await ReadCharacteristicAsync();
            if (rtPowerData != null)
            {
                // The row read from the device gets Value's ID, owner and SecondaryID, so it is
                // registered under the same keys as Value.
                rtPowerData.ID = Value.ID;
                rtPowerData.CycleComputerID = Value.CycleComputerID;
                rtPowerData.SecondaryID = Value.SecondaryID;
                var result = DataProvider.RegisterCycleComputerMultipleConfig(rtPowerData, global::System.DateTime.MinValue);
                if (result)
                {
                    // An ID of 0 means the row is new to the cache, so it is read back by
                    // SecondaryID to give Value the assigned ID. Single throws unless exactly one
                    // row matches.
                    if (Value.ID == 0)
                    {
                        Value = DataProvider.GetCycleComputerMultipleConfig<TABLE>(Value.CycleComputerID)
                                            .Single(t => t.SecondaryID == Value.SecondaryID);
                    }
                    else 
                    {
                        // For an existing row, the object read from the device becomes Value.
                        Value = rtPowerData;
                    }
                }

                // The cycle computer's timestamp is updated even when the registration above
                // failed, and the method still returns that registration result.
                var computer = App.GetCycleComputerAccessor().GetRegisteredCycleComputer().FirstOrDefault(c => c.ID == Value.CycleComputerID);
                var time = computer.IsConnected ?
                                global::System.DateTimeOffset.FromUnixTimeMilliseconds(0).DateTime : global::System.DateTime.UtcNow;
                computer.Value.LastConfiguredDateTimeOfAllConfigs = time;
                DataProvider.RegisterCycleComputerConfig(computer.Value);

                if (computer.IsConnect)
                {
                    DebugModeUtility.WriteDLog($"LastConfiguredDateTime updated with Unixtime 0 : Configs[{Configs}]");
                }

                return result;
            }

            return false;
        }

        public override async Task<ERROR_CODE> SyncToCycleComputerAsync()
        {
            var result = await WriteCharacteristicAsync();
            // LOGGING shows one of two messages, chosen by whether a cycle computer sync is in
            // progress. After that, the code is stored and returned like any other.
            if (result == ERROR_CODE.LOGGING)
            {
                if (App.GetSyncWatcher().IsCycleComputerSyncProgress())
                {
                    PopupUtility.PushAndPop(AppResources.NotChangedSomeInLogging);
                }
                else
                {
                    PopupUtility.PushAndPop(AppResources.FailureInLoggingAfterSync);
                }
            }

            // Example: a successful write stores DateTime.MinValue, so on the next sync the app
            // side is older than the device and no push follows, unless the device time is also
            // MinValue. Any other code stores the current UTC time, so SyncCycleComputerAsync
            // pushes again next time.
            var lastUpdate = result == ERROR_CODE.NO_ERROR
                    ? global::System.DateTime.MinValue
                    : global::System.DateTime.UtcNow;
            // A first write inserts the row, and an insert keeps the row's own date: set it here.
            Value.LastUpdateDateTime = lastUpdate;
            var ret = DataProvider.RegisterCycleComputerMultipleConfig(Value, lastUpdate);
            if (!ret)
            {
                Logger.E(Value);
            }

            var computer = App.GetCycleComputerAccessor().GetRegisteredCycleComputer().FirstOrDefault(c => c.ID == Value.CycleComputerID);
            var time = computer.IsConnected ?
                                global::System.DateTimeOffset.FromUnixTimeMilliseconds(0).DateTime : global::System.DateTime.UtcNow;
            computer.Value.LastConfiguredDateTimeOfAllConfigs = time;
            DataProvider.RegisterCycleComputerConfig(computer.Value);

            if (computer.IsConnect)
            {
                DebugModeUtility.WriteDLog($"LastConfiguredDateTime updated with Unixtime 0 : Configs[{Configs}]");
            }

            // A cache failure replaces the device result with FAILED_COMMUNICATION; otherwise the
            // write result, including LOGGING, is returned.
            return ret ? result : ERROR_CODE.FAILED_COMMUNICATION;
        }
    }
}
