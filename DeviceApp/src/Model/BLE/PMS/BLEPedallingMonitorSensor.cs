/*
 * Represents one discovered BLE device as a pedalling monitor sensor record, taking its identity
 * from the device and keeping one wrapper per recognised GATT service in a dictionary keyed by
 * service UUID. InitializeAsync has to run first: it lists the device's services and their
 * characteristics through PMSTaskSerializer.Run and fills the dictionary. Every other operation
 * looks up its wrapper with GetService and forwards the call, doing nothing or returning a
 * fallback value when that service is missing. Dispose disposes the wrappers and empties the
 * dictionary, so later operations act as if no service was found until InitializeAsync fills it
 * again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using DeviceApp.Model.BLE.PMS.Service;
using CacheDataProvider;
using CacheDataProvider.Table;


namespace DeviceApp.Model.BLE.PMS
{
    using Common = global::DeviceApp.Common;

    /// <summary>
    /// A BLE pedalling monitor sensor that owns one wrapper per recognised GATT service, keyed by
    /// service UUID.
    /// </summary>
    internal class BLEPedallingMonitorSensor : CacheDataProvider.Table.DeviceAppPedallingMonitorSensorTable
    {
        public IAdapter BleAdapter { get; }
        public IDevice BleDevice { get; }
        /// <summary>
        /// Handed unchanged to each service wrapper that InitializeAsync creates.
        /// </summary>
        protected PedallingMonitorSensorBLEAccessor BLEAccessor;

        /// <summary>
        /// Holds only the maintenance, live pedalling and device information services, at most one
        /// wrapper per UUID.
        /// </summary>
        protected Dictionary<Guid, PedallingMonitorSensorService> PMSServices;

        public BLEPedallingMonitorSensor(PedallingMonitorSensorBLEAccessor bleAccessor,
                                            IAdapter bleAdapter,
                                            IDevice bleDevice,
                                            CacheDataProvider.SENSOR_TYPE sensorType,
                                            CacheDataProvider.PMS_MODEL model
                                        )
        {
            // Created before the device is read, so Dispose, which the finalizer also calls, finds
            // a dictionary even if a later line here throws.
            this.PMSServices = new Dictionary<Guid, PedallingMonitorSensorService>();
            this.BLEAccessor = bleAccessor;
            this.BleAdapter = bleAdapter;
            this.BleDevice = bleDevice;

            /* Basic Properties setting */
            this.BleID = bleDevice.Id.ToString();
            // DeviceID comes from the advertised name, which can be null or empty for some
            // devices.
            this.DeviceID = bleDevice.Name;
            // Sensor type and model come from the caller, not from the device.
            this.SensorType = sensorType;
            this.PMSModel = model;
        }
        /// <summary>
        /// The finalizer calls Dispose, which touches managed service objects that may already be
        /// finalised.
        /// </summary>
        ~BLEPedallingMonitorSensor()
        {
            this.Dispose();
        }

        public void Dispose()
        {
            // Runs without a disposed flag. A second call, for example from the finalizer after an
            // explicit Dispose, finds the dictionary already cleared and disposes nothing twice.
            foreach (var service in this.PMSServices.Values)
            {
                service.Dispose();
            }
            // After clearing, GetService returns null for every UUID, so the forwarding methods
            // fall back to their no-service results.
            this.PMSServices.Clear();
        }

        /// <summary>
        /// Discovers services and wraps the maintenance, live pedalling and device information
        /// services. Unknown services are ignored. Every BLE call goes through the serializer.
        /// </summary>
        public async Task InitializeAsync()
        {
            var services = await PMSTaskSerializer.Run((canceller) =>
            {
                return BleDevice.GetServicesAsync();
            });
            // Services are handled one at a time. If a characteristic fetch throws, the loop
            // stops, but the services added so far stay registered, and a later call adds only the
            // missing ones.
            foreach (var service in services)
            {
                Common.Logger.D($"Service UUID : {service.Id.ToString()}");
                // Makes repeated initialisation skip services it already has instead of throwing
                // on a duplicate key.
                if (this.PMSServices.ContainsKey(service.Id))
                {
                    Common.Logger.D($"already exist : {service.Id.ToString()}");
                    continue;
                }

                // Guid equality compares the value, so any Guid instance with the same UUID
                // matches.
                if (service.Id.Equals(PedallingMonitorSensorBLEUUID.MaintenanceServiceUUID))
                {
                    // Characteristics are fetched as a separate serialized operation for each
                    // service, after the service list call has returned.
                    this.PMSServices.Add(service.Id, new MaintenanceService(this.BLEAccessor, this, service, await PMSTaskSerializer.Run((canceller)=>{
                        return service.GetCharacteristicsAsync();
                    })));
                }
                else if (service.Id.Equals(PedallingMonitorSensorBLEUUID.LivePedallingServiceUUID))
                {
                    this.PMSServices.Add(service.Id, new LivePedallingService(this.BLEAccessor, this, service, await PMSTaskSerializer.Run((canceller) =>
                    {
                        return service.GetCharacteristicsAsync();
                    })));
                }
                else if (service.Id.Equals(PedallingMonitorSensorBLEUUID.DeviceInformationServiceUUID))
                {
                    this.PMSServices.Add(service.Id, new DeviceInformationService(this.BLEAccessor, this, service, await PMSTaskSerializer.Run((canceller) =>
                    {
                        return service.GetCharacteristicsAsync();
                    })));
                }
            }
        }

        /// <summary>
        /// Returns null when the service was not discovered. The cast throws if T does not match
        /// the stored type.
        /// </summary>
        public T GetService<T>(Guid uuid) where T : PedallingMonitorSensorService
        {
            if(this.PMSServices.ContainsKey(uuid))
            {
                // The wrapper type was chosen by UUID in InitializeAsync, so a caller must pair
                // each UUID constant with the class created for it.
                return (T)this.PMSServices[uuid];
            }
            return null;
        }

		/// <summary>
		/// Does nothing when the live pedalling service is missing, and the returned task completes
		/// without contacting the device. The other forwarding methods that return a plain Task
		/// behave the same way.
		/// </summary>
		public async Task StartLivePedallingAsync()
		{
            var service = this.GetService<LivePedallingService>(PedallingMonitorSensorBLEUUID.LivePedallingServiceUUID);
            if ( service != null)
            {
                await service?.StartLivePedallingAsync();
            }
        }

		public async Task StopLivePedallingAsync()
		{
            var service = this.GetService<LivePedallingService>(PedallingMonitorSensorBLEUUID.LivePedallingServiceUUID);
            if (service != null)
            {
                await service?.StopLivePedallingAsync();
            }
        }

		/// <summary>
		/// Uses the same live pedalling service as live pedalling itself, so both are available or
		/// neither is.
		/// </summary>
		public async Task StartForcePreviewAsync()
		{
            var service = this.GetService<LivePedallingService>(PedallingMonitorSensorBLEUUID.LivePedallingServiceUUID);
            if (service != null)
            {
                await service?.StartForcePreviewAsync();
            }
        }

		public async Task StopForcePreviewAsync()
		{
            var service = this.GetService<LivePedallingService>(PedallingMonitorSensorBLEUUID.LivePedallingServiceUUID);
            if (service != null)
            {
                await service?.StopForcePreviewAsync();
            }
        }

		/// <summary>
		/// Forwards to the live pedalling service. Any result of the calibration reaches callers
		/// through that service, not through this method's task.
		/// </summary>
		public async Task ZeroCalibrationAsync()
		{
            var service = this.GetService<LivePedallingService>(PedallingMonitorSensorBLEUUID.LivePedallingServiceUUID);
            if (service != null)
            {
                await service?.ZeroCalibrationAsync();
            }
        }

		/// <summary>
		/// Forwards to the device information service. Nothing is returned here, so any values read
		/// reach callers through that service.
		/// </summary>
		public async Task ReadDeviceInformationAsync()
		{
            var service = this.GetService<DeviceInformationService>(PedallingMonitorSensorBLEUUID.DeviceInformationServiceUUID);
            if (service != null)
            {
                await service?.ReadDeviceInformationAsync();
            }
        }

		/// <summary>
		/// Reports an unknown battery status when the maintenance service is absent.
		/// </summary>
		public async Task<BATTERY_STATUS> ReadBatteryLevelAsync()
		{
            var service = this.GetService<MaintenanceService>(PedallingMonitorSensorBLEUUID.MaintenanceServiceUUID);
            if (service != null)
            {
                // Awaiting the service call passes its exceptions on to the caller. Only a missing
                // service leads to UNKNOWN.
                return await service.ReadBatteryLevelAsync();
            }
            return BATTERY_STATUS.UNKNOWN;
        }

        /// <summary>
        /// Forwards to the maintenance service. Progress and results reach callers through that
        /// service.
        /// </summary>
        public async Task StartMagnetCalibrationAsync()
		{
            var service = this.GetService<MaintenanceService>(PedallingMonitorSensorBLEUUID.MaintenanceServiceUUID);
            if (service != null)
            {
                await service.StartMagnetCalibrationAsync();
            }
        }

        /// <summary>
        /// The cancel flag is passed on unchanged to the maintenance service.
        /// </summary>
        public async Task StopMagnetCalibrationAsync(bool cancel)
		{
            var service = this.GetService<MaintenanceService>(PedallingMonitorSensorBLEUUID.MaintenanceServiceUUID);
            if (service != null)
            {
                await service.StopMagnetCalibrationAsync(cancel);
            }
        }
        
        /// <summary>
        /// Reports UNKNOWN when the maintenance service is absent.
        /// </summary>
        public async Task<PMS_DETAIL_MODE> ReadModeAsync()
		{
            var service = this.GetService<MaintenanceService>(PedallingMonitorSensorBLEUUID.MaintenanceServiceUUID);
            if (service != null)
            {
                return await service.ReadModeAsync();
            }
            return PMS_DETAIL_MODE.UNKNOWN;
        }
        
        /// <summary>
        /// The mode and the ANT device ID are forwarded unchanged. Without the maintenance service,
        /// the call does nothing and no mode change is attempted.
        /// </summary>
        public async Task ChangeModeAsync(PMS_MODE mode, string antDeviceId)
		{
            var service = this.GetService<MaintenanceService>(PedallingMonitorSensorBLEUUID.MaintenanceServiceUUID);
            if (service != null)
            {
                await service.ChangeModeAsync(mode, antDeviceId);
            }
        }


        /// <summary>
        /// Returns null without the maintenance service.
        /// </summary>
        public async Task<MaintenanceInfo> GetMaintenanceInfoAsync()
		{
            var service = this.GetService<MaintenanceService>(PedallingMonitorSensorBLEUUID.MaintenanceServiceUUID);
            if (service != null)
            {
                // Whatever the service returns, including null, is passed straight through, so a
                // null result does not always mean the service is missing.
                return await service?.GetMaintenanceInfoAsync();
            }

            return null;
        }

		/// <summary>
		/// Returns an empty string without the device information service.
		/// </summary>
		public async Task<string> ReadSerialNumberAsync()
		{
            var service = this.GetService<DeviceInformationService>(PedallingMonitorSensorBLEUUID.DeviceInformationServiceUUID);
            if (service != null)
            {
                return await service?.ReadSerialNumberAsync();
            }
            // Callers cannot tell a missing service from an empty serial number, because both
            // yield an empty string.
            return string.Empty;
        }
    }
}
