using DeviceApp.Model.BLE.CycleComputer;
using System.Threading.Tasks;

namespace DeviceApp.Model.CycleComputer.Config
{
    /// <summary>
    /// コンフィグアクセスインターフェース
    /// </summary>
    public interface IConfigAble
    {
        /// <summary>
        /// 本体に登録する
        /// </summary>
        Task<ERROR_CODE> AddAsync();

        /// <summary>
        /// 本体から削除する
        /// </summary>
        Task<ERROR_CODE> DeleteAsync();

        /// <summary>
        /// 本体上のデータを更新する
        /// </summary>
        Task<ERROR_CODE> UpdateAsync();

        /// <summary>
        /// AppCommonDBにデータを登録する
        /// </summary>
        /// <returns>処理結果</returns>
        bool Register();
    }
}
