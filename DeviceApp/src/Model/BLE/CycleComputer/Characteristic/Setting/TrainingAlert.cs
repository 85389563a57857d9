/*
 * Converts a TrainingAlertTable to and from the characteristic's byte layout. The layout begins
 * with two flag bytes, read as a 16-bit BitArray: bits 0–11 enable individual limits, bit 12 is
 * the message switch and bit 13 the sound switch. Next come the values of the enabled limits in a
 * fixed order, two bytes each for the seven power, heart-rate, cadence and auto-target-power
 * values and one byte each for the last five. A fixed block of all twelve values follows.
 * ReadAlertAsync and WriteAlertAsync must use the same flag indices, value order and widths. A
 * change on one side has to be made on the other too.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using CacheDataProvider.Table;
using DeviceApp.Common;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Setting
{
    /// <summary>
    /// トレーニング：アラート 設定クラス
    /// </summary>
    internal class TrainingAlert : CharacteristicBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="characteristic">インテリジェントプロパティプロトコルへのアクセスを提供するクラス</param>
        public TrainingAlert(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary>
        /// アラート設定の読み込み（非同期）
        /// </summary>
        public async Task<TrainingAlertTable> ReadAlertAsync()
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");
            var alertByteArray = await ReadCharacteristicAsync(TaskPriority.Middle);

            // An empty read returns null rather than a table of defaults, so callers must check
            // for null.
            if (IsEmptyArray(alertByteArray))
                return null;

            // BitArray numbers bits from the low bit of the first byte, so index i is bit i%8 of
            // byte i/8. For example, flags 0x05 0x10 set bits 0 and 2 (MaxPower and MaxHeartRate)
            // and bit 12 (Message).
            var alertBitArray = new BitArray(alertByteArray.Take(WidthOf2Byte).ToArray());
            var alertTable = new TrainingAlertTable
            {
                Message = alertBitArray[AlertMessageIdx],
                Sound = alertBitArray[AlertSoundIdx],
                MaxPowerValidation = alertBitArray[PowerAlertUpperIdx],
                MinPowerValidation = alertBitArray[PowerAlertLowerIdx],
                MaxHeartRateValidation = alertBitArray[HeartRateAlertUpperIdx],
                MinHeartRateValidation = alertBitArray[HeartRateAlertLowerIdx],
                MaxCadenceValidation = alertBitArray[CadenceAlertUpperIdx],
                MinCadenceValidation = alertBitArray[CadenceAlertLowerIdx],
                AutoTargetPowerValidation = alertBitArray[AutoTargetPowerIdx],
                AutoTargetHeartRateValidation = alertBitArray[AutoTargetHeartRateIdx],
                AutoTargetCadenceValidation = alertBitArray[AutoTargetCadenceIdx],
                IntensityAlert1Validation = alertBitArray[IntensityAlert1Idx],
                IntensityAlert2Validation = alertBitArray[IntensityAlert2Idx],
                IntensityAlert3Validation = alertBitArray[IntensityAlert3Idx]
            };

            // Enabled values start right after the two flag bytes. Each enabled field moves the
            // cursor forward by its width. With the example flags, MaxPower is read at bytes 2–3
            // and MaxHeartRate at bytes 4–5, leaving the cursor at 6.
            var optionAlertStartIdx = 2;
            if (alertTable.MaxPowerValidation)
            {
                // ToUInt16 uses the platform's byte order, which is little-endian on common
                // hardware and matches the GetBytes calls in the write.
                alertTable.MaxPower = BitConverter.ToUInt16(alertByteArray, optionAlertStartIdx);
                optionAlertStartIdx += WidthOf2Byte;
            }
            if (alertTable.MinPowerValidation)
            {
                alertTable.MinPower = BitConverter.ToUInt16(alertByteArray, optionAlertStartIdx);
                optionAlertStartIdx += WidthOf2Byte;
            }
            if (alertTable.MaxHeartRateValidation)
            {
                alertTable.MaxHeartRate = BitConverter.ToUInt16(alertByteArray, optionAlertStartIdx);
                optionAlertStartIdx += WidthOf2Byte;
            }
            if (alertTable.MinHeartRateValidation)
            {
                alertTable.MinHeartRate = BitConverter.ToUInt16(alertByteArray, optionAlertStartIdx);
                optionAlertStartIdx += WidthOf2Byte;
            }
            if (alertTable.MaxCadenceValidation)
            {
                alertTable.MaxCadence = BitConverter.ToUInt16(alertByteArray, optionAlertStartIdx);
                optionAlertStartIdx += WidthOf2Byte;
            }
            if (alertTable.MinCadenceValidation)
            {
                alertTable.MinCadence = BitConverter.ToUInt16(alertByteArray, optionAlertStartIdx);
                optionAlertStartIdx += WidthOf2Byte;
            }
            if (alertTable.AutoTargetPowerValidation)
            {
                alertTable.AutoTargetPower = BitConverter.ToUInt16(alertByteArray, optionAlertStartIdx);
                optionAlertStartIdx += WidthOf2Byte;
            }
            if (alertTable.AutoTargetHeartRateValidation)
            {
                // From here on each field is a single byte, so the cursor moves by 1.
                // Convert.ToByte on a byte returns it unchanged.
                alertTable.AutoTargetHeartRate = Convert.ToByte(alertByteArray[optionAlertStartIdx]);
                optionAlertStartIdx += WidthOf1Byte;
            }
            if (alertTable.AutoTargetCadenceValidation)
            {
                alertTable.AutoTargetCadence = Convert.ToByte(alertByteArray[optionAlertStartIdx]);
                optionAlertStartIdx += WidthOf1Byte;
            }
            if (alertTable.IntensityAlert1Validation)
            {
                alertTable.IntensityAlert1 = Convert.ToByte(alertByteArray[optionAlertStartIdx]);
                optionAlertStartIdx += WidthOf1Byte;
            }
            if (alertTable.IntensityAlert2Validation)
            {
                alertTable.IntensityAlert2 = Convert.ToByte(alertByteArray[optionAlertStartIdx]);
                optionAlertStartIdx += WidthOf1Byte;
            }
            if (alertTable.IntensityAlert3Validation)
            {
                alertTable.IntensityAlert3 = Convert.ToByte(alertByteArray[optionAlertStartIdx]);
                optionAlertStartIdx += WidthOf1Byte;
            }

            // If any bytes remain after the flagged values, the fixed block of 7×2 + 5×1 = 19
            // bytes is read. It overwrites every value set above, including fields whose flag is
            // off. With the cursor at 6, this needs at least 25 bytes in total, and a shorter
            // remainder makes the conversions throw.
            if (alertByteArray.Length > optionAlertStartIdx)
            {
                alertTable.MaxPower = BitConverter.ToUInt16(alertByteArray, optionAlertStartIdx);
                optionAlertStartIdx += WidthOf2Byte;
                alertTable.MinPower = BitConverter.ToUInt16(alertByteArray, optionAlertStartIdx);
                optionAlertStartIdx += WidthOf2Byte;
                alertTable.MaxHeartRate = BitConverter.ToUInt16(alertByteArray, optionAlertStartIdx);
                optionAlertStartIdx += WidthOf2Byte;
                alertTable.MinHeartRate = BitConverter.ToUInt16(alertByteArray, optionAlertStartIdx);
                optionAlertStartIdx += WidthOf2Byte;
                alertTable.MaxCadence = BitConverter.ToUInt16(alertByteArray, optionAlertStartIdx);
                optionAlertStartIdx += WidthOf2Byte;
                alertTable.MinCadence = BitConverter.ToUInt16(alertByteArray, optionAlertStartIdx);
                optionAlertStartIdx += WidthOf2Byte;
                alertTable.AutoTargetPower = BitConverter.ToUInt16(alertByteArray, optionAlertStartIdx);
                optionAlertStartIdx += WidthOf2Byte;
                alertTable.AutoTargetHeartRate = Convert.ToByte(alertByteArray[optionAlertStartIdx]);
                optionAlertStartIdx += WidthOf1Byte;
                alertTable.AutoTargetCadence = Convert.ToByte(alertByteArray[optionAlertStartIdx]);
                optionAlertStartIdx += WidthOf1Byte;
                alertTable.IntensityAlert1 = Convert.ToByte(alertByteArray[optionAlertStartIdx]);
                optionAlertStartIdx += WidthOf1Byte;
                alertTable.IntensityAlert2 = Convert.ToByte(alertByteArray[optionAlertStartIdx]);
                optionAlertStartIdx += WidthOf1Byte;
                alertTable.IntensityAlert3 = Convert.ToByte(alertByteArray[optionAlertStartIdx]);
            }

            // Fields whose flag is off and that are not covered by a trailing block keep the
            // table's default values.
            return alertTable;
        }

        /// <summary>
        /// アラート設定の書き込み（非同期）
        /// </summary>
        public async Task<bool> WriteAlertAsync(TrainingAlertTable alertTable)
        {
            // フラグの書き込み
            var alertBitArray = new BitArray(16, false);
            // Values are gathered first and the flag bytes are put in front afterwards, because
            // the flags are known only once every field has been checked.
            var alertByte = new List<byte>();
            // パワー上限値
            if (alertTable.MaxPowerValidation)
            {
                // Each block sets a flag bit and appends its value together, so the order of
                // appended values matches the order the read walks its flags.
                alertBitArray[PowerAlertUpperIdx] = true;
                alertByte.AddRange(BitConverter.GetBytes((ushort)alertTable.MaxPower));
            }
            // パワー下限値
            if (alertTable.MinPowerValidation)
            {
                alertBitArray[PowerAlertLowerIdx] = true;
                alertByte.AddRange(BitConverter.GetBytes((ushort)alertTable.MinPower));
            }
            // ハートレート上限値
            if (alertTable.MaxHeartRateValidation)
            {
                alertBitArray[HeartRateAlertUpperIdx] = true;
                alertByte.AddRange(BitConverter.GetBytes((ushort)alertTable.MaxHeartRate));
            }
            // ハートレート下限値
            if (alertTable.MinHeartRateValidation)
            {
                alertBitArray[HeartRateAlertLowerIdx] = true;
                alertByte.AddRange(BitConverter.GetBytes((ushort)alertTable.MinHeartRate));
            }
            // ケイデンス上限値
            if (alertTable.MaxCadenceValidation)
            {
                alertBitArray[CadenceAlertUpperIdx] = true;
                alertByte.AddRange(BitConverter.GetBytes((ushort)alertTable.MaxCadence));
            }
            // ケイデンス下限値
            if (alertTable.MinCadenceValidation)
            {
                alertBitArray[CadenceAlertLowerIdx] = true;
                alertByte.AddRange(BitConverter.GetBytes((ushort)alertTable.MinCadence));
            }
            // オートターゲットパワー
            if (alertTable.AutoTargetPowerValidation)
            {
                alertBitArray[AutoTargetPowerIdx] = true;
                alertByte.AddRange(BitConverter.GetBytes((ushort)alertTable.AutoTargetPower));
            }
            // オートターゲットハートレート
            if (alertTable.AutoTargetHeartRateValidation)
            {
                alertBitArray[AutoTargetHeartRateIdx] = true;
                // The (byte) casts keep the low 8 bits in the default unchecked context, so 300 is
                // sent as 44.
                alertByte.Add((byte)alertTable.AutoTargetHeartRate);
            }
            // オートターゲットケイデンス
            if (alertTable.AutoTargetCadenceValidation)
            {
                alertBitArray[AutoTargetCadenceIdx] = true;
                alertByte.Add((byte)alertTable.AutoTargetCadence);
            }
            // インテンシティアラート 1
            if (alertTable.IntensityAlert1Validation)
            {
                alertBitArray[IntensityAlert1Idx] = true;
                alertByte.Add((byte)alertTable.IntensityAlert1);
            }
            // インテンシティアラート 2
            if (alertTable.IntensityAlert2Validation)
            {
                alertBitArray[IntensityAlert2Idx] = true;
                alertByte.Add((byte)alertTable.IntensityAlert2);
            }
            // インテンシティアラート 3
            if (alertTable.IntensityAlert3Validation)
            {
                alertBitArray[IntensityAlert3Idx] = true;
                alertByte.Add((byte)alertTable.IntensityAlert3);
            }
            // アラートメッセージ
            alertBitArray[AlertMessageIdx] = alertTable.Message;
            // アラートサウンド
            alertBitArray[AlertSoundIdx] = alertTable.Sound;

            // The converted flag bits go in front of the values, which is where the read takes its
            // first two bytes as flags.
            alertByte.InsertRange(0, ConvertToByteArray(alertBitArray));

            // The fixed block is always appended, whatever the flags say: seven two-byte values
            // and then five one-byte values, 19 bytes in total. This is why the read's length
            // check finds trailing bytes. A ushort cast keeps the low 16 bits, so a MaxPower of
            // 70000 goes out as 4464.
            alertByte.AddRange(BitConverter.GetBytes((ushort)alertTable.MaxPower));
            alertByte.AddRange(BitConverter.GetBytes((ushort)alertTable.MinPower));
            alertByte.AddRange(BitConverter.GetBytes((ushort)alertTable.MaxHeartRate));
            alertByte.AddRange(BitConverter.GetBytes((ushort)alertTable.MinHeartRate));
            alertByte.AddRange(BitConverter.GetBytes((ushort)alertTable.MaxCadence));
            alertByte.AddRange(BitConverter.GetBytes((ushort)alertTable.MinCadence));
            alertByte.AddRange(BitConverter.GetBytes((ushort)alertTable.AutoTargetPower));
            alertByte.Add((byte)alertTable.AutoTargetHeartRate);
            alertByte.Add((byte)alertTable.AutoTargetCadence);
            alertByte.Add((byte)alertTable.IntensityAlert1);
            alertByte.Add((byte)alertTable.IntensityAlert2);
            alertByte.Add((byte)alertTable.IntensityAlert3);

            Logger.D($"[{Device.Name}:{Device.Id}] Write {GetType().Name}.");

            // The method returns the base write's success flag, and nothing is read back.
            return await WriteCharacteristicAsync(alertByte.ToArray(), TaskPriority.Middle);
        }

        #region fields
        /// <summary>
        /// These are bit positions in the 16-bit flag field. Bits 14 and 15 are never set, so the
        /// write leaves them false.
        /// </summary>
        private static readonly int PowerAlertUpperIdx = 0;
        private static readonly int PowerAlertLowerIdx = 1;
        private static readonly int HeartRateAlertUpperIdx = 2;
        private static readonly int HeartRateAlertLowerIdx = 3;
        private static readonly int CadenceAlertUpperIdx = 4;
        private static readonly int CadenceAlertLowerIdx = 5;
        private static readonly int AutoTargetPowerIdx = 6;
        private static readonly int AutoTargetHeartRateIdx = 7;
        private static readonly int AutoTargetCadenceIdx = 8;
        private static readonly int IntensityAlert1Idx = 9;
        private static readonly int IntensityAlert2Idx = 10;
        private static readonly int IntensityAlert3Idx = 11;
        /// <summary>
        /// The message and sound bits are plain switches and add no value bytes.
        /// </summary>
        private static readonly int AlertMessageIdx = 12;
        private static readonly int AlertSoundIdx = 13;
        #endregion fields
    }
}
