/*
 * Fetches the list of files of one type stored on the device. The file type and a reset are
 * written first. The characteristic is then read repeatedly, each read giving one file record,
 * until a null or empty read ends the list. The whole sequence runs inside the base class's
 * UsingSemaphore.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.Data;
using Plugin.BLE.Abstractions.Contracts;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.FileControl
{
    /// <summary>
    /// ファイル一覧
    /// </summary>
    /// <remarks>
    /// File_List_(30)_UUID
    /// </remarks>
    internal class FileList : SerializedCharacteristicBase
    {
        public FileList(ICharacteristic characteristic) : base(characteristic)
        {
        }

        /// <summary>
        /// ファイルリスト取得
        /// </summary>
        /// <param name="fileType">ファイル種別</param>
        /// <returns>ファイルリスト</returns>
        public async Task<IList<ListedFileData>> GetFileListAsync(FILE_TYPE fileType) => await UsingSemaphore(async () =>
        {
            // The type is written before the reset, and both writes complete before the first
            // read.
            await WriteFileTypeAsync((int) fileType);
            await WriteResetAsync();

            var list = new List<ListedFileData>();

            Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name} {fileType}.");

            var value = await ReadCharacteristicAsync(TaskPriority.MidLow);
            // A null or zero-length read is the end marker; if the first read is already empty, an
            // empty list is returned.
            while (value != null && value.Length > 0)
            {
                // Record layout: bytes 0-7 are the size and bytes 8-15 the update date, both Int64
                // in the platform's byte order, followed by a UTF-8 name that fills the rest. For
                // example, a 24-byte record carries an 8-byte name. A record shorter than 16 bytes
                // makes BitConverter throw.
                var fileSize       = System.BitConverter.ToInt64(value, FileSizeIdx);
                var fileUpdateDate = System.BitConverter.ToInt64(value, FileUpdateDateIdx);
                var fileName       = Encoding.UTF8.GetString(value, FileNameIdx, value.Length - FileNameIdx);

                list.Add(new ListedFileData(fileSize, fileUpdateDate, fileName));
                value = await ReadCharacteristicAsync(TaskPriority.MidLow);
            }

            return list;
        });

        private static readonly int FileSizeIdx = 0;
        private static readonly int FileUpdateDateIdx = 8;
        private static readonly int FileNameIdx = 16;
    }
}
