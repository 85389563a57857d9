/*
 * Reads and writes the bike configuration characteristic as a two-byte value. The first byte is a
 * bit field whose bit 0 holds the auto-select flag, and the second byte is the current bike ID. A
 * read that returns an empty array gives null. A write builds the same two-byte layout and returns
 * the base class's write result.
 */
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using CacheDataProvider.Table;
using DeviceApp.Common;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Bike
{
    // 自転車設定クラス
    class BikeConfig : CharacteristicBase
    {
        #region 定数、列挙型、構造体

        /// <summary>
        /// AutoSelectIdx is a bit index within the first byte, while CurrentBikeIDIdx is a byte
        /// index into the raw value.
        /// </summary>
        static readonly int AutoSelectIdx = 0;
        static readonly int CurrentBikeIDIdx = 1;
        #endregion

        #region publicメソッド

        // コンストラクタ
        public BikeConfig(Plugin.BLE.Abstractions.Contracts.ICharacteristic characteristic) : base(characteristic)
        {
        }

        // 自転車設定リード
        public async Task<BikeConfigTable> ReadBikeConfigAsync()
        {
            Logger.D(string.Format("[{0}:{1}] Read ", Device.Name, Device.Id) + GetType().Name + ".");
            var readValue = await ReadCharacteristicAsync(TaskPriority.Middle);
            // An empty read yields null rather than a table, so callers must check for null before
            // using the result.
            if (IsEmptyArray(readValue))
            {
                return null;
            }

            // Only the first byte is turned into bits. BitArray puts the lowest bit of that byte
            // at index 0, so a first byte of 0x01 gives AutoSelect true.
            var configBits = new BitArray(System.Linq.Enumerable.Take(readValue, WidthOf1Byte).ToArray());
            var result = new BikeConfigTable()
            {
                AutoSelect = configBits[AutoSelectIdx],
                CurrentBikeID = System.Convert.ToByte(readValue[CurrentBikeIDIdx])
            };

            return result;
        }

        // 自転車設定ライト
        public async Task<bool> WriteBikeConfigAsync(BikeConfigTable bikeConfigTable)
        {         
            // 自転車設定をBool配列にしbyte配列に変換       
            var configBits = new BitArray(BitsOfByte * WidthOf1Byte, false) {[AutoSelectIdx] = bikeConfigTable.AutoSelect};
            // Only the first converted byte is kept, so the payload is the flag byte followed by
            // the bike ID. Every flag bit other than auto-select is sent as false.
            var configBytes = new System.Collections.Generic.List<byte>(){ConvertToByteArray(configBits)[0],System.Convert.ToByte(bikeConfigTable.CurrentBikeID)};

            Logger.D(string.Format("[{0}:{1}] Write {2}.", Device.Name, Device.Id, GetType().Name));
            return await WriteCharacteristicAsync(configBytes.ToArray(), TaskPriority.Middle);
        }
        #endregion
    }
}
