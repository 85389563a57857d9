/*
 * Runs a heartbeat on iOS only. It subscribes to the characteristic's updates to raise HeartBeated
 * on each one, and SendHeartBeatingAsync writes a one-byte request. On any other platform both
 * notification methods return at once and SendHeartBeatingAsync reports true without writing.
 * IsStarted keeps the handler from being attached twice between start and stop.
 */
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Device {
    /// <summary>
    /// iOSのみ！
    /// <para>接続が継続しているかどうか確認し、稀に再接続処理を行うキャラクタリスティック</para>
    /// </summary>
    class HeartBeat : CharacteristicBase, IDisposable {
        /// <summary>
        /// Set by start and cleared by stop, so the ValueUpdated handler is attached at most once.
        /// </summary>
        private bool IsStarted;
        /// <summary>
        /// Raised with an empty EventArgs; the characteristic value is not passed on.
        /// </summary>
        public event EventHandler HeartBeated;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="characteristic">BLE Characteristic(キャラクタリスティック)</param>
        public HeartBeat(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary>
        /// Notificationの開始
        /// </summary>
        public async Task StartHeartBeatingNotificationAsync() {
            if (Xamarin.Forms.Device.RuntimePlatform != Xamarin.Forms.Device.iOS) {
                return;
            }

            if (!IsStarted) {
                IsStarted = true;
                // The handler is attached before updates start so that notifications arriving
                // right after StartUpdatesAsync are handled.
                Characteristic.ValueUpdated += IndicatedHeartBeat;
                Logger.D("Start " + GetType().Name + " Notification.");
                await StartUpdatesAsync();
            }
        }

        /// <summary>
        /// Notificationの終了
        /// </summary>
        public async Task StopHeatBeatingNotificationAsync() {
            if (Xamarin.Forms.Device.RuntimePlatform != Xamarin.Forms.Device.iOS) {
                return;
            }

            if (IsStarted) {
                IsStarted = false;
                Characteristic.ValueUpdated -= IndicatedHeartBeat;
                Logger.D("Stop " + GetType().Name + " Notification.");
                await StopUpdatesAsync();
            }
        }

        /// <summary>
        /// Notificationの受信処理
        /// </summary>
        private void IndicatedHeartBeat(object sender, CharacteristicUpdatedEventArgs e) {
            // The received bytes are ignored; any update counts as a heartbeat.
            Logger.D(string.Format("[{0}] HeartBeating.", Device.Id));
            HeartBeated?.Invoke(this, new System.EventArgs());
        }

        /// <summary>
        /// ハートビーティングの暗号プロトコルの送信を依頼します。
        /// </summary>
        /// <returns>ハートビーティングの暗号プロトコルを送信できたかどうか</returns>
        public async Task<bool> SendHeartBeatingAsync() {
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS) {
                Logger.D(string.Format("[{0}:{1}] Write " + GetType().Name + ".", Device.Name, Device.Id));
                // The payload is a single zero byte, written with TaskPriority.Higher.
                return await this.WriteCharacteristicAsync(new byte[1], TaskPriority.Higher);
            }

            // Non-iOS platforms report success without writing anything.
            return true;
        }

        /// <summary>
        /// Notificationイベントからハートビーティング処理のイベントハンドラを解放します。
        /// </summary>
        public void Dispose() {
            // Removes the handler without clearing IsStarted or stopping updates.
            Characteristic.ValueUpdated -= IndicatedHeartBeat;
        }
    }
}
