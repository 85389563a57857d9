/*
 * Deletes one map area by writing its UTF-8 MapName inside UsingSemaphore. On a successful write
 * it returns the code from GetErrorCode, and otherwise it returns FAILED_COMMUNICATION.
 */
using System.Text;
using System.Threading.Tasks;

using Plugin.BLE.Abstractions.Contracts;
using CacheDataProvider.Table;
using DeviceApp.Common;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Map
{
    /// <summary>
    /// マップ：エリア削除クラス
    /// </summary>
    internal class DeleteArea : SerializedCharacteristicBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="characteristic">インテリジェントプロパティプロトコルへのアクセスを提供するクラス</param>
        public DeleteArea(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary>
        /// マップ名を指定して削除（非同期）
        /// </summary>
        /// <param name="mapsTable">削除対象マップ情報</param>
        public async Task<ERROR_CODE> DeleteAreaAsync(DownloadedMapsTable mapsTable)
        {
            return await UsingSemaphore(async () =>
            {
                Logger.D("Delete Map(Name:" + mapsTable.MapName + ").");
                // GetErrorCode runs only if this write reports success, so a failed write never
                // triggers a read.
                if (await WriteCharacteristicAsync(Encoding.UTF8.GetBytes(mapsTable.MapName), TaskPriority.Middle))
                {
                    return await GetErrorCode();
                }
                else
                {
                    return ERROR_CODE.FAILED_COMMUNICATION;
                }
            });
        }
    }
}
