using System;
using System.Threading.Tasks;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Model.Common;

namespace DeviceApp.Model.BLE.PMS
{
    /// <summary>
    /// BLE経由でペダリングモニタセンサにアクセスするクラスのインターフェース
    /// </summary>
    public interface IPedallingMonitorSensorBLEAccessor
    {
        /// <summary>
        /// 発見してイベントハンドラを発火させます。
        /// </summary>
        event EventHandler<PedallingMonitorSensorBLEEventArgs> Discovered;

        /// <summary>
        /// 発見時のタイムアウトが発生した際に発生します。
        /// </summary>
        event EventHandler ScanTimeoutElapsed;

        /// <summary>
        /// ペアリング時に発生します。
        /// </summary>
        event EventHandler<PedallingMonitorSensorBLEEventArgs> Paired;

        /// <summary>
        /// リアルタイムペダリングでの解析結果を受け取った際に発火します。
        /// </summary>
        event EventHandler<LivePedallingBLEEventArgs> LivePedalling;

        /// <summary>
        /// 力表示中の値を受け取った際に発火します。
        /// </summary>
        event EventHandler<ForcePreviewBLEEventArgs> ForcePreview;

        /// <summary>
        /// ゼロ点較正の進捗を受け取った際に発火します。
        /// </summary>
        event EventHandler<ZeroCalibrationBLEEventArgs> ZeroCalibration;

        /// <summary>
        /// ファームウェア更新の進捗を受け取った際に発火します。
        /// </summary>
        event EventHandler<FirmwareUpdateBLEEventArgs> FirmwareUpdteProgress;

        /// <summary>
        /// モードの変更を求められた際に発火します。
        /// </summary>
        event EventHandler<ChangeModeBLEEventArgs> ChangeMode;

        /// <summary>
        /// 磁石キャリブレーションの進捗を受け取った際に発火します。
        /// </summary>
        event EventHandler<MagnetCalibrationBLEEventArgs> MagnetCalibration;

        /// <summary>
        /// 接続状態変化時のイベント
        /// </summary>
        event EventHandler<PedallingMonitorSensorBLEEventArgs> ChangeConnectionState;

        /// <summary>
        /// ペダリングセンサの検索を開始します
        /// </summary>
        /// <param name="type">検索するペダリングモニタセンサの種類</param>
        Task StartSearchAsync(SENSOR_TYPE type);

        /// <summary>
        /// ペダリングセンサの検索を終了します
        /// </summary>
        Task StopSearchAsync(SENSOR_TYPE type);

        /// <summary>
        /// ペダリングモニタセンサの検索中かどうか
        /// </summary>
        bool IsUnderSearch();

        /// <summary>
        /// 指定したセンサとペアリングを行います。
        /// </summary>
        /// <param name="id">ペアリング識別子</param>
        Task PairingAsync(string id);

        /// <summary>
        /// DeviceIDから既知なペダリングセンサに接続を行います
        /// </summary>
        /// <param name="id">一覧表示クラス識別子</param>
        /// <param name="deviceId">接続対象のデバイスの識別子</param>
        /// <param name="sensorType">接続対象のセンサの種類</param>
        Task<bool> ConnectToKnownDeviceAsync(string id, string deviceId, SENSOR_TYPE sensorType);

        /// <summary>
        /// ペダリングモニタセンサの切断を行います
        /// </summary>
        Task DisconnectAsync(string id);

        /// <summary>
        /// ペダリングモニタセンサの接続状態を取得します
        /// </summary>
        /// <param name="id">一覧表示クラス識別子</param>
        /// <returns>接続状態</returns>
        DEVICE_STATUS GetConnectionStatus(string id);

        /// <summary>
        /// ペダリングモニタセンサの情報を取得する。
        /// </summary>
        /// <param name="id">一覧表示クラス識別子</param>
        Task<DeviceAppPedallingMonitorSensorTable> GetInformationAsync(string id);

        /// <summary>
        /// リアルタイムペダリングを開始します。
        /// </summary>
        Task StartLivePedallingAsync(string id);

        /// <summary>
        /// リアルタイムペダリングを停止します。
        /// </summary>
        Task StopLivePedallingAsync(string id);

        /// <summary>
        /// 力表示を開始します。
        /// </summary>
        Task StartForcePreviewAsync(string id);

        /// <summary>
        /// 力表示を停止します。
        /// </summary>
        Task<bool> StopForcePreviewAsync(string id);

        /// <summary>
        /// ゼロ点較正を行います
        /// </summary>
        Task ZeroCalibrationAsync(string id);

        /// <summary>
        /// ペダリングセンサのモードを変更します
        /// </summary>
        /// <param name="id">一覧表示クラス識別子</param>
        /// <param name="mode">変更後のモード(ANTペアリングモード時は、antDeviceIdを渡す。)</param>
        /// <param name="antDeviceId">ANTID</param>
        Task ChangeModeAsync(string id, PMS_MODE mode, string antDeviceId = null);

        /// <summary>
        /// ペダリングセンサのモードを参照します
        /// </summary>
        /// <param name="id">一覧表示クラス識別子</param>
        Task<PMS_DETAIL_MODE> ReadModeAsync(string id);

        /// <summary>
        /// ペダリングモニタセンサのファームウェアを指定したファームウェアにアップデートします。
        /// </summary>
        /// <param name="id">一覧表示クラス識別子</param>
        /// <param name="firmwareFilePath">変更したいファームウェアのファイルパス</param>
        Task UpdateFirmwareAsync(string id, string firmwareFilePath);

        /// <summary>
        /// 磁石キャリブレーションを開始します。
        /// </summary>
        Task<bool> StartMagnetCalibrationAsync(string id);

        /// <summary>
        /// 磁石キャリブレーションを終了します。
        /// </summary>
        Task<bool> StopMagnetCalibrationAsync(string id, bool cancel);

        /// <summary>
        /// ハマグリ状態を取得します。
        /// </summary>
        /// <param name="id">ペダリングモニターのID</param>
        Task<MaintenanceInfo> GetMaintenanceInfoAsync(string id);
    }
}
