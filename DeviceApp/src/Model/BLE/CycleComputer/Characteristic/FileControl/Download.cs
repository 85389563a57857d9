/*
 * Fetches a file from the device through one BLE characteristic and saves one entry of it to a
 * destination path. DownloadAsync holds the base class semaphore while it writes the file name,
 * sends a reset, and then calls DownloadZipToFile. DownloadZipToFile reads the characteristic a
 * fixed number of times and joins the chunks into a zip archive in memory. It then extracts the
 * entry to a temp file, which is copied to the destination and always deleted.
 */
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.Data;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.FileControl
{
    class Download : SerializedCharacteristicBase
    {

        public Download(ICharacteristic characteristic) : base(characteristic)
        {
        }

        /// <summary>
        /// Returns true only when extraction and the copy both succeed; a bad name or any exception
        /// gives false.
        /// </summary>
        public async Task<bool> DownloadAsync(ReadyData readyData, string destFilePath, bool isLogFile)
        {
            return await UsingSemaphore(async () =>
            {
                await WriteFilenameAsync(readyData.SetFileName);
                await WriteResetAsync();

                // 一時保存の場所は、通信エラー時等につくりかけのファイルができてしまうので違う場所にしておく
                var tempFileName = Path.GetFileName(readyData.SetFileName);
                // Taking only the file name part keeps the temp path directly inside the temp
                // folder; "." and ".." would point at folders instead.
                if (string.IsNullOrEmpty(tempFileName) || tempFileName == "." || tempFileName == "..")
                {
                    Logger.D($"Invalid file name: {readyData.SetFileName}");
                    return false;
                }
                var tempPath = Path.Combine(Path.GetTempPath(), tempFileName);
                try
                {
                    await DownloadZipToFile(readyData, tempPath, Path.GetFileName(destFilePath), isLogFile);
                    // Overwrites any existing destination file.
                    File.Copy(tempPath, destFilePath, true);
                    return true;
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    return false;
                }
                finally
                {
                    // Runs on success, failure and the early name check alike.
                    File.Delete(tempPath);
                }
            });
        }

        async Task DownloadZipToFile(ReadyData readyData, string tempPath, string unzippedFilename, bool isLog)
        {
            // ダウンロードしたデータを一旦メモリに保存
            var zippedData = new List<Byte>();
            // Log downloads run at lower priority and wait up to ten minutes per read.
            var priority = isLog ? TaskPriority.Lower : TaskPriority.MidLow;
            // log download is too slow so timeout needs to extend.
            var timeout = isLog ? new TimeSpan(0, 10, 0) : TaskSerializer.DefaultTimeout;
            for (var i = 0; i < readyData.SplitedDataCount; i++)
            {
                var buf = await ReadCharacteristicAsync(timeout, priority);
                // For example, three reads of 20 bytes each give 48 bytes of zip data.
                zippedData.AddRange(buf.Skip(4)); // 先頭4バイトは含まれないので除去
                Logger.D($"Downloading... [{i + 1}/{readyData.SplitedDataCount}]");
            }

            using (var fs = new FileStream(tempPath, FileMode.Create))
            using (var ms = new MemoryStream(zippedData.ToArray()))
            using (var archive = new System.IO.Compression.ZipArchive(ms, ZipArchiveMode.Read))
            using (var rs = archive.GetEntry(unzippedFilename).Open())
            {
                var buf = new byte[1024];
                while (true)
                {
                    var size = rs.Read(buf, 0, buf.Length);
                    if (size == 0) break;
                    fs.Write(buf, 0, size);
                }
            }
        }
    }
}
