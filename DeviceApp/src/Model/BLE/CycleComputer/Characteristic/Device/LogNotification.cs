/*
 * Tracks the device's count of un-uploaded logs, both by notification and by a one-off read. Start
 * and stop attach or detach the ValueUpdated handler and turn characteristic updates on or off,
 * with isNotifying keeping repeated calls harmless. Each notification is parsed as a UInt16 and
 * forwarded to LogCountNotified subscribers together with the device name and ID. Dispose detaches
 * the handler.
 */
using System;
using System.Threading.Tasks;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.EventArgs;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Device
{
    // ログ通知クラス
    class LogNotification : CharacteristicBase, IDisposable
    {
        /// <summary>
        /// Keeps the ValueUpdated handler attached at most once, and lets it be detached only after
        /// it was attached.
        /// </summary>
        bool isNotifying;

        // 登録ObserverにNotifyする未アップロードログ件数変更ハンドラ
        public event EventHandler<LogCountNotifiedEventArgs> LogCountNotified;

		// コンストラクタ
		public LogNotification(Plugin.BLE.Abstractions.Contracts.ICharacteristic characteristic) : base(characteristic)
        {
        }

        // ログ通知開始処理
        public async Task StartUnuploadedLogNotificationAsync()
        {
            if (!isNotifying)
            {
                // The flag is set and the handler attached before updates start, so the first
                // notification after StartUpdatesAsync already finds the handler in place.
                isNotifying = true;
                Characteristic.ValueUpdated += NotifyUnUploadedLogCount;
                Logger.D(string.Format("[{0}:{1}] Start notify {2}.", Device.Name, Device.Id, GetType().Name));
                await StartUpdatesAsync();
            }
        }

        // ログ通知停止処理
        public async Task StopUnuploadedLogNotificationAsync()
        {
            if (isNotifying)
            {
                // The handler is detached before StopUpdatesAsync, so values that arrive while
                // updates are stopping are no longer forwarded.
                isNotifying = false;
                Characteristic.ValueUpdated -= NotifyUnUploadedLogCount;
                Logger.D(string.Format("[{0}:{1}] Stop notify {2}.", Device.Name, Device.Id, GetType().Name));
                await StopUpdatesAsync();
            }
        }

        // 未アップロードログ件数通知処理
        void NotifyUnUploadedLogCount(object sender, Plugin.BLE.Abstractions.EventArgs.CharacteristicUpdatedEventArgs e)
        {
            // The count is the first two bytes of the notified value read as an unsigned 16-bit
            // number, so it ranges from 0 to 65535.
            var unuploadedLogCount = BitConverter.ToUInt16(e.Characteristic.Value, 0);
            Logger.I(string.Format("Notify Unuploaded Log Count:{0}", unuploadedLogCount));

            // 登録ObserverにNotify
            LogCountNotified?.Invoke(this, new LogCountNotifiedEventArgs(Device.Name, Device.Id.ToString(), unuploadedLogCount));
        }

        // 未アップデートログ件数リード
        // 戻り値： 未アップロードログ件数 or -1(取得失敗)
        public async Task<int> ReadUnUploadedLogCountAsync()
        {
            Logger.D(string.Format("[{0}:{1}] Read ", Device.Name, Device.Id) + GetType().Name + ".");
            var readValue = await base.ReadCharacteristicAsync(TaskPriority.Middle);
            if (IsEmptyArray(readValue))
            {
                // -1 cannot collide with a real count, because the UInt16 parse below never yields
                // a negative number.
                return -1;
            }

            return BitConverter.ToUInt16(readValue, 0);
        }

        // リソース開放処理
        public void Dispose()
        {
            // Removing a handler that was never attached has no effect, so Dispose can run whether
            // or not notification was started.
            Characteristic.ValueUpdated -= NotifyUnUploadedLogCount;
        }
    }
}
