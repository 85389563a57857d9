/*
 * Reports the device battery state either by a one-off read or by notifications turned into
 * BatteryDataNotified events. Both paths decode the same layout: byte 0 is the charging flag, byte
 * 1 the level, and bytes 2–5 a 32-bit remaining value, so a value needs at least six bytes. Start
 * and Stop pair the ValueUpdated subscription with starting or stopping updates. IsNotifying
 * guards them so repeated calls do not subscribe twice.
 */
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.Data;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;
using System.Threading.Tasks;
using EventArgs = DeviceApp.Model.BLE.CycleComputer.EventArgs;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Device {
    /// <summary>
    /// CycleComputerのバッテリ通知キャラクタリスティック
    /// </summary>
    class Battery : CharacteristicBase, IDisposable {

        /// <summary>充電中かどうかを表すインデックス</summary>
        private static readonly int ChargingIdx = 0;

        /// <summary>バッテリ残量のインデックス</summary>
        private static readonly int BatteryLevelIdx = 1;

        /// <summary>バッテリ消費量のインデックス</summary>
        private static readonly int RemainingIdx = 2;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="characteristic">BLE Characteristic(キャラクタリスティック)</param>
        public Battery(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary>バッテリデータが通知された際発火するイベント</summary>
        public event EventHandler<EventArgs.BatteryNotifiedEventArgs> BatteryDataNotified;

        /// <summary>イベントの多重登録を防ぐためのフラグ</summary>
        private bool IsNotifying;

        /// <summary>
        /// バッテリ情報通知受信処理の開始。
        /// </summary>
        public async Task StartBatteryNotificationAsync() {
            // The flag makes repeated starts do nothing. The handler is attached before updates
            // start so that the first notification after StartUpdatesAsync is handled.
            if (!IsNotifying) {
                IsNotifying = true;
                Characteristic.ValueUpdated += NotifyBattery;
                Logger.D("Start " + GetType().Name + " Notification.");
                await StartUpdatesAsync();
            }
        }

        /// <summary>
        /// バッテリ情報通知受信処理の終了。
        /// </summary>
        public async Task StopBatteryNotificationAsync() {
            // Stop does nothing unless Start ran first; it detaches the handler before stopping
            // updates.
            if (IsNotifying) {
                IsNotifying = false;
                Characteristic.ValueUpdated -= NotifyBattery;
                Logger.D("Stop" + GetType().Name + " Notification.");
                await StopUpdatesAsync();
            }
        }

        private void NotifyBattery(object sender, CharacteristicUpdatedEventArgs e) {
            // Decoding is wrapped so that a short or malformed value is logged instead of being
            // thrown out of the ValueUpdated event.
            try {
                var bytes = e.Characteristic.Value;
                // Only exactly 1 counts as charging; any other byte value reads as not charging.
                bool charging = bytes[ChargingIdx] == 1 ? true : false;
                byte batteryLevel = Convert.ToByte(bytes[BatteryLevelIdx]);
                // BitConverter.ToInt32 reads bytes 2–5 in machine byte order and throws if fewer
                // than four bytes follow index 2.
                int remaining = BitConverter.ToInt32(bytes, RemainingIdx);
                Logger.I("Notify " + GetType().Name + ".");
                BatteryDataNotified?.Invoke(this, new EventArgs.BatteryNotifiedEventArgs(charging, batteryLevel, remaining));
            } catch (Exception ex) {
                Logger.LogException(ex);
            }

        }

        /// <summary>
        /// バッテリ情報を読み込みます。
        /// </summary>
        /// <returns>バッテリ情報を含んだデータ</returns>
        public async Task<BatteryData> ReadBatteryDataAsync() {
            Logger.D(string.Format("[{0}:{1}] Read " + GetType().Name + ".", Device.Name, Device.Id));
            var result = await ReadCharacteristicAsync();

            // Returns null for an empty read; decoding errors on this path are not caught, unlike
            // in NotifyBattery.
            if (IsEmptyArray(result)) {
                return null;
            }

            bool charging = result[ChargingIdx] == 1 ? true : false;
            byte batteryLevel = Convert.ToByte(result[BatteryLevelIdx]);
            int remaining = BitConverter.ToInt32(result, RemainingIdx);
            return new BatteryData(charging, batteryLevel, remaining);
        }

        /// <summary>
        /// バッテリ通知受信のイベントハンドラを解放します。
        /// </summary>
        public void Dispose() {
            // Only the handler is removed; IsNotifying keeps its value and updates are not
            // stopped.
            Characteristic.ValueUpdated -= NotifyBattery;
        }
    }
}
