/*
 * Starts a logout through an indication and maps byte 0 of the indicated value to an ERROR_CODE.
 * It calls IndicateAsync the same way as the login characteristic, with UNKNOWN_ERROR and
 * TIME_OUT, a count of 1, and a shorter 15000 ms limit.
 */
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

using DeviceApp.Common;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Setting
{
    class SyvoTorLogout : SerializedCharacteristicBase
    {
        static readonly int ErrorCodeIdx = 0;

        public SyvoTorLogout(ICharacteristic characteristic) : base(characteristic)
        {
        }

        public Task<ERROR_CODE> LogoutSyvoTorAsync()
        {
            return IndicateAsync(ERROR_CODE.UNKNOWN_ERROR, ERROR_CODE.TIME_OUT, null,
                                 characteristicUpdatedEventArgs =>
                                 {
                                     // Only byte 0 of the updated value is read, and any further
                                     // bytes are ignored.
                                     return EnumUtility.FindFirstOrDefault<ERROR_CODE>(characteristicUpdatedEventArgs.Characteristic.Value[ErrorCodeIdx]);
                                 }, GetType().Name, 15000 /* 15s */, 1);
        }
    }
}
