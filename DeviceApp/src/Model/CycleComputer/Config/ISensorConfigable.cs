/*
 * Adds a Sensor value and a step that reads from the device into the database to the IConfigAble
 * add, delete, update and register contract.
 */
using CacheDataProvider.Table;

namespace DeviceApp.Model.CycleComputer.Config
{
    /// <summary>
    /// 本体上で設定されているセンサ情報(SensorPair)へアクセスするためのインターフェースです。
    /// </summary>
    public interface ISensorConfigable : IConfigAble
    {
        Sensor Value { get; }

        /// <summary>
        /// 本体からデータベースへ読み込み、モデルを更新します
        /// </summary>
        global::System.Threading.Tasks.Task<bool> ReadAndRegisterAsync();
    }
}
