/*
 * Starts and stops notifications on a characteristic and raises PartnerDiscovered for each
 * notification. The IsStartSearch flag guards against a second start subscribing twice and against
 * a stop that has nothing to stop. Start attaches the handler and then enables updates, while stop
 * disables updates and then detaches the handler. Each notification payload holds a 4-byte device
 * number followed by UTF-8 text, which the handler turns into a LivePartnerDiscoveredEventArgs.
 * Dispose only detaches the handler.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.EventArgs;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.LivePartner
{
    /// <summary>
    /// ライブパートナー：検索クラス
    /// </summary>
    internal class FindPartner : CharacteristicBase, IDisposable
    {
        /// <summary>
        /// ライブパートナーを発見した際の通知
        /// </summary>
        public event EventHandler<LivePartnerDiscoveredEventArgs> PartnerDiscovered;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="characteristic">インテリジェントプロパティプロトコルへのアクセスを提供するクラス</param>
        public FindPartner(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary>
        /// ライブパートナー検索（非同期）
        /// </summary>
        public async Task<bool> StartSearchingLivePartnerAsync()
        {
            // IsStartSearch belongs to this FindPartner instance.
            if (!IsStartSearch)
            {
                // The handler is attached before StartUpdatesAsync, so a notification arriving
                // right after updates begin is already handled.
                Characteristic.ValueUpdated += new System.EventHandler<Plugin.BLE.Abstractions.EventArgs.CharacteristicUpdatedEventArgs>(PartnerDiscoveredEvent);
                Logger.D($"[{Device.Name}:{Device.Id}] Start notify {GetType().Name}.");
                await StartUpdatesAsync();
                // The flag is set only after StartUpdatesAsync returns, so if that call throws the
                // method exits with the flag still false.
                IsStartSearch = true;
                Logger.I("Start searching partner.");
            }
            // The method returns true when a search is running, whether it started now or earlier.
            return IsStartSearch;
        }

        /// <summary>
        /// ライブパートナー検索停止（非同期）
        /// </summary>
        public async Task<bool> StopSearchingLivePartnerAsync()
        {
            if (IsStartSearch)
            {
                Logger.D($"[{Device.Name}:{Device.Id}] Stop notify {GetType().Name}.");
                await StopUpdatesAsync();
                IsStartSearch = false;
                // Removing a newly built delegate works because delegates compare equal when they
                // share the same target and method.
                Characteristic.ValueUpdated -= new System.EventHandler<Plugin.BLE.Abstractions.EventArgs.CharacteristicUpdatedEventArgs>(PartnerDiscoveredEvent);
                Logger.I("Stop searching partner.");
            }
            // The method returns true once no search is running, including when none was started.
            return !IsStartSearch;
        }

        #region private methods
        /// <summary>
        /// Bytes 0–3 are read as an Int32 in platform byte order, and every byte from index 4 on is
        /// decoded as UTF-8 text. A payload shorter than 4 bytes makes BitConverter throw.
        /// </summary>
        void PartnerDiscoveredEvent(object sender, Plugin.BLE.Abstractions.EventArgs.CharacteristicUpdatedEventArgs e)
        {
            var resData = e.Characteristic.Value;
            int deviceNumber = System.BitConverter.ToInt32(resData, DeviceNumberIdx);
            string name = Encoding.UTF8.GetString(resData, AddressIdx, resData.Length - AddressIdx);
            Logger.D($"Discovered Partner(DeviceNumber:{deviceNumber}).");
            PartnerDiscovered?.Invoke(this, new LivePartnerDiscoveredEventArgs(deviceNumber, name));
        }
        #endregion private methods

        #region Impletion of InterFace IDisposable
        /// <summary>
        /// Dispose neither calls StopUpdatesAsync nor clears IsStartSearch. It only unhooks the
        /// notification handler.
        /// </summary>
        public void Dispose()
        {
            Characteristic.ValueUpdated -= new System.EventHandler<Plugin.BLE.Abstractions.EventArgs.CharacteristicUpdatedEventArgs>(PartnerDiscoveredEvent);
        }
        #endregion Impletion of InterFace IDisposable
        #region field

        /// <summary>
        /// The device number occupies 4 bytes, so the text begins at index 4.
        /// </summary>
        private static readonly int DeviceNumberIdx = 0;
        // BDアドレスのインデックス
        private static readonly int AddressIdx = 4;

        /// <summary>
        /// The flag records whether this instance has started updates and attached its handler.
        /// </summary>
        private bool IsStartSearch = false;
        #endregion field
    }
}
