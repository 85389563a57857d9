/*
 * Reads the nickname characteristic and decodes its raw bytes as UTF-8 text.
 */
using System.Text;
using System.Threading.Tasks;
using CacheDataProvider.Table;
using Plugin.BLE.Abstractions.Contracts;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Setting
{
    class SyvoTorNickName : CharacteristicBase
    {

        public SyvoTorNickName(ICharacteristic characteristic) : base(characteristic)
        {
        }

        public async Task<string> ReadSyvoTorNickNameAsync()
        {
            var encode = Encoding.UTF8;
            var bytes = await ReadCharacteristicAsync(TaskPriority.Middle);
            // The reply is decoded with no empty check. An empty reply gives an empty string, and
            // Encoding.UTF8 replaces invalid byte sequences with U+FFFD instead of throwing.
            return encode.GetString(bytes);
        }
    }
}
