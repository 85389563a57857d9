/*
 * Reads and writes a notification-settings characteristic as an IncomingTable. The first two bytes
 * hold eight on/off flags in bits 0–7 of byte 0. They also hold a display-time index in bits 8–9
 * of the 16-bit word read with BitConverter. When the value is longer than two bytes and the
 * IsAndroid flag is clear, the remaining bytes are a GUID written as UTF-8 text.
 * ReadANCSConfigAsync decodes this layout and WriteANCSConfigAsync builds it, so the bit indexes,
 * mask and shift that both use must stay in step.
 */
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Timers;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Device {
    /// <summary>
    /// ANCSConfig
    /// <para>Dataが2Byteだったときは、CA500以前のデバイス、3Byte以上は現行のバージョン</para>
    /// <para>それ以上のByteのときの挙動は予測できないので、無視！！</para>
    /// </summary>
    class ANCSConfig : CharacteristicBase {

        /// <summary>Validation</summary>
        private static readonly int ValidationIdx = 0;

        /// <summary>Other</summary>
        private static readonly int OtherIdx = 1;

        /// <summary>IncomingCall</summary>
        private static readonly int IncomingCallIdx = 2;

        /// <summary>MissedCall</summary>
        private static readonly int MissedCallIdx = 3;

        /// <summary>Social</summary>
        private static readonly int SocialIdx = 4;

        /// <summary>Schedule</summary>
        private static readonly int ScheduleIdx = 5;

        /// <summary>Email</summary>
        private static readonly int EmailIdx = 6;

        /// <summary>IsAndroid</summary>
        private static readonly int IsAndroidIdx = 7;

        /// <summary>Uuid</summary>
        private static readonly int UuidIdx = 2;

        /// <summary>DisplayTimeを取り出すためのビットシフト数</summary>
        private static readonly int DisplayTimeBitShift = 8;

        /// <summary>DisplayTimeを取り出すためのビットマスク</summary>
        private static readonly short DisplayTimeMask = 768;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="characteristic">BLE Characteristic(キャラクタリスティック)</param>
        public ANCSConfig(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary>
        /// ANCSConfigの機能の設定を読み込みます。
        /// </summary>
        /// <returns>ANCSConfigの情報が入ったIncomingTableインスタンス</returns>
        public async Task<IncomingTable> ReadANCSConfigAsync() {
            Logger.D(string.Format("[{0}:{1}] Read ", Device.Name, Device.Id) + GetType().Name + ".");
            var result = await this.ReadCharacteristicAsync();
            // An empty result, as judged by IsEmptyArray, yields null rather than a table, so
            // callers must handle null.
            if (IsEmptyArray(result)) {
                return null;
            }

            // Validation, Other, IncomingCall, MissedCall, Social, Schedule, Email, IsAndroid
            var bits = new BitArray(result.Take(WidthOf2Byte).ToArray());
            // BitConverter.ToUInt16 needs at least two bytes and reads bytes 0–1 in machine byte
            // order. The BitArray above takes bits lowest-first from each byte, so flag index 0 is
            // the lowest bit of byte 0.
            var value = BitConverter.ToUInt16(result, 0);
            // DisplayTimeMask is 768 (0x0300) and the shift is 8, so only bits 8–9 select the
            // display time. For bytes {0x81, 0x02} the word is 0x0281, masking gives 0x0200 and
            // shifting gives index 2. In the same example 0x81 sets Validation (bit 0) and
            // IsAndroid (bit 7).
            var IncomingTable = new IncomingTable {
                Validation = bits[ValidationIdx],
                Other = bits[OtherIdx],
                IncomingCall = bits[IncomingCallIdx],
                MissedCall = bits[MissedCallIdx],
                Social = bits[SocialIdx],
                Schedule = bits[ScheduleIdx],
                Email = bits[EmailIdx],
                IsAndroid = bits[IsAndroidIdx],
                ANCSDisplayTime = EnumUtility.FindFirstIndexOrDefault<ANCS_DISPLAY_TIME>((value & DisplayTimeMask) >> DisplayTimeBitShift)
            };

            // CA510以降であればUUIDのByte分も返ってくるので、UUIDを格納する
            if (result.Length != WidthOf2Byte && !IncomingTable.IsAndroid) {
                // UuidIdx indexes bytes, not bits: everything from byte 2 to the end is decoded as
                // UTF-8 text and parsed with Guid.Parse, which throws FormatException if the text
                // is not a GUID. A two-byte value, or one with IsAndroid set, leaves Uuid
                // unassigned.
                IncomingTable.Uuid = Guid.Parse(Encoding.UTF8.GetString(result, UuidIdx, result.Length - UuidIdx));
            }

            return IncomingTable;
        }

        /// <summary>
        /// ANCSの機能の設定を書き込みます。
        /// </summary>
        /// <param name="incomingTable">ユーザの設定したANCSConfigの情報が入ったIncomingTableインスタンス</param>
        /// <returns>書き込み出来たか出来なかったかどうか</returns>
        public async Task<bool> WriteANCSConfigAsync(IncomingTable incomingTable) {
            // ビット設定し、UInt16に変換する
            // Validation, Other, IncomingCall,     MissedCall,
            // Social,     Schedule, Email,         IsAndroid
            var bits = new BitArray(BitsOfByte * WidthOf2Byte, false) {
                [ValidationIdx] = incomingTable.Validation,
                [OtherIdx] = incomingTable.Other,
                [IncomingCallIdx] = incomingTable.IncomingCall,
                [MissedCallIdx] = incomingTable.MissedCall,
                [SocialIdx] = incomingTable.Social,
                [ScheduleIdx] = incomingTable.Schedule,
                [EmailIdx] = incomingTable.Email,
                [IsAndroidIdx] = incomingTable.IsAndroid
            };
            // The BitArray has BitsOfByte * WidthOf2Byte bits that all start false. Only bits 0–7
            // come from the flags, so the upper byte is zero before the display time is merged in.
            ushort config = BitConverter.ToUInt16(ConvertToByteArray(bits), 0);
            // The display-time index is shifted into bits 8–9, matching the mask used when
            // reading. For example, index 3 becomes 0x0300 and is ORed over the flag byte.
            config |= (ushort)(EnumUtility.IndexOf(incomingTable.ANCSDisplayTime) << DisplayTimeBitShift);

            // 送信データをbyte配列に変換
            var sendData = new List<byte>();
            // GetBytes on a ushort yields exactly two bytes in machine order, mirroring the
            // ToUInt16 used when reading.
            sendData.AddRange(BitConverter.GetBytes(config));

            // 機能UUIDを上記の下位8bit配列に続けて格納する
            if (!incomingTable.IsAndroid) {
                // Guid.ToString() gives the 36-character hyphenated form, so a non-Android write
                // is 38 bytes. ReadANCSConfigAsync parses this text back with Guid.Parse, while
                // Android writes stop at two bytes.
                sendData.AddRange(Encoding.UTF8.GetBytes(incomingTable.Uuid.ToString()));
            }

            Logger.D(string.Format("[{0}:{1}] Write {2}.", Device.Name, Device.Id, GetType().Name));
            return await this.WriteCharacteristicAsync(sendData.ToArray());
        }
    }
}
