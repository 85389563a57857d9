/*
 * One downloaded map area, held as a DownloadedMapsTable value keyed by "continent_area" or by an
 * existing row's SecondaryID, and kept in step with the bike computer through BLE. Add and update
 * only send to the device. Delete sends to the device and removes the cache row once the device
 * succeeds. DeleteToTable touches only the cache. Thrown exceptions and failed cache deletes both
 * map to FAILED_COMMUNICATION.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.DataProvider;
using Newtonsoft.Json;

namespace DeviceApp.Model.CycleComputer.Config.Map
{
    /// <summary>
    /// バイクコンピュータ自体が保持しているダウンロード済み地図情報
    /// Wifiで直接取得する
    /// BLEでは直接取得出来ないが、キャッシュで保持している情報
    /// ※内包しているデータは、どちらも同じ
    /// </summary>
    public class DownloadedMap : ConfigBase<DownloadedMapsTable>
    {
        /// <summary>
        /// The key joins the two names with an underscore; for example, "Asia" and "Japan" give
        /// "Asia_Japan".
        /// </summary>
        public DownloadedMap(int cycomId, string bleId, string continentName, string areaName) :
            base(cycomId, bleId, continentName + "_" + areaName)
        {
        }

        /// <summary>
        /// 本クラスから継承し　Cdpでセーブするためのコンストラクタ
        /// </summary>
        /// <param name="cycomId"></param>
        /// <param name="bleId"></param>
        /// <param name="table"></param>
        public DownloadedMap(int cycomId, string bleId, DownloadedMapsTable table) :
            base(cycomId, bleId, table.SecondaryID, table)
        {
        }

        /// <summary>
        /// ダウンロード済み地図一覧へ追加送信する
        /// </summary>
        /// <returns></returns>
        public override async Task<ERROR_CODE> AddAsync()
        {
            try
            {
                // The single value is wrapped in a list because the accessor adds areas in
                // batches. The cache is not written here.
                return await BleAccessor.AddAreaAsync(BleID, new List<DownloadedMapsTable> { Value });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return ERROR_CODE.FAILED_COMMUNICATION;
            }
        }

        /// <summary>
        /// ダウンロード済み地図一覧から削除する
        /// </summary>
        /// <returns></returns>
        public override async Task<ERROR_CODE> DeleteAsync()
        {
            try
            {
                ERROR_CODE result = await BleAccessor.DeleteAreaAsync(BleID, Value);

                // A device error is returned unchanged and the cached row is kept.
                if (result == ERROR_CODE.NO_ERROR)
                {
                    if (!this.DataProvider.Delete<DownloadedMapsTable>(Value.ID))
                    {
                        // The device has already removed the area at this point, so this result
                        // reports only the cache failure.
                        return ERROR_CODE.FAILED_COMMUNICATION;
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return ERROR_CODE.FAILED_COMMUNICATION;
            }
        }

        /// <summary>
        /// Removes only the cached row by Value.ID and sends nothing over BLE.
        /// </summary>
        public ERROR_CODE DeleteToTable()
        {
            try
            {
                if (!this.DataProvider.Delete<DownloadedMapsTable>(Value.ID))
                {
                    return ERROR_CODE.FAILED_COMMUNICATION;
                }

                return ERROR_CODE.NO_ERROR;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return ERROR_CODE.FAILED_COMMUNICATION;
            }
        }

        /// <summary>
        /// ダウンロード済み地図の情報を更新する
        /// </summary>
        /// <returns></returns>
        public override async Task<ERROR_CODE> UpdateAsync()
        {
            try
            {
                // Updates the device only; the cache is not written here.
                return await BleAccessor.UpdateAreaAsync(BleID, Value);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return ERROR_CODE.FAILED_COMMUNICATION;
            }
        }
    }
}
