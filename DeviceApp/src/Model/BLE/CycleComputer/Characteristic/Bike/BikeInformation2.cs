/*
 * Reads and writes a bike's distance and time totals on a BLE characteristic as a 9-byte packet:
 * the bike ID byte, then distance and time as int32 values. A read decodes the packet at Middle
 * priority and keeps it only when its ID matches the bike asked for. A write builds the same
 * layout and, within one UsingSemaphore call, sends it and then fetches the device's result code
 * through GetErrorCode.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CacheDataProvider.Table;
using DeviceApp.Common;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Bike
{   
    // 自転車情報クラス
    class BikeInformation2 : SerializedCharacteristicBase
    {
        #region 定数、列挙型、構造体

        // 自転車情報インデックス
        static readonly int BikeIdIdx = 0;
        /// <summary>
        /// Layout: ID byte, then distance as int32 at bytes 1 to 4, then time as int32 at bytes 5
        /// to 8, all in platform byte order.
        /// </summary>
        static readonly int DistanceIdx = 1;
        static readonly int TimeIdx = 5;
        #endregion

        #region publicメソッド

        // コンストラクタ
        public BikeInformation2(Plugin.BLE.Abstractions.Contracts.ICharacteristic characteristic) : base(characteristic)
        {
        }

        // 自転車情報2リード
        public async Task<BikeInformation2Table> ReadBikeInformation2Async(int bikeId)
        {
            Logger.D(string.Format("[{0}:{1}] Read ", Device.Name, Device.Id) + GetType().Name + ".");
            var readValue = await ReadCharacteristicAsync(TaskPriority.Middle);
            // Only an empty read is rejected here; the decoding below needs at least 9 bytes,
            // since the time field ends at byte 8.
            if (IsEmptyArray(readValue))
            {
                return null;
            }

            var result = new BikeInformation2Table()
            {
                BikeID = System.Convert.ToByte(readValue[BikeIdIdx]),
                Distance = BitConverter.ToInt32(readValue, DistanceIdx),
                Time = BitConverter.ToInt32(readValue, TimeIdx)

            };

            // For example, asking for bike 2 while the device returns ID 3 gives null, the same
            // result as an empty read.
            return result.BikeID == bikeId ? result : null;
        }

        // 自転車情報2ライト
        public async Task<ERROR_CODE> WriteBikeInformation2Async(BikeInformation2Table bikeInformation2Table)
        {
            return await UsingSemaphore(async () =>
            {
                // 自転車情報2をbyte配列に変換
                var writeValue = new System.Collections.Generic.List<byte>() { System.Convert.ToByte(bikeInformation2Table.BikeID), };
                // Distance fills bytes 1 to 4 and time fills bytes 5 to 8, in platform byte order,
                // matching the offsets the read path decodes.
                writeValue.AddRange(BitConverter.GetBytes(bikeInformation2Table.Distance));
                writeValue.AddRange(BitConverter.GetBytes(bikeInformation2Table.Time));

                Logger.D(string.Format("[{0}:{1}] Write {2}.", Device.Name, Device.Id, GetType().Name));
                // After a successful write the device's own result is read back. Only a transport
                // failure maps straight to FAILED_COMMUNICATION.
                if (await WriteCharacteristicAsync(writeValue.ToArray(), TaskPriority.Middle))
                {
                    return await GetErrorCode();
                }

                return ERROR_CODE.FAILED_COMMUNICATION;
            });
        }
        #endregion
    }
}
