/*
 * Asks the device whether this phone is recognised as a development phone. It writes the phone's
 * platform unique ID and device name, then waits for an indication whose first byte gives the
 * answer.
 */
using System;
using System.Threading.Tasks;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Device {
    /// <summary>
    /// 開発用スマートフォンかどうかを確認するキャラクタリスティック
    /// </summary>
    class Approval : SerializedCharacteristicBase {
        /// <summary>開発用スマートフォンと認識されている場合True</summary>
        private static readonly int IsApprovalIdx;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="characteristic">BLE Characteristic(キャラクタリスティック)</param>
        public Approval(Plugin.BLE.Abstractions.Contracts.ICharacteristic characteristic) : base(characteristic) { }

        /// <summary>
        /// 開発用スマートフォンかどうかを確認します。
        /// </summary>
        /// <returns>開発用スマートフォンかどうか</returns>
        public Task<bool> SendApprovalRequestAsync() {
            var info = Xamarin.Forms.DependencyService.Get<IAppVersionAndBuild>(Xamarin.Forms.DependencyFetchTarget.GlobalInstance);

            async Task ActionAsync(){
                await this.WriteUUIDAsync(info.PlatformUniqueID + "/" + info.DeviceName);
            }

            // The write runs as the action given to IndicateAsync. The reply converts byte
            // IsApprovalIdx with Convert.ToBoolean, so any nonzero byte means true; the field is
            // never assigned and so is 0. false is passed for both of the first two arguments, and
            // 60000 sits where FirmwareUpdate passes its 45-second timeout.
            return this.IndicateAsync<bool>(false, false, ActionAsync, e => Convert.ToBoolean(e.Characteristic.Value[IsApprovalIdx]), GetType().Name, 60000, 3);
        }
    }
}
