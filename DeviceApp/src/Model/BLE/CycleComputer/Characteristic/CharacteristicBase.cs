/*
 * Base class for a Bluetooth LE characteristic of the cycle computer, built on Plugin.BLE. It
 * reads and writes the characteristic's value, writes command parameters into descriptors found by
 * fixed GUIDs, and reads result descriptors that report an ERROR_CODE. Every GATT call goes
 * through TaskSerializer.Run. The read and write helpers first check that the device is connected,
 * then make up to three attempts when an attempt times out. When all attempts time out they return
 * an empty array, false, or nothing at all, so a failure does not surface as an exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer.Data;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;

namespace DeviceApp.Model.BLE.CycleComputer.Characteristic
{
    public abstract class CharacteristicBase
    {
        protected static readonly double Resolution = 10;
        /// <summary>
        /// Bits per byte, used by ConvertToByteArray to size the output array.
        /// </summary>
        protected static readonly int BitsOfByte = 8;
        protected static readonly int WidthOf1Byte = 1;
        protected static readonly int WidthOf2Byte = 2;
        protected static readonly int WidthOf4Byte = 4;
        protected static readonly int WidthOf6Byte = 6;
        protected static readonly int WidthOf8Byte = 8;

        private static readonly Guid WriteResultDescriptorUUID = Guid.Parse("30a822cc-8b31-11e8-9eb6-529269fb1459");
        private static readonly Guid SensorSelectDescriptorUUID = Guid.Parse("58c55ec7-9942-4219-8320-2d29305cd98b");
        private static readonly Guid ResetDescriptorUUID = Guid.Parse("7720c7fb-9228-428e-9e81-8c207db28bba");
        private static readonly Guid FileNameDescriptorUUID = Guid.Parse("5adb4324-d153-4880-a822-5efece12a684");
        private static readonly Guid FileTypeDescriptorUUID = Guid.Parse("4fabbc7d-e5eb-4a04-9a5d-781be246293f");
        private static readonly Guid WifiAccessPointNameDescriptorUUID = Guid.Parse("573415f9-1842-4df0-88a3-26ccd32b0e22");
        private static readonly Guid WifiPasswordDescriptorUUID = Guid.Parse("616bfff4-48bb-4911-b39f-65ec19e5f216");
        private static readonly Guid AreaDescriptorUUID = Guid.Parse("ab51b1cf-090f-448a-b650-2de9914a20b3");
        private static readonly Guid ContinentDescriptorUUID = Guid.Parse("2ee2222f-d5b0-485f-9565-5d306c060439");
        private static readonly Guid PartnerChannelDescriptorUUID = Guid.Parse("a9d4b89b-96c2-4634-b4aa-573892b6ccda");
        private static readonly Guid PartnerDeviceDescriptorUUID = Guid.Parse("45253791-d0c2-4185-b8a9-44ec6d0f9c03");
        private static readonly Guid VersionDescriptorUUID = Guid.Parse("9deed786-2511-4a69-96ef-93ee40885298");
        private static readonly Guid UUIDDescriptorUUID = Guid.Parse("32352038-1baa-46f8-9273-09673ebcde69");
        private static readonly Guid LightSelectDescriptorUUID = Guid.Parse("ac94d8ed-7c66-4b97-be97-9a06b3c7641e");
        private static readonly Guid ConditionsDescriptorUUID = Guid.Parse("9600dc24-4c04-420b-8f36-13607a1fd385");
        private static readonly Guid GenericWriteResultDescriptorUUID = Guid.Parse("22910df7-c4cb-4724-a07f-84d5508d8556");

        /// <summary>
        /// The single byte that WriteResetAsync writes into the reset descriptor.
        /// </summary>
        private static readonly byte ResetCode = 1;

        protected ICharacteristic Characteristic { get; }

        /// <summary>
        /// The device is taken fresh from the characteristic's service on each access, so it is
        /// never cached in this object.
        /// </summary>
        protected IDevice Device => Characteristic.Service.Device;

        public CharacteristicBase(ICharacteristic characteristic)
        {
            Characteristic = characteristic;
        }

        /// <summary>
        /// Packs the bits eight to a byte, following BitArray.CopyTo: bit 0 becomes the least
        /// significant bit of byte 0. For example, 16 bits with only bit 9 set give { 0x00, 0x02 }.
        /// </summary>
        protected static byte[] ConvertToByteArray(BitArray bitArray)
        {
            var byteArray = new byte[bitArray.Count / BitsOfByte];
            bitArray.CopyTo(byteArray, 0);
            return byteArray;
        }

        protected static bool IsEmptyArray(byte[] bytes) => bytes.Length == 0;

        /// <summary>
        /// Reads the WriteResult descriptor. A descriptor that cannot be found gives
        /// DESCRIPTOR_NOT_FOUND. A read that yields nothing gives CONNECTION_FAILED, which covers
        /// both a failed connection check and three timeouts.
        /// </summary>
        protected async Task<ERROR_CODE> GetErrorCode()
        {
            var descriptor = await GetDescriptor(WriteResultDescriptorUUID);
            if (descriptor == null)
            {
                return ERROR_CODE.DESCRIPTOR_NOT_FOUND;
            }

            var bytes = await ReadDescriptorAsync(descriptor, TaskPriority.Middle);
            if (bytes == null || IsEmptyArray(bytes))
            {
                return ERROR_CODE.CONNECTION_FAILED;
            }

            // Only the first byte is converted to ERROR_CODE, by FindFirstOrDefault. Any further
            // bytes are ignored.
            var ret = bytes[0].FindFirstOrDefault<ERROR_CODE>();
            Logger.D($"Descriptor : Read WriteResult(ErrorCode:{ret})");

            return ret;
        }

        /// <summary>
        /// The enum is cast to a single byte. If GetDescriptor returns null, WriteDescriptorAsync
        /// returns without writing anything, and this method still completes normally.
        /// </summary>
        protected async Task WriteSensorTypeAsync(SENSOR_TYPE sensorType)
        {
            var descriptor = await GetDescriptor(SensorSelectDescriptorUUID);

            Logger.D($"Descriptor : SensorSelect(Type:{sensorType}).");

            await WriteDescriptorAsync(descriptor, new byte[] { (byte)sensorType }, TaskPriority.Middle);
        }

        protected async Task WriteResetAsync()
        {
            var descriptor = await GetDescriptor(ResetDescriptorUUID);

            Logger.D($"Descriptor : Reset.");

            await WriteDescriptorAsync(descriptor, new byte[] { ResetCode }, TaskPriority.Middle);
        }

        /// <summary>
        /// Sends the name as raw UTF-8 bytes, with no length prefix and no terminator, so the
        /// descriptor value holds only the text.
        /// </summary>
        protected async Task WriteFilenameAsync(string filename)
        {
            var descriptor = await GetDescriptor(FileNameDescriptorUUID);

            Logger.D($"Descriptor : FileName(Name:{filename}).");

            await WriteDescriptorAsync(descriptor, Encoding.UTF8.GetBytes(filename), TaskPriority.Middle);
        }

        protected async Task WriteFileTypeAsync(int fileType)
        {
            // The cast keeps only the low 8 bits of the int. For example, 257 is sent as 0x01.
            var fileTypeBytes = new byte[] { (byte)fileType };
            var descriptor = await GetDescriptor(FileTypeDescriptorUUID);

            Logger.D($"Descriptor : FileType(Type:{fileType}).");

            await WriteDescriptorAsync(descriptor, fileTypeBytes, TaskPriority.Middle);
        }

        protected async Task WriteWifiAccessPointNameAsync(string name)
        {
            var descriptor = await GetDescriptor(WifiAccessPointNameDescriptorUUID);

            Logger.D($"Descriptor : AccessPoint(Name:{name})");

            await WriteDescriptorAsync(descriptor, Encoding.UTF8.GetBytes(name), TaskPriority.Middle);
        }

        protected async Task WriteWifiPasswordAsync(string password)
        {
            var descriptor = await GetDescriptor(WifiPasswordDescriptorUUID);

            // This log line carries no value, unlike the log lines of the other writes.
            Logger.D($"Descriptor : Password.");

            await WriteDescriptorAsync(descriptor, Encoding.UTF8.GetBytes(password), TaskPriority.Middle);
        }

        /// <summary>
        /// The payload is the bytes of FileSize from BitConverter, in the platform's byte order,
        /// followed directly by the UTF-8 MapName. The log shows AreaName, but AreaName is not part
        /// of the payload.
        /// </summary>
        protected async Task WriteAreaAsync(DownloadedMapsTable mapsTable)
        {
            var areaBytesList = new List<byte>();
            areaBytesList.AddRange(BitConverter.GetBytes(mapsTable.FileSize));
            areaBytesList.AddRange(Encoding.UTF8.GetBytes(mapsTable.MapName));
            var descriptor = await GetDescriptor(AreaDescriptorUUID);

            Logger.D($"Descriptor : Area(Name:{mapsTable.AreaName}).");

            await WriteDescriptorAsync(descriptor, areaBytesList.ToArray(), TaskPriority.Middle);
        }

        protected async Task WriteContinentAsync(string continentName)
        {
            var descriptor = await GetDescriptor(ContinentDescriptorUUID);

            Logger.D($"Descriptor : Continent({continentName})");

            await WriteDescriptorAsync(descriptor, Encoding.UTF8.GetBytes(continentName), TaskPriority.Middle);
        }

        /// <summary>
        /// The channel is cast to one byte, so 300 would be sent as 44 (300 − 256).
        /// </summary>
        protected async Task WritePartnerChannelAsync(int channel)
        {
            var descriptor = await GetDescriptor(PartnerChannelDescriptorUUID);

            Logger.D($"Descriptor : PartnerChannel({channel})");

            await WriteDescriptorAsync(descriptor, new byte[] { (byte)channel }, TaskPriority.Middle);
        }

        /// <summary>
        /// The payload is BitConverter's bytes for DeviceNumber followed by the UTF-8 Address, with
        /// no separator between them.
        /// </summary>
        protected async Task WritePartnerDeviceAsync(PartnerChannelData partnerData)
        {
            var deviceBytes = new List<byte>();
            deviceBytes.AddRange(BitConverter.GetBytes(partnerData.DeviceNumber));
            deviceBytes.AddRange(Encoding.UTF8.GetBytes(partnerData.Address));
            var descriptor = await GetDescriptor(PartnerDeviceDescriptorUUID);

            Logger.D($"Descriptor : PartnerDevice.");

            await WriteDescriptorAsync(descriptor, deviceBytes.ToArray(), TaskPriority.Middle);
        }

        protected async Task WriteVersionAsync(string version)
        {
            var descriptor = await GetDescriptor(VersionDescriptorUUID);

            Logger.D($"Descriptor : Version({version})");

            await WriteDescriptorAsync(descriptor, Encoding.UTF8.GetBytes(version), TaskPriority.Middle);
        }

        /// <summary>
        /// A short becomes two bytes in the platform's byte order. For example, 258 is sent as 02
        /// 01 on a little-endian device.
        /// </summary>
        protected async Task WriteConditionsAsync(short InfoType)
        {
            var descriptor = await GetDescriptor(ConditionsDescriptorUUID);

            Logger.D($"Descriptor : Conditions(InfoType:{InfoType})");

            await WriteDescriptorAsync(descriptor, BitConverter.GetBytes(InfoType), TaskPriority.Middle);
        }

        /// <summary>
        /// Mirrors GetErrorCode but reads the GenericWriteResult descriptor. It wraps the code in
        /// GenericWriteResultData and has no separate DESCRIPTOR_NOT_FOUND result.
        /// </summary>
        protected async Task<GenericWriteResultData> GetGenericErrorCode(short InfoType)
        {
            var descriptor = await GetDescriptor(GenericWriteResultDescriptorUUID);

            Logger.D($"Descriptor : WriteResult.");
            var bytes = await ReadDescriptorAsync(descriptor, TaskPriority.Middle);
            // As in GetErrorCode, a missing descriptor or exhausted retries gives an empty array,
            // which is reported as a connection failure rather than parsed.
            if (bytes == null || IsEmptyArray(bytes))
            {
                return new GenericWriteResultData(ERROR_CODE.CONNECTION_FAILED);
            }
            return new GenericWriteResultData(bytes[0].FindFirstOrDefault<ERROR_CODE>());
        }

        protected async Task WriteUUIDAsync(string uuid)
        {
            var descriptor = await GetDescriptor(UUIDDescriptorUUID);

            Logger.D($"Descriptor : UUID({uuid})");

            await WriteDescriptorAsync(descriptor, Encoding.UTF8.GetBytes(uuid), TaskPriority.Middle);
        }

        /// <summary>
        /// Descriptor lookup goes through TaskSerializer like the reads and writes, so it runs in
        /// the same serialized sequence.
        /// </summary>
        private Task<IDescriptor> GetDescriptor(Guid guid)
        {
            return TaskSerializer.Run(canceller => Characteristic.GetDescriptorAsync(guid));
        }

        protected async Task WriteLightSelectAsync(int lightId)
        {
            var descriptor = await GetDescriptor(LightSelectDescriptorUUID);

            Logger.D($"Descriptor : Light Select({lightId})");

            await WriteDescriptorAsync(descriptor, new byte[] { (byte)lightId }, TaskPriority.Middle);
        }

        /// <summary>
        /// Subscribing to and unsubscribing from notifications are serialized like the other GATT
        /// operations, with no connection check and no retry.
        /// </summary>
        protected Task StartUpdatesAsync()
        {
            return TaskSerializer.Run(canceller => Characteristic.StartUpdatesAsync());
        }

        protected Task StopUpdatesAsync()
        {
            return TaskSerializer.Run(canceller => Characteristic.StopUpdatesAsync());
        }

        /// <summary>
        /// Makes up to three attempts, each limited by the given timeout. With the default of 3 s,
        /// that is about 9 s in the worst case before an empty array is returned. Only a
        /// TimeoutException causes another attempt.
        /// </summary>
        protected async Task<byte[]> ReadCharacteristicAsync(TimeSpan timeout, TaskPriority priority = TaskPriority.Middle)
        {
            const int count = 3;

            for (var retry = 0; retry < count; retry++)
            {
                try
                {
                    var device = Characteristic.Service.Device;
                    // The connection state is checked again before every attempt, because the
                    // device may drop between retries.
                    if (device.State == DeviceState.Connected)
                    {
                        var value = await TaskSerializer.Run(canceller => Characteristic.ReadAsync(canceller.Token), timeout, priority);

                        return value;
                    }
                    else
                    {
                        // This exception is not a TimeoutException, so it is not caught here. It
                        // leaves the method on the first disconnected attempt, with no retry.
                        throw new Exception($"Device is not connected [{device}]");
                    }
                }
                catch (TimeoutException e)
                {
                    Logger.W(e.Message);
                }
            }

            return new byte[0];
        }

        protected Task<byte[]> ReadCharacteristicAsync(TaskPriority priority = TaskPriority.Middle) => ReadCharacteristicAsync(TimeSpan.FromSeconds(3), priority);

        /// <summary>
        /// Returns true as soon as WriteAsync reports success. A false result and a timeout both
        /// lead to another attempt, and false is returned after three failures.
        /// </summary>
        protected async Task<bool> WriteCharacteristicAsync(byte[] values, TimeSpan timeout, TaskPriority priority = TaskPriority.Middle)
        {
            const int count = 3;

            for (var retry = 0; retry < count; retry++)
            {
                try
                {
                    var device = Characteristic.Service.Device;
                    if (device.State == DeviceState.Connected)
                    {
                        if (await TaskSerializer.Run(canceller => Characteristic.WriteAsync(values, canceller.Token), timeout, priority))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        throw new Exception($"Device is not connected [{device}]");
                    }
                }
                catch (TimeoutException e)
                {
                    Logger.W(e.Message);
                }
            }

            return false;
        }

        /// <summary>
        /// Writes use a 2 s timeout per attempt, shorter than the 3 s default for reads.
        /// </summary>
        protected Task<bool> WriteCharacteristicAsync(byte[] values, TaskPriority priority = TaskPriority.Middle) => WriteCharacteristicAsync(values, TimeSpan.FromSeconds(2), priority);

        /// <summary>
        /// Static, because it works only from the descriptor, walking Characteristic.Service.Device
        /// for the connection check. A null descriptor gives an empty array, which callers treat
        /// like a failed read.
        /// </summary>
        private static async Task<byte[]> ReadDescriptorAsync(IDescriptor descriptor, TaskPriority priority = TaskPriority.Middle)
        {
            if (descriptor == null)
            {
                return new byte[0];
            }

            const int count = 3;

            for (var retry = 0; retry < count; retry++)
            {
                try
                {
                    var device = descriptor.Characteristic.Service.Device;
                    if (device.State == DeviceState.Connected)
                    {
                        var value = await TaskSerializer.Run(canceller => descriptor.ReadAsync(canceller.Token), TimeSpan.FromSeconds(3), priority);
                        return value;
                    }
                    else
                    {
                        throw new Exception($"Device is not connected [{device}]");
                    }
                }
                catch (TimeoutException e)
                {
                    Logger.W(e.Message);
                }
            }

            return new byte[0];
        }

        /// <summary>
        /// A null descriptor is skipped silently. After three timeouts the method also returns
        /// normally, so a caller only learns the outcome by reading a result descriptor.
        /// </summary>
        private static async Task WriteDescriptorAsync(IDescriptor descriptor, byte[] values, TaskPriority priority = TaskPriority.Middle)
        {
            if (descriptor == null)
            {
                return;
            }

            const int count = 3;

            for (var retry = 0; retry < count; retry++)
            {
                try
                {
                    var device = descriptor.Characteristic.Service.Device;
                    if (device.State == DeviceState.Connected)
                    {
                        await TaskSerializer.Run(canceller => descriptor.WriteAsync(values, canceller.Token), TimeSpan.FromSeconds(3), priority);
                        // The loop is left after the first write that does not time out, so a
                        // successful write is never repeated.
                        break;
                    }
                    else
                    {
                        throw new Exception($"Device is not connected [{device}]");
                    }
                }
                catch (TimeoutException e)
                {
                    Logger.W(e.Message);
                }
            }
        }
    }
}
