/*
 * Sends one phone notification to the device as a length-prefixed byte packet. The packet holds a
 * category byte, then content1, optionally content2, then the app name, each text preceded by a
 * one-byte length. content1 and content2 are first cut to at most 64 UTF-8 bytes by
 * GetContentBytesWithin64Bytes; the app name is sent as encoded, without that limit. Whether
 * content2 is included depends on the category and, for call categories, on the protocol version
 * of the current cycle computer.
 */
using DeviceApp.Common;
using CacheDataProvider;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Device {
    /// <summary>
    /// ANCSForAndroid通知用キャラクタリスティック
    /// </summary>
    internal class ANCSforAndroid : CharacteristicBase {
        /// <summary>パラメータ最大長</summary>
        private static readonly int MaximumByteLength = 64;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="characteristic">BLE Characteristic(キャラクタリスティック)</param>
        public ANCSforAndroid(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary>
        /// ANCS情報を書き込みます。
        /// </summary>
        /// <param name="category">ANCSカテゴリ</param>
        /// <param name="content1">コンテンツ１</param>
        /// <param name="content2">コンテンツ２</param>
        /// <param name="content3">コンテンツ３（appName）</param>
        /// <returns>書きこみが行われたかどうか</returns>
        public async Task<bool> WriteANCSforAndroidAsync(ANCS_CATEGORY category, string content1, string content2, string content3) {
            byte[] content1Bytes = GetContentBytesWithin64Bytes(content1);
            byte[] content2Bytes = GetContentBytesWithin64Bytes(content2);
            // The app name is encoded without truncation, and its length is later stored in a
            // single byte.
            byte[] content3Bytes = Encoding.UTF8.GetBytes(content3);

            // CA600 では、IE発信とCalendarで使われるcontent2は利用しない
            var payload = new List<byte> { (byte)category, (byte)content1Bytes.Length };
            payload.AddRange(content1Bytes);

            // 電話は、ANCSDisplayTimeが利用可能なProtocolVersionから利用可能
            var currentCycleComputer = App.GetCycleComputerAccessor().GetCurrentCycleComputer();
            // Call categories carry content2 only when a current cycle computer exists and its
            // protocol version is not older than ANCSDisplayTimeAvailableProtocolVersion. With no
            // current cycle computer this flag is false.
            var canUseANCScall = currentCycleComputer != null && !currentCycleComputer.HasOlderdProtocolVersionThan(Properties.ProtocolVersionProperties.ANCSDisplayTimeAvailableProtocolVersion);
            // OTHER and SCHEDULE always carry content2, while other categories send only content1
            // and the app name. The packet layout therefore depends on the category byte at its
            // start.
            if (category == ANCS_CATEGORY.OTHER ||
                category == ANCS_CATEGORY.SCHEDULE ||
                (canUseANCScall &&
                 (category == ANCS_CATEGORY.INCOMING_CALL || category == ANCS_CATEGORY.MISSED_CALL)
                )
            ) {
                payload.Add((byte)content2Bytes.Length);
                payload.AddRange(content2Bytes);
            }

            // AppName
            payload.Add((byte)content3Bytes.Length);
            payload.AddRange(content3Bytes);
            Logger.D(string.Format("[{0}:{1}] Write {2}.", Device.Name, Device.Id, GetType().Name));
            DebugModeUtility.WriteDLog($"Notify ANCS. type:{category} appName:{content3}");
            return await WriteCharacteristicAsync(payload.ToArray(), TaskPriority.MidHigh);
        }

        /// <summary>
        /// UTF-8 64Byteに収まる文字列に成形したByte配列を取得します。
        /// </summary>
        /// <param name="content">対象文字列</param>
        /// <returns>文字列を64Byteに成形したByte配列</returns>
        private byte[] GetContentBytesWithin64Bytes(string content) {
            var bytes = Encoding.UTF8.GetBytes(content);
            if (bytes.Length <= MaximumByteLength) {
                return bytes;
            }

            var subString = content;
            // Above 64 bytes, each pass drops one character from the end and appends "..." (3
            // bytes) before measuring again. A 70-character ASCII string first becomes 69+3=72
            // bytes and ends as 61 characters plus "...", exactly 64 bytes.
            while (bytes.Length > MaximumByteLength) {
                // Trimming always works on subString, which never contains the ellipsis, so "..."
                // is added only once to the encoded result.
                subString = subString.Substring(0, subString.Length - 1);
                bytes = Encoding.UTF8.GetBytes(subString + "...");
            }

            return bytes;
        }
    }
}
