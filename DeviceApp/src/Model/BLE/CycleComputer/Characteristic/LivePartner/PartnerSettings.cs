/*
 * Sets the partner number for a channel by writing a two-byte command, channel first, then partner
 * number, and returns the write result.
 */
using System.Threading.Tasks;
using DeviceApp.Common;
using Plugin.BLE.Abstractions.Contracts;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.LivePartner
{
    /// <summary>
    /// ライブパートナー - パートナーセット
    /// </summary>
    /// <remarks>
    /// Partner_Settings_(27)_UUID
    /// </remarks>
    internal class PartnerSettings : CharacteristicBase
    {
        public PartnerSettings(ICharacteristic characteristic) : base(characteristic)
        {
        }

        /// <summary>
        /// パートナー番号セット
        /// </summary>
        /// <param name="channel">チャンネル</param>
        /// <param name="partnerNumber">パートナー番号</param>
        public async Task<bool> ChangePartnerNumberAsync(int channel, int partnerNumber)
        {
            Logger.D($"[{Device.Name}:{Device.Id}] Write {GetType().Name}.");
            // Each int is cast to byte, keeping only its low 8 bits; for example, 300 becomes 44.
            return await WriteCharacteristicAsync(new byte[] {(byte) channel, (byte) partnerNumber});
        }
    }
}
