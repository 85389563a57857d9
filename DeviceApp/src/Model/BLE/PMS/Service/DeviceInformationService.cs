/*
 * Reads the sensor's device information characteristics over BLE and decodes each one as a UTF-8
 * string. ReadDeviceInformationAsync reads the manufacturer name, hardware revision, firmware
 * revision, serial number and model number one after another. Each read is queued through
 * PMSTaskSerializer with a COMMAND_TIMEOUT-second limit, and each result is stored on PMS cast to
 * PedallingMonitorSensor. ReadSerialNumberAsync repeats only the serial read and returns the
 * string.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using DeviceApp.Common;
using CacheDataProvider.Table;

namespace DeviceApp.Model.BLE.PMS.Service
{
    // デバイス情報サービスクラス
    internal class DeviceInformationService : PedallingMonitorSensorService
    {
        // コンストラクタ
        public DeviceInformationService(PedallingMonitorSensorBLEAccessor bleAccessor, BLEPedallingMonitorSensor pms, IService service, IReadOnlyList<ICharacteristic> characteristics)
            : base(bleAccessor, pms, service, characteristics)
        {
        }

        /// <summary>
        /// The finalizer only forwards to Dispose, which has no cleanup of its own in this class.
        /// </summary>
        ~DeviceInformationService()
        {
            Dispose();
        }

        public override void Dispose()
        {
        }

        // デバイス情報の読み込み
        public async Task ReadDeviceInformationAsync()
        {
            // A failure stops the sequence at that read: values stored before it stay on the
            // sensor object, later ones keep what they held, and the method still completes
            // normally.
            try
            {
                // メーカ名称の読み込み
                ICharacteristic manufacturerChar = GetCharacteristic(PedallingMonitorSensorBLEUUID.ManufacturerNameUUID);
                // Each read waits its turn in PMSTaskSerializer, and this overload uses Middle
                // priority. ReadAsync is called without the cancellation source, so only the
                // serializer receives the timeout.
                byte[] manufacturerData = await PMSTaskSerializer.Run(
                    (canceller) => manufacturerChar.ReadAsync(),
                    TimeSpan.FromSeconds(COMMAND_TIMEOUT));
                ((PedallingMonitorSensor)PMS).ManufacturerName =
                    System.Text.Encoding.UTF8.GetString(manufacturerData);

                // ハードウェア・リビジョンの読み込み
                ICharacteristic hardwareChar = GetCharacteristic(PedallingMonitorSensorBLEUUID.HardwareRevisionUUID);
                byte[] hardwareData = await PMSTaskSerializer.Run(
                    (canceller) => hardwareChar.ReadAsync(),
                    TimeSpan.FromSeconds(COMMAND_TIMEOUT));
                ((PedallingMonitorSensor)PMS).HardwareVersion =
                    System.Text.Encoding.UTF8.GetString(hardwareData);

                // ファームウェア・リビジョンの読み込み
                ICharacteristic firmwareChar = GetCharacteristic(PedallingMonitorSensorBLEUUID.FirmwareRevisionUUID);
                // The bytes are decoded as UTF-8 with no trimming, so 0x31 0x2E 0x30 becomes "1.0"
                // and an empty read gives an empty string.
                byte[] firmwareData = await PMSTaskSerializer.Run(
                    (canceller) => firmwareChar.ReadAsync(),
                    TimeSpan.FromSeconds(COMMAND_TIMEOUT));
                ((PedallingMonitorSensor)PMS).FirmwareVersion =
                    System.Text.Encoding.UTF8.GetString(firmwareData);

                // シリアル番号の読み込み
                ICharacteristic serialChar = GetCharacteristic(PedallingMonitorSensorBLEUUID.SerialNumberUUID);
                byte[] serialData = await PMSTaskSerializer.Run(
                    (canceller) => serialChar.ReadAsync(),
                    TimeSpan.FromSeconds(COMMAND_TIMEOUT));
                ((PedallingMonitorSensor)PMS).SerialNumber =
                    System.Text.Encoding.UTF8.GetString(serialData);

                // モデル番号の読み込み
                ICharacteristic modelChar = GetCharacteristic(PedallingMonitorSensorBLEUUID.ModelNumberUUID);
                byte[] modelData = await PMSTaskSerializer.Run(
                    (canceller) => modelChar.ReadAsync(),
                    TimeSpan.FromSeconds(COMMAND_TIMEOUT));
                ((PedallingMonitorSensor)PMS).ModelNumber =
                    System.Text.Encoding.UTF8.GetString(modelData);
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so a caller cannot tell from the task
                // whether all five values were read.
                Logger.LogException(ex);
            }
        }

        // シリアル番号を読み込む
        public async Task<string> ReadSerialNumberAsync()
        {
            // シリアル番号の読み込み
            ICharacteristic serialChar = GetCharacteristic(PedallingMonitorSensorBLEUUID.SerialNumberUUID);
            // This method has no catch, so a failed or timed-out read faults the returned task,
            // and the caller must handle it.
            byte[] serialData = await PMSTaskSerializer.Run(
                (canceller) => serialChar.ReadAsync(),
                TimeSpan.FromSeconds(COMMAND_TIMEOUT));

            // The value is only returned; it is not written to the sensor's SerialNumber property.
            return System.Text.Encoding.UTF8.GetString(serialData);
        }
    }
}
