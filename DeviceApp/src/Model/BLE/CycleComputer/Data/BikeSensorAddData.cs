/*
 * Describes a sensor to add to a bike. It is built either as a BLE sensor, from an address string
 * and a name, or as an ANT sensor, from a numeric ID that also forms the name. The BLE address can
 * be turned into raw bytes.
 */
using CacheDataProvider;
using System;

namespace DeviceApp.Model.BLE.CycleComputer.Data
{
    public class BikeSensorAddData
    {
        public int BikeID { get; }
        public DEVICE_TYPE DeviceType { get; }
        public SENSOR_TYPE SensorType { get; }
        public int ANTDeviceID { get; }
        public string BLEDeviceID { get; }
        public string SensorName { get; }

        public BikeSensorAddData(int bikeId, SENSOR_TYPE sensorType, string bleDeviceId, string sensorName)
        {
            BikeID = bikeId;
            DeviceType = DEVICE_TYPE.BLE;
            SensorType = sensorType;
            BLEDeviceID = bleDeviceId;
            SensorName = sensorName;
        }

        public BikeSensorAddData(int bikeId, SENSOR_TYPE sensorType, int antDeviceId)
        {
            BikeID = bikeId;
            DeviceType = DEVICE_TYPE.ANT;
            SensorType = sensorType;
            ANTDeviceID = antDeviceId;
            // ANT sensors are named "#" plus the decimal ID. For example, 12345 gives "#12345".
            SensorName = "#" + antDeviceId.ToString();
        }

        /// <summary>
        /// This method is only meaningful for BLE instances, because the ANT constructor leaves
        /// BLEDeviceID null. It splits on ':' or '-' and parses each piece as hex into a six-byte
        /// array. For example, "AA-BB-CC-DD-EE-FF" gives 0xAA through 0xFF, and fewer pieces leave
        /// the trailing bytes zero.
        /// </summary>
        public byte[] TransformBLEDeviceIDToBytes()
        {
            byte[] bleAddress = new byte[6];
            char[] delimiter = { ':', '-' };
            string[] address = BLEDeviceID.Split(delimiter);

            for (int i = 0; i < address.Length; i++)
            {
                bleAddress[i] = Convert.ToByte(address[i], 16);
            }

            return bleAddress;
        }
    }
}
