using System;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;

namespace DeviceApp.Model.BLE.PMS
{
    /// <summary>
    /// DFU機能を備えたBLEサービスを表します。
    /// </summary>
    public interface IDFUService
    {
        /// <summary>
        /// 進捗を受信した際に発生します。
        /// </summary>
        event EventHandler<FirmwareUpdateBLEEventArgs> ProgressEvent;

        /// <summary>
        /// 指定したファームウェアを指定したアダプターに指定したデバイスに更新します。
        /// </summary>
        /// <param name="filePath">ファームウェアのファイルパス</param>
        /// <param name="adapter">Bluetoothアダプター</param>
        /// <param name="device">Bluetoothデバイス</param>
        Task<bool> UpdateFirmwareAsync(string filePath, IAdapter adapter, IDevice device);

        /// <summary>
        /// DFUの通信から切断されたことを知らせます。
        /// </summary>
        void DeviceDisconnected();

        /// <summary>
        /// DFU状態を取得します。
        /// </summary>
        DFUState GetDFUState();
    }
}
