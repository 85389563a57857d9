/*
 * Keeps a device's page set selection, meaning its current page set and page numbers, in step
 * across the cache, the cycle computer over BLE and the page set XML files. Those files sit in a
 * per-device folder under the data field directory. SyncCycleComputerAsync reads and stores the
 * current selection, then compares PageUpdateDateTime with the device's update time. The result
 * decides whether every page set file is downloaded, or all are uploaded with the current one sent
 * last. SetPageSet and SetCurrentPageSetAsync change the selection from the app side and write it
 * to the device. A successful upload sets PageUpdateDateTime to DateTime.MinValue, and a failed
 * one sets it to the current UTC time.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using CacheDataProvider;
using CacheDataProvider.Table;

using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.BLE.CycleComputer.Data;
using DeviceApp.Model.DataField;

namespace DeviceApp.Model.CycleComputer.Config.Device
{
    using Define = global::DeviceApp.Model.DataField.Define;

    public class PageSetConfig : SyncableTableBase<PageSetConfigTable>
    {
        // Cycle Computerのデータ領域
        public override CYCLE_COMPUTER_CONFIGS Configs => CYCLE_COMPUTER_CONFIGS.PAGESET_CONFIG;
        // デバイスのID
        public string DeviceID { get; private set; }

        public PageSetConfig(int cycomId, string deviceId, string bleId)
            : base(cycomId, bleId)
        {
            // DeviceID names the subfolder holding this device's page set XML files in every file
            // path built below.
            this.DeviceID = deviceId;
        }

        public override async Task<PageSetConfigTable> ReadCharacteristicAsync()
        {
            try
            {
                var currentPageSetData = await this.BleAccessor.ReadCurrentPageSetAsync(this.BleID);
                
                if (currentPageSetData == null)
                {
                    return null;
                }

                // The new table carries only the ID and the two page numbers, and
                // PageUpdateDateTime keeps its default. That is why callers copy the timestamp
                // from Value before calling Copy.
                var table = new PageSetConfigTable();
                table.CycleComputerID = this.Value.CycleComputerID;
                table.CurrentPageNumber = currentPageSetData.CurrentPageNum;
                table.CurrentPageSetNumber = currentPageSetData.PageSetNum;

                return table;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return null;
            }
        }

        public override async Task<ERROR_CODE> WriteCharacteristicAsync()
        {
            try
            {
                // The first CurrentPageSetData argument is false here, whereas SendPageSet passes
                // true after uploading a file.
                var pageSetData = new CurrentPageSetData(false, this.Value.CurrentPageSetNumber, this.Value.CurrentPageNumber);

                if (await this.BleAccessor.WriteCurrentPageSetAsync(this.BleID, pageSetData))
                {
                    return ERROR_CODE.NO_ERROR;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return ERROR_CODE.FAILED_COMMUNICATION;
        }

        public override async Task<bool> SyncFromCycleComputerAsync()
        {
            try
            {
                // ファイルリストを取得
                var files = await this.BleAccessor.GetFileListAsync(this.BleID, CacheDataProvider.FILE_TYPE.PAGE_SET_FILE);
                // A null list is a soft failure that returns false. A count differing from
                // CYCLE_COMPUTER_PAGESET throws instead, and the catch filter lets that
                // NotSupportedException reach the caller.
                if (files == null)
                {
                    Logger.W("Failed to read page set file list.");
                    return false;
                }
                if (files.Count != Define.CYCLE_COMPUTER_PAGESET.Count)
                {
                    // 予期しないページセット数
                    throw new NotSupportedException();
                }

                // フォルダの用意
                var directory = Path.Combine(DeviceAppPath.GetDataFieldDirectory(), this.DeviceID);
                if (!DeviceAppPath.SafeCreateDirectory(directory))
                {
                    Logger.W($"Failed to create directory. Path={directory}");
                    return false;
                }

                // Files are downloaded one at a time into the device folder under their listed
                // names. The first failure returns false, and files already downloaded stay in the
                // folder.
                foreach (var file in files)
                {
                    var path = Path.Combine(directory, file.FileName);
                    if (!await this.BleAccessor.FileDownloadAsync(this.BleID, CacheDataProvider.FILE_TYPE.PAGE_SET_FILE, path))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e) when (!(e is NotSupportedException))    // NotSupportedExceptionは呼出し元に投げる
            {
                Logger.LogException(e);
                return false;
            }
        }

        public override async Task<ERROR_CODE> SyncToCycleComputerAsync()
        {
            try
            {
                var accessor = CycleComputerAccessor.GetBLEAccessor();
                var directory = Path.Combine(DeviceAppPath.GetDataFieldDirectory(), this.DeviceID);

                var currentPagesetPath = "";
                // Uploads every page set except the current one in list order, remembering the
                // current one's path. Example: with three sets and CurrentPageSetNumber 1, the
                // order is 0, 2, then 1. The first failing upload returns its error code and
                // nothing further is sent.
                for (var pageSetIndex = 0; pageSetIndex < Define.CYCLE_COMPUTER_PAGESET.Count; pageSetIndex++)
                {
                    var filename = Define.CYCLE_COMPUTER_PAGESET[pageSetIndex];
                    var path = Path.Combine(directory, filename + ".xml");

                    if (this.Value.CurrentPageSetNumber == pageSetIndex)
                    {
                        currentPagesetPath = path;
                        continue;
                    }
                    var ret = await accessor.PageSetFileUploadAsync(this.BleID, path);
                    if (ret != ERROR_CODE.NO_ERROR)
                    {
                        return ret;
                    }
                }

                var result = await accessor.PageSetFileUploadAsync(this.BleID, currentPagesetPath);   // コンテキアのページセットは最後に送る
                // MinValue is older than any device update time, so after a success a later sync
                // never takes the push branch. UtcNow after a failure makes the local copy look
                // newer than any earlier device time, so the next sync pushes again.
                this.Value.PageUpdateDateTime = result == ERROR_CODE.NO_ERROR ? DateTime.MinValue : DateTime.UtcNow;
                // A failed cache write turns the whole call into FAILED_COMMUNICATION, even when
                // every upload succeeded.
                if (!this.DataProvider.RegisterCycleComputerConfig(this.Value)) // 送ったページセットを正しいものに修正
                {
                    Logger.E(this.Value);
                    return ERROR_CODE.FAILED_COMMUNICATION;
                }
                return result;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return ERROR_CODE.FAILED_COMMUNICATION;
            }
        }

        public override async Task<ERROR_CODE> SyncCycleComputerAsync(DateTime cycleComputerUpdateDateTime, DateTime syncDateTime, int bikeId = 0)
        {
            var readPageSet = await this.ReadCharacteristicAsync();
            if (readPageSet != null)
            {
                // Setting the local ID and timestamp on the read table stops Copy from replacing
                // them with the defaults left by ReadCharacteristicAsync. Only the selection
                // numbers come from the device, and they are registered before any file transfer.
                readPageSet.CycleComputerID = this.Value.CycleComputerID;
                readPageSet.PageUpdateDateTime = this.Value.PageUpdateDateTime;
                this.Value.Copy(readPageSet);
                this.RegisterCurrentPageSet();
                
                DebugModeUtility.WriteILog($"PageSet Datetimes : ContApp[{this.Value.PageUpdateDateTime.ToLocalTime()}] CA600[{cycleComputerUpdateDateTime.ToLocalTime()}] Sync[{syncDateTime.ToLocalTime()}]");

                // Example: the local stamp is 10:00 and the device time is 11:00. A sync time of
                // 10:30 downloads all page set files, while 11:30 transfers nothing and returns
                // NO_ERROR. A local stamp at or after 11:00 uploads every file.
                if (this.Value.PageUpdateDateTime < cycleComputerUpdateDateTime) 
                {
                    if (syncDateTime < cycleComputerUpdateDateTime) 
                    {
                        DebugModeUtility.WriteILog($"Synchronize ControlApp <= CA600 [{this.Configs}] ContApp[{this.Value.PageUpdateDateTime.ToLocalTime()}] CA600[{cycleComputerUpdateDateTime.ToLocalTime()}] Sync[{syncDateTime.ToLocalTime()}]");
                        // A NotSupportedException from a page set count mismatch is not caught
                        // here and reaches the caller.
                        return await this.SyncFromCycleComputerAsync() ? ERROR_CODE.NO_ERROR : ERROR_CODE.FAILED_COMMUNICATION;
                    }
                }
                else
                {
                    DebugModeUtility.WriteILog($"Synchronize ControlApp => CA600 [{this.Configs}] ContApp[{this.Value.PageUpdateDateTime.ToLocalTime()}] CA600[{cycleComputerUpdateDateTime.ToLocalTime()}] Sync[{syncDateTime.ToLocalTime()}]");
                    return await this.SyncToCycleComputerAsync();
                }
                return ERROR_CODE.NO_ERROR;
            }
            // Reached only when the current selection could not be read, so no file is transferred
            // in either direction.
            return ERROR_CODE.FAILED_COMMUNICATION;
        }

        private bool RegisterCurrentPageSet()
        {
            return this.DataProvider.RegisterCycleComputerConfig(this.Value);
        }

        /// <summary>
        /// Repeats the read, merge and register steps that open SyncCycleComputerAsync, without any
        /// file transfer. False means either the read or the cache write failed.
        /// </summary>
        public async Task<bool> ReadAndRegisterCurrentPageSetAsync()
        {
            var readPageSet = await this.ReadCharacteristicAsync();
            if (readPageSet == null)
            {
                Logger.W("Failed to read current page set.");
                return false;
            }
            readPageSet.CycleComputerID = this.Value.CycleComputerID;
            readPageSet.PageUpdateDateTime = this.Value.PageUpdateDateTime;
            this.Value.Copy(readPageSet);
            return this.DataProvider.RegisterCycleComputerConfig(this.Value);
        }
        
        public async Task<bool> SetCurrentPageSetAsync(int pageSetNum, int pageNum)
        {
            try
            {
                // Accepts pageSetNum up to Count - 1 and pageNum up to
                // CYCLE_COMPUTER_MAX_PAGE_COUNT inclusive. Either ArgumentException is caught
                // below and returned as false.
                if (pageSetNum > Define.CYCLE_COMPUTER_PAGESET.Count - 1)
                {
                    throw new ArgumentException();
                }
                if (pageNum > Define.CYCLE_COMPUTER_MAX_PAGE_COUNT)
                {
                    throw new ArgumentException();
                }

                this.Value.CurrentPageSetNumber = pageSetNum;
                this.Value.CurrentPageNumber = pageNum;

                // The cache is registered before the BLE write, so it keeps the new numbers even
                // when the write fails and this method returns false.
                this.DataProvider.RegisterCycleComputerConfig(this.Value);
                return (await this.WriteCharacteristicAsync() == ERROR_CODE.NO_ERROR);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// 現在のページセットを更新します.
        /// </summary>
        /// <param name="pageset">更新するページ.</param>
        /// <param name="pageSetNumber">ページセット番号.</param>
        /// <param name="currentPageNumber">現在表示しているページ番号.</param>
        /// <returns>Returns <c>true</c> if page set set. Otherwise <c>false</c>.</returns>
        public async Task<bool> SetPageSet(PageSetRoot pageset, int pageSetNumber, int currentPageNumber)
        {
            try
            {
                if (pageSetNumber >= Define.CYCLE_COMPUTER_PAGESET.Count)
                {
                    throw new ArgumentException();
                }
                if (currentPageNumber > Define.CYCLE_COMPUTER_MAX_PAGE_COUNT)
                {
                    throw new ArgumentException();
                }

                // The XML is saved before the numbers change; the new numbers reach the cache only
                // through the registration inside SendPageSet.
                PageSetManager.Save(pageset, this.DeviceID, pageSetNumber);
                this.Value.CurrentPageSetNumber = pageSetNumber;
                this.Value.CurrentPageNumber = currentPageNumber;

                return await this.SendPageSet();
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return false;
            }
        }
        /// <summary>
        /// 現在のページセットを送信します.
        /// </summary>
        /// <returns>送信が成功した場合は<c>true</c>, それ以外の場合は<c>false</c>を返します.</returns>
        private async Task<bool> SendPageSet()
        {
            try
            {
                var accessor = CycleComputerAccessor.GetBLEAccessor();
                var directory = Path.Combine(DeviceAppPath.GetDataFieldDirectory(), this.DeviceID);
                // Only the current page set's file is uploaded, chosen by index. For example, a
                // CurrentPageSetNumber of 2 picks the third name in CYCLE_COMPUTER_PAGESET.
                var filename = Define.CYCLE_COMPUTER_PAGESET[this.Value.CurrentPageSetNumber] + ".xml";
                var path = Path.Combine(directory, filename);
                
                // ページセットファイルを送る
                var pagesetSendResult = await accessor.PageSetFileUploadAsync(this.BleID, path);

                // Uses the same timestamp rule as SyncToCycleComputerAsync, and the stamp is
                // registered whether or not the upload succeeded.
                var syncResult = pagesetSendResult == ERROR_CODE.NO_ERROR ? DateTime.MinValue : DateTime.UtcNow;
                this.Value.PageUpdateDateTime = syncResult;
                this.RegisterCurrentPageSet();

                // ページセットファイルの送出に成功したらCyComのページセット番号の更新を行う必要がある
                if (pagesetSendResult == ERROR_CODE.NO_ERROR)
                {
                    Logger.D($"ret={pagesetSendResult}");
                    var pageSetData = new CurrentPageSetData(true, this.Value.CurrentPageSetNumber, this.Value.CurrentPageNumber);
                    return await accessor.WriteCurrentPageSetAsync(this.BleID, pageSetData);
                }
                // Reached only after a failed upload, so the device's page set numbers are not
                // written.
                return false;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return false;
            }
        }
    }
}
