/*
 * Gives a flat, immutable view of one bike sensor's user settings. There is one constructor per
 * cache table type, and each forwards to the full constructor. Each copies the enable flag, bike
 * ID, sensor type and name from the table. Settings that a table lacks get fixed defaults: the
 * enum default auto-light type, false flags and 0 torque adjust.
 */
using CacheDataProvider;
using CacheDataProvider.Table;

namespace DeviceApp.Model.BLE.CycleComputer.Data
{
    public class BikeSensorSettingsData
    {
        public bool EnableSensor { get; }
        public int BikeID { get; }
        public SENSOR_TYPE SensorType { get; }
        public AUTO_LIGHT_TYPE AutoLightType { get; }
        public bool AutoZero { get; }
        public double TorqueAdjust { get; }
        public bool TrainingLink { get; }
        public bool CourseLink { get; }
        public string SensorName { get; }

        /// <summary>
        /// The full constructor stores every value as given and does no checks.
        /// </summary>
        public BikeSensorSettingsData(bool enableSensor, int bikeId,
            SENSOR_TYPE sensorType, AUTO_LIGHT_TYPE autoLightType,
            bool autoZero, double torqueAdjust, bool trainingLink, bool courseLink, string sensorName)
        {
            EnableSensor = enableSensor;
            BikeID = bikeId;
            SensorType = sensorType;
            AutoLightType = autoLightType;
            AutoZero = autoZero;
            TorqueAdjust = torqueAdjust;
            TrainingLink = trainingLink;
            CourseLink = courseLink;
            SensorName = sensorName;
        }

        /// <summary>
        /// ANT+ rows carry no extra settings, so every type-specific field takes its default.
        /// </summary>
        public BikeSensorSettingsData(BikeANTPlusTable table)
            : this(
                  table.Enable,
                  table.BikeID,
                  table.SensorType,
                  default(AUTO_LIGHT_TYPE),
                  false,
                  0,
                  false,
                  false,
                  table.Name)
        {
        }

        /// <summary>
        /// Pedalling monitors supply AutoZero from the table's AutoCalibration and supply its
        /// TorqueAdjust. These are the same columns that BikeSensorDetailsData.ToSensor fills.
        /// </summary>
        public BikeSensorSettingsData(BikePedallingMonitorSensorTable table)
            : this(
                  table.Enable,
                  table.BikeID,
                  table.SensorType,
                  default(AUTO_LIGHT_TYPE),
				  table.AutoCalibration,
                  table.TorqueAdjust,
                  false,
                  false,
                  table.Name)
        {
        }

        /// <summary>
        /// Smart trainers supply only the training and course link flags.
        /// </summary>
        public BikeSensorSettingsData(BikeSmartTrainerTable table)
            : this(
                  table.Enable,
                  table.BikeID,
                  table.SensorType,
                  default(AUTO_LIGHT_TYPE),
                  false,
                  0,
                  table.TrainingLink,
                  table.CourseLink,
                  table.Name)
        {
        }

        /// <summary>
        /// The shifter's front and rear adjust values have no field here, so this case gets the
        /// same defaults as the ANT+ case.
        /// </summary>
        public BikeSensorSettingsData(BikeShifterTable table)
            : this(
                  table.Enable,
                  table.BikeID,
                  table.SensorType,
                  default(AUTO_LIGHT_TYPE),
                  false,
                  0,
                  false,
                  false,
                  table.Name)
        {
        }

        /// <summary>
        /// The light row is the only one that supplies a real auto-light type.
        /// </summary>
        public BikeSensorSettingsData(BikeLightTable table)
            : this(
                  table.Enable,
                  table.BikeID,
                  table.SensorType,
                  table.AutoLightType,
                  false,
                  0,
                  false,
                  false,
                  table.Name)
        {
        }
    }
}
