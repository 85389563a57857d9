using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Model.BLE.CycleComputer.Data;
using DeviceApp.Model.BLE.CycleComputer.EventArgs;

namespace DeviceApp.Model.BLE.CycleComputer
{
    /// <summary>
    /// BLEアクセスサービスインターフェース
    /// </summary>
    public interface ICycleComputerBLEAccessor
    {
        /// <summary>
        /// 発見時
        /// </summary>
        event EventHandler<CycleComputerBLEEventArgs> Discovered;

        /// <summary>
        /// 接続時
        /// </summary>
        event EventHandler<CycleComputerBLEEventArgs> Connected;

        /// <summary>
        /// 切断時
        /// </summary>
        event EventHandler<CycleComputerBLEEventArgs> Disconnected;

        /// <summary>
        /// 検索タイムアウト時
        /// </summary>
        event EventHandler ScanTimeoutElapsed;

        /// <summary>
        /// 周辺機器の検索を開始します。
        /// </summary>
        Task StartSearchAsync();

        /// <summary>
        /// 周辺機器の検索を終了します。
        /// </summary>
        Task StopSearchAsync();

        /// <summary>
        /// 周辺機器の接続状態を取得します。
        /// </summary>
        /// <param name="id">デバイスID</param>
        DEVICE_STATUS GetConnectionState(string id);

        /// <summary>
        /// 接続完了されるまで終了しないTask
        /// </summary>
        /// <param name="id">デバイスID</param>
        Task<bool> ConnectAsync(string id);

        /// <summary>
        /// DeviceIDから既知な周辺機器に接続を行います。
        /// </summary>
        /// <param name="id">デバイスID</param>
        Task<bool> ConnectToKnownDeviceAsync(string id);

        /// <summary>
        /// 周辺機器の切断を行います。
        /// </summary>
        /// <param name="id">デバイスID</param>
        Task<bool> DisconnectAsync(string id);

        /// <summary>
        /// BLEが有効か(端末状態チェック用)
        /// </summary>
        bool IsBleOn();

        /// <summary>
        /// Sensorのスキャンにて新規センサ発見した際の通知
        /// </summary>
        event EventHandler<SensorDiscoveredEventArgs> SensorDiscovered;

        /// <summary>
        /// 未転送件数の通知時
        /// </summary>
        event EventHandler<LogCountNotifiedEventArgs> LogCountNotified;

        /// <summary>
        /// 発見時
        /// </summary>
        event EventHandler<WifiDiscoveredEventArgs> WifiDiscovered;

        /// <summary>
        /// LivePartnerの検索結果通知時
        /// </summary>
        event EventHandler<LivePartnerDiscoveredEventArgs> PartnerDiscovered;

        /// <summary>
        /// 1日毎のデバイスバッテリ容量通知時
        /// </summary>
        event EventHandler<BatteryNotifiedEventArgs> BatteryDataNotified;

        /// <summary>
        /// ハートビート通知時
        /// </summary>
        event EventHandler HeartBeated;

        /// <summary>
        /// LocationNotify Service Notifiy受信時
        /// </summary>
        event EventHandler<LocationNotifiedEventArgs> LocationNotified;

        /// <summary>
        /// キャラノクリックカウントを取得します。
        /// </summary>
        /// <param name="id">デバイスID</param>
        int GetCharacteristicCount(string id);

        /// <summary>
        /// ディスプレー設定の取得
        /// </summary>
        Task<BikeDisplayTable> ReadDisplayAsync(string id, int bikeID);

        /// <summary>
        /// ディスプレー設定の上書き
        /// </summary>
        Task<bool> WriteDisplayAsync(string id, BikeDisplayTable displayTable);

        /// <summary>
        /// チェーンリング設定の取得
        /// </summary>
        Task<BikeChainRingTable> ReadChainRingAsync(string id, int bikeID);

        /// <summary>
        /// チェーンリング設定の上書き
        /// </summary>
        Task<bool> WriteChainRingAsync(string id, BikeChainRingTable chainRingTable);

        /// <summary>
        /// スプロケット設定の取得
        /// </summary>
        Task<BikeSprocketGearTable> ReadSprocketGearAsync(string id, int bikeID);

        /// <summary>
        /// スプロケット設定の上書き
        /// </summary>
        Task<bool> WriteSprocketGearAsync(string id, BikeSprocketGearTable bikeSprocketGearTable);

        /// <summary>
        /// GPS設定の取得
        /// </summary>
        Task<BikeGPSTable> ReadGPSAsync(string id, int bikeID);

        /// <summary>
        /// GPS設定の上書き
        /// </summary>
        Task<bool> WriteGPSAsync(string id, BikeGPSTable GPSTable);

        /// <summary>
        /// サウンド設定の取得
        /// </summary>
        Task<BikeSoundTable> ReadSoundAsync(string id, int bikeID);

        /// <summary>
        /// サウンド設定の上書き
        /// </summary>
        Task<bool> WriteSoundAsync(string id, BikeSoundTable soundTable);

        /// <summary>
        /// バイク情報-1設定の取得
        /// </summary>
        Task<BikeInformation1Table> ReadBikeInformation1Async(string id, int bikeID);

        /// <summary>
        /// バイク情報-1設定の上書き
        /// </summary>
        Task<bool> WriteBikeInformation1Async(string id, BikeInformation1Table bikeInformation1Table);

        /// <summary>
        /// バイク情報-2設定の取得
        /// </summary>
        Task<BikeInformation2Table> ReadBikeInformation2Async(string id, int bikeID);

        /// <summary>
        /// バイク情報-2設定の上書き
        /// </summary>
        Task<ERROR_CODE> WriteBikeInformation2Async(string id, BikeInformation2Table bikeInformation2Table);

        /// <summary>
        /// ReSenderAntデバイスIDの取得
        /// </summary>
        Task<int> ReadReSenderANTDeviceAsync(string id);

        /// <summary>
        /// ReSenderBLEデバイスIDの取得
        /// </summary>
        Task<string> ReadReSenderBLEDeviceAsync(string id);

        /// <summary>
        /// バイク設定の取得
        /// </summary>
        Task<BikeConfigTable> ReadBikeConfigAsync(string id);

        /// <summary>
        /// バイク設定の上書き
        /// </summary>
        Task<bool> WriteBikeConfigAsync(string id, BikeConfigTable bikeConfigTable);

        /// <summary>
        /// センサ番号情報の読み取り
        /// </summary>
        Task<BikeSensorNumbersData> ReadSensorNumbersAsync(string id, int bikeID);

        /// <summary>
        /// ツール設定の取得
        /// </summary>
        Task<BikeToolTable> ReadToolAsync(string id, int bikeID);

        /// <summary>
        /// ツール設定の上書き
        /// </summary>
        Task<bool> WriteToolAsync(string id, BikeToolTable bikeToolTable);

        /// <summary>
        /// スピード優先度設定の取得
        /// </summary>
        Task<BikeSpeedPriorityTable> ReadSpeedPriorityAsync(string id, int bikeID);

        /// <summary>
        /// スピード優先度設定の上書き
        /// </summary>
        Task<bool> WriteSpeedPriorityAsync(string id, BikeSpeedPriorityTable bikeSpeedPriorityTable);

        /// <summary>
        /// センサ詳細情報の読み込み
        /// </summary>
        Task<BikeSensorDetailsData> ReadSensorDetailsAsync(string id, int bikeID, SENSOR_TYPE sensorType);

        /// <summary>
        /// センサメーカー情報の読み込み(AntDecoderのみ)
        /// </summary>
        Task<CacheDataProvider.Table.BikeSensorManufacturerNameData> ReadSensorManufacturerNameAsync(string id, int bikeID, SENSOR_TYPE sensorType);

        /// <summary>
        /// センサModelNumber情報の読み込み
        /// </summary>
        Task<CacheDataProvider.Table.BikeSensorModelNumberData> ReadSensorModelNumberAsync(string id, int bikeID, SENSOR_TYPE sensorType);

        /// <summary>
        /// センサ登録
        /// </summary>
        Task<ERROR_CODE> WriteSensorAddAsync(string id, BikeSensorAddData bikeSensorAddData);

        /// <summary>
        /// センサ削除
        /// </summary>
        Task<ERROR_CODE> WriteSensorDeleteAsync(string id, int bikeID, SENSOR_TYPE sensorType, int lightId = 0);

        /// <summary>
        /// センサ設定変更
        /// </summary>
        Task<ERROR_CODE> WriteSensorSettingsAsync(string id, BikeSensorSettingsData bikeSensorSettingsData);

        /// <summary>
        /// センサ探索開始
        /// </summary>
        Task<bool> StartSearchingSensorAsync(string id);

        /// <summary>
        /// センサ探索終了
        /// </summary>
        Task<bool> StopSearchingSensorAsync(string id);

        /// <summary>
        /// 現在表示しているバイクの情報を取得する
        /// </summary>
        Task<int> ReadFocusedBikeIdAsync(string id);

        /// <summary>
        /// 現在表示しているバイクの情報を設定する
        /// </summary>
        Task<bool> WriteForcusedBikeIdAsync(string id, int focusedId);

        /// <summary>
        /// ライトセンサ詳細情報の読み込みする
        /// </summary>
        Task<BikeLightDetailsTable> ReadLightSensorDetailsAsync(string id, int bikeId, int lightId, string firmwareVersion);

        /// <summary>
        /// ライトセンサ詳細情報を設定する
        /// </summary>
        Task<ERROR_CODE> WriteLightSensorDetailsAsync(string id, BikeLightDetailsTable lightDetailsTable, string firmwareVersion);

        /// <summary>
        /// 拡張センサ詳細情報の読み取る
        /// </summary>
        Task<ISensorDetailsExtends> ReadSensorDetailsExtendsAsync(string id, int bikeId, SENSOR_TYPE sensorType);

        /// <summary>
        /// ステータス情報を読み込む
        /// </summary>
        Task<StatusData> ReadStatusDataAsync(string id);

        /// <summary>
        /// Battery通知を開始する
        /// </summary>
        Task StartBatteryNotificationAsync(string id);

        /// <summary>
        /// Battery通知を停止する
        /// </summary>
        Task StopBatteryNotificationAsync(string id);

        /// <summary>
        /// Batteryデータを読み込む
        /// </summary>
        Task<BatteryData> ReadBatteryDataAsync(string id);

        /// <summary>
        /// 本体設定状態の読み込みする
        /// </summary>
        Task<bool> ReadCurrentSettingStatusAsync(string id);

        /// <summary>
        /// 本体設定状態の書き込みする
        /// </summary>
        Task<ERROR_CODE> WriteCurrentSettingStatusAsync(string id, bool isSettingNow, string timezone = "");

        /// <summary>
        /// デバイスの初期化を行う
        /// </summary>
        Task<bool> InitializeDeviceAsync(string id);

        /// <summary>
        /// UnuploadedLog通知を開始する
        /// </summary>
        Task StartUnuploadedLogNotificationAsync(string id);

        /// <summary>
        /// UnuploadedLog通知を停止する
        /// </summary>
        Task StopUnuploadedLogNotificationAsync(string id);

        /// <summary>
        /// 未転送件数を読み込む
        /// </summary>
        /// <param name="id">デバイスID</param>
        Task<int> ReadUnUploadedLogCountAsync(string id);

        /// <summary>
        /// ページセット設定情報を読み込む
        /// </summary>
        Task<CurrentPageSetData> ReadCurrentPageSetAsync(string id);

        /// <summary>
        /// ページセット設定情報を書き込む
        /// </summary>
        Task<bool> WriteCurrentPageSetAsync(string id, CurrentPageSetData currentPageSetData);

        /// <summary>
        /// 本体アップデートを開始する
        /// </summary>
        Task<ERROR_CODE> StartFirmwareUpdateAsync(string id, string version);

        /// <summary>
        /// ANCS情報設定を読み込む
        /// </summary>
        Task<IncomingTable> ReadANCSConfigAsync(string id);

        /// <summary>
        /// ANCS情報設定を書き込む
        /// </summary>
        Task<bool> WriteANCSConfigAsync(string id, IncomingTable incomingTable);

        /// <summary>
        /// ANCSメッセージをAndroidからサイクルコンピュータに送信する
        /// </summary>
        Task<bool> WriteANCSforAndroidAsync(string id, ANCS_CATEGORY category, string content1, string content2, string content3);

        /// <summary>
        /// BLE接続状態情報を送信する
        /// </summary>
        Task<bool> SendApprovalRequestAsync(string id);

        /// <summary>
        /// ハートビート通知を開始する
        /// </summary>
        Task StartHeartBeatingNotificationAsync(string id);

        /// <summary>
        /// ハートビート通知を停止する
        /// </summary>
        Task StopHeartBeatingNotificationAsync(string id);

        /// <summary>
        /// ハートビート情報を送信する
        /// </summary>
        Task<bool> SendHeartBeatingAsync(string id);

        /// <summary>
        /// BondingInitializeRequestデータを送信する
        /// </summary>
        Task<bool> SendBondingRequestAsync(string id, bool isInitialized);

        /// <summary>
        /// ProtocolVersionデータを読み込む
        /// </summary>
        Task<ProtocolVersionData> ReadProtocolVersionAsync(string id);

        /// <summary>
        /// Location通知を開始する
        /// </summary>
        Task StartLocationNotificationAsync(string id);

        /// <summary>
        /// Location通知を停止する
        /// </summary>
        Task StopLocationNotificationAsync(string id);

        /// <summary>
        /// 仮想パワー設定を読み込む
        /// </summary>
        Task<VirtualPowerSettingTable> ReadVirtualPowerSettingAsync(string id, int bikeId);

        /// <summary>
        /// 仮想パワー設定を書き込む
        /// </summary>
        Task<GenericWriteResultData> WriteVirtualPowerSettingAsync(string id, VirtualPowerSettingTable virtualPowerSettingTable);

        /// <summary>
        /// 天気情報を書き込む
        /// </summary>
        Task<GenericWriteResultData> WriteWeatherInformationAsync(string id, global::DeviceApp.Model.Weather.WeatherInfoDownloader.Result weatherInfo);

        /// <summary>
        /// 製造者名の情報を読み込む
        /// </summary>
        Task<string> ReadManufacturerNameAsync(string id);

        /// <summary>
        /// ソフトウェアリビジョンの情報を読み込む
        /// </summary>
        Task<string> ReadSoftwareRevisionAsync(string id);

        /// <summary>
        /// ハードウェアリビジョンの情報を読み込む
        /// </summary>
        Task<string> ReadHardwareRevisionAsync(string id);

        /// <summary>
        /// モデルナンバーの情報を読み込む
        /// </summary>
        Task<string> ReadModelNumberAsync(string id);

        /// <summary>
        /// シリアルナンバーの情報を読み込む
        /// </summary>
        Task<string> ReadSerialNumberAsync(string id);

        /// <summary>
        /// ファイル一覧を読み込む
        /// </summary>
        Task<IList<ListedFileData>> GetFileListAsync(string id, FILE_TYPE fileType);

        /// <summary>
        /// ファイルを削除する
        /// </summary>
        Task<bool> RemoveFileAsync(string id, FILE_TYPE fileType, string fileName);

        /// <summary>
        /// ファイルをダウンロードを開始する
        /// </summary>
        Task<bool> FileDownloadAsync(string id, FILE_TYPE fileType, string destFilePath);

        /// <summary>
        /// ページセットファイルをアップロードする
        /// </summary>
        Task<ERROR_CODE> PageSetFileUploadAsync(string id, string filePath);

        /// <summary>
        /// トレーニングファイルをアップロードする
        /// </summary>
        Task<ERROR_CODE> TrainingFileUploadAsync(string id, string filePath);

        /// <summary>
        /// コースファイルをアップロードする
        /// </summary>
        Task<ERROR_CODE> CourseFileUploadAsync(string id, string filePath);

        /// <summary>
        /// ライブセグメントファイルをアップロードする
        /// </summary>
        Task<ERROR_CODE> LiveSegmentDirectoryUploadAsync(string id, string directoryPath);

        /// <summary>
        /// AGPSファイルをアップロードする
        /// </summary>
        Task<ERROR_CODE> AGPSFileUploadAsync(string id, string filePath);

        /// <summary>
        /// デバックログファイルをアップロードする
        /// </summary>
        Task<ERROR_CODE> DebugLogUploadAsync(string id, string filePath);

        /// <summary>
        /// LivePartnerアラート設定情報を読み込む
        /// </summary>
        Task<LivePartnerAlertTable> ReadLivePartnerAlertAsync(string id);

        /// <summary>
        /// LivePartner設定情報を書き込む
        /// </summary>
        Task<bool> WriteLivePartnerAlertAsync(string id, LivePartnerAlertTable livePartnerAlertTable);

        /// <summary>
        /// LivePartnerセンサ探索開始
        /// </summary>
        Task<bool> StartSearchingLivePartnerAsync(string id);

        /// <summary>
        /// LivePartnerセンサ探索中止
        /// </summary>
        Task<bool> StopSearchingLivePartnerAsync(string id);

        /// <summary>
        /// LivePartnerチャンネル情報を読み込む
        /// </summary>
        Task<PartnerTable> ReadPartnerDetailsAsync(string id, int channel);

        /// <summary>
        /// LivePartner情報を追加する
        /// </summary>
        Task<AddedPartnerData> AddLivePartnerAsync(string id, PartnerChannelData partnerChannelData);

        /// <summary>
        /// LivePartner情報を削除する
        /// </summary>
        Task<bool> DeleteLivePartnerAsync(string id, int channelNumber);

        /// <summary>
        /// Partner番号を変更する
        /// </summary>
        Task<bool> ChangePartnerNumberAsync(string id, int channel, int partnerNumber);

        /// <summary>
        /// マップの大陸名リストを読み込む
        /// </summary>
        Task<IList<string>> ReadContinentNameListAsync(string id);

        /// <summary>
        /// マップのエリア詳細リストを読み込む
        /// </summary>
        Task<IList<DownloadedMapsTable>> ReadAreaDetailsListAsync(string id, string continent);

        /// <summary>
        /// マップのエリアを削除する
        /// </summary>
        Task<ERROR_CODE> DeleteAreaAsync(string id, DownloadedMapsTable mapsTable);

        /// <summary>
        /// マップのエリアを大陸で削除する
        /// </summary>
        Task<ERROR_CODE> DeleteAllAreaAsync(string id, string continentName);

        /// <summary>
        /// マップのエリアをアップデートする
        /// </summary>
        Task<ERROR_CODE> UpdateAreaAsync(string id, DownloadedMapsTable mapsTable);

        /// <summary>
        /// マップのエリアを追加する
        /// </summary>
        Task<ERROR_CODE> AddAreaAsync(string id, IList<DownloadedMapsTable> mapsTableList);

        /// <summary>
        /// マップの空き容量を読み込む
        /// </summary>
        Task<int> ReadMapFreeSpaceAsync(string id);

        /// <summary>
        /// サイクロスフィア同期設定を読み込む
        /// </summary>
        Task<SyvoTorSyncConfigTable> ReadSyvoTorSyncConfigAsync(string id);

        /// <summary>
        /// サイクロスフィア同期設定を書き込む
        /// </summary>
        Task<ERROR_CODE> WriteSyvoTorSyncConfigAsync(string id, SyvoTorSyncConfigTable syvoTorSyncConfigTable);

        /// <summary>
        /// デバイス情報設定を読み込む
        /// </summary>
        Task<CycleComputerDeviceTable> ReadDeviceConfigAsync(string id);

        /// <summary>
        /// デバイス設定情報を書き込む
        /// </summary>
        Task<bool> WriteDeviceConfigAsync(string id, CycleComputerDeviceTable deviceTable);

        /// <summary>
        /// ログ情報を取得する
        /// </summary>
        Task<LogTable> ReadLogAsync(string id);

        /// <summary>
        /// ログ情報を書き込む
        /// </summary>
        Task<bool> WriteLogAsync(string id, LogTable logTable);

        /// <summary>
        /// 平均情報を読み込む
        /// </summary>
        Task<AverageTable> ReadAverageAsync(string id);

        /// <summary>
        /// 平均情報を書き込む
        /// </summary>
        Task<ERROR_CODE> WriteAverageAsync(string id, AverageTable averageTable);

        /// <summary>
        /// MMP情報を読み込む
        /// </summary>
        Task<MMPTable> ReadMMPAsync(string id);

        /// <summary>
        /// MMP情報を書き込む
        /// </summary>
        Task<ERROR_CODE> WriteMMPAsync(string id, MMPTable MMPTable);

        /// <summary>
        /// ライブセグメント情報を読み込む
        /// </summary>
        Task<LiveSegmentTable> ReadLiveSegmentAsync(string id);

        /// <summary>
        /// ライブセグメント情報を書き込む
        /// </summary>
        Task<bool> WriteLiveSegmentAsync(string id, LiveSegmentTable liveSegmentTable);

        /// <summary>
        /// 本体設定1を読み込む
        /// </summary>
        Task<System1Table> ReadSystemConfig1Async(string id);

        /// <summary>
        /// 本体設定1を書き込む
        /// </summary>
        Task<bool> WriteSystemConfig1Async(string id, System1Table system1Table);

        /// <summary>
        /// 本体設定2を読み込む
        /// </summary>
        Task<System2Table> ReadSystemConfig2Async(string id);

        /// <summary>
        /// 本体設定2を書き込む
        /// </summary>
        Task<bool> WriteSystemConfig2Async(string id, System2Table system2Table);

        /// <summary>
        /// 本体設定3を読み込む
        /// </summary>
        Task<System3Table> ReadSystemConfig3Async(string id);

        /// <summary>
        /// 本体設定3を書き込む
        /// </summary>
        Task<ERROR_CODE> WriteSystemConfig3Async(string id, System3Table system3Table);

        /// <summary>
        /// ライダー情報を読み込む
        /// </summary>
        Task<CycleComputerRiderTable> ReadRiderInformationAsync(string id);

        /// <summary>
        /// ライダー情報を書き込む
        /// </summary>
        Task<ERROR_CODE> WriteRiderInformationAsync(string id, CycleComputerRiderTable riderTable);

        /// <summary>
        /// サイクロスフィアにログインする
        /// </summary>
        Task<ERROR_CODE> LoginSyvoTorAsync(string id, SyvoTorAccountTable account);

        /// <summary>
        /// ライブトレーニング記録設定を読み込む
        /// </summary>
        Task<TrainingConfigTable> ReadTrainingSettingAsync(string id);

        /// <summary>
        /// ライブトレーニング記録設定を書き込む
        /// </summary>
        Task<bool> WriteTrainingSettingAsync(string id, TrainingConfigTable trainingTable);

        /// <summary>
        /// ライブトレーニング記録アラート設定を読み込む
        /// </summary>
        Task<TrainingAlertTable> ReadTrainingAlertAsync(string id);

        /// <summary>
        /// ライブトレーニング記録アラート設定を書き込む
        /// </summary>
        Task<bool> WriteTrainingAlertAsync(string id, TrainingAlertTable trainingAlertTable);

        /// <summary>
        /// コースナビ設定を読み込む
        /// </summary>
        Task<CourseConfigTable> ReadCourseNaviConfigAsync(string id);

        /// <summary>
        /// コースナビ設定を書き込む
        /// </summary>
        Task<ERROR_CODE> WriteCourseNaviConfigAsync(string id, CourseConfigTable courseConfigTable);

        /// <summary>
        /// AGPSファイルの転送日時を取得する
        /// </summary>
        Task<DateTime> ReadAGPSTransferDateTimeAsync(string id);

        /// <summary>
        /// BLEチャンネル設定を読み込む
        /// </summary>
        Task<BLEChannelSettingTable> ReadBLEChannelSettingAsync(string id);

        /// <summary>
        /// BLEチャンネル設定を書き込む
        /// </summary>
        Task<bool> WriteBLEChannelSettingAsync(string id, BLEChannelSettingTable bleChannelSettingTable);

        /// <summary>
        /// GPS情報を読み込む
        /// </summary>
        Task<GPSInformationTable> ReadGPSInformationAsync(string id);

        /// <summary>
        /// サイクロスフィアからログアウトする
        /// </summary>
        Task<ERROR_CODE> LogoutSyvoTorAsync(string id);

        /// <summary>
        ///サイクロスフィアのニックネームを取得する
        /// </summary>
        Task<string> ReadSyvoTorNickNameAsync(string id);

        /// <summary>
        /// Wifi探索開始
        /// </summary>
        Task<bool> StartSearchingWifiAsync(string id);

        /// <summary>
        /// Wifi探索終了
        /// </summary>
        Task<bool> StopSearchingWifiAsync(string id);

        /// <summary>
        /// Wifi接続
        /// </summary>
        Task<ERROR_CODE> ConnectWifiAsync(string id, string accessPointName, string password);

        /// <summary>
        /// Wifi削除
        /// </summary>
        Task<bool> RemoveWifiAsync(string id, string accessPointName);

        /// <summary>
        /// Wifi設定の取得
        /// </summary>
        Task<WifiConfigTable> ReadWifiConfigAsync(string id);

        /// <summary>
        /// Wifi設定の書込
        /// </summary>
        Task<ERROR_CODE> WriteWifiConfigAsync(string id, WifiConfigTable wifiConfigTable);
    }
}
