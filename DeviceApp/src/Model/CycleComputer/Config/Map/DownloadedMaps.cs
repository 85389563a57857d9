/*
 * Manages the set of DownloadedMap entries for one bike computer. GetDownloadedMapConfigs reads
 * the continent names over BLE, then the area details for each continent. Only when every read
 * succeeds does it replace this computer's cached rows with the fresh list. A failed read or an
 * exception returns the cached list instead. AddAsync sends a batch of areas, and DeleteAllAsync
 * clears one continent on the device and then in the cache.
 */
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.DataProvider;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DeviceApp.Model.CycleComputer.Config.Map
{
    /// <summary>
    /// バイクコンピュータの「ダウンロード済み地図」設定を管理するモデルです。
    /// 
    /// キャッシュDBへの保存、およびバイクコンピュータとの情報の同期を行います。
    /// </summary>
    public class DownloadedMaps : ConfigsBase<DownloadedMap>
    {
        public DownloadedMaps(int cycomId, string bleId) : base(cycomId, bleId)
        {

        }

        /// <summary>
        /// BLEで設定された地図を実際ダウンロードされている地図名を取得する
        /// これに応じて、ワイファイでのインポートを行う必要があります。
        /// ※内部でダウンロードされている地図一覧へ問い合わせが行われます。
        /// </summary>
        public async Task<IList<string>> GetDownloadedContinentNames()
        {
            try
            {
                return await BleAccessor.ReadContinentNameListAsync(BleID);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                // Null marks a failed read, and GetDownloadedMapConfigs checks for it to fall back
                // to the cache.
                return null;
            }
        }

        public async Task<IReadOnlyList<DownloadedMap>> GetDownloadedMapConfigs()
        {
            try
            {
                //  デバイスからワイファイでインポートした時のみ実県名だけリストで返ってくる。
                var names = await GetDownloadedContinentNames();

                if (names == null)
                {
                    Logger.W("Failed to read continent names.");
                    return GetDownloadedMapFromDb();
                }

                var downloadedMapList = new List<DownloadedMap>();
                foreach (var continentName in names)
                {

                    // Continents are read one at a time. A single null aborts the whole refresh,
                    // discards areas already read for earlier continents and returns the cached
                    // list.
                    var list = await BleAccessor.ReadAreaDetailsListAsync(BleID, continentName);

                    if (list == null)
                    {
                        Logger.W("Failed to read area details list.");
                        return GetDownloadedMapFromDb();
                    }

                    downloadedMapList.AddRange(list.Select(table => new DownloadedMap(CycleComputerID, BleID, table)));
                }

                //一度DBのデータを削除。最新の状態を設定するため。
                DataProviderAccessor.GetCacheDataProvider().DeleteAll<DownloadedMapsTable>(CycleComputerID);
                // Registration follows the delete of all this computer's rows, so the cache ends
                // up holding exactly the maps just read. An empty continent list clears the cache
                // and returns an empty list.
                downloadedMapList.ForEach(map => map.Register());
                return downloadedMapList;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return GetDownloadedMapFromDb();
            }
        }

        public IReadOnlyList<DownloadedMap> GetDownloadedMapFromDb()
        {
            // Built only from cached rows, with no BLE traffic.
            return DataProviderAccessor.GetCacheDataProvider().GetCycleComputerMultipleConfig<DownloadedMapsTable>(CycleComputerID)
                .Select(table => new DownloadedMap(CycleComputerID, BleID, table))
                .ToList();
        }

        /// <summary>
        /// デバイスのダウンロード地図リストへ地図を追加送信する
        /// </summary>
        /// <param name="downloadedMaps"></param>
        /// <returns></returns>
        public async Task<ERROR_CODE> AddAsync(IList<DownloadedMapsTable> downloadedMaps)
        {
            try
            {
                // The caller's list is sent as given, and the cache is not updated.
                return await BleAccessor.AddAreaAsync(BleID, downloadedMaps);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return ERROR_CODE.FAILED_COMMUNICATION;
            }
        }

        /// <summary>
        /// 引数の大陸に保存されているエリアをすべて削除する
        /// </summary>
        /// <param name="continentName">大陸名</param>
        /// <returns>結果</returns>
        public async Task<ERROR_CODE> DeleteAllAsync(string continentName)
        {
            try
            {
                var result = await BleAccessor.DeleteAllAreaAsync(BleID, continentName);
                if (result == ERROR_CODE.NO_ERROR)
                {
                    // The cache is cleared only after the device reports success. Its result is
                    // not checked, so the returned code reflects only the device.
                    DataProviderAccessor.GetCacheDataProvider().DeleteAllMaps(CycleComputerID, continentName);
                }

                return result;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return ERROR_CODE.FAILED_COMMUNICATION;
            }
        }
    }
}
