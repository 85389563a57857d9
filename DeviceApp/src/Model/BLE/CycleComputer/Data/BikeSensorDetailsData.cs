/*
 * Collects the state and settings of one bike sensor through a nested fluent builder, then turns
 * them into the matching cache table row. The builder changes a single private instance, and Build
 * hands back that same instance. ToSensor picks a table type from the sensor type and fills the
 * fields specific to that type. It then copies the fields common to all sensors. An optional value
 * is written only when the builder has raised its Present flag.
 */
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Model.DataProvider;

namespace DeviceApp.Model.BLE.CycleComputer.Data
{
    public sealed class BikeSensorDetailsData
    {
        public int BikeID { get; private set; }
        public bool IsEnable { get; private set; } = true;
        public bool IsConnected { get; private set; }
        /// <summary>
        /// These defaults apply when the builder never sets the value: enabled, ANT, and
        /// LOGGING_INTERLOCKING auto light.
        /// </summary>
        public AUTO_LIGHT_TYPE AutoLightType { get; private set; } = AUTO_LIGHT_TYPE.LOGGING_INTERLOCKING;
        public DEVICE_TYPE DeviceType { get; private set; } = DEVICE_TYPE.ANT;
        /// <summary>
        /// Each Present flag is raised only by the builder method that supplies the matching value.
        /// ToSensor reads the flag to tell a supplied value, even zero, from one that was never
        /// set.
        /// </summary>
        public bool PresentFirmwareVersion { get; private set; } = false;
        public bool PresentTorqueAdjust { get; private set; } = false;
        public bool PresentFrontAdjust { get; private set; } = false;
        public bool PresentRearAdjust { get; private set; } = false;
        public bool PresentDeviceID { get; private set; } = false;
        public SENSOR_TYPE SensorType { get; private set; }
        public BATTERY_STATUS BatteryStatus { get; private set; }
        public double FirmwareVersion { get; private set; }
        public double TorqueAdjust { get; private set; }
        public bool AutoZero { get; private set; }
        public int FrontAdjustValue { get; private set; }
        public int RearAdjustValue { get; private set; }
        /// <summary>
        /// Both link flags default to true, unlike the other flags, which default to false.
        /// </summary>
        public bool TrainingLink { get; private set; } = true;
        public bool CourseLink { get; private set; } = true;
        /// <summary>
        /// Connected wins over enabled: a connected sensor reports CONNECTED even when disabled.
        /// </summary>
        public DEVICE_STATUS DeviceStatus
        {
            get
            {
                if (IsConnected)
                {
                    return DEVICE_STATUS.CONNECTED;
                }
                else if (IsEnable)
                {
                    return DEVICE_STATUS.DISCONNECTED;
                }
                else
                {
                    return DEVICE_STATUS.INVALID;
                }
            }
        }
        /// <summary>
        /// DeviceID reaches the sensor row only when PresentDeviceID is true. An empty DeviceID
        /// here therefore does not overwrite anything.
        /// </summary>
        public string DeviceID { get; private set; } = "";
        public string SensorName { get; private set; } = "";

        /// <summary>
        /// The constructor is private, so instances come only from Builder.
        /// </summary>
        private BikeSensorDetailsData() { }

        /// <summary>
        /// Returns null for any sensor type not listed in the switch, before any common field is
        /// written.
        /// </summary>
        public Sensor ToSensor(int cycomId, string manufacturerName, string modelNumber)
        {
            Sensor sensor;

            switch (SensorType)
            {
                case SENSOR_TYPE.PMS_R:
                case SENSOR_TYPE.PMS_L:
                    // Firmware version is formatted with three decimals in the current culture, so
                    // 1.2 becomes "1.200". A missing version gives "", and a missing torque adjust
                    // gives 0.
                    sensor = new BikePedallingMonitorSensorTable
                    {
                        AutoCalibration = AutoZero,
                        FirmwareVersion = PresentFirmwareVersion ? FirmwareVersion.ToString("F3") : "",
                        TorqueAdjust = PresentTorqueAdjust ? (float)TorqueAdjust : 0,
                        ModelNumber = modelNumber
                    };
                    break;
                case SENSOR_TYPE.SMART_TRAINER:
                    sensor = new BikeSmartTrainerTable
                    {
                        CourseLink = CourseLink,
                        TrainingLink = TrainingLink,
                    };
                    break;
                case SENSOR_TYPE.SHIFTER:
                case SENSOR_TYPE.DI2:
                    // A shift adjustment that was never supplied is written as
                    // BikeShifterTable.InvalidAdjustValue rather than 0.
                    sensor = new BikeShifterTable
                    {
                        FrontAdjust = PresentFrontAdjust ? FrontAdjustValue : BikeShifterTable.InvalidAdjustValue,
                        RearAdjust = PresentRearAdjust ? RearAdjustValue : BikeShifterTable.InvalidAdjustValue
                    };
                    break;
                case SENSOR_TYPE.POWER_METER:
                case SENSOR_TYPE.HEARTRATE:
                case SENSOR_TYPE.SPEED_AND_CADENCE:
                case SENSOR_TYPE.CADENCE:
                case SENSOR_TYPE.SPEED:
                    // These sensor types carry no fields beyond the common ones, so a plain ANT+
                    // row is enough.
                    sensor = new BikeANTPlusTable();
                    break;
                case SENSOR_TYPE.LIGHT:
                    // Unlike the other cases, the light row is fetched from the cache for this
                    // computer and bike rather than created. Only its auto-light type is then
                    // replaced.
                    sensor = DataProviderAccessor.GetCacheDataProvider().GetBikeLightTable(cycomId, BikeID);
                    ((BikeLightTable)sensor).AutoLightType = AutoLightType;
                    break;
                default:
                    return null;
            }

            // The common fields are copied for every supported type, including the fetched light
            // row, so they replace whatever that row held.
            sensor.BikeID = BikeID;
            sensor.BatteryState = BatteryStatus;
            sensor.CycleComputerID = cycomId;
            sensor.DeviceState = DeviceStatus;
            sensor.DeviceType = DeviceType;
            sensor.Enable = IsEnable;
            sensor.Name = SensorName;
            sensor.SensorType = SensorType;
            // The manufacturer name is stored in the MakerNumber column.
            sensor.MakerNumber = manufacturerName;

            // Without a builder-supplied DeviceID, the row keeps its own value. For the light row,
            // that is the value already stored in the cache.
            if (PresentDeviceID)
            {
                sensor.DeviceID = DeviceID;
            }

            return sensor;
        }

        /// <summary>
        /// These overloads pass empty strings for the omitted manufacturer name and model number.
        /// Only the pedalling monitor row uses the model number.
        /// </summary>
        public Sensor ToSensor(int cycomId, string manufacturerName)
        {
            return ToSensor(cycomId, manufacturerName, string.Empty);
        }

		public Sensor ToSensor(int cycomId)
		{
			return ToSensor(cycomId, string.Empty, string.Empty);
		}

		/// <summary>
		/// Each setter returns the builder so calls can be chained. The bike ID is fixed when the
		/// builder is constructed.
		/// </summary>
		public class Builder
        {
            private readonly BikeSensorDetailsData data;

            public Builder(int bikeId)
            {
                data = new BikeSensorDetailsData
                {
                    BikeID = bikeId
                };
            }
            public Builder IsEnable(bool isEnable)
            {
                data.IsEnable = isEnable;
                return this;
            }

            public Builder IsConnect(bool isConnect)
            {
                data.IsConnected = isConnect;
                return this;
            }

            public Builder DeviceType(DEVICE_TYPE deviceType)
            {
                data.DeviceType = deviceType;
                return this;
            }

            public Builder AutoLightType(AUTO_LIGHT_TYPE autoLightType)
            {
                data.AutoLightType = autoLightType;
                return this;
            }

            public Builder BatteryStatus(BATTERY_STATUS batteryStatus)
            {
                data.BatteryStatus = batteryStatus;
                return this;
            }

            public Builder SensorType(SENSOR_TYPE sensorType)
            {
                data.SensorType = sensorType;
                return this;
            }

            /// <summary>
            /// The setters for optional values also raise the matching Present flag, so supplying 0
            /// still counts as supplied.
            /// </summary>
            public Builder FirmwareVersion(double firmwareVersion)
            {
                data.FirmwareVersion = firmwareVersion;
                data.PresentFirmwareVersion = true;
                return this;
            }

            public Builder TorqueAdjust(double torqueAdjust)
            {
                data.TorqueAdjust = torqueAdjust;
                data.PresentTorqueAdjust = true;
                return this;
            }

            public Builder AutoZero(bool autoZero)
            {
                data.AutoZero = autoZero;
                return this;
            }

            public Builder FrontAdjust(int frontAdjust)
            {
                data.FrontAdjustValue = frontAdjust;
                data.PresentFrontAdjust = true;
                return this;
            }

            public Builder RearAdjust(int rearAdjust)
            {
                data.RearAdjustValue = rearAdjust;
                data.PresentRearAdjust = true;
                return this;
            }

            public Builder TrainingLink(bool trainingLink)
            {
                data.TrainingLink = trainingLink;
                return this;
            }

            public Builder CourseLink(bool courceLink)
            {
                data.CourseLink = courceLink;
                return this;
            }

            /// <summary>
            /// DeviceID is marked present even when the string passed is null or empty.
            /// </summary>
            public Builder DeviceID(string deiceId)
            {
                data.DeviceID = deiceId;
                data.PresentDeviceID = true;
                return this;
            }

            public Builder SensorName(string sensorName)
            {
                data.SensorName = sensorName;
                return this;
            }

            /// <summary>
            /// Returns the builder's own instance rather than a copy, so later builder calls still
            /// change the built object.
            /// </summary>
            public BikeSensorDetailsData Build()
            {
                return data;
            }
        }
    }
}
