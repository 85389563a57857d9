/*
 * Base for a sensor's BLE service wrappers: it keeps the service, its device and its
 * characteristics keyed by UUID so subclasses can look them up and write to them. Writes run
 * through PMSTaskSerializer.Run with a 30-second limit, are logged with the caller's name and hex
 * payload, and a false result becomes an exception. Subclasses supply Dispose.
 */
using DeviceApp.Common;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace DeviceApp.Model.BLE.PMS.Service
{
    abstract class PedallingMonitorSensorService : IDisposable
    {
        protected PedallingMonitorSensorBLEAccessor BLEAccessor;

        protected readonly int COMMAND_TIMEOUT = 30;
        protected readonly int UPDATE_TIMEOUT = 15;

        protected IService Service;
        protected Dictionary<Guid, ICharacteristic> Characteristics;
        protected BLEPedallingMonitorSensor PMS;

        protected IDevice Device { get { return Service.Device; } }

        protected PedallingMonitorSensorService(PedallingMonitorSensorBLEAccessor bleAccessor, BLEPedallingMonitorSensor pms, IService service, IReadOnlyList<ICharacteristic> characteristics)
        {
            this.BLEAccessor = bleAccessor;
            this.PMS = pms;
            this.Service = service;
            // ToDictionary throws ArgumentException if two characteristics share an Id, so the
            // list must hold unique UUIDs.
            this.Characteristics = characteristics.ToDictionary(c => c.Id);
        }

        public ICharacteristic GetCharacteristic(Guid uuid)
        {
            if (Characteristics.TryGetValue(uuid, out var characteristic))
            {
                return characteristic;
            }
            else
            {
                // Callers get null rather than an exception for a UUID the service does not
                // expose.
                return null;
            }
        }

        public async Task<bool> WriteAsync(ICharacteristic characteristic, byte[] request, [CallerMemberName] string methodName = "")
        {
            var result = await PMSTaskSerializer.Run<bool>(canceller =>
            {
                return characteristic?.WriteAsync(request, canceller.Token);

            }, TimeSpan.FromSeconds(COMMAND_TIMEOUT));

            // BitConverter.ToString renders the payload as hyphenated hex, e.g. bytes 0x01, 0xA2
            // become 01-A2.
            Logger.I($"{methodName} WriteAsync[{Device.Name}] : value({BitConverter.ToString(request)}) : Return({result})");

            // A false write is turned into an exception, so a normal return is always true.
            if (result == false)
            {
                throw new InvalidOperationException($"[{Device.Name} can not write. Value({BitConverter.ToString(request)})");
            }

            return result;
        }

        abstract public void Dispose();
    }
}
