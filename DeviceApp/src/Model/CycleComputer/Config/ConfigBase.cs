/*
 * Base class for a cycle computer config kept as one of several cache rows per cycle computer,
 * told apart by SecondaryID. Both constructors set the BLE and cache accessors and fill Value,
 * either from the cached row with the matching SecondaryID or from a table passed in by the
 * caller. Subclasses supply the add, delete and update steps on the device, and Register writes
 * Value back to the cache.
 */
using System.Linq;
using System.Threading.Tasks;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.DataProvider;

namespace DeviceApp.Model.CycleComputer.Config
{
    /// <summary>
    /// サイクルコンピュータのコンフィグ情報を共通化するために使用する基底クラス。
    /// </summary>
    /// <typeparam name="TABLE">キャッシュデータプロバイダのテーブルクラス</typeparam>
    public abstract class ConfigBase<TABLE> : IConfigAble where TABLE : class, ICycleComputerMultipleConfig, new()
    {
        public TABLE Value { get; }
        public abstract Task<ERROR_CODE> AddAsync();
        public abstract Task<ERROR_CODE> DeleteAsync();
        public abstract Task<ERROR_CODE> UpdateAsync();
        protected string BleID { get; }
        protected ICycleComputerBLEAccessor BleAccessor { get; }

        protected CacheDataProviderAccessor DataProvider { get; }

        public ConfigBase(int cycomId, string bleId, string secondaryId)
        {
            BleAccessor = CycleComputerAccessor.GetBLEAccessor();

            DataProvider = DataProviderAccessor.GetCacheDataProvider();
            // Takes the first cached row for this cycle computer whose SecondaryID matches; with
            // no match a fresh TABLE is used, so Value is never null.
            var table = DataProvider.GetCycleComputerMultipleConfig<TABLE>(cycomId)
                                    .FirstOrDefault(p => p.SecondaryID == secondaryId);

            if (table == null)
            {
                table = new TABLE();
            }

            Value = table;
            Value.CycleComputerID = cycomId;
            Value.SecondaryID = secondaryId;
            BleID = bleId;
        }

        public ConfigBase(int cycomId, string bleId, string secondaryId, TABLE table)
        {
            BleAccessor = CycleComputerAccessor.GetBLEAccessor();
            DataProvider = DataProviderAccessor.GetCacheDataProvider();
            // Value is a new TABLE filled by Copy, so it is a different object from the table
            // argument.
            Value = new TABLE();
            Value.Copy(table);
            Value.CycleComputerID = cycomId;
            Value.SecondaryID = secondaryId;
            BleID = bleId;
        }

        /// <summary>
        /// Valueプロパティのデータをキャッシュ（DB）に登録します。
        /// キャッシュにデータが存在しない場合、IDはキャッシュ採番IDになります。
        /// </summary>
        /// <returns>true:成功、false:失敗</returns>
        public bool Register()
        {
            var result = DataProvider.RegisterCycleComputerMultipleConfig(Value);
            // An ID of 0 marks a row that the cache has just inserted. The row is read back by
            // SecondaryID to get its assigned ID, and the ID stays 0 if no row is found; the
            // return value is only the registration result.
            if (result && Value.ID == 0)
            {
                Value.ID = DataProvider.GetCycleComputerMultipleConfig<TABLE>(Value.CycleComputerID)
                                       .FirstOrDefault(t => t.SecondaryID == Value.SecondaryID)
                                       ?.ID ?? 0;
            }

            return result;
        }
    }
}
