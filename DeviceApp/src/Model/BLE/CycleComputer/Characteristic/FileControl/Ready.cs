/*
 * Prepares the device for a file transfer and turns its indication into a ReadyData. Through
 * IndicateAsync, the filename and then the file type are written, and the indicated value is
 * parsed by the handler below. A ReadyData with TIME_OUT, a zero count and an empty name is
 * supplied as the default value. The type name, 5000 and 3 are also passed to IndicateAsync.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.Data;
using Plugin.BLE.Abstractions.Contracts;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.FileControl
{
    /// <summary>
    /// ファイル転送準備完了
    /// </summary>
    /// <remarks>
    /// File_Ready_(33)_UUID
    /// </remarks>
    internal class Ready : SerializedCharacteristicBase
    {
        public Ready(ICharacteristic characteristic) : base(characteristic)
        {
        }

        /// <summary>
        /// アップロード準備完了(I/O制御)
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <param name="fileType">ファイル種別</param>
        /// <returns>ファイル転送準備情報</returns>
        public Task<ReadyData> ReadyIOAsync(string filename, FILE_TYPE fileType) =>
            IndicateAsync(
                null,
                new ReadyData(ERROR_CODE.TIME_OUT, 0, ""),
                async () =>
                {
                    await WriteFilenameAsync(filename);
                    await WriteFileTypeAsync((int) fileType);
                },
                e =>
                {
                    var value = e.Characteristic.Value;
                    // Byte 0 is mapped to an ERROR_CODE with EnumUtility.FindFirstOrDefault.
                    var errCode = EnumUtility.FindFirstOrDefault<ERROR_CODE>(Convert.ToByte(value[ErrorCodeIdx]));
                    var splitDataCount = 0;
                    var setFileName = "";
                    // The rest of the value is parsed only on NO_ERROR: bytes 1-2 hold an unsigned
                    // 16-bit split count and bytes 3 onward the UTF-8 name set by the device. For
                    // example, an 11-byte value gives an 8-byte name. With any other code, the
                    // count stays 0 and the name empty.
                    if (errCode == ERROR_CODE.NO_ERROR)
                    {
                        splitDataCount = System.BitConverter.ToUInt16(value, SplitedFileCountIdx);
                        setFileName = Encoding.UTF8.GetString(value, SetFileNameIdx, value.Length - SetFileNameIdx);
                    }

                    return new ReadyData(errCode, splitDataCount, setFileName);
                }, GetType().Name, 5000, 3);


        /// <summary>
        /// Byte offsets into the indicated value; the name runs from offset 3 to the end.
        /// </summary>
        private static readonly int ErrorCodeIdx = 0;
        private static readonly int SplitedFileCountIdx = 1;
        private static readonly int SetFileNameIdx = 3;
    }
}
