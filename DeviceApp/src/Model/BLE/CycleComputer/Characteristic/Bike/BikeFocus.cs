/*
 * Reads and writes the ID of the focused bike as one byte on a BLE characteristic, both at Middle
 * priority. A read returns the first byte widened to int, so a real ID lies in 0 to 255 and -1
 * cannot be mistaken for one. A write sends a one-byte packet and returns only whether the
 * transport call succeeded.
 */
using System.Threading.Tasks;
using DeviceApp.Common;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Bike
{
    // フォーカス自転車クラス
    class BikeFocus : CharacteristicBase
    {
        #region 定数、列挙型、構造体

        // 自転車対へのオフセット
        static readonly int BikeIdIdx = 0;
        #endregion

        #region publicメソッド

        // コンストラクタ
        public BikeFocus(Plugin.BLE.Abstractions.Contracts.ICharacteristic characteristic) : base(characteristic)
        {
        }

        // フォーカス自転車情報リード
        public async Task<int> ReadFocusedBikeIdAsync()
        {
            Logger.D(string.Format("[{0}:{1}] Read ", Device.Name, Device.Id) + GetType().Name + ".");
            var readValue = await ReadCharacteristicAsync(TaskPriority.Middle);
            // An empty read returns a failure value.
            if (readValue == null || readValue.Length <= BikeIdIdx)
            {
                return -1;
            }
            // Any bytes after the first are ignored; for example, a read of {3, 7} gives 3.
            var result = readValue[BikeIdIdx];
            return result;
        }

        // フォーカス自転車情報ライト
        public async Task<bool> WriteFocusedBikeIdAsync(int focusedId)
        {
            Logger.D(string.Format("[{0}:{1}] Write ", Device.Name, Device.Id) + GetType().Name + ".");
            // The ID is cast to byte, so values outside 0 to 255 wrap silently.
            return await WriteCharacteristicAsync(new byte[] {(byte) focusedId}, TaskPriority.Middle);
        }

        #endregion
    }
}
