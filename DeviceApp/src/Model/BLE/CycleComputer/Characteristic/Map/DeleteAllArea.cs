/*
 * Deletes every map area of a continent by writing its UTF-8 name inside UsingSemaphore. It then
 * returns the error code fetched through GetErrorCode.
 */
using System.Text;
using System.Threading.Tasks;

using Plugin.BLE.Abstractions.Contracts;
using DeviceApp.Common;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Map
{
    /// <summary>
    /// マップ：全其処削除クラス
    /// </summary>
    internal class DeleteAllArea : SerializedCharacteristicBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="characteristic">インテリジェントプロパティプロトコルへのアクセスを提供するクラス</param>
        public DeleteAllArea(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary>
        /// 全エリア削除（非同期）
        /// </summary>
        /// <param name="continentName">削除するエリアがある大陸名</param>
        public async Task<ERROR_CODE> DeleteAllAreaAsync(string continentName)
        {
            return await UsingSemaphore(async () =>
            {
                Logger.D("Delete All Map in " + continentName + ".");
                // The error code is fetched only after a successful write. A failed write returns
                // FAILED_COMMUNICATION without reading anything.
                if (await WriteCharacteristicAsync(Encoding.UTF8.GetBytes(continentName), TaskPriority.Middle))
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
