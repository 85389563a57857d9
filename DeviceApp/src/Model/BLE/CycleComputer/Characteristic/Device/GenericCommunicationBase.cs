/*
 * Base for characteristics that carry several kinds of information over one characteristic, chosen
 * by INFORMATION_TYPE. Every packet starts with the information type as a two-byte value. Reads
 * first write the type as a condition and then read the reply, rejecting replies whose first two
 * bytes do not match. Writes prepend the type to the derived class's bytes and then fetch an error
 * code. Both run inside UsingSemaphore, and OffsetData describes where each field sits in the
 * variable-length value and how to scale it.
 */
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.Data;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Device {
    /// <summary>
    /// GenericCommunication用キャラクタリスティックの基底クラス
    /// </summary>
    internal class GenericCommunicationBase : SerializedCharacteristicBase {
        /// <summary>情報種類</summary>
        public enum INFORMATION_TYPE {
            /// <summary>プロトコルバージョン</summary>
            PROTOCOL_VERSION = 0,

            /// <summary>風力情報</summary>
            WIND_INFORMATION,

            /// <summary>風力情報設定</summary>
            WIND_SETTINGS
        }

        /// <summary>情報種類のインデックス情報</summary>
        protected static OffsetData InfoTypeOffset = new OffsetData(0, 2);

        /// <summary>情報種類を取得します。</summary>
        protected INFORMATION_TYPE InformationType { get; }

        /// <summary>コンストラクタ</summary>
        /// <param name="characteristic">ICharacteristic</param>
        /// <param name="infoType">情報種類</param>
        public GenericCommunicationBase(
            ICharacteristic characteristic,
            INFORMATION_TYPE infoType)
            : base(characteristic) {
            InformationType = infoType;
        }

        /// <summary>
        /// ジェネリックな情報の読み込みを行います。
        /// <para>戻り値は読み言った情報の型に依存します。</para>
        /// </summary>
        /// <typeparam name="T">読み込む情報の型</typeparam>
        /// <param name="func">バイト配列から値を返却するデリゲート</param>
        /// <returns>ジェネリックな型Ｔの値</returns>
        protected async Task<T> ReadGenericCommunication<T>(Func<byte[], T> func) {
            // The enum is sent as a short, giving the two bytes that InfoTypeOffset (offset 0,
            // length 2) describes.
            var infoType = (short)InformationType;
            return await UsingSemaphore(async () => {
                // The condition write must come first, since it names which information the
                // following read returns.
                await WriteConditionsAsync(infoType);
                Logger.D(string.Format("[{0}:{1}] Read {2} [InfotType:{3}].", Device.Name, Device.Id, GetType().Name, InformationType.ToString()));
                var recieveBytes = await ReadCharacteristicAsync();

                // A null reply, one shorter than two bytes, or one tagged with a different
                // information type yields default(T), for example null for reference types or 0
                // for numbers.
                if (recieveBytes == null || recieveBytes.Length < 2 || BitConverter.ToUInt16(recieveBytes, 0) != infoType) {
                    return default(T);
                }

                // func receives the whole reply including the two-byte type header. Derived
                // parsers therefore start their fields at InfoTypeOffset.NextOffset, which is 2.
                return func(recieveBytes);
            });
        }

        /// <summary>
        /// ジェネリックな情報の書き込みを行います。
        /// </summary>
        /// <param name="func">書き込むバイト配列を返却するデリゲート</param>
        /// <returns>書き込み結果</returns>
        protected async Task<GenericWriteResultData> WriteGenericCommunication(Func<byte[]> func) {
            var infoType = (short)InformationType;
            return await UsingSemaphore(async () => {
                var payload = new List<byte>();

                // 情報の種類を格納する
                payload.AddRange(BitConverter.GetBytes(infoType));

                // 派生クラスから受け取ったデータを格納する
                var args = func();

                // The derived class's bytes follow the two-byte type with no length prefix.
                payload.AddRange(args);
                Logger.D(string.Format("[{0}:{1}] Write {2} [InfotType:{3}].", Device.Name, Device.Id, GetType().Name, InformationType.ToString()));
                // Only a successful write leads to GetGenericErrorCode for the same type. A failed
                // write reports FAILED_COMMUNICATION without reading anything.
                if (await WriteCharacteristicAsync(payload.ToArray())) {
                    return await GetGenericErrorCode(infoType);
                }

                return new GenericWriteResultData(ERROR_CODE.FAILED_COMMUNICATION);
            });
        }

        /// <summary>可変長Value内におけるインデックス情報を表します。</summary>
        protected class OffsetData {
            /// <summary>
            /// 値が格納されているインデックスの初期値を取得します。
            /// </summary>
            public int Offset { get; }

            /// <summary>
            /// 値の長さを取得します。
            /// </summary>
            public int Length { get; }

            /// <summary>
            /// 次の情報が格納されているインデックスを取得します。
            /// </summary>
            public int NextOffset { get { return Offset + Length; } }

            /// <summary>
            /// 10で累乗された整数で読み込んだ値を割ることで、小数点以下の桁数を表現する際の係数を取得します。
            /// </summary>
            public double Cofficient { get; }

            /// <summary>
            /// <para>コンストラクタ</para>
            /// <para>小数点以下の値を表現する際、係数を持たらすパターンがあります。</para>
            /// <para>この6byteの値を10で累乗を行った真数を指定してください。</para>
            /// <para>引数を省略した場合、係数１０で累乗された数字のため、省略時は10**0を取得してください。</para>
            /// </summary>
            /// <param name="offset">情報の開始点</param>
            /// <param name="length">情報の長さ</param>
            /// <param name="coefficient">10で累乗された係数</param>
            public OffsetData(int offset, int length, int coefficient = 0) {
                Offset = offset;
                Length = length;
                // The stored value is 10 raised to the argument. OffsetData(2, 4, 1) has Offset 2,
                // Length 4, NextOffset 6 and Cofficient 10, and the default coefficient 0 gives 1.
                Cofficient = Math.Pow(10, coefficient);
            }
        }
    }
}
