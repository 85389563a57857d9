/*
 * Base class for a config stored as a single cache row per cycle computer and not synced with the
 * device. The constructor loads that row, or a fresh TABLE when there is none, and RegisterConfig
 * writes Value back.
 */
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
    /// ISyncableを継承しないコンフィグ用の基底クラス
    /// </summary>
    /// <typeparam name="TABLE">継承先で使用する、時計で利用しないコンフィグ用のCacheDataProviderで扱うテーブルクラス</typeparam>
    public abstract class NonSyncableBase<TABLE> where TABLE : class, ICycleComputerConfig, new()
    {
        public TABLE Value { get; protected set; }

        protected CacheDataProviderAccessor DataProvider { get; } = DataProviderAccessor.GetCacheDataProvider();

        public NonSyncableBase(int cycomId)
        {
            // DataProvider is set by its property initializer before this constructor body runs,
            // so it can already be used here.
            var table = DataProvider.GetCycleComputerConfig<TABLE>(cycomId);
            if (table == null)
            {
                table = new TABLE();
            }

            Value = table;
            Value.CycleComputerID = cycomId;
        }

        public bool RegisterConfig()
        {
            return DataProvider.RegisterCycleComputerConfig(Value);
        }
    }
}
