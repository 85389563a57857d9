/*
 * Sends a live-partner add request and turns the device's reply into an AddedPartnerData.
 * AddPartnerAsync packs two awaited base-class writes, the channel and then the partner device
 * data, into one write action. It hands that action to IndicateAsync together with a parser for
 * the reply. The parser reads byte 0 as the error code and the remaining bytes as a UTF-8 device
 * name.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.Data;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.LivePartner
{
    /// <summary>
    /// ライブパートナー：追加クラス
    /// </summary>
    internal class AddPartner : SerializedCharacteristicBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="characteristic">インテリジェントプロパティプロトコルへのアクセスを提供するクラス</param>
        public AddPartner(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary>
        /// The channel write always completes before the device write starts, because the two
        /// awaits run one after the other inside the lambda.
        /// </summary>
        public Task<AddedPartnerData> AddPartnerAsync(PartnerChannelData partnerChannelData)
        {
            var writeAction = new Func<Task>(async () =>
            {
                await WritePartnerChannelAsync(partnerChannelData.Channel);
                await WritePartnerDeviceAsync(partnerChannelData);
            });

            // The second argument is a ready-made AddedPartnerData carrying TIME_OUT and an empty
            // name, and the last argument is 60000.
            return IndicateAsync(null, new AddedPartnerData(ERROR_CODE.TIME_OUT, ""), writeAction,
                e =>
                {
                    var data = e.Characteristic.Value;
                    var errorCode = EnumUtility.FindFirstOrDefault<ERROR_CODE>(data[ErrorCodeIdx]);
                    var deviceName = string.Empty;
                    // The name is decoded only on NO_ERROR, so any other code comes back with an
                    // empty name. For example, a reply of 0x00 followed by the bytes of "Bob"
                    // yields "Bob" when byte 0 maps to NO_ERROR.
                    if (errorCode == ERROR_CODE.NO_ERROR)
                    {
                        deviceName = Encoding.UTF8.GetString(data, NameIdx, data.Length - NameIdx);
                    }
                    return new AddedPartnerData(errorCode, deviceName);
                }, GetType().Name, 60000);
        }

        #region fields
        // エラーコード
        private static readonly int ErrorCodeIdx = 0;
        // 装置名
        private static readonly int NameIdx = 1;
        #endregion fields
    }
}
