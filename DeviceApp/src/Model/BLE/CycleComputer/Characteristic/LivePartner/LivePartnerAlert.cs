/*
 * Reads and writes four live-partner alert switches packed as bits of one byte. Reading loads the
 * first byte of the value into a BitArray and maps bits 0 to 3 onto a LivePartnerAlertTable.
 * Writing builds a BitArray with the same bit positions from the table and turns it into bytes
 * with the base class's ConvertToByteArray.
 */
using System.Linq;
using System.Threading.Tasks;
using CacheDataProvider.Table;
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.LivePartner
{
    /// <summary>
    /// ライブパートナー - 通知
    /// </summary>
    /// <remarks>
    /// Live_Coach_Sub_(25)_UUID
    /// </remarks>
    internal class LivePartnerAlert : CharacteristicBase
    {
        public LivePartnerAlert(ICharacteristic characteristic) : base(characteristic)
        {
        }

        /// <summary>
        /// ライブパートナー通知情報読込
        /// </summary>
        /// <returns>ライブパートナー通知情報</returns>
        public async Task<LivePartnerAlertTable> ReadLivePartnerAlertAsync()
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");

            var value = await ReadCharacteristicAsync();
            // An empty value yields null instead of a table, so callers must handle null.
            if (IsEmptyArray(value))
            {
                return null;
            }

            // off=0:on=1
            var bitArray = new System.Collections.BitArray(value.Take(WidthOf1Byte).ToArray());
            // BitArray numbers bits from the least significant bit of each byte, so a first byte
            // of 0x05 sets bits 0 and 2: the distance and eighty-percent alerts are on, ninety and
            // seventy are off. Bytes beyond the first WidthOf1Byte are ignored.
            var n = new LivePartnerAlertTable
            {
                DistanceAlert      = bitArray[DistanceAlertIdx],
                IntensityNinetyAlert = bitArray[IntensityNinetyAlert],
                IntensityEightyyAlert = bitArray[IntensityEightyAlert],
                IntensitySeventyAlert = bitArray[IntensitySeventyAlert],
            };

            return n;
        }

        /// <summary>
        /// ライブパートナー通知情報書込
        /// </summary>
        /// <param name="livePartnerTable">DBキャッシュ.ライブパートナー通知設定</param>
        /// <returns>書き込み結果</returns>
        public async Task<bool> WriteLivePartnerAlertAsync(LivePartnerAlertTable livePartnerTable)
        {
            // off=0:on=1
            var bitArray = new System.Collections.BitArray(BitsOfByte * WidthOf1Byte)
            {
                [DistanceAlertIdx] = livePartnerTable.DistanceAlert,
                [IntensityNinetyAlert] = livePartnerTable.IntensityNinetyAlert,
                [IntensityEightyAlert] = livePartnerTable.IntensityEightyyAlert,
                [IntensitySeventyAlert] = livePartnerTable.IntensitySeventyAlert
            };

            Logger.D($"[{Device.Name}:{Device.Id}] Write {GetType().Name}.");
            // Bits not set from the table stay false; the bool from WriteCharacteristicAsync is
            // returned unchanged.
            return await WriteCharacteristicAsync(ConvertToByteArray(bitArray));
        }

        /// <summary>
        /// Bit positions inside the first byte, shared by the read and write paths so both
        /// directions agree.
        /// </summary>
        private static readonly int DistanceAlertIdx = 0;
        private static readonly int IntensityNinetyAlert = 1;
        private static readonly int IntensityEightyAlert = 2;
        private static readonly int IntensitySeventyAlert = 3;
    }

}
