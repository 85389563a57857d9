/*
 * Runs maintenance requests against a pedalling sensor over two BLE characteristics. Commands are
 * written to the MaintenanceUUID characteristic, and its ValueUpdated events go to
 * ResponseReceived. Bulk debug bytes and calibration progress arrive on the MaintenanceNotifyUUID
 * characteristic through DebugDataRecieved or NotifyMagnetCalibration. Each request method resets
 * its ManualResetEventSlim, subscribes, and writes a short command whose first byte is the command
 * code. It then blocks on a pool thread for up to 30 seconds until ResponseReceived sets that
 * event for the matching code in response byte 1. Results come back as values read from the shared
 * PMS object, as a MaintenanceInfo parsed from the collected debug bytes, or through the
 * accessor's OnMagnetCalibration and OnChangeMode callbacks. The single PMSError field holds the
 * status byte of the most recent response of any kind.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using CacheDataProvider;
using CacheDataProvider.Table;
using Plugin.BLE.Abstractions.Contracts;
using CharacteristicUpdatedEventArgs = Plugin.BLE.Abstractions.EventArgs.CharacteristicUpdatedEventArgs;
using DeviceApp.Common;
using System.Threading;
using System.Text;
using Xamarin.Forms;

namespace DeviceApp.Model.BLE.PMS.Service
{
    /// <summary>
    /// Works through GetCharacteristic, WriteAsync, PMSTaskSerializer and UPDATE_TIMEOUT together
    /// with its own handlers. All per-request state, such as wait events, buffers and
    /// changeModeRet, is held in instance fields, so it carries over from one call to the next.
    /// </summary>
    internal class MaintenanceService : PedallingMonitorSensorService
    {
        #region フィールド

        /// <summary>
        /// デバッグデータ読み出し開始コマンド
        /// </summary>
        private const byte REQUEST_DEBUG_DATA = 0x01;

        /// <summary>
        /// デバッグデータオフセット位置
        /// </summary>
        /// <remarks>先頭６バイトはデバッグデータのサイズ</remarks>
        private const int DEBUG_DATA_OFFSET = 6;

        /// <summary>
        /// デバッグデータ■励磁補正情報位置
        /// </summary>
        private const int DEBUG_DATA_MAGNET_CALIBRATION_INFO_START_INDEX = 0 + 32;
        /// <summary>
        /// デバッグデータ■励磁補正情報サイズ
        /// </summary>
        private const int DEBUG_DATA_MAGNET_CALIBRATION_INFO_SIZE = 4;

        /// <summary>
        /// デバッグデータ■総走行時間位置
        /// </summary>
        private const int DEBUG_DATA_TOTAL_TIME_START_INDEX = 0 + 76;
        /// <summary>
        /// デバッグデータ■総走行時間サイズ
        /// </summary>
        private const int DEBUG_DATA_TOTAL_TIME_SIZE = 3;

        /// <summary>
        /// デバッグデータ■電池寿命残り時間時間位置
        /// </summary>
        private const int DEBUG_DATA_BATTERY_TIME_START_INDEX = 0 + 10;
        /// <summary>
        /// デバッグデータ■電池寿命残り時間時間サイズ
        /// </summary>
        private const int DEBUG_DATA_BATTERY_TIME_SIZE = 4;

        /// <summary>
        /// READ MODE
        /// </summary>
        private const byte READ_MODE = 0x02;

        /// <summary>
        /// モード：両足パワー:右
        /// </summary>
        private const byte MODE_POWER_ONE_SIDE_RIGHT = 0x00;

        /// <summary>
        /// モード：片足パワー:左
        /// </summary>
        private const byte MODE_POWER_ONE_SIDE_LEFT = 0x01;


        /// <summary>
        /// モード：パワーメイン
        /// </summary>
        private const byte MODE_POWER_MAIN = 0x02;

        /// <summary>
        /// モード：パワーサブ
        /// </summary>
        private const byte MODE_POWER_SUB = 0x03;

        /// <summary>
        /// モード：ペダリングR（HW/APP独自）
        /// </summary>
        private const byte MODE_PEDALING_RIGHT = 0x04;

        /// <summary>
        /// モード：ペダリングL（HW/APP独自）
        /// </summary>
        private const byte MODE_PEDALING_LEFT = 0x05;

        /// <summary>
        /// モード：パワーメインwithoutサブ
        /// </summary>
        private const byte MODE_POWER_MAIN_WITHOUT_SUB = 0x06;

        /// <summary>
        /// モード：ペダリングR（HS対応）
        /// </summary>
        private const byte MODE_PEDALING_RIGHT_HS = 0x07;

        /// <summary>
        /// モード：ペダリングL（HS対応）
        /// </summary>
        private const byte MODE_PEDALING_LEFT_HS = 0x08;

        /// <summary>
        /// モード：専用ペダリングR（HW/APP独自）
        /// </summary>
        private const byte MODE_PRIVATE_PEDALING_RIGHT = 0x09;

        /// <summary>
        /// モード：専用ペダリングL（HW/APP独自）
        /// </summary>
        private const byte MODE_PRIVATE_PEDALING_LEFT = 0x0A;

        /// <summary>
        /// モード：専用ペダリングR（HS対応）
        /// </summary>
        private const byte MODE_PRIVATE_PEDALING_RIGHT_HS = 0x0B;

        /// <summary>
        /// モード：専用ペダリングL（HS対応）
        /// </summary>
        private const byte MODE_PRIVATE_PEDALING_LEFT_HS = 0x0C;

        /// <summary>
        /// 後位モード切替コマンド
        /// </summary>
        private const byte SWITCH_MODE = 0x03;

        /// <summary>
        /// 後位モード切替コマンド■PMSモード～PMSとして動作する
        /// </summary>
        private const byte SWITCH_MODE_SUB_TO_PMS = 0x01;

        /// <summary>
        /// 後位モード切替コマンド■APMB～APMとして動作する
        /// </summary>
        private const byte SWITCH_MODE_SUB_TO_APM_BOTH = 0x02;

        /// <summary>
        /// 後位モード切替コマンド■APM1～APMとして動作する
        /// </summary>
        private const byte SWITCH_MODE_SUB_TO_APM_1SIDE = 0x03;
        /// <summary>
        /// Sub-command that ChangeModeAsync picks for SINGLE_POWER_METER only when the sensor is
        /// PMS_R and its stored detail mode is POWER_MAIN_WITHOUT_SUB. Every other single-side
        /// request uses SWITCH_MODE_SUB_TO_APM_1SIDE.
        /// </summary>
        private const byte SWITCH_MODE_SUB_TO_APM_1SIDE_ONLY_R = 0x07;

        /// <summary>
        /// 磁気補正命令
        /// </summary>
        private const byte REQUEST_MAGNET_CALIBRATION = 0x04;

        /// <summary>
        /// 磁気補正開始と通知
        /// </summary>
        private const byte REQUEST_PMS_OPE_SUB_START = 0x00;

        /// <summary>
        /// 磁気補正終了
        /// </summary>
        private const byte REQUEST_PMS_OPE_SUB_STOP = 0x01;

        /// <summary>
        /// 磁気補正キャンセル
        /// </summary>
        private const byte REQUEST_PMS_OPE_SUB_CANCEL = 0x02;

        /// <summary>
        /// 磁気補正サブ番号■アンダー
        /// </summary>
        private const byte REQUEST_PMS_OPE_SUB_UNDER = 0x03;

        /// <summary>
        /// 磁気補正サブ番号■補正値
        /// </summary>
        private const byte REQUEST_PMS_OPE_SUB_VALUE = 0x04;

        /// <summary>
        /// PMS固有情報の取得
        /// </summary>
        private const byte REQUEST_SPECIFIC_DATA = 0x07;

        /// <summary>
        /// FW version
        /// </summary>
        private const byte REQUEST_SPECIFIC_SUB_FWVERSION = 0x00;


        /// <summary>
        /// 電池状態
        /// </summary>
        private const byte REQUEST_SPECIFIC_SUB_BATTERY = 0x01;

        /// <summary>
        /// 残量共通■電池残量：交換したて
        /// </summary>
        private const byte REQUEST_SPECIFIC_SUB_BATTERY_VALUE_NEW = 0x01;

        /// <summary>
        /// 残量共通■電池残量：良好
        /// </summary>
        private const byte REQUEST_SPECIFIC_SUB_BATTERY_VALUE_GOOD = 0x02;

        /// <summary>
        /// 残量共通■電池残量：OK
        /// </summary>
        private const byte REQUEST_SPECIFIC_SUB_BATTERY_VALUE_OK = 0x03;

        /// <summary>
        /// 残量共通■電池残量：低下
        /// </summary>
        private const byte REQUEST_SPECIFIC_SUB_BATTERY_VALUE_LOW = 0x04;

        /// <summary>
        /// 残量共通■電池残量：要交換
        /// </summary>
        private const byte REQUEST_SPECIFIC_SUB_BATTERY_VALUE_CRITICAL = 0x05;

        /// <summary>
        /// デバッグデータ
        /// </summary>
        private byte[] debugData;

        /// <summary>
        /// デバッグデータ(factory calibration data)
        /// </summary>
        private byte[] factoryCalibrationData;

        /// <summary>
        /// デバッグデータ(user calibration data)
        /// </summary>
        private byte[] userCalibrationData;

        /// <summary>
        /// デバッグデータ(RAM data)
        /// </summary>
        private byte[] ramData;

        /// <summary>
        /// デバッグデータ
        /// </summary>
        private string debugDataStr = string.Empty;

        /// <summary>
        /// 直近データロガー無効応答保存
        /// </summary>
        private PMSError PMSError = new PMSError();

        /// <summary>
        /// 磁気補正ロック
        /// </summary>
        private ManualResetEventSlim MagnetCalibrationWait = new ManualResetEventSlim(false, 1);
        /// <summary>
        /// True from the moment the start command is written until StopMagnetCalibrationAsync,
        /// Dispose or a failed start clears it. It tells Dispose whether to detach the notify
        /// handlers, and tells StopMagnetCalibrationAsync whether a stop command needs to be sent
        /// at all.
        /// </summary>
        private bool IsMagnetCalibration { get; set; }

        /// <summary>
        /// Set by ResponseReceived when the device answers the debug-data command.
        /// GetMaintenanceInfoAsync parses the bytes collected so far only if this was set within
        /// its wait.
        /// </summary>
        private ManualResetEventSlim DebugDataWait = new ManualResetEventSlim(false, 1);

        /// <summary>
        /// Shared by ReadModeAsync and ChangeModeAsync. ResponseReceived sets it for both READ_MODE
        /// and SWITCH_MODE responses, so an answer of either kind releases whichever of the two is
        /// waiting.
        /// </summary>
        private ManualResetEventSlim ModeWait = new ManualResetEventSlim(false, 1);

        /// <summary>
        /// Outcome of the current ChangeModeAsync call. It is reset to SUCCESS at the start of the
        /// call, overwritten by ResponseReceived from the SWITCH_MODE status byte, and overwritten
        /// by ChangeModeAsync itself on timeout or exception.
        /// </summary>
        private ERROR changeModeRet;

        /// <summary>
        /// Set by ResponseReceived for any REQUEST_SPECIFIC_DATA response, whatever its
        /// sub-command; ReadBatteryLevelAsync waits on it.
        /// </summary>
        private ManualResetEventSlim SpeficicDataWait = new ManualResetEventSlim(false, 1);

        #endregion

        #region コンストラクタ

        /// <summary>
        /// Passes everything to the base class. No maintenance state is prepared here; each request
        /// method subscribes on its own when it is called.
        /// </summary>
        public MaintenanceService(
            PedallingMonitorSensorBLEAccessor bleAccessor,
            BLEPedallingMonitorSensor pms,
            IService service,
            IReadOnlyList<ICharacteristic> characteristics) : base(bleAccessor, pms, service, characteristics)
        {
        }

        ~MaintenanceService()
        {
        }
        #endregion

        #region メソッド

        /// <summary>
        /// Tears down subscriptions without asking the device to stop sending updates, because
        /// false is passed to each stop helper. The notify handlers are detached only when a
        /// calibration was marked running, while the command handler is always detached. As an
        /// async void method, it returns to its caller at the first await, so the later removals
        /// can finish after Dispose has returned.
        /// </summary>
        public override async void Dispose()
        {
            if (this.IsMagnetCalibration)
            {
                // Both platform branches run the same two steps. Any other RuntimePlatform value
                // skips detaching the notify handlers.
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                {                    
                    await StopNotifyUpdateSync(this.DebugDataRecieved, false);
                    await StopNotifyUpdateSync(this.NotifyMagnetCalibration, false);
                }
                else if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                {
                    await StopNotifyUpdateSync(this.DebugDataRecieved, false);
                    await StopNotifyUpdateSync(this.NotifyMagnetCalibration, false);
                } 
            }

            // Cleared on every path, so a later StopMagnetCalibrationAsync reports SUCCESS without
            // writing a command.
            this.IsMagnetCalibration = false;
            
            await StopUpdateSync(false);
        }

        /// <summary>
        /// デバッグデータ解析
        /// </summary>
        private void ExtractDebugData(MaintenanceInfo info)
        {
            // If nothing was received, info is left untouched here, although the caller still
            // stamps UpdateDateTime afterwards.
            if (debugData == null)
            {
                return;
            }
            Logger.I($"Notify Debug Data[{this.Device.Name}] : merge : {BitConverter.ToString(debugData)}");

            // The first DEBUG_DATA_OFFSET bytes hold three Int16 section lengths, read with
            // BitConverter in platform byte order: factory calibration, user calibration, then
            // RAM. Example on little-endian: a header of 10 00 50 00 20 00 gives lengths 16, 80
            // and 32, so the sections start at offsets 6, 22 and 102. A buffer shorter than the
            // header makes ToInt16 throw.
            int factoryCalibrationDataSize = BitConverter.ToInt16(debugData, 0 * sizeof(Int16));
            // A length read as negative makes this allocation throw. Lengths larger than the
            // received bytes make a copy loop throw instead. Either exception reaches
            // GetMaintenanceInfoAsync, which logs it and leaves UpdateDateTime unset.
            factoryCalibrationData = new byte[factoryCalibrationDataSize];
            int userCalibrationDataSize = BitConverter.ToInt16(debugData, 1 * sizeof(Int16));
            userCalibrationData = new byte[userCalibrationDataSize];
            int ramDataSize = BitConverter.ToInt16(debugData, 2 * sizeof(Int16));
            ramData = new byte[ramDataSize];
            int index = 0;
            int offset = DEBUG_DATA_OFFSET;

            for (index = 0; index < factoryCalibrationDataSize; ++index)
            {
                factoryCalibrationData[index] = debugData[index + offset];
            }
            // After each loop, index equals that section's size, so adding it to offset moves to
            // the start of the next section. The three sections are read back to back with no
            // gaps.
            offset += index;
            for (index = 0; index < userCalibrationDataSize; ++index)
            {
                userCalibrationData[index] = debugData[index + offset];
            }
            offset += index;
            for (index = 0; index < ramDataSize; ++index)
            {
                ramData[index] = debugData[index + offset];
            }

            // ユーザーキャリブレーションデータから磁気補正情報を取得
            if (userCalibrationData.Length >= DEBUG_DATA_MAGNET_CALIBRATION_INFO_START_INDEX + DEBUG_DATA_MAGNET_CALIBRATION_INFO_SIZE)
            {
                // Reads bytes 32 to 35 of the user section, so at least 36 user bytes are needed.
                // With fewer, MagnetCalibrated keeps its MaintenanceInfo default.
                UInt32 magnetCalibrationInfo = BitConverter.ToUInt32(userCalibrationData, DEBUG_DATA_MAGNET_CALIBRATION_INFO_START_INDEX);
                if (magnetCalibrationInfo != 0xFFFFFFFF)
                {
                    // 入っている情報が0xFFFFFFFF以外は磁気補正実施済み
                    info.MagnetCalibrated = true;
                }
                else
                {
                    // 入っている情報が0xFFFFFFFFの場合は磁気補正未実施
                    info.MagnetCalibrated = false;
                }
            }

            // ユーザーキャリブレーションデータから総走行時間を取得
            if (userCalibrationData.Length >= DEBUG_DATA_TOTAL_TIME_START_INDEX + DEBUG_DATA_TOTAL_TIME_SIZE)
            {
                // The field is only 3 bytes, so it is widened into a zeroed 4-byte buffer: bytes
                // 76, 77 and 78 go to positions 0, 1 and 2, and position 3 stays 0. On
                // little-endian hardware, 10 27 00 becomes 0x00002710, which is 10000, and
                // TotalRunningTime becomes 160000. The loop direction does not change the result.
                byte[] binarys = new byte[sizeof(UInt32)];
                for (int i = (DEBUG_DATA_TOTAL_TIME_SIZE - 1); 0 <= i; --i)
                {
                    // BitConverter.ToUInt32は 4byteのハイ～ローの順で入っていないと
                    // 変換が行われないためUInt32で扱える配列を生成し先頭から格納
                    binarys[i] = userCalibrationData[DEBUG_DATA_TOTAL_TIME_START_INDEX + i];
                }
                UInt32 totalTime = BitConverter.ToUInt32(binarys, 0);
                // The largest 3-byte value times 16 is 0x0FFFFFF0, so this UInt32 product always
                // fits.
                info.TotalRunningTime = totalTime * 16; // 姿勢変更時やサスペンド時毎が倍数となる値が含まれるため16倍した値とする（Android アプリと同様の処理）
            }

            // RAMデータから電池寿命残り時間を取得
            if (ramData.Length >= DEBUG_DATA_BATTERY_TIME_START_INDEX + DEBUG_DATA_BATTERY_TIME_SIZE)
            {
                // Reads bytes 10 to 13 of the RAM section, so at least 14 RAM bytes are needed.
                // Raw values below 0x10000000 keep the product within UInt32; for example, 3600
                // gives 57600.
                UInt32 batteryTime = BitConverter.ToUInt32(ramData, DEBUG_DATA_BATTERY_TIME_START_INDEX);
                info.BatteryRunningTime = batteryTime * 16; // 姿勢変更時やサスペンド時毎が倍数となる値が含まれるため16倍した値とする（Android アプリと同様の処理）
            }

            // 受信した生データを設定
            info.RawData = debugDataStr;
        }

        /// <summary>
        /// メンテナンス固有データリクエスト
        /// </summary>
        /// <returns></returns>
        public async Task<MaintenanceInfo> GetMaintenanceInfoAsync()
        {
            // Returned on every path. UpdateDateTime is assigned only when the response arrived in
            // time and parsing did not throw, so callers can use it to tell a real result from an
            // empty one.
            MaintenanceInfo ret = new MaintenanceInfo();
            try
            {
                // Nulling the buffers before subscribing lets DebugDataRecieved treat the first
                // chunk as the start of a new transfer. This also restarts debugDataStr, so data
                // left from an earlier call is not mixed in.
                DebugDataWait.Reset();
                debugData = null;
                factoryCalibrationData = null;
                userCalibrationData = null;
                ramData = null;
                // Both handlers are attached before the command is written, so they are in place
                // when the device starts answering.
                await StartUpdateSync();
                await StartNotifyUpdateSync(DebugDataRecieved);
                var characteristic = GetCharacteristic(PedallingMonitorSensorBLEUUID.MaintenanceUUID);
                // Without the characteristic, no command is sent and the method simply waits out
                // the full 30 seconds.
                if (characteristic != null)
                {
                    byte[] cmp = new byte[] {REQUEST_DEBUG_DATA};
                    await WriteAsync(characteristic, cmp, "GetMaintenanceInfoAsync");
                }
                // Wait runs on a pool thread so the awaiting context is not blocked. It gives up
                // after 30000 ms, and IsSet is checked afterwards instead of the return value.
                await Task.Run(() => DebugDataWait.Wait(30000));
                if (DebugDataWait.IsSet)
                {
                    ExtractDebugData(ret);
                    ret.UpdateDateTime = DateTime.UtcNow;
                }
            }
            catch (Exception ex)
            {
                // 何もしない（取得失敗は呼び出し元で対応）
                Logger.LogException(ex);
            }
            finally
            {
                // Runs after success, timeout or exception alike. The notify side is stopped
                // before the command side.
                await StopNotifyUpdateSync(DebugDataRecieved);
                await StopUpdateSync();
            }
            return ret;
        }

        /// <summary>
        /// Handler for the command characteristic. Byte 1 names the command being answered and byte
        /// 2 is the status, where 0x01 counts as success; byte 0 is not examined. It stores the
        /// status in PMSError, updates PMS or changeModeRet, and sets the wait event that the
        /// matching request method is blocked on.
        /// </summary>
        public void ResponseReceived(Object o, CharacteristicUpdatedEventArgs args)
        {
            try
            {
                byte[] data = args.Characteristic.Value;
                Logger.I($"Received Response[{this.Device.Name}] : byte : {BitConverter.ToString(data)}");

                // Frames with fewer than 3 bytes carry no status and are dropped, so the waiting
                // request runs into its timeout. Fields from byte 3 onward are read without length
                // checks. If such a field is missing, the exception is caught and logged before
                // the wait event is set.
                if (data.Length < 3)
                {
                    return;
                }

                bool success = data[2] == 0x01;
                
                switch (data[1])
                {
                    case REQUEST_DEBUG_DATA: // デバッグ情報取得
                        // This response only signals completion; the data itself has arrived
                        // through DebugDataRecieved on the notify characteristic.
                        PMSError.Set(data[2]);
                        DebugDataWait.Set();
                        break;

                    case READ_MODE: // モード取得
                        PMSError.Set(data[2]);
                        // On success the mode byte is read from index 4; index 3 is not read.
                        if (success)
                        {
                            // A mode byte outside the listed values leaves PMSDetailMode as it
                            // was, not UNKNOWN.
                            switch (data[4])
                            {
                                case MODE_POWER_ONE_SIDE_RIGHT:
                                    PMS.PMSDetailMode = PMS_DETAIL_MODE.POWER_ONE_SIDE_RIGHT;
                                    break;
                                case MODE_POWER_ONE_SIDE_LEFT:
                                    PMS.PMSDetailMode = PMS_DETAIL_MODE.POWER_ONE_SIDE_LEFT;
                                    break;
                                case MODE_POWER_MAIN:
                                    PMS.PMSDetailMode = PMS_DETAIL_MODE.POWER_MAIN;
                                    break;
                                case MODE_POWER_SUB:
                                    PMS.PMSDetailMode = PMS_DETAIL_MODE.POWER_SUB;
                                    break;
                                case MODE_PEDALING_RIGHT:
                                    PMS.PMSDetailMode = PMS_DETAIL_MODE.PEDALING_RIGHT;
                                    break;
                                case MODE_PEDALING_LEFT:
                                    PMS.PMSDetailMode = PMS_DETAIL_MODE.PEDALING_LEFT;
                                    break;
                                case MODE_POWER_MAIN_WITHOUT_SUB:
                                    PMS.PMSDetailMode = PMS_DETAIL_MODE.POWER_MAIN_WITHOUT_SUB;
                                    break;
                                case MODE_PEDALING_RIGHT_HS:
                                    PMS.PMSDetailMode = PMS_DETAIL_MODE.PEDALING_RIGHT_HS;
                                    break;
                                case MODE_PEDALING_LEFT_HS:
                                    PMS.PMSDetailMode = PMS_DETAIL_MODE.PEDALING_LEFT_HS;
                                    break;
                                case MODE_PRIVATE_PEDALING_RIGHT:
                                    PMS.PMSDetailMode = PMS_DETAIL_MODE.PRIVATE_PEDALING_RIGHT;
                                    break;
                                case MODE_PRIVATE_PEDALING_LEFT:
                                    PMS.PMSDetailMode = PMS_DETAIL_MODE.PRIVATE_PEDALING_LEFT;
                                    break;
                                case MODE_PRIVATE_PEDALING_RIGHT_HS:
                                    PMS.PMSDetailMode = PMS_DETAIL_MODE.PRIVATE_PEDALING_RIGHT_HS;
                                    break;
                                case MODE_PRIVATE_PEDALING_LEFT_HS:
                                    PMS.PMSDetailMode = PMS_DETAIL_MODE.PRIVATE_PEDALING_LEFT_HS;
                                    break;
                            }
                        }
                        else
                        {
                            // A failure status forces UNKNOWN, which ReadModeAsync then returns.
                            PMS.PMSDetailMode = PMS_DETAIL_MODE.UNKNOWN;
                        }
                        // Set on success and failure alike, so ReadModeAsync returns as soon as
                        // any READ_MODE answer comes in.
                        ModeWait.Set();

                        Logger.I($"ReadMode : byte({BitConverter.ToString(data)}) , Mode({this.PMS.PMSDetailMode.ToString()})");
                        break;

                    case SWITCH_MODE:// モード切替
                        Logger.I($"SwitchMode : byte({BitConverter.ToString(data)}) : ret({success})");
                        PMSError.Set(data[2]);
                        // Status 0x01 and 0x06 both count as success, 0x04 and 0x05 map to their
                        // own errors, and any other value maps to UNKNOWN_ERROR. changeModeRet is
                        // written before ModeWait is set, so ChangeModeAsync sees it once its wait
                        // returns.
                        switch (data[2])
                        {
                            case 0x01:
                            case 0x06:
                                changeModeRet = ERROR.SUCCESS;
                                break;
                            case 0x04:
                                changeModeRet = ERROR.TIMEOUT_ERROR;
                                break;
                            case 0x05:
                                changeModeRet = ERROR.MODE_CHANGE_DUAL_POWER;
                                break;
                            default:
                                changeModeRet = ERROR.UNKNOWN_ERROR;
                                break;
                        }

                        ModeWait.Set();
                        break;

                    case REQUEST_MAGNET_CALIBRATION: // 磁気補正
                         // Only START, STOP or CANCEL in byte 3 release MagnetCalibrationWait. Any
                         // other sub-command value, such as REQUEST_PMS_OPE_SUB_UNDER or
                         // REQUEST_PMS_OPE_SUB_VALUE, is ignored, and PMSError keeps its previous
                         // content.
                         if (data[3] == REQUEST_PMS_OPE_SUB_START)
                         {
                             // 開始正常
                             PMSError.Set(data[2]);                            
                             // The status byte is stored whether or not it reports success.
                             // StartMagnetCalibrationAsync decides the outcome from PMSError.State
                             // after this releases it.
                             MagnetCalibrationWait.Set();
                         }
                         else if (data[3] == REQUEST_PMS_OPE_SUB_STOP || data[3] == REQUEST_PMS_OPE_SUB_CANCEL)
                         {
                             // 終了正常、キャンセル正常
                             PMSError.Set(data[2]);
                             MagnetCalibrationWait.Set();
                         }

                         break;
                    case REQUEST_SPECIFIC_DATA: // 固有情報取得
                        PMSError.Set(data[2]);
                        // PMSError is set for every sub-command, but only the battery sub-command
                        // updates PMS. Its level is in byte 6, and a level outside 1 to 5 leaves
                        // BatteryState unchanged.
                        if (data[3] == REQUEST_SPECIFIC_SUB_BATTERY)
                        {
                           switch (data[6])
                           {
                               case REQUEST_SPECIFIC_SUB_BATTERY_VALUE_NEW:
                                   PMS.BatteryState = BATTERY_STATUS.NEW;
                                   break;
                               case REQUEST_SPECIFIC_SUB_BATTERY_VALUE_GOOD:
                                   PMS.BatteryState = BATTERY_STATUS.GOOD;
                                   break;
                               case REQUEST_SPECIFIC_SUB_BATTERY_VALUE_OK:
                                   PMS.BatteryState = BATTERY_STATUS.OK;
                                   break;
                               case REQUEST_SPECIFIC_SUB_BATTERY_VALUE_LOW:
                                   PMS.BatteryState = BATTERY_STATUS.LOW;
                                   break;
                               case REQUEST_SPECIFIC_SUB_BATTERY_VALUE_CRITICAL:
                                   PMS.BatteryState = BATTERY_STATUS.CRITICAL;
                                   break;
                           }
                        }
                        // Set for any sub-command, including REQUEST_SPECIFIC_SUB_FWVERSION, so
                        // any specific-data answer releases ReadBatteryLevelAsync.
                        SpeficicDataWait.Set();
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Appends notify chunks to debugData in arrival order and adds one hyphen-separated hex
        /// line per chunk to debugDataStr. Example: chunks 01 02 and then 03 give debugData 01 02
        /// 03, and debugDataStr holds "01-02" and "03" on separate lines. ExtractDebugData later
        /// splits this buffer into its sections.
        /// </summary>
        public void DebugDataRecieved(Object o, CharacteristicUpdatedEventArgs args)
        {
            try
            {
                byte[] data = args.Characteristic.Value;
                Logger.I($"Notify Debug Data[{this.Device.Name}] : byte[{BitConverter.ToString(data)}]");

                // A null buffer marks the first chunk of a transfer. GetMaintenanceInfoAsync nulls
                // it before each request, which also makes the string start over instead of
                // appending.
                if (debugData == null)
                {
                    debugData = new byte[data.Length];
                    data.CopyTo(debugData, 0);

                    debugDataStr = BitConverter.ToString(data, 0, data.Length);
                }
                else
                {
                    // Grows the buffer by allocating the old length plus the chunk length and
                    // copying both in, so debugData stays one contiguous array.
                    byte[] _arraybefore = debugData;
                    debugData = new byte[_arraybefore.Length + data.Length];
                    _arraybefore.CopyTo(debugData, 0);
                    data.CopyTo(debugData, _arraybefore.Length);

                    debugDataStr += Environment.NewLine;
                    debugDataStr += BitConverter.ToString(data, 0, data.Length);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// BLE通信を開始
        /// </summary>
        public async Task StartUpdateSync()
        {
            // Removing the handler before adding it keeps ResponseReceived attached at most once,
            // even though several request methods call this, so each response is handled once.
            // StartUpdatesAsync runs through PMSTaskSerializer with a limit of UPDATE_TIMEOUT
            // seconds. If the characteristic is missing, nothing happens.
            var characteristic = GetCharacteristic(PedallingMonitorSensorBLEUUID.MaintenanceUUID);
            if (characteristic != null)
            {
                characteristic.ValueUpdated -= ResponseReceived;
                characteristic.ValueUpdated += ResponseReceived;
                await PMSTaskSerializer.Run(canceller => characteristic.StartUpdatesAsync(), TimeSpan.FromSeconds(UPDATE_TIMEOUT));
            }
        }

        /// <summary>
        /// BLE通信を停止
        /// </summary>
        public async Task StopUpdateSync(bool isStopUpdate = true)
        {
            // The handler is detached before the stop call, so no more responses reach
            // ResponseReceived even if StopUpdatesAsync fails. Passing false only unsubscribes
            // locally, which is how Dispose uses it.
            var characteristic = GetCharacteristic(PedallingMonitorSensorBLEUUID.MaintenanceUUID);
            if (characteristic != null)
            {
                characteristic.ValueUpdated -= ResponseReceived;

                if (isStopUpdate)
                {
                    await PMSTaskSerializer.Run(canceller => characteristic.StopUpdatesAsync(), TimeSpan.FromSeconds(UPDATE_TIMEOUT));
                }
            }
        }

        /// <summary>
        /// BLE通信を開始
        /// </summary>
        /// <param name="notify">ノーティファイデリゲート</param>
        public async Task StartNotifyUpdateSync(EventHandler<CharacteristicUpdatedEventArgs> notify)
        {
            // Same pattern as StartUpdateSync, applied to the notify characteristic and taking the
            // handler as a parameter, so DebugDataRecieved and NotifyMagnetCalibration can share
            // it.
            var characteristic = GetCharacteristic(PedallingMonitorSensorBLEUUID.MaintenanceNotifyUUID);
            if (characteristic != null)
            {
                characteristic.ValueUpdated -= notify;
                characteristic.ValueUpdated += notify;
                await PMSTaskSerializer.Run(canceller => characteristic.StartUpdatesAsync(), TimeSpan.FromSeconds(UPDATE_TIMEOUT));
            }
        }

        /// <summary>
        /// BLE通信を停止
        /// </summary>
        /// <param name="notify">ノーティファイデリゲート</param>
        public async Task StopNotifyUpdateSync(
            EventHandler<CharacteristicUpdatedEventArgs> notify,
            bool isStopUpdate = true)
        {
            var characteristic = GetCharacteristic(PedallingMonitorSensorBLEUUID.MaintenanceNotifyUUID);
            if (characteristic != null)
            {
                // Only the given handler is removed. However, StopUpdatesAsync stops delivery on
                // the notify characteristic for any handler still attached to it.
                characteristic.ValueUpdated -= notify;
                if (isStopUpdate)
                {
                    await PMSTaskSerializer.Run(canceller => characteristic.StopUpdatesAsync(), TimeSpan.FromSeconds(UPDATE_TIMEOUT));
                }

            }
        }

        /// <summary>
        /// メンテナンス固有データリクエスト(磁気補正開始)
        /// </summary>
        /// <returns></returns>
        public async Task StartMagnetCalibrationAsync()
        {
            // On success, both characteristics stay subscribed, so NotifyMagnetCalibration keeps
            // reporting progress until StopMagnetCalibrationAsync or Dispose. The result is
            // reported only through OnMagnetCalibration with PMS_OPE_START: TIMEOUT_ERROR if no
            // START answer came within 30 seconds, otherwise SUCCESS or UNKNOWN_ERROR according to
            // PMSError.State. On timeout, IsMagnetCalibration stays true, so a later stop still
            // sends its command.
            try
            {
                MagnetCalibrationWait.Reset();

                /// 磁気補正開始
                await StartUpdateSync();
                await StartNotifyUpdateSync(NotifyMagnetCalibration);
                // Cleared after subscribing and before the write, so the State checked later comes
                // only from responses received after this point.
                PMSError.Clear();
                var characteristic = GetCharacteristic(PedallingMonitorSensorBLEUUID.MaintenanceUUID);
                if (characteristic != null)
                {
                    byte[] cmp = new byte[] { REQUEST_MAGNET_CALIBRATION, REQUEST_PMS_OPE_SUB_START};
                    await WriteAsync(characteristic, cmp, "StartMagnetCalibrationAsync");
                }

                // Set after the write and before the wait, so a Dispose that runs during the wait
                // also detaches the notify handlers.
                IsMagnetCalibration = true;

                await Task.Run(() => MagnetCalibrationWait.Wait(30000));

                if (!MagnetCalibrationWait.IsSet)
                {
                    // On timeout, a new PMSError is passed instead of the shared field.
                    this.BLEAccessor.OnMagnetCalibration(
                        this.Device.Id.ToString(), this.Device.Name, PMS_OPERATION.PMS_OPE_START, 0x7FFFFFFFu, 0x7FFFFFFFu, false, ERROR.TIMEOUT_ERROR, new PMSError());
                }
                else
                {
                    this.BLEAccessor.OnMagnetCalibration(
                        this.Device.Id.ToString(), this.Device.Name, PMS_OPERATION.PMS_OPE_START, 0x7FFFFFFFu, 0x7FFFFFFFu, false, 
                        PMSError.State == PMSErrorState.Valid ? ERROR.SUCCESS : ERROR.UNKNOWN_ERROR, PMSError);
                }
            }
            catch (Exception ex)
            {
                // A failure during the start undoes both subscriptions. Each stop sits in its own
                // try so that a failure in the first does not skip the second, and their
                // exceptions are discarded.
                IsMagnetCalibration = false;
                Logger.LogException(ex);
                
                try
                {
                    await StopUpdateSync();
                }
                catch (Exception){}
                
                try
                {
                    await StopNotifyUpdateSync(NotifyMagnetCalibration);
                }
                catch (Exception){}

                this.BLEAccessor.OnMagnetCalibration(
                    this.Device.Id.ToString(), this.Device.Name, PMS_OPERATION.PMS_OPE_START, 0x7FFFFFFFu, 0x7FFFFFFFu, false, ERROR.UNKNOWN_ERROR, new PMSError());
            }
        }

        /// <summary>
        /// メンテナンス固有データリクエスト(磁気補正終了)
        /// </summary>
        public async Task StopMagnetCalibrationAsync(bool cancel)
        {
            // Ends or cancels a running calibration and reports through OnMagnetCalibration with
            // PMS_OPE_STOP, passing the cancel flag back. If no calibration is marked running, it
            // reports SUCCESS at once without contacting the device.
            try
            {
                if (!IsMagnetCalibration)
                {
                    this.BLEAccessor.OnMagnetCalibration(
                        this.Device.Id.ToString(), this.Device.Name, PMS_OPERATION.PMS_OPE_STOP, 0x7FFFFFFFu, 0x7FFFFFFFu, cancel, 
                        ERROR.SUCCESS, new PMSError());
                    return;
                }

                // Cleared before any await, so a second stop call made meanwhile takes the
                // early-return path.
                IsMagnetCalibration = false;

                MagnetCalibrationWait.Reset();
                PMSError.Clear();
                
                // The progress handler is detached and notify updates are stopped before the stop
                // command is written, so no progress callbacks follow a stop request. The command
                // characteristic stays subscribed so it can receive the STOP or CANCEL answer.
                await StopNotifyUpdateSync(NotifyMagnetCalibration);

                var characteristic = GetCharacteristic(PedallingMonitorSensorBLEUUID.MaintenanceUUID);
                if (characteristic != null)
                {
                    byte[] cmp;
                    if (!cancel)
                    {
                        cmp = new byte[] { REQUEST_MAGNET_CALIBRATION, REQUEST_PMS_OPE_SUB_STOP};
                    }
                    else
                    {
                        cmp = new byte[] { REQUEST_MAGNET_CALIBRATION, REQUEST_PMS_OPE_SUB_CANCEL };
                    }
                    await WriteAsync(characteristic, cmp, "StopMagnetCalibrationAsync");
                }
                // STOP and CANCEL answers set the same event, so this only checks that some
                // stop-type answer arrived, not which one.
                await Task.Run(() => MagnetCalibrationWait.Wait(30000));

                // Unsubscribes the command side before reporting, on timeout as well as on
                // success.
                await StopUpdateSync();
                if (!MagnetCalibrationWait.IsSet)
                {
                    this.BLEAccessor.OnMagnetCalibration(
                        this.Device.Id.ToString(), this.Device.Name, PMS_OPERATION.PMS_OPE_STOP, 0x7FFFFFFFu, 0x7FFFFFFFu, cancel, ERROR.TIMEOUT_ERROR, new PMSError());
                }
                else
                {
                    this.BLEAccessor.OnMagnetCalibration(
                        this.Device.Id.ToString(), this.Device.Name, PMS_OPERATION.PMS_OPE_STOP, 0x7FFFFFFFu, 0x7FFFFFFFu, cancel,
                        PMSError.State == PMSErrorState.Valid ? ERROR.SUCCESS : ERROR.UNKNOWN_ERROR, PMSError);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                this.BLEAccessor.OnMagnetCalibration(
                    this.Device.Id.ToString(), this.Device.Name, PMS_OPERATION.PMS_OPE_STOP, 0x7FFFFFFFu, 0x7FFFFFFFu, cancel, ERROR.UNKNOWN_ERROR, new PMSError());
            }
        }

        /// <summary>
        /// 磁気補正ノーティファイリクエスト
        /// </summary>
        public void NotifyMagnetCalibration(Object o, CharacteristicUpdatedEventArgs args)
        {
            // Reports each progress notification as PMS_OPE_NOTIFY, with byte 0 as value and byte
            // 1 as progress. A progress of 60 or more is reported as a MAGNET_CALIBRATION error.
            // For example, 12 3C gives value 18, progress 60 and that error, while 12 3B reports
            // SUCCESS. value and progress are declared outside the try, so a one-byte notification
            // reaches the catch report with its value and a progress of 0.
            uint value = 0;
            uint progress = 0;
            try
            {
                byte[] data = args.Characteristic.Value;
                Logger.I($"Notify Magnet Calibration Data[{this.Device.Name}] : byte[{BitConverter.ToString(data)}], String[{Encoding.UTF8.GetString(data)}]");

                value = data[0];
                progress = data[1];
                var err = ERROR.SUCCESS;

                if (progress >= 60 || progress == 255)
                {
                    err = ERROR.MAGNET_CALIBRATION;
                } 
                
                this.BLEAccessor.OnMagnetCalibration(
                    this.Device.Id.ToString(), this.Device.Name, PMS_OPERATION.PMS_OPE_NOTIFY, value, progress, false, err, new PMSError());
            } 
            catch (Exception ex)
            {
                Logger.LogException(ex);
                this.BLEAccessor.OnMagnetCalibration(
                    this.Device.Id.ToString(), this.Device.Name, PMS_OPERATION.PMS_OPE_NOTIFY, value, progress, false, ERROR.UNKNOWN_ERROR, new PMSError());
            }
        }

        /// <summary>
        /// PMSモード読み出し
        /// </summary>
        public async Task<PMS_DETAIL_MODE> ReadModeAsync()
        {
            // Returns PMS.PMSDetailMode as it stands after the wait. On timeout, exception or an
            // unlisted mode byte the caller gets the previous value; only a failure status
            // produces UNKNOWN.
            try
            {
                    ModeWait.Reset();
                    PMSError.Clear();
                    await StartUpdateSync();
                    var characteristic = GetCharacteristic(PedallingMonitorSensorBLEUUID.MaintenanceUUID);
                    if (characteristic != null)
                    {
                        byte[] cmp = new byte[] { READ_MODE };
                        await WriteAsync(characteristic, cmp, "ReadModeAsync");
                    }
                    // A SWITCH_MODE answer also sets ModeWait and would end this wait as well.
                    await Task.Run(() => ModeWait.Wait(30000));
            }
            catch (Exception ex)
            {
                // 何もしない（読み出し失敗を意味する担当で対応）
                Logger.LogException(ex);
            }
            finally
            {
                await StopUpdateSync();
            }

            return PMS.PMSDetailMode;
        }

        /// <summary>
        /// PMSモード変更
        /// </summary>
        public async Task ChangeModeAsync(PMS_MODE mode, string antDeviceId)
        {
            // Sends a mode switch and raises OnChangeMode twice: PMS_OPE_START right after the
            // write, then PMS_OPE_STOP with the final changeModeRet. If the method fails before
            // the START callback, the finally block raises START with the error instead.
            // isNotifiedStart records whether START has already been raised.
            bool isNotifiedStart = false;
            // Starts at SUCCESS. It is later replaced by the device status, by TIMEOUT_ERROR or by
            // UNKNOWN_ERROR.
            changeModeRet = ERROR.SUCCESS;
            
            try
            {
                    ModeWait.Reset();
                    PMSError.Clear();
                    await StartUpdateSync();

                    byte change_mode;
                    byte[] antIdBytes = null;

                    switch (mode)
                    {
                        case PMS_MODE.PEDALLING_MONITOR_MODE:
                            change_mode = SWITCH_MODE_SUB_TO_PMS;
                            break;
                        case PMS_MODE.DUAL_POWER_METER:
                            change_mode = SWITCH_MODE_SUB_TO_APM_BOTH;
                            // The ANT device id is sent only for DUAL_POWER_METER: it is parsed as
                            // a UInt16 and appended as two bytes, low byte first. For example,
                            // "513" is 0x0201, so the command becomes 03 02 01 02. Text that is
                            // not a number, or falls outside 0 to 65535, throws; the catch turns
                            // that into UNKNOWN_ERROR before anything is written.
                            if (antDeviceId != null)
                            {
                                byte[] bytes = BitConverter.GetBytes(UInt16.Parse(antDeviceId));
                                // GetBytes follows platform order, so on big-endian platforms the
                                // bytes are reversed to keep the low byte first.
                                if (!BitConverter.IsLittleEndian)
                                {
                                    antIdBytes = bytes.Reverse().ToArray();
                                }
                                else
                                {
                                    antIdBytes = bytes;
                                }
                            }
                           
                            break;
                        case PMS_MODE.SINGLE_POWER_METER:
                            //右馬力ダブルのみの場合@HS
                            if (this.PMS.SensorType == CacheDataProvider.SENSOR_TYPE.PMS_R && this.PMS.PMSDetailMode == PMS_DETAIL_MODE.POWER_MAIN_WITHOUT_SUB)
                            {
                                // Depends on the sensor type and on the detail mode last stored in
                                // PMS, so the command sent can differ with whatever mode was read
                                // before this call.
                                change_mode = SWITCH_MODE_SUB_TO_APM_1SIDE_ONLY_R;
                            }
                            else
                            {
                                change_mode = SWITCH_MODE_SUB_TO_APM_1SIDE;
                            }
                            break;
                        default:
                            // Any other PMS_MODE throws; the catch turns this into UNKNOWN_ERROR,
                            // and no command is written.
                            throw new NotSupportedException();
                    }

                    var characteristic = GetCharacteristic(PedallingMonitorSensorBLEUUID.MaintenanceUUID);
                    if (characteristic != null)
                    {
                        byte[] cmp = null;
                        if (antIdBytes == null)
                        {
                            cmp = new byte[] { SWITCH_MODE, change_mode};
                        }
                        else
                        {
                            cmp = new byte[] { SWITCH_MODE, change_mode , antIdBytes[0], antIdBytes[1]};
                        }
                        await WriteAsync(characteristic, cmp, "ChangeModeAsync");
                    }

                    // Marked before the callback, so if OnChangeMode throws here, finally does not
                    // raise a second START.
                    isNotifiedStart = true;
                    // START is reported as SUCCESS as soon as this point is reached, before the
                    // device has answered and even when no characteristic was found to write to.
                    BLEAccessor.OnChangeMode(this.Device.Id.ToString(), this.Device.Name, PMS_OPERATION.PMS_OPE_START, ERROR.SUCCESS, PMSError);

                    await Task.Run(() => ModeWait.Wait(30000));

                    // Only a timeout overrides the value here; when an answer arrived, the status
                    // mapped by ResponseReceived is kept.
                    if (!ModeWait.IsSet)
                    {
                        changeModeRet = ERROR.TIMEOUT_ERROR;
                    }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                changeModeRet = ERROR.UNKNOWN_ERROR;
            }
            finally
            {
                if (!isNotifiedStart)
                {
                    BLEAccessor.OnChangeMode(this.Device.Id.ToString(), this.Device.Name, PMS_OPERATION.PMS_OPE_START, changeModeRet, PMSError);
                }
                // Unsubscribing runs on a separate task that is not awaited, and only when the
                // switch did not succeed. On success, the command characteristic stays subscribed
                // after this method returns. The STOP callback below can therefore be raised
                // before that unsubscribing finishes.
                Task.Run(async () =>
                    {
                        try
                        {
                            if (changeModeRet != ERROR.SUCCESS)
                            {
                                await this.StopUpdateSync();
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.LogException(ex);
                        }
                    }
                );
                
                // Always raised last, carrying the device status, TIMEOUT_ERROR or UNKNOWN_ERROR,
                // together with the shared PMSError.
                BLEAccessor.OnChangeMode(this.Device.Id.ToString(), this.Device.Name, PMS_OPERATION.PMS_OPE_STOP, changeModeRet, PMSError);
            }
        }

        /// <summary>
        /// バッテリー量読み出し
        /// </summary>
        public async Task<BATTERY_STATUS> ReadBatteryLevelAsync()
        {
            // Returns PMS.BatteryState after the wait. A timeout, an exception, another
            // specific-data sub-command answering first, or an unlisted level all leave the
            // previous state, which the caller cannot tell apart from a fresh reading.
            try
            {
                SpeficicDataWait.Reset();
                PMSError.Clear();
                await StartUpdateSync();
                var characteristic = GetCharacteristic(PedallingMonitorSensorBLEUUID.MaintenanceUUID);
                if (characteristic != null)
                {
                    // Command 07 01, that is REQUEST_SPECIFIC_DATA with the battery sub-command.
                    // The answer carries the level in byte 6.
                    byte[] cmp = new byte[] { REQUEST_SPECIFIC_DATA, REQUEST_SPECIFIC_SUB_BATTERY };
                    await WriteAsync(characteristic, cmp, "ReadBatteryLevelAsync");
                }
                await Task.Run(() => SpeficicDataWait.Wait(30000));
            }
            catch (Exception ex)
            {
                // 何もしない（読み出し失敗を意味する担当で対応）
                Logger.LogException(ex);
            }
            finally
            {
                // Unsubscribes on every path, so a battery answer that arrives after the wait is
                // not handled.
                await StopUpdateSync();
            }

            return PMS.BatteryState;
        }
        #endregion
    }
}
