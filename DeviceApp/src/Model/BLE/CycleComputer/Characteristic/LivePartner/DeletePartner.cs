/*
 * Deletes a live partner by writing its channel number as a single byte and returning the write's
 * success flag.
 */
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using DeviceApp.Common;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.LivePartner
{
    /// <summary>
    /// ライブパートナー：削除部愛してクラス
    /// </summary>
    internal class DeletePartner : CharacteristicBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="characteristic">インテリジェントプロパティプロトコルへのアクセスを提供するクラス</param>
        public DeletePartner(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary>
        /// ライブパートナー削除（非同期）
        /// </summary>
        /// <param name="channelNumber">ライブパートナーの削除に使用</param>
        public async Task<bool> DeletePartnerAsync(int channelNumber)
        {
            Logger.D($"Delete Partner(Channel:{channelNumber})");
            // The (byte) cast keeps only the low 8 bits, so channel 257 is sent as 1 and channel
            // 256 as 0.
            return await WriteCharacteristicAsync(new byte[] { (byte)channelNumber }, TaskPriority.Middle);
        }
    }
}
