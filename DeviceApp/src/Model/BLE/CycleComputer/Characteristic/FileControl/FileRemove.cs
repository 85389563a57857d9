/*
 * Asks the device to delete one file by writing a single command: the file type as one byte,
 * followed by the UTF-8 file name with no length field or terminator. The bool from
 * WriteCharacteristicAsync is returned unchanged.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using CacheDataProvider;
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.FileControl
{
    /// <summary>
    /// ファイル削除
    /// </summary>
    /// <remarks>
    /// File_Remove_(32)_UUID
    /// </remarks>
    internal class FileRemove : CharacteristicBase
    {
        public FileRemove(ICharacteristic characteristic) : base(characteristic)
        {
        }

        /// <summary>
        /// ファイル削除
        /// </summary>
        /// <param name="fileType">ファイル種別</param>
        /// <param name="fileName">ファイル名</param>
        /// <returns>コマンドの実行結果</returns>
        public async Task<bool> RemoveFileAsync(FILE_TYPE fileType, string fileName)
        {
            // For example, the name "a.fit" gives a 6-byte payload: one type byte plus five name
            // bytes. The cast keeps only the low 8 bits of the enum value.
            var value = new List<byte> { (byte) fileType };
            value.AddRange(Encoding.UTF8.GetBytes(fileName));

            Logger.D($"[{Device.Name}] Write {GetType().Name} {fileType}:{fileName}.");
            return await WriteCharacteristicAsync(value.ToArray());
        }
    }
}
