/*
 * Lists continent names by writing a reset and then reading records until an empty array comes
 * back. Each record is decoded in full as one UTF-8 name.
 */
using System.Text;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using DeviceApp.Common;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Map
{
    /// <summary>
    /// マップ：大陸リストクラス
    /// </summary>
    internal class ContinentList : SerializedCharacteristicBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="characteristic">インテリジェントプロパティプロトコルへのアクセスを提供するクラス</param>
        public ContinentList(ICharacteristic characteristic) : base(characteristic) { }

        /// <summary>
        /// 大陸リスト 大陸名の読み込み（非同期）
        /// </summary>
        public async Task<IList<string>> ReadContinentListNameAsync()
        {
            return await UsingSemaphore(async () =>
            {
                // The reset is written before reading, so the reads start from the beginning of
                // the list.
                await WriteResetAsync();
                Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");
                var lastContinent = await ReadCharacteristicAsync(TaskPriority.MidLow);
                var continentNameList = new List<string>();
                // If the first read is empty, the result is an empty list. Otherwise names are
                // kept in the order they were read.
                while (!IsEmptyArray(lastContinent))
                {
                    continentNameList.Add(Encoding.UTF8.GetString(lastContinent));
                    lastContinent = await ReadCharacteristicAsync(TaskPriority.MidLow);
                }
                return continentNameList;
            });
        }
    }
}
