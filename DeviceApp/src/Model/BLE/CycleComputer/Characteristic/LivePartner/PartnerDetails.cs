/*
 * Reads the details of a live partner on one channel. Under UsingSemaphore, the channel is written
 * first and the characteristic is then read and parsed into a PartnerTable. Flags come from bits
 * of byte 0 and the channel id from byte 1. The device number, partner number and name are taken
 * from the remaining bytes only when the entry is enabled.
 */
using System.Collections;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.LivePartner
{
    /// <summary>
    /// ライブパートナー - パートナー詳細
    /// </summary>
    /// <remarks>
    /// Partner_Details_(26)_UUID
    /// </remarks>
    internal class PartnerDetails : SerializedCharacteristicBase
    {
        public PartnerDetails(ICharacteristic characteristic) : base(characteristic)
        {
        }

        /// <summary>
        /// パートナー詳細読込
        /// </summary>
        /// <param name="channel">チャンネル</param>
        public async Task<PartnerTable> ReadPartnerDetailsAsync(int channel) => await UsingSemaphore(async () =>
        {
            // The channel write must complete before the read, and both happen inside the same
            // semaphore-guarded sequence.
            await WritePartnerChannelAsync(channel);

            Logger.D($"[{Device.Name}:{Device.Id}] Read {GetType().Name}.");

            var value = await ReadCharacteristicAsync();
            // An empty value returns null instead of a table.
            if (IsEmptyArray(value))
            {
                return null;
            }

            // Flags example: a byte 0 of 0x05 gives Enable true, Connected false and the coach bit
            // set, so Type becomes COARCH.
            var bitArray = new BitArray(value.Take(WidthOf1Byte).ToArray());
            var n = new PartnerTable
            {
                Enable   = bitArray[EnableIdx],
                Connected = bitArray[ConnectedIdx],
                Type      = bitArray[CoachIdx] ? PARTNER_TYPE.COARCH : PARTNER_TYPE.PARTNER,
                ChannelID = value[ChannelIdx],
            };

            // When the entry is not enabled, DeviceNumber, PartnerNumber and Name keep the
            // PartnerTable defaults, and the bytes after index 1 are not read.
            if (n.Enable)
            {
                // Layout: bytes 2-5 hold an Int32 in the platform's byte order, byte 6 the partner
                // number, and bytes 7 onward the UTF-8 name. For example, a 15-byte value gives an
                // 8-byte name.
                n.DeviceNumber  = System.BitConverter.ToInt32(value, DeviceNumberIdx);
                n.PartnerNumber = value[PartnerNumberIdx];
                n.Name          = Encoding.UTF8.GetString(value, NameIdx, value.Length - NameIdx);
            }

            return n;
        });

        /// <summary>
        /// EnableIdx, ConnectedIdx and CoachIdx are bit positions within byte 0, while ChannelIdx
        /// and the offsets after it index bytes of the whole value, so ConnectedIdx and ChannelIdx
        /// share the number 1 for different things.
        /// </summary>
        private static readonly int EnableIdx = 0;
        private static readonly int ConnectedIdx = 1;
        private static readonly int CoachIdx = 2;
        private static readonly int ChannelIdx = 1;
        private static readonly int DeviceNumberIdx = 2;
        private static readonly int PartnerNumberIdx = 6;
        private static readonly int NameIdx = 7;
    }
}
