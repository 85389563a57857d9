/*
 * Reads and writes the training settings, which are packed into one byte. Bit 0 is the auto-page
 * switch, and bits 1–2, picked out by mask 0x06 and a shift of 1, hold the index of the
 * COUNTDOWN_TIME value. The read and write use the same bit positions, so a byte written here
 * reads back as the same settings.
 */
using System.Collections;
using System.Linq;
using System;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Setting
{
    /// <summary>
    /// トレーニング：ローリングの設定クラス
    /// </summary>
    internal class TrainingSetting : CharacteristicBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="characteristic">インテリジェントプロパティプロトコルへのアクセスを提供するクラス</param>
        public TrainingSetting(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary>
        /// トレーニングの設定読み込み（非同期）
        /// </summary>
        public async Task<TrainingConfigTable> ReadTrainingSettingAsync()
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");
            var trainingBytes = await ReadCharacteristicAsync(TaskPriority.Middle);

            // An empty read returns null, so callers must check for it.
            if (IsEmptyArray(trainingBytes))
                return null;

            // Only the first byte is turned into bits, and any further bytes in the payload are
            // ignored.
            var trainingBits = new BitArray(trainingBytes.Take(WidthOf1Byte).ToArray());

            // The countdown index is (byte & 0x06) >> 1, which is always 0–3. For example, byte
            // 0x05 gives AutoPage true and index (0x05 & 0x06) >> 1 = 2.
            return new TrainingConfigTable
            {
                AutoPage = trainingBits[AutoPageTransitionIdx],
                CountDownTimeType = EnumUtility.FindFirstIndexOrDefault<COUNTDOWN_TIME>((trainingBytes[0] & CountDownSecMask) >> ShiftCount)
            };
        }

        /// <summary>
        /// トレーニング設定の書き込み（非同期）
        /// </summary>
        public async Task<bool> WriteTrainingSettingAsync(TrainingConfigTable trainingTable)
        {
            // The 8-bit array has only the auto-page bit set before it is converted to bytes.
            var trainingByteArray = ConvertToByteArray(new BitArray(8, false) { [AutoPageTransitionIdx] = trainingTable.AutoPage });
            // The countdown index is shifted into bits 1–2 and ORed in, so index 2 with AutoPage
            // on gives 0x05. An index of 4 or more sets bits outside the 0x06 mask, and the read
            // ignores those bits.
            trainingByteArray[0] |= (byte)(EnumUtility.IndexOf(trainingTable.CountDownTimeType) << ShiftCount);

            Logger.D($"[{Device.Name}:{Device.Id}] Write {GetType().Name}.");

            return await WriteCharacteristicAsync(trainingByteArray, TaskPriority.Middle);
        }

        #region fields
        private static readonly int AutoPageTransitionIdx = 0;
        private static readonly int ShiftCount = 1;
        private static readonly byte CountDownSecMask = 0x06;
        #endregion fields
    }
}
