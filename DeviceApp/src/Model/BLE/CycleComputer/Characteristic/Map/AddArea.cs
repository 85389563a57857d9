/*
 * Sends one or more downloaded map areas to the device and returns the error code it reports.
 * AddAreaAsync builds a write action that writes the tables one by one in list order. It passes
 * that action to IndicateAsync with a parser that maps byte 0 of the reply to ERROR_CODE.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Plugin.BLE.Abstractions.Contracts;

using CacheDataProvider.Table;
using DeviceApp.Common;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Map
{
    /// <summary>
    /// マップ：エリア追加クラス
    /// </summary>
    internal class AddArea : SerializedCharacteristicBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="characteristic">インテリジェントプロパティプロトコルへのアクセスを提供するクラス</param>
        public AddArea(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary>
        /// エリアの追加（非同期）
        /// </summary>
        /// <param name="mapsList"></param>
        public Task<ERROR_CODE> AddAreaAsync(IList<DownloadedMapsTable> mapsList)
        {
            var writeAction = new Func<Task>(async () =>
            {
                // Each write is awaited before the next one starts. An empty list writes nothing
                // but still goes through IndicateAsync.
                foreach (var mapsTable in mapsList)
                {
                    await WriteAreaAsync(mapsTable);
                }
            });

            return IndicateAsync(ERROR_CODE.UNKNOWN_ERROR, ERROR_CODE.TIME_OUT, writeAction,
                e => EnumUtility.FindFirstOrDefault<ERROR_CODE>(e.Characteristic.Value[ErrorCodeIdx]), GetType().Name, TimeOut);
        }

        #region fields
        private static readonly int ErrorCodeIdx = 0;
        /// <summary>
        /// The value 45000 is passed as IndicateAsync's last argument.
        /// </summary>
        private static readonly int TimeOut = 45000;
        #endregion fields
    }
}
