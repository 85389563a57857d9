/*
 * Manages the detail settings of one light, identified by its LightID, by pairing BLE reads and
 * writes to the cycle computer with cache updates through Register and Delete. The cache is
 * changed only after the device call succeeds, except in AddAsync, which works on the cache alone.
 * UpdateAsync and ReadAndRegisterAsync take the firmware version from the cycle computer stored in
 * the application properties, so that entry must be set first. Errors are logged and reported as
 * FAILED_COMMUNICATION or false.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using CacheDataProvider;
using Table = CacheDataProvider.Table;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.BLE.CycleComputer.Data;
using Sensor = CacheDataProvider.Table.Sensor;
using System.Linq;

namespace DeviceApp.Model.CycleComputer.Config.Bikes
{
    public class BikeLightDetailsSensor : SensorTableBase<BikeLightDetailsTable>
    {
        public BikeLightDetailsSensor(int cycomId, int bikeId, string bleId, Sensor table) : base(cycomId, bikeId, bleId, table)
        {
        }

        public override Task<ERROR_CODE> AddAsync()
        {
            try
            {
                // Any cached row for this light is removed first and its result is ignored, so a
                // missing row does not stop Register.
                Delete();
                if (!Register())
                {
                    Logger.E(Sensor);
                    return Task.FromResult(ERROR_CODE.FAILED_COMMUNICATION);
                }
                return Task.FromResult(ERROR_CODE.NO_ERROR);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return Task.FromResult(ERROR_CODE.FAILED_COMMUNICATION);
        }

        public async override Task<ERROR_CODE> DeleteAsync()
        {
            try
            {
                var result = await BleAccessor.WriteSensorDeleteAsync(BleID, Sensor.BikeID, SENSOR_TYPE.LIGHT, Sensor.LightID);
                if (result == ERROR_CODE.NO_ERROR)
                {
                    // A false Delete counts as a failure only if a row for this LightID is still
                    // in the cache. If the row was already gone, the BLE result NO_ERROR is
                    // returned.
                    if (!Delete())
                    {
                        if (DataProvider.GetBikeSensors<BikeLightDetailsTable>(Sensor.CycleComputerID, Sensor.BikeID)
                            .FirstOrDefault(table => table.LightID == Sensor.LightID) != null)
                        {
                            Logger.E(Sensor);
                            return ERROR_CODE.FAILED_COMMUNICATION;
                        }
                    }
                }
                // A BLE result other than NO_ERROR is returned as is, and the cache is left
                // untouched.
                return result;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return ERROR_CODE.FAILED_COMMUNICATION;
        }

        public async override Task<ERROR_CODE> UpdateAsync()
        {
            try
            {
                var cycomm = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as global::DeviceApp.Model.CycleComputer.CycleComputer;
                // The write depends on the firmware version of the configuration-target cycle
                // computer. The cache is registered again only when the device accepts the write.
                var result = await BleAccessor.WriteLightSensorDetailsAsync(BleID, Sensor, cycomm.Value.FirmwareVersion);

                if (result == ERROR_CODE.NO_ERROR)
                {
                    if (!Register())
                    {
                        Logger.E(Sensor);
                        return ERROR_CODE.FAILED_COMMUNICATION;
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return ERROR_CODE.FAILED_COMMUNICATION;
        }

        public async override Task<bool> ReadAndRegisterAsync()
        {
            try
            {
                var cycomm = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as global::DeviceApp.Model.CycleComputer.CycleComputer;
                var result = await BleAccessor.ReadLightSensorDetailsAsync(BleID, Sensor.BikeID, Sensor.LightID, cycomm.Value.FirmwareVersion);

                if (result == null)
                {
                    Logger.W($"Fail to read light details. ID={Sensor.LightID}");
                    return false;
                }

                // The device's copy overwrites the fields of Sensor before registering, so the
                // cache mirrors what the cycle computer holds.
                Sensor.Copy(result);
                return Register();
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return false;
        }

        protected override BikeSensorSettingsData CreateSensorSettingsData()
        {
            // No settings data object is built for light details.
            return null;
        }

        public override bool Delete()
        {
            return DataProvider.DeleteLightDetailsSensor(Sensor.CycleComputerID, Sensor.BikeID, Sensor.LightID);
        }
    }
}
