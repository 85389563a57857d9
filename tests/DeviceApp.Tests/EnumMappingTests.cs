using System;
using System.Threading;
using System.Threading.Tasks;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Model.BLE.CycleComputer.Data;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.StandIn;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace DeviceApp.Tests
{
    public class EnumMappingTests
    {
        // A characteristic that answers every read with one sensor-details record.
        class ReplyCharacteristic : StandInCharacteristic
        {
            readonly byte[] reply;
            public ReplyCharacteristic(IService service, byte[] reply) : base(Guid.NewGuid(), service) { this.reply = reply; }
            /// <summary>
            /// Every read returns the same array in an already completed task, so the parser gets
            /// the record without waiting on any link.
            /// </summary>
            public override Task<byte[]> ReadAsync(CancellationToken cancellationToken = default) => Task.FromResult(reply);
        }

        [Fact]
        public async Task LeftPedallingMonitorRecordIsReadAsPedallingMonitorSensor()
        {
            _ = TestApp.FirstScreen; // the BLE task queue posts each step to the phone's main thread
            var device = new StandInDevice(Guid.NewGuid(), "unit") { State = DeviceState.Connected };
            var service = new StandInService(Guid.NewGuid(), device);
            // Flags: enabled, connected, ANT, firmware and torque present; bike 1; sensor type 0x41
            // (PMS_L); battery 2; firmware 1234; torque -3; auto zero on; ANT id 12345; name "L".
            var record = new byte[] { 0x1B, 0x00, 1, 0x41, 2, 0xD2, 0x04, 0, 0, 0xFD, 1, 0x39, 0x30, (byte)'L' };
            var characteristic = new ReplyCharacteristic(service, record);
            // The parser should write the requested sensor type into this descriptor, and the
            // first assertion checks that it did.
            var sensorSelect = new StandInDescriptor(Guid.Parse("58c55ec7-9942-4219-8320-2d29305cd98b"), characteristic);
            characteristic.Descriptors.Add(sensorSelect);

            // GetType returns null when no type has this name, and CreateInstance then throws, so
            // a renamed parser fails here.
            var parserType = typeof(BikeSensorDetailsData).Assembly.GetType("DeviceApp.Model.BLE.CycleComputer.Characteristic.Bike.SensorDetails");
            var parser = Activator.CreateInstance(parserType, characteristic);
            var details = await (Task<BikeSensorDetailsData>)parserType.GetMethod("ReadSensorDetailsAsync").Invoke(parser, new object[] { 1, SENSOR_TYPE.PMS_L });

            Assert.Equal(new byte[] { 0x41 }, sensorSelect.Value);
            Assert.Equal(SENSOR_TYPE.PMS_L, details.SensorType);
            // Bytes 0xD2, 0x04 read little-endian give 1234, expected as 1.234; 0xFD read as a
            // signed byte is -3, expected as -0.3.
            Assert.Equal(1.234, details.FirmwareVersion, 3);
            Assert.Equal(-0.3, details.TorqueAdjust, 3);
            Assert.True(details.AutoZero);
            // Bytes 0x39, 0x30 read little-endian give 0x3039, which is 12345, expected as text.
            Assert.Equal("12345", details.DeviceID);
            Assert.Equal(DEVICE_STATUS.CONNECTED, details.DeviceStatus);

            // IsType needs this exact type, so a subclass or any other sensor table fails the
            // test.
            var table = Assert.IsType<BikePedallingMonitorSensorTable>(details.ToSensor(7, "maker", "model"));
            Assert.Equal("model", table.ModelNumber);
            Assert.Equal("1.234", table.FirmwareVersion);
            Assert.Equal(BATTERY_STATUS.GOOD, table.BatteryState);
        }
    }
}
