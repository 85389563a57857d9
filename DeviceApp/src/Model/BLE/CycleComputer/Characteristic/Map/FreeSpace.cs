/*
 * Reads the free map storage on the device as an Int32, returning -1 when the read comes back
 * empty.
 */
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using DeviceApp.Common;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Map
{
    /// <summary>
    /// マップ：空き容量クラス
    /// </summary>
    internal class FreeSpace : CharacteristicBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="characteristic">インテリジェントプロパティプロトコルへのアクセスを提供するクラス</param>
        public FreeSpace(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary>
        /// マップ空き容量取得（非同期）
        /// </summary>
        public async Task<int> ReadMapFreeSpaceAsync()
        {
            Logger.I("Read " + GetType().Name + ".");
            var freeSpaceByteArray = await ReadCharacteristicAsync(TaskPriority.Middle);
            if (IsEmptyArray(freeSpaceByteArray))
            {
                // Here -1 marks an empty read, separate from a real value of 0.
                return -1;
            }
            // The first four bytes are read in platform byte order. A payload of 1–3 bytes makes
            // BitConverter throw.
            return System.BitConverter.ToInt32(freeSpaceByteArray, 0);
        }
    }
}
