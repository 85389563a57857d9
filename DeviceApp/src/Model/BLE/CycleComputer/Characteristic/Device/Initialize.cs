/*
 * Starts device initialisation, which its documentation says discards the ANT and Bluetooth
 * connection information. It writes the single byte 0x01 and returns whether the write succeeded.
 */
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;
using System.Threading.Tasks;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Device {
    /// <summary>
    /// CycleComputerの初期化キャラクタリスティック
    /// </summary>
    class Initialize : CharacteristicBase {

        /// <summary>キャラクタリスティックに送る値</summary>
        private static readonly byte[] InitializeCode = { 0x01 };

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="characteristic">BLE Characteristic(キャラクタリスティック)</param>
        public Initialize(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary>
        /// ANTと Bluetoothの接続情報を破棄し、初期化を開始します。
        /// </summary>
        /// <returns>初期化を開始出来たか出来なかったか</returns>
        public async Task<bool> InitializeDeviceAsync() {
            Logger.D("Initialize CA600.");
            // The same static one-byte array is sent on every call, and nothing is read back.
            return await WriteCharacteristicAsync(InitializeCode);
        }
    }
}
