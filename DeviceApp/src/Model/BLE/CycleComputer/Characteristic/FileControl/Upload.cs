/*
 * Uploads a file or directory to the device in chunks. Each public method picks a FILE_TYPE and
 * subtracts the 6-byte header from the MTU to get the chunk size. UploadAsync then runs under
 * UsingSemaphore: it writes the type, the bare file name and a reset, zips the target to an
 * archive, sends the archive chunk by chunk through TaskSerializer, deletes it, and finally reads
 * the device's error code. Only the page-set upload also goes through the LastTaskExecutor field,
 * which Dispose releases after the base class.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.Data;
using Plugin.BLE.Abstractions.Contracts;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.FileControl
{
    /// <summary>
    /// ファイルデータ転送
    /// </summary>
    internal class Upload : SerializedCharacteristicBase
    {
        public Upload(ICharacteristic characteristic) : base(characteristic)
        {
        }

        /// <summary>
        /// ページセットファイルのアップロード
        /// </summary>
        /// <param name="filePath">アップロードファイルパス</param>
        /// <param name="mtuSize">MTUサイズ</param>
        /// <returns>処理の結果</returns>
        public Task<ERROR_CODE> UploadPageSetFileAsync(string filePath, int mtuSize) => executor.RunLastOneAsync(() =>
            UploadAsync(filePath, mtuSize - Header, FILE_TYPE.PAGE_SET_FILE));

        /// <summary>
        /// トレーニングファイルのアップロード
        /// </summary>
        /// <param name="filePath">アップロードファイルパス</param>
        /// <param name="mtuSize">MTUサイズ</param>
        /// <returns>処理の結果</returns>
        public Task<ERROR_CODE> UploadTrainingFileAsync(string filePath, int mtuSize) =>
            UploadAsync(filePath, mtuSize - Header, FILE_TYPE.TRAINING_FILE);

        /// <summary>
        /// コースファイルのアップロード
        /// </summary>
        /// <param name="filePath">アップロードファイルパス</param>
        /// <param name="mtuSize">MTUサイズ</param>
        /// <returns>処理の結果</returns>
        public Task<ERROR_CODE> UploadCourseFileAsync(string filePath, int mtuSize) =>
            UploadAsync(filePath, mtuSize - Header, FILE_TYPE.COURSE_FILE);

        /// <summary>
        /// セグメントファイルのアップロード
        /// </summary>
        /// <param name="directoryPath">アップロードディレクトリパス</param>
        /// <param name="mtuSize">MTUサイズ</param>
        /// <returns>処理の結果</returns>
        public Task<ERROR_CODE> UploadLiveSegmentDirectoryAsync(string directoryPath, int mtuSize) =>
            UploadAsync(directoryPath, mtuSize - Header, FILE_TYPE.LIVE_SEGMENT_FILE);

        /// <summary>
        /// A-GPSファイルのアップロード
        /// </summary>
        /// <param name="filePath">アップロードファイルパス</param>
        /// <param name="mtuSize">MTUサイズ</param>
        /// <returns>処理の結果</returns>
        public Task<ERROR_CODE> UploadAGPSFileAsync(string filePath, int mtuSize) =>
            UploadAsync(filePath, mtuSize - Header, FILE_TYPE.AGPS_FILE);

        /// <summary>
        /// SyvoTorログイン情報のアップロード
        /// </summary>
        /// <param name="filePath">アップロードファイルパス</param>
        /// <param name="mtuSize">MTUサイズ</param>
        /// <returns>処理の結果</returns>
        public Task<ERROR_CODE> UploadSyvoTorLoginFileAsync(string filePath, int mtuSize) =>
            UploadAsync(filePath, mtuSize - Header, FILE_TYPE.CYCLO_SPHERE_LOGIN_FILE);

        /// <summary>
        /// DEBUGLogファイルのアップロード
        /// </summary>
        /// <param name="filePath">アップロードファイルパス</param>
        /// <param name="mtuSize">MTUサイズ</param>
        /// <returns>処理の結果</returns>
        public Task<ERROR_CODE> UploadDebugLogFileAsync(string filePath, int mtuSize) =>
            UploadAsync(filePath, mtuSize - Header, FILE_TYPE.DEBUG_LOG);

        private Task<ERROR_CODE> UploadAsync(string targetPath, int splitedDataSize, FILE_TYPE fileType) =>
            UsingSemaphore(async () =>
            {
                // Type, filename and reset are written before zipping, so a FILE_NOT_FOUND result
                // is returned only after these three writes have been sent.
                await WriteFileTypeAsync((int) fileType);
                // Only the last path component is sent; for a directory, that is the directory's
                // own name without the .zip suffix.
                await WriteFilenameAsync(Path.GetFileName(targetPath));
                await WriteResetAsync();

                var zippedPath = ZippedFileAsync(targetPath);
                // An empty path means the target was neither an existing file nor an existing
                // directory.
                if (zippedPath == "")
                {
                    return ERROR_CODE.FILE_NOT_FOUND;
                }

                // The finally block deletes the archive whether the transfer returns or throws,
                // and it runs before GetErrorCode is awaited.
                try
                {
                    if (await UploadToCycomAsync(zippedPath, splitedDataSize) != true)
                    {
                        return ERROR_CODE.CHARACTERISTIC_NOT_FOUND;
                    }
                }
                finally
                {
                    File.Delete(zippedPath);
                }

                // Once every chunk is written, the device's result is fetched with GetErrorCode
                // and becomes the method's result.
                return await GetErrorCode();
            });

        /// <summary>
        /// ファイルを圧縮する
        /// </summary>
        /// <param name="targetPath">アップロードターゲットパス</param>
        /// <returns>処理の結果</returns>
        private string ZippedFileAsync(string targetPath)
        {
            // Stays empty unless one of the two branches below runs, which is how the caller
            // detects a missing target.
            var zippedFile = "";
            // A single file is written into a new archive with one entry, at a path built from a
            // fresh temp file name with its extension changed to .zip.
            if (File.Exists(targetPath))
            {
// System.IO.Compression.ZipFile.CreateFromDirectory は同期上書きができないので処理を入れ子にしている
// これだと、どちらかの処理が失敗しても、内側のファイルがdisposeされる
                zippedFile = Path.Combine(Path.ChangeExtension(Path.GetTempFileName(), ".zip"));
                using (var inStream = new FileStream(
                    targetPath,
                    FileMode.Open))
                {
                    using (var outStream = new FileStream(
                        zippedFile,
                        FileMode.Create))
                    {
                        using (ZipArchive archive = new ZipArchive(outStream, ZipArchiveMode.Create))
                        {
                            // The entry is named after the original file.
                            using (Stream stream = archive.CreateEntry(Path.GetFileName(targetPath)).Open())
                            {
                                // Copies in 1024-byte blocks until Read returns 0; for example, a
                                // 2500-byte file is read as 1024, 1024 and 452 bytes, then 0.
                                var bytes = new byte[1024];
                                while (true)
                                {
                                    var goToTransferBytes = inStream.Read(bytes, 0, bytes.Length);
                                    if (goToTransferBytes == 0)
                                    {
                                        break;
                                    }

                                    stream.Write(bytes, 0, goToTransferBytes);
                                }
                            }
                        }
                    }
                }
            }

            if (Directory.Exists(targetPath))
            {
                // A directory is zipped next to itself as targetPath plus ".zip", and any file
                // already at that path is deleted first.
                zippedFile = targetPath + ".zip";
                if (File.Exists(zippedFile))
                {
                    File.Delete(zippedFile);
                }

                // Passing false leaves out the directory itself, so its contents sit at the root
                // of the archive.
                ZipFile.CreateFromDirectory(targetPath, zippedFile, CompressionLevel.Optimal, false);
            }

            return zippedFile;
        }

        /// <summary>
        /// サイクロコンピュータにファイルを転送する
        /// </summary>
        /// <param name="splitedDataSize">分割したデータのサイズ</param>
        /// <param name="zippedPath">アップロードターゲットパス</param>
        /// <returns>処理の結果</returns>
        private async Task<bool> UploadToCycomAsync(string zippedPath, int splitedDataSize)
        {
            // Chunk count example: a 1000-byte archive with an MTU of 247 gives 241-byte chunks
            // and Ceiling(1000/241) = 5 chunks, the last carrying 36 bytes.
            var fileInfo = new FileInfo(zippedPath);
            var splitedFileCount = System.Math.Ceiling((double) fileInfo.Length / splitedDataSize);

            using (var fileStream = new FileStream(zippedPath, FileMode.Open))
            {
                var index = 0;
                while (index < splitedFileCount)
                {
                    // A fresh buffer is used on each pass; Take(readSize) below sends only the
                    // bytes actually read, so the last chunk is not padded.
                    var splitedData = new byte[splitedDataSize];
                    var readSize = fileStream.Read(splitedData, 0, splitedData.Length);

// 送信情報
                    var uploadByteList = new System.Collections.Generic.List<byte>();
                    // Packet layout: total chunk count, zero-based index and data length, each as
                    // a ushort in the platform's byte order, then the data. These three fields are
                    // the 6 bytes of Header.
                    uploadByteList.AddRange(System.BitConverter.GetBytes((ushort) splitedFileCount)); // 分割ファイル数
                    uploadByteList.AddRange(System.BitConverter.GetBytes((ushort) index));            // 何個目か
                    uploadByteList.AddRange(System.BitConverter.GetBytes((ushort) readSize));         // データサイズ
                    uploadByteList.AddRange(splitedData.Take(readSize));                              // データ

                    // Each chunk is awaited before the next, so chunks go out in index order. The
                    // write runs through TaskSerializer with a 60-second span and MidLow priority,
                    // and the canceller's token is handed to WriteAsync.
                    await TaskSerializer.Run(canceller =>
                        {
                            return Characteristic.WriteAsync(uploadByteList.ToArray(), canceller.Token);
                        }, System.TimeSpan.FromSeconds(60),
                        TaskPriority.MidLow);
                    // The logged position is one-based, for example "[5/5]" for the last of five
                    // chunks.
                    Logger.D($"Uploading... [{index + 1}/{splitedFileCount}]");

                    index++;
                }
            }

            return true;
        }

        public override void Dispose()
        {
            // The base class is disposed first, then the executor used by page-set uploads.
            base.Dispose();
            executor.Dispose();
        }

        /// <summary>
        /// ヘッダーサイズ
        /// </summary>
        /// <remarks>
        /// 分割ファイル数2byte
        /// 何個目か2byte
        /// データサイズ2byte
        /// </remarks>
        private static readonly int Header = 6;

        /// <summary>
        /// Used only by UploadPageSetFileAsync and released in Dispose.
        /// </summary>
        private readonly LastTaskExecutor<ERROR_CODE> executor = new LastTaskExecutor<ERROR_CODE>();
    }
}
