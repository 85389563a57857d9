/*
 * Turns notifications of a location value into LocationNotified events carrying latitude and
 * longitude in degrees. Start attaches the ValueUpdated handler and starts updates, and Stop
 * reverses both. isNotifying keeps repeated starts from attaching the handler twice, while Dispose
 * only detaches it. StartUpdatesTask and StopUpdatesTask are both aliases for Task.
 */
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.EventArgs;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;

using StartUpdatesTask = System.Threading.Tasks.Task;
using StopUpdatesTask = System.Threading.Tasks.Task;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Device {

    /// <summary>
    /// スマートフォンのGPS情報をCycleComputerに送信するキャラクタリスティック
    /// </summary>
    class LocationNotification : CharacteristicBase, IDisposable {
        /// <summary>緯度のインデックス</summary>
        private static readonly int LatitudeIdx = 0;

        /// <summary>経度のインデックス</summary>
        private static readonly int LongitudeIdx = 4;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="characteristic">BLE Characteristic(キャラクタリスティック)</param>
        public LocationNotification(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary>GPS情報が通知された際発火するイベント</summary>
        public event EventHandler<LocationNotifiedEventArgs> LocationNotified;

        /// <summary>イベントの多重登録を防ぐフラグ</summary>
        private bool isNotifying;

        /// <summary>
        /// GPS情報受信処理の開始
        /// </summary>
        public async StartUpdatesTask StartLocationNotificationAsync() {
            // Repeated starts do nothing while the flag is set; the handler is attached before
            // updates start.
            if (!isNotifying) {
                isNotifying = true;
                Characteristic.ValueUpdated += NotifyLocation;
                Logger.D(string.Format("[{0}:{1}] Start notify {2}.", Device.Name, Device.Id, GetType().Name));
                await StartUpdatesAsync();
            }
        }

        /// <summary>
        /// GPS情報受信処理の終了
        /// </summary>
        public async StopUpdatesTask StopLocationNotificationAsync() {
            if (isNotifying) {
                isNotifying = false;
                Characteristic.ValueUpdated -= NotifyLocation;
                Logger.D(string.Format("[{0}:{1}] Stop notify {2}.", Device.Name, Device.Id, GetType().Name));
                await StopUpdatesAsync();
            }
        }

        /// <summary>
        /// Decoding errors are not caught in this handler, unlike in Battery's NotifyBattery.
        /// </summary>
        private void NotifyLocation(object sender, CharacteristicUpdatedEventArgs e) {
            var bytes = e.Characteristic.Value;
            // Each coordinate is a signed 32-bit integer in units of 1e-7 degrees, with latitude
            // in bytes 0–3 and longitude in bytes 4–7. For example, 356812345 becomes 35.6812345,
            // and the value needs at least eight bytes.
            double lat = BitConverter.ToInt32(bytes, LatitudeIdx) / Math.Pow(10, 7);
            double lon = BitConverter.ToInt32(bytes, LongitudeIdx) / Math.Pow(10, 7);

            Logger.I($"Notify Location [lat:{lat} lon:{lon}]");
            LocationNotified?.Invoke(this, new LocationNotifiedEventArgs(lat, lon));
        }

        /// <summary>
        /// GPS情報受信のイベントハンドラを解放します。
        /// </summary>
        public void Dispose() {
            // Detaches only; isNotifying stays set and updates are not stopped.
            Characteristic.ValueUpdated -= NotifyLocation;
        }
    }
}
