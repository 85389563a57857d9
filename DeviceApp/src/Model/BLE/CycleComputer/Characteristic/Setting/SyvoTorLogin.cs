/*
 * Starts a login through an indication on the characteristic and turns the first byte of the
 * indicated value into an ERROR_CODE. The exchange goes through IndicateAsync from
 * SerializedCharacteristicBase. Along with the parser, it is given ERROR_CODE.UNKNOWN_ERROR,
 * ERROR_CODE.TIME_OUT, a 60000 ms limit and a count of 1.
 */
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

using DeviceApp.Common;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic.Setting
{
    class SyvoTorLogin : SerializedCharacteristicBase
    {
        static readonly int ErrorCodeIdx = 0;

        public SyvoTorLogin(ICharacteristic characteristic) : base(characteristic)
        {
        }

        public Task<ERROR_CODE> LoginSyvoTorAsync()
        {
            return IndicateAsync(ERROR_CODE.UNKNOWN_ERROR, ERROR_CODE.TIME_OUT, null,
                                 characteristicUpdatedEventArgs =>
                                 {
                                     // Only byte 0 of the updated value is read, and any further
                                     // bytes are ignored.
                                     return EnumUtility.FindFirstOrDefault<ERROR_CODE>(characteristicUpdatedEventArgs.Characteristic.Value[ErrorCodeIdx]);
                                 }, GetType().Name, 60000 /* 60s */, 1);
        }
    }
}
