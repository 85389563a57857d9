/*
 * Reads and writes the device's "setting in progress" state. A read takes bit 0 of the value and
 * treats an empty read as not in setting. A write sends one flag byte (bit 0 for setting in
 * progress, bit 1 for running on iOS), followed by the platform's local timezone ID as UTF-8. The
 * write runs inside the base class's UsingSemaphore and reports success or communication failure
 * as an ERROR_CODE.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.Data;
using Xamarin.Forms;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Device
{
    // 設定制御クラス
    class SettingControl : SerializedCharacteristicBase
    {
        #region 定数、列挙型、構造体

        // 設定データ取得、書き込み用インデックス
        static readonly int IsSettingIdx = 0;
        /// <summary>
        /// These are bit positions within the first payload byte.
        /// </summary>
        static readonly int IsiOSIdx = 1;

        #endregion

        #region publicメソッド

        // コンストラクタ
        public SettingControl(Plugin.BLE.Abstractions.Contracts.ICharacteristic characteristic) : base(
            characteristic)
        {
        }

        // デバイス設定中情報リード
        // 戻り値： true = 設定中、false = 設定中でない
        public async Task<bool> ReadCurrentSettingStatusAsync()
        {
            Logger.D(string.Format("[{0}:{1}] Read ", Device.Name, Device.Id) + GetType().Name + ".");
            var readValue = await ReadCharacteristicAsync(TaskPriority.Higher);
            if (IsEmptyArray(readValue))
            {
                // An empty read is reported as not in setting, so a failed read and an idle device
                // look the same to the caller.
                return false;
            }

            var currentSettingBits = new BitArray(readValue);
            return currentSettingBits[IsSettingIdx];
        }

        // デバイス設定中情報ライト
        public async Task<ERROR_CODE> WriteCurrentSettingStatusAsync(bool isSettingNow, string timezone)
        {
            // Building the payload and writing it run as one delegate passed to UsingSemaphore,
            // and that delegate's result becomes this method's result.
            return await UsingSemaphore(async () =>
            {
                // 設定中情報と端末OSをBool配列にしbyte配列に変換
                var globalSettingBits = new BitArray(BitsOfByte * WidthOf1Byte) {[IsSettingIdx] = isSettingNow, [IsiOSIdx] = Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS};
                // The flag bytes come first and the timezone ID is appended with no length prefix,
                // so the ID runs to the end of the payload.
                var globalSettingBytes = new List<byte>(ConvertToByteArray(globalSettingBits));

                // プラットフォームからタイムゾーンID読み込み
                var timezoneId = DependencyService.Get<INativeNavigateService>().LocalTimeZoneId;

                // 設定中情報、端末OS、タイムゾーンIDリストを作成
                globalSettingBytes.AddRange(Encoding.UTF8.GetBytes(timezoneId));

                Logger.D(string.Format("[{0}:{1}] Write {2}.", Device.Name, Device.Id, GetType().Name));
                // A false write result becomes FAILED_COMMUNICATION; no other error code is
                // produced here.
                if (await WriteCharacteristicAsync(globalSettingBytes.ToArray(), TaskPriority.Middle))
                {
                    return ERROR_CODE.NO_ERROR;
                }

                return ERROR_CODE.FAILED_COMMUNICATION;
            });
        }

        #endregion
    }
}
