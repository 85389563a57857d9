/*
 * Reads and writes one bike's ID, tire perimeter and name over a single characteristic. The value
 * holds the bike ID in byte 0 and the tire perimeter as a UInt16 in bytes 1–2, scaled by
 * Resolution. The UTF-8 name fills everything from byte 3 to the end. A read returns null when the
 * value is empty or when its bike ID differs from the requested one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CacheDataProvider.Table;
using DeviceApp.Common;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Bike
{   
    // 自転車情報クラス
    class BikeInformation1 : CharacteristicBase
    {
        #region 定数、列挙型、構造体

        // 自転車情報
        static readonly int BikeIdIdx = 0;
        /// <summary>
        /// The name has no length field; its end is the end of the value.
        /// </summary>
        static readonly int TirePerimeterIdx = 1;
        static readonly int BikeNameIdx = 3;        
        #endregion

        #region publicメソッド

        // コンストラクタ
        public BikeInformation1(Plugin.BLE.Abstractions.Contracts.ICharacteristic characteristic) : base(characteristic)
        {
        }

        // 自転車情報1リード
        public async Task<BikeInformation1Table> ReadBikeInformation1Async(int bikeId)
        {
            Logger.D(string.Format("[{0}:{1}] Read ", Device.Name, Device.Id) + GetType().Name + ".");
            var readValue = await ReadCharacteristicAsync(TaskPriority.Middle);
            if (IsEmptyArray(readValue))
            {
                return null;
            }

            // TirePerimeter is the raw UInt16 divided by Resolution, and the write path multiplies
            // by the same Resolution, so the two conversions mirror each other.
            var result = new BikeInformation1Table()
            {
                BikeID = System.Convert.ToByte(readValue[BikeIdIdx]),
                TirePerimeter = (double) BitConverter.ToUInt16(readValue, TirePerimeterIdx) / Resolution,
                BikeName = Encoding.UTF8.GetString(readValue, BikeNameIdx, readValue.Length - BikeNameIdx)
            };

            // A read whose bike ID differs from the requested one returns null, the same as an
            // empty read, so callers cannot tell the two cases apart.
            return result.BikeID == bikeId ? result : null;
        }

        // 自転車情報1ライト
        public async Task<bool> WriteBikeInformation1Async(BikeInformation1Table bikeInformation1Table)
        {         
            // 自転車情報1をbyte配列に変換
            var writeValue = new System.Collections.Generic.List<byte>(){(byte)bikeInformation1Table.BikeID,};
            // The perimeter is scaled by Resolution and rounded to the nearest integer before the
            // ushort cast, which inverts the division done on read.
            writeValue.AddRange(BitConverter.GetBytes((ushort)Math.Round(bikeInformation1Table.TirePerimeter * Resolution)));
            // The name goes last with no length prefix, matching the read side, which takes every
            // byte from index 3 onward.
            writeValue.AddRange(Encoding.UTF8.GetBytes(bikeInformation1Table.BikeName));

            Logger.D(string.Format("[{0}:{1}] Write {2}.", Device.Name, Device.Id, GetType().Name));
            return await WriteCharacteristicAsync(writeValue.ToArray(), TaskPriority.Middle);
        }

        #endregion
    }
}
