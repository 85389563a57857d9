/*
 * Reads the list of map areas stored for one continent, wrapped in UsingSemaphore. The method
 * first writes the continent name and a reset, then reads records repeatedly until an empty array
 * comes back. Each record becomes a DownloadedMapsTable: an 8-byte file size, then UTF-8 text
 * split on '_' into continent, area and version.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using CacheDataProvider.Table;
using DeviceApp.Common;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Map
{
    /// <summary>
    /// マップ：エリア詳細クラス
    /// </summary>
    internal class AreaDetailsList : SerializedCharacteristicBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="characteristic">インテリジェントプロパティプロトコルへのアクセスを提供するクラス</param>
        public AreaDetailsList(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary>
        /// エリア詳細リストの取得（非同期）
        /// </summary>
        /// <param name="continentName">大陸名</param>
        public async Task<IList<DownloadedMapsTable>> ReadAreaDetailsListAsync(string continentName)
        {
            return await UsingSemaphore(async () =>
            {
                // The continent and reset writes must come before the first read, because the
                // reads return records only after this setup.
                await WriteContinentAsync(continentName);
                await WriteResetAsync();

                var areaDetailsList = new List<DownloadedMapsTable>();
                Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");
                var mapInfo = await ReadCharacteristicAsync(TaskPriority.MidLow);
                // An empty array ends the loop, so if the first read is empty the result is an
                // empty list.
                while (!IsEmptyArray(mapInfo))
                {
                    // For example, the text "Asia_Japan_2" gives continent "Asia", area "Japan"
                    // and version "2". Fewer than three parts throws IndexOutOfRangeException. An
                    // extra '_' shifts the parts, so "Asia_North_Japan_2" gives area "North" and
                    // version "Japan".
                    var splitNames = Encoding.UTF8.GetString(mapInfo, MapInfoIdx, mapInfo.Length - MapInfoIdx).Split('_');
                    var mapsTable = new DownloadedMapsTable
                    {
                        FileSize = System.BitConverter.ToInt64(mapInfo, FileSizeIdx),
                        ContinentName = splitNames[ContinentIdx],
                        AreaName = splitNames[AreaIdx],
                        Version = splitNames[VersionIdx]
                    };
                    areaDetailsList.Add(mapsTable);
                    mapInfo = await ReadCharacteristicAsync(TaskPriority.MidLow);
                }

                return areaDetailsList;
            });
        }

        #region fields
        // 大陸名
        private static readonly int ContinentIdx = 0;
        // エリア名
        private static readonly int AreaIdx = 1;
        // バージョン
        private static readonly int VersionIdx = 2;

        // マップのサイズ
        private static readonly int FileSizeIdx = 0;
        // マップの情報
        private static readonly int MapInfoIdx = 8;
        #endregion fields
    }
}
