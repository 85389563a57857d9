/*
 * Sends a one-byte bonding request whose value says whether initialisation is needed, and returns
 * whether the write succeeded.
 */
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Threading.Tasks;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Device {
    /// <summary>
    /// CreateBondキャラクタリスティック
    /// </summary>
    public class CreateBond : CharacteristicBase {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="characteristic">BLE Characteristic(キャラクタリスティック)</param>
        public CreateBond(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary>
        /// 初期化が必要かどうかをCAへ送信します。
        /// </summary>
        /// <param name="isInitialized">初期化が必要かどうか</param>
        /// <returns>確認通知をCAから受け取れたかどうか</returns>
        public async Task<bool> SendBondingRequestAsync(bool isInitialized) {
            Logger.D(string.Format("[{0}:{1}] Write " + GetType().Name + ".", Device.Name, Device.Id));
            // Convert.ToByte(bool) gives 1 for true and 0 for false. The write is given a
            // 60-second TimeSpan through the base overload that accepts one.
            return await this.WriteCharacteristicAsync(new byte[] { Convert.ToByte(isInitialized) }, TimeSpan.FromSeconds(60));
        }
    }
}
