/*
 * Base class for a config that is only read from the cycle computer and never written to it. The
 * constructor starts Value from the cycle computer's cached row, or from a fresh TABLE.
 * ReadAndRegisterAsync takes new values from the subclass's ReadCharacteristicAsync, stores them
 * in the cache, and only then copies them into Value.
 */
using System.Threading.Tasks;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.BLE.CycleComputer.Data;
using DeviceApp.Model.DataProvider;
using DeviceApp.Resource;
using DeviceApp.View.Popup;

namespace DeviceApp.Model.CycleComputer.Config
{
    /// <summary>
    /// 書き込みを行わないコンフィグを継承させるための基底クラス。
    /// </summary>
    /// <typeparam name="TABLE">継承先で使用する、時計で利用しないコンフィグ用のCacheDataProviderで扱うテーブルクラス</typeparam>
    public abstract class ReadOnlyConfigBase<TABLE> where TABLE : class, ICycleComputerConfig, new()
    {
        public TABLE Value { get; }

        protected string BleID { get; }

        protected ICycleComputerBLEAccessor BleAccessor { get; } = CycleComputerAccessor.GetBLEAccessor();

        protected CacheDataProviderAccessor DataProvider { get; } = DataProviderAccessor.GetCacheDataProvider();

        public ReadOnlyConfigBase(int cycomId, string bleId)
        {
            var table = DataProvider.GetCycleComputerConfig<TABLE>(cycomId);
            if (table == null)
            {
                table = new TABLE();
            }

            Value = table;
            Value.CycleComputerID = cycomId;
            BleID = bleId;
        }

        /// <summary>
        /// サイクルコンピュータからコンフィグの値を読み取った後、Valueに格納し、キャッシュに登録（更新）します。
        /// </summary>
        /// <returns>成功の可否</returns>
        public async Task<bool> ReadAndRegisterAsync()
        {
            var newTable = await ReadCharacteristicAsync();
            if (newTable != null)
            {
                // The owner ID is taken from Value, so the row read from the device is registered
                // for this cycle computer whatever the subclass set there.
                newTable.CycleComputerID = Value.CycleComputerID;
                if (!DataProvider.RegisterCycleComputerConfig(newTable))
                {
                    Logger.E(Value);
                    return false;
                }

                // Value is changed only after the cache write succeeds, so after a failed write or
                // a null read it keeps its previous contents.
                Value.Copy(newTable);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 継承先のコンフィグからデータを読み取る処理を実装する。
        /// </summary>
        /// <returns>サイクルコンピュータから読み取ったプロパティの値がセットされたテーブルクラス</returns>
        protected abstract Task<TABLE> ReadCharacteristicAsync();
    }
}
