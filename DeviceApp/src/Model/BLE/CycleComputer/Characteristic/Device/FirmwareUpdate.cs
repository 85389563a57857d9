/*
 * Asks the device to start a firmware update by writing the version and waiting for an indication
 * whose first byte is mapped to an ERROR_CODE.
 */
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Threading.Tasks;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Device {
    /// <summary>
    /// CycleComputerのファームウェアアップデート機能用キャラクタリスティック
    /// </summary>
    class FirmwareUpdate : SerializedCharacteristicBase {
        /// <summary>エラーコードのインデックス</summary>
        private static readonly int ErrorCodeIdx = 0;

        /// <summary>最大TimeOut値</summary>
        private static readonly int TimeOut = 45000; // 45秒

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="characteristic">BLE Characteristic(キャラクタリスティック)</param>
        public FirmwareUpdate(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary>
        /// CAへファームウェアアップデート開始依頼を送信します。
        /// </summary>
        /// <param name="version">ファームウェアのバージョン</param>
        /// <returns>ファームウェアアップデート開始依頼の応答</returns>
        public Task<ERROR_CODE> StartFirmwareUpdateAsync(string version) {

            async Task ActionAsync() {
                await this.WriteVersionAsync(version);
            }

            // UNKNOWN_ERROR and TIME_OUT are the two fallback values given to IndicateAsync.
            // TimeOut is 45000 (45 seconds per its comment) and 3 is passed as the last argument.
            // The indicated byte 0 is looked up with EnumUtility.FindFirstOrDefault.
            return this.IndicateAsync<ERROR_CODE>(ERROR_CODE.UNKNOWN_ERROR, ERROR_CODE.TIME_OUT, ActionAsync, e => EnumUtility.FindFirstOrDefault<ERROR_CODE>(e.Characteristic.Value[ErrorCodeIdx]), GetType().Name, TimeOut, 3);
        }
    }
}
