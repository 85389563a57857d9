/*
 * Manages the sensors paired to one bike on one cycle computer, reached over BLE and mirrored in
 * the local cache. For discovery, StartSearchSensorAsync subscribes to the accessor's
 * SensorDiscovered event and starts a scan. Matching discoveries are wrapped as sensor configs and
 * raised through DiscoveredSensorEvent until StopSearchSensorAsync unsubscribes.
 * GetSensorConfigables reads the sensor list, details, manufacturer and (for pedalling monitors)
 * model number from a connected device. It deletes and re-registers the bike's cached rows, then
 * returns what the cache holds. ConvertSensorConfigable maps each sensor type to its wrapper
 * class, and GetRegisteredSensor uses the same grouping to pick a table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CacheDataProvider;
using Table = CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.BLE.CycleComputer.Data;
using DeviceApp.Model.BLE.CycleComputer.EventArgs;
using DeviceApp.Model.DataProvider;

namespace DeviceApp.Model.CycleComputer.Config.Bikes
{
	public class BikeSensors
	{
		#region Property
		public int CycleComputerID { get; }
		public int BikeID { get; }
		public string BleID { get; }
		#endregion

		#region Valiable
		/// <summary>
		/// Both accessors are fetched once per instance when it is created; every method below
		/// works through these two.
		/// </summary>
		private readonly CacheDataProviderAccessor dataProvider = DataProviderAccessor.GetCacheDataProvider();
		private readonly ICycleComputerBLEAccessor bleAccessor = CycleComputerAccessor.GetBLEAccessor();
		/// <summary>
		/// True from a started scan until StopSearchSensorAsync, so repeated start calls neither
		/// rescan nor subscribe the handler twice, and stop only sends a stop request while a scan
		/// runs.
		/// </summary>
		private bool isStartSearch;
		#endregion

		#region Event
		public event EventHandler<ISensorConfigable> DiscoveredSensorEvent;
		#endregion

		#region Constructor
		public BikeSensors(
			int cycomId,
			int bikeId,
			string bleId
			)
		{
			CycleComputerID = cycomId;
			BikeID = bikeId;
			BleID = bleId;
		}
		#endregion

		#region public method
		/// <summary>
		/// On any exception the flag is cleared and the handler removed, so a later call can start
		/// a fresh search instead of being blocked by a stale flag.
		/// </summary>
		public async Task StartSearchSensorAsync()
		{
			try
			{
				if (!isStartSearch)
				{
					isStartSearch = true;
					// Subscribing before awaiting the start means a discovery raised while
					// StartSearchingSensorAsync is still running is already handled.
					bleAccessor.SensorDiscovered += BleAccessor_SensorDiscovered;
					await bleAccessor.StartSearchingSensorAsync(BleID);
				}
			}
			catch (Exception e)
			{
				Logger.LogException(e);
				isStartSearch = false;
				bleAccessor.SensorDiscovered -= BleAccessor_SensorDiscovered;
			}
		}

		/// <summary>
		/// The handler is removed in finally, so it is detached even when the stop request throws
		/// or no search was running.
		/// </summary>
		public async Task StopSearchSensorAsync()
		{
			try
			{
				if (isStartSearch)
				{
					isStartSearch = false;
					await bleAccessor.StopSearchingSensorAsync(BleID);
				}
			}
			catch (Exception e)
			{
				Logger.W(e.Message);
			}
			finally
			{
				bleAccessor.SensorDiscovered -= BleAccessor_SensorDiscovered;
			}
		}

		/// <summary>
		/// The accessor reports discoveries for every cycle computer, so events whose Id is not
		/// this BleID are ignored; with no listeners or an UNKNOWN type nothing is built or raised.
		/// </summary>
		private void BleAccessor_SensorDiscovered(object sender, SensorDiscoveredEventArgs e)
		{
			if (e.Id != BleID)
			{
				return;
			}

			Logger.I($"Find sensor #{e.DeviceID}:{e.SensorName} {e.SensorType}");

			// Copying the delegate to a local keeps the null check and the call on the same
			// handler list even if a listener unsubscribes in between.
			var eventHandler = DiscoveredSensorEvent;
			if (eventHandler != null && e.SensorType != SENSOR_TYPE.UNKNOWN)
			{
				var tableData = new Table.Sensor()
				{
					DeviceID = e.DeviceID,
					Name = e.SensorName,
					DeviceType = e.DeviceType,
					SensorType = e.SensorType,
					BikeID = BikeID,
					CycleComputerID = CycleComputerID
				};

				// The config is stamped with this bike's and cycle computer's IDs; it is null for
				// a type that has no case in ConvertSensorConfigable.
				ISensorConfigable config = ConvertSensorConfigable(tableData);

				eventHandler(this, config);
			}
		}

		/// <summary>
		/// Builds fresh rows that take only the device ID, name, device type and sensor type from
		/// each target and this bike's IDs; other settings on the targets are not carried over. The
		/// result has one entry per target, and an empty input gives an empty list.
		/// </summary>
		public IReadOnlyList<ISensorConfigable> CopySensor(IReadOnlyList<ISensorConfigable> copyTargets)
		{
			var listCopies = new List<ISensorConfigable>(copyTargets.Count);

			foreach (ISensorConfigable sensorConfigableTarget in copyTargets)
			{
				var tableData = new Table.Sensor()
				{
					DeviceID = sensorConfigableTarget.Value.DeviceID,
					Name = sensorConfigableTarget.Value.Name,
					DeviceType = sensorConfigableTarget.Value.DeviceType,
					SensorType = sensorConfigableTarget.Value.SensorType,
					BikeID = BikeID,
					CycleComputerID = CycleComputerID
				};

				ISensorConfigable config = ConvertSensorConfigable(tableData);

				listCopies.Add(config);
			}

			return listCopies;
		}

		/// <summary>
		/// Reads one sensor straight from the device without touching the cache. It returns null
		/// when the device is not connected, the sensor list read fails, the device reports no
		/// sensor of that type, or the details read fails.
		/// </summary>
		public async Task<ISensorConfigable> GetSensorConfigable(SENSOR_TYPE sensorType)
		{
			if (bleAccessor.GetConnectionState(BleID) != DEVICE_STATUS.CONNECTED)
			{
				return null;
			}

			BikeSensorNumbersData sensorNumbers = await bleAccessor.ReadSensorNumbersAsync(BleID, BikeID);
			if (sensorNumbers == null)
			{
				return null;
			}

			if (!sensorNumbers.SensorTypes.Contains(sensorType))
			{
				return null;
			}

			BikeSensorDetailsData details =
				await bleAccessor.ReadSensorDetailsAsync(BleID, BikeID, sensorType);
			if (details == null)
			{
				return null;
			}

			return ConvertSensorConfigable(details.ToSensor(CycleComputerID));
		}

		/// <summary>
		/// The device refresh is best-effort: when not connected, when a read fails, or on an
		/// exception, the cache is left as it was and its current contents are still returned.
		/// </summary>
		public async Task<IReadOnlyList<ISensorConfigable>> GetSensorConfigables()
		{
			if (bleAccessor.GetConnectionState(BleID) == DEVICE_STATUS.CONNECTED)
			{
				try
				{
					IEnumerable<ISensorConfigable> configables = await ReadSensorConfigables();
					if (configables != null)
					{
						if (!DeleteAndRegisterSensors(configables))
						{
							Logger.W("Failed to delete and register sensors");
						}
					}
				}
				catch (Exception e)
				{
					Logger.LogException(e);
				}
			}

			return GetRegisteredSensorConfigables();
		}

		/// <summary>
		/// Any null read aborts the whole read with null, so a partial list never replaces the
		/// cache. For example, a device reporting PMS_R and HEARTRATE takes six reads: the sensor
		/// list, then details, manufacturer and model number for PMS_R, then details and
		/// manufacturer for HEARTRATE.
		/// </summary>
		private async Task<IEnumerable<ISensorConfigable>> ReadSensorConfigables()
		{
			var sensors = new List<Table.Sensor>(8);

			BikeSensorNumbersData sensorNumbers = await bleAccessor.ReadSensorNumbersAsync(BleID, BikeID);
			if (sensorNumbers == null)
			{
				return null;
			}

			foreach (SENSOR_TYPE sensorType in sensorNumbers.SensorTypes)
			{
				BikeSensorDetailsData sensorDetails =
					await bleAccessor.ReadSensorDetailsAsync(BleID, BikeID, sensorType);
				if (sensorDetails == null)
				{
					return null;
				}

				Table.BikeSensorManufacturerNameData manufacturer =
					await bleAccessor.ReadSensorManufacturerNameAsync(BleID, BikeID, sensorType);
				if (manufacturer == null)
				{
					return null;
				}

				// Only the pedalling monitors (PMS_R, PMS_L) carry a model number.
				if (sensorType is SENSOR_TYPE.PMS_R || sensorType is SENSOR_TYPE.PMS_L)
				{
					Table.BikeSensorModelNumberData modelNumber =
						await bleAccessor.ReadSensorModelNumberAsync(BleID, BikeID, sensorType);
					if (modelNumber == null)
					{
						return null;
					}

					sensors.Add(sensorDetails.ToSensor(
						CycleComputerID, manufacturer.ManufacturerName, modelNumber.ModelNumber));
				}
				else
				{
					sensors.Add(sensorDetails.ToSensor(
						CycleComputerID, manufacturer.ManufacturerName));
				}
			}

			// The sort and Select are deferred, so the wrappers are created only when the sequence
			// is enumerated, inside the transaction in DeleteAndRegisterSensors.
			return sensors.OrderBy(s => s.SortSensorType).Select(s => ConvertSensorConfigable(s));
		}

		/// <summary>
		/// Joins the bike's rows from the five sensor tables, sorts them by SortSensorType and
		/// converts them. ToList runs the cache queries once per call, not again for every
		/// enumeration.
		/// </summary>
		public IReadOnlyList<ISensorConfigable> GetRegisteredSensorConfigables()
		{
			return Enumerable.Empty<Table.Sensor>()
				.Concat(GetRegisteredSensors<Table.BikePedallingMonitorSensorTable>())
				.Concat(GetRegisteredSensors<Table.BikeANTPlusTable>())
				.Concat(GetRegisteredSensors<Table.BikeShifterTable>())
				.Concat(GetRegisteredSensors<Table.BikeSmartTrainerTable>())
				.Concat(GetRegisteredSensors<Table.BikeLightTable>())
				.OrderBy(s => s.SortSensorType)
				.Select(s => ConvertSensorConfigable(s))
				.ToList();
		}

		/// <summary>
		/// Uses the same type-to-table grouping as ConvertSensorConfigable and returns the first
		/// cached row of that type, or null for unmatched types or when none is stored.
		/// </summary>
		private Table.Sensor GetRegisteredSensor(SENSOR_TYPE sensorType)
		{
			switch (sensorType)
			{
				case SENSOR_TYPE.PMS_R:
				case SENSOR_TYPE.PMS_L:
					return GetRegisteredSensors<Table.BikePedallingMonitorSensorTable>()
					.FirstOrDefault(s => s.SensorType == sensorType);
				case SENSOR_TYPE.SMART_TRAINER:
					return GetRegisteredSensors<Table.BikeSmartTrainerTable>()
					.FirstOrDefault(s => s.SensorType == sensorType);
				case SENSOR_TYPE.DI2:
				case SENSOR_TYPE.SHIFTER:
					return GetRegisteredSensors<Table.BikeShifterTable>()
					.FirstOrDefault(s => s.SensorType == sensorType);
				case SENSOR_TYPE.HEARTRATE:
				case SENSOR_TYPE.POWER_METER:
				case SENSOR_TYPE.SPEED_AND_CADENCE:
				case SENSOR_TYPE.CADENCE:
				case SENSOR_TYPE.SPEED:
					return GetRegisteredSensors<Table.BikeANTPlusTable>()
					.FirstOrDefault(s => s.SensorType == sensorType);
				case SENSOR_TYPE.LIGHT:
					return GetRegisteredSensors<Table.BikeLightTable>()
					.FirstOrDefault(s => s.SensorType == sensorType);
				default:
					return null;
			};
		}

		/// <summary>
		/// The deletes and every Register call run inside one UsingTransaction callback. Any
		/// exception is logged and reported as false instead of being thrown.
		/// </summary>
		private bool DeleteAndRegisterSensors(IEnumerable<ISensorConfigable> configables)
		{
			try
			{
				dataProvider.UsingTransaction(provider =>
				{
					provider.DeleteBikeSensors<Table.BikePedallingMonitorSensorTable>(CycleComputerID, BikeID);
					provider.DeleteBikeSensors<Table.BikeSmartTrainerTable>(CycleComputerID, BikeID);
					provider.DeleteBikeSensors<Table.BikeShifterTable>(CycleComputerID, BikeID);
					provider.DeleteBikeSensors<Table.BikeANTPlusTable>(CycleComputerID, BikeID);
					provider.DeleteBikeSensors<Table.BikeLightDetailsTable>(CycleComputerID, BikeID);

					// Enumerating here is what triggers the deferred conversion from
					// ReadSensorConfigables, so each Register writes a row built just now.
					foreach (ISensorConfigable configable in configables)
					{
						configable.Register();
					}
				});
			}
			catch (Exception e)
			{
				Logger.LogException(e);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Reads the rows of the given sensor table that belong to this cycle computer and bike.
		/// </summary>
		private IEnumerable<SENSOR> GetRegisteredSensors<SENSOR>()
			where SENSOR : Table.Sensor, new() =>
			dataProvider.GetBikeSensors<SENSOR>(CycleComputerID, BikeID);

		/// <summary>
		/// Every wrapper gets the same cycle computer, bike and BLE IDs; types outside these cases,
		/// such as UNKNOWN, yield null.
		/// </summary>
		private ISensorConfigable ConvertSensorConfigable(Table.Sensor sensor)
		{
			switch (sensor.SensorType)
			{
				case SENSOR_TYPE.PMS_R:
				case SENSOR_TYPE.PMS_L:
					return new BikePedallingMonitorSensor(CycleComputerID, BikeID, BleID, sensor);
				case SENSOR_TYPE.SMART_TRAINER:
					return new BikeSmartTrainerSensor(CycleComputerID, BikeID, BleID, sensor);
				case SENSOR_TYPE.DI2:
				case SENSOR_TYPE.SHIFTER:
					return new BikeShifterSensor(CycleComputerID, BikeID, BleID, sensor);
				case SENSOR_TYPE.HEARTRATE:
				case SENSOR_TYPE.POWER_METER:
				case SENSOR_TYPE.SPEED_AND_CADENCE:
				case SENSOR_TYPE.CADENCE:
				case SENSOR_TYPE.SPEED:
					return new BikeAntPlusSensor(CycleComputerID, BikeID, BleID, sensor);
				case SENSOR_TYPE.LIGHT:
					return new BikeLightsSensor(CycleComputerID, BikeID, BleID, sensor);
				default:
					return null;
			}
		}
		#endregion
	}
}
