/*
 * Reads and writes the device's current page set as three bytes: a reload flag, the page set
 * number and the current page number. Reads go straight to the characteristic. Writes go through a
 * LastTaskExecutor held per instance, which its field comment describes as a queue with one free
 * slot. Dispose releases that executor.
 */
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.Data;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Device {
    /// <summary>
    /// CycleComputerの現在のページセット設定及び変更キャラクタリスティック
    /// </summary>
    class CurrentPageSet : CharacteristicBase, IDisposable {
        /// <summary>リロードの有無のインデックス</summary>
        private static readonly int IsReloadIdx = 0;

        /// <summary>ページセットの番号のインデックス</summary>
        private static readonly int PageSetNumIdx = 1;

        /// <summary>ページの番号のインデックス</summary>
        private static readonly int CurrentPageNumIdx = 2;

        /// <summary>キャラクタリスティックへの書き込みを１つ空きの待ち行列で行うクラス</summary>
        private readonly LastTaskExecutor<bool> executor = new LastTaskExecutor<bool>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="characteristic">BLE Characteristic(キャラクタリスティック)</param>
        public CurrentPageSet(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary>
        /// CycleComputerの現在のページセット設定を読み込みます。
        /// </summary>
        /// <returns>現在のページセットの情報</returns>
        public async Task<CurrentPageSetData> ReadCurrentPageSetAsync() {
            Logger.D(string.Format("[{0}:{1}] Read " + GetType().Name + ".", Device.Name, Device.Id));
            var result = await ReadCharacteristicAsync();

            if (IsEmptyArray(result)) {
                return null;
            }

            // Byte 0 counts as reload only when it equals 1. Bytes 1 and 2 are used as they are,
            // so the value needs at least three bytes.
            return new CurrentPageSetData(
                result[IsReloadIdx] == 1 ? true : false,
                result[PageSetNumIdx],
                result[CurrentPageNumIdx]);
        }

        /// <summary>
        /// CycleComputerの現在のページセット設定を書き込みます。
        /// </summary>
        /// <param name="currentPageSetData">現在のページセットの情報</param>
        public Task<bool> WriteCurrentPageSetAsync(CurrentPageSetData currentPageSetData) {
            // The bytes are built inside the delegate, so they are taken from currentPageSetData
            // when the executor runs it, not when this method is called.
            return executor.RunLastOneAsync(() => {
                // The (byte) casts keep the low 8 bits of each number, so the layout carries page
                // set and page numbers from 0 to 255.
                var writeBytes = new List<byte>() {
                    currentPageSetData.IsReload ? (byte)1 : (byte)0,
                    (byte)currentPageSetData.PageSetNum,
                    (byte)currentPageSetData.CurrentPageNum
                };

                Logger.D(string.Format("[{0}:{1}] Write {2}.", Device.Name, Device.Id, GetType().Name));
                return WriteCharacteristicAsync(writeBytes.ToArray());
            });
        }

        /// <summary>
        /// キャラクタリスティックの待ち行列管理クラスを解放します。
        /// </summary>
        public void Dispose() {
            // Disposing the executor is the only cleanup here; the characteristic itself is left
            // as it is.
            executor.Dispose();
        }
    }
}
