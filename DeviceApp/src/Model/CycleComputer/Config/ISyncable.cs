using DeviceApp.Model.BLE.CycleComputer;
using System;
using System.Threading.Tasks;

namespace DeviceApp.Model.CycleComputer.Config
{
    /// <summary>
    /// 本体の同期を行えるインターフェースです。
    /// </summary>
    public interface ISyncable
    {
        //自テーブル識別子
        CacheDataProvider.CYCLE_COMPUTER_CONFIGS Configs { get; }

        //最終更新日時
        DateTime LastUpdateDateTime { get; }

        /// <summary>
        /// サイクルコンピュータ上のデータを更新日時(PCのローカル日時)で比較し、
        /// 更新日時が古い場所のデータを、更新日時が新しい場所のデータを上書きします。
        /// </summary>
        /// <param name="updateDateTime">比較する時刻</param>
        /// <param name="syncDateTime">同期開始時刻</param>
        /// <param name="bikeId">BikeID</param>
        Task<ERROR_CODE> SyncCycleComputerAsync(DateTime updateDateTime, DateTime syncDateTime, int bikeId = 0);

        /// <summary>
        /// 本体をデータベースと同期します。
        /// </summary>
        /// <returns>処理結果</returns>
        Task<bool> SyncFromCycleComputerAsync();

        /// <summary>
        /// データベースを本体と同期します。
        /// </summary>
        /// <returns>処理結果</returns>
        Task<ERROR_CODE> SyncToCycleComputerAsync();

        /// <summary>
        /// 引数のインスタンスからすべてのデータをコピーする
        /// <para>注：コピー先(this)のインスタンスは、コピー元(copyTarget)と全く同じ型のインスタンスでなければならない</para>
        /// </summary>
        /// <param name="copyTarget">コピー元インスタンス</param>
        /// <exception cref="NullReferenceException">null参照の場合に発生します</exception>
        /// <exception cref="InvalidCastException">コピー要素の型が異なる場合に発生します</exception>
        void CopyValue(ISyncable copyTarget);
    }
}
