/*
 * Sends one downloaded map area to the device and returns the error code from its reply. The write
 * action is handed to IndicateAsync with a parser that maps byte 0 to ERROR_CODE. It works like
 * AddArea, but for a single table.
 */
using System;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using CacheDataProvider.Table;
using DeviceApp.Common;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Map
{
    /// <summary>
    /// マップ：エリア変更取得クラス
    /// </summary>
    internal class UpdateArea : SerializedCharacteristicBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="characteristic">インテリジェントプロパティプロトコルへのアクセスを提供するクラス</param>
        public UpdateArea(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary>
        /// エリアの更新（非同期）
        /// </summary>
        /// <param name="mapsTable"></param>
        public Task<ERROR_CODE> UpdateAreaAsync(DownloadedMapsTable mapsTable)
        {
            var writeAction = new Func<Task>(async () =>
            {
                // Only one area is written per call, through the same WriteAreaAsync that AddArea
                // uses for each list item.
                await WriteAreaAsync(mapsTable);
            });

            return IndicateAsync(ERROR_CODE.UNKNOWN_ERROR, ERROR_CODE.TIME_OUT, writeAction,
                e => EnumUtility.FindFirstOrDefault<ERROR_CODE>(e.Characteristic.Value[ErrorCodeIdx]), GetType().Name, TimeOut);
        }

        #region fields
        private static readonly int ErrorCodeIdx = 0;
        /// <summary>
        /// The value 45000 is passed as IndicateAsync's last argument, the same value AddArea uses.
        /// </summary>
        private static readonly int TimeOut = 45000;
        #endregion fields
    }
}
