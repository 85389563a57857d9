/*
 * Represents one bike's light sensor entry and manages the detail settings of each light under it.
 * When the cycle computer is connected, light IDs and statuses come from an extended
 * sensor-details read over BLE, and each light's details are read and cached. Otherwise the cached
 * BikeLightDetailsTable rows supply the IDs, each marked DISCONNECTED. LightIdAndStatusList holds
 * the last ID-to-status map and is replaced by ReadAndRegisterAsync and
 * GetRegisteredLightDetailsSensors. Per-light work goes to BikeLightDetailsSensor, built with this
 * sensor's cycle computer ID, bike ID and BLE ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CacheDataProvider;
using Table = CacheDataProvider.Table;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.BLE.CycleComputer.Data;
using Sensor = CacheDataProvider.Table.Sensor;

namespace DeviceApp.Model.CycleComputer.Config.Bikes
{
    public class BikeLightsSensor : SensorTableBase<BikeLightTable>
    {
        /// <summary>
        /// LightIDとそのステータスが入ったディクショナリ
        /// </summary>
        public IDictionary<int, DEVICE_STATUS> LightIdAndStatusList = new Dictionary<int, DEVICE_STATUS>();
        
        public BikeLightsSensor(int cycomId, int bikeId, string bleId, Sensor sensor) : base(cycomId, bikeId, bleId, sensor)
        {
        }

        protected override BikeSensorSettingsData CreateSensorSettingsData()
        {
            return new BikeSensorSettingsData(Sensor);
        }

        public override async Task<bool> ReadAndRegisterAsync()
        {
            bool result = await base.ReadAndRegisterAsync();

            // The map is refreshed after the base read, so its keys reflect the current device or
            // cache state before any details are fetched.
            LightIdAndStatusList = await GetRegisteredLightIdAndStatusAsync();

            //サイコンとのBluetooth接続が確立していたら、LightIdAndStatusListの要素分の詳細設定をサイコンから読み出してDBに登録する
            bool isConnectedCycomm = App.GetCycleComputerAccessor().GetRegisteredCycleComputer()
                .FirstOrDefault(c => c.ID == Value.CycleComputerID).IsConnected;
            if (isConnectedCycomm)
            {
                // The results of the per-light creates are ignored. The method reports only the
                // base read result, so a failed detail read does not make it return false.
                foreach (var lightId in LightIdAndStatusList.Keys)
                {
                    await CreateLightDetailsSensor(lightId);
                }
            }
            
            return result;
        }

        /// <summary>
        /// LightIdAndStatusListを取得する
        /// </summary>
        /// <returns></returns>
        public async Task<IDictionary<int, DEVICE_STATUS>> GetRegisteredLightIdAndStatusAsync()
        {
            // A BLE accessor is taken from CycleComputerAccessor here, instead of the BleAccessor
            // property used elsewhere in the class.
            ICycleComputerBLEAccessor bleAccessor = CycleComputerAccessor.GetBLEAccessor();

            bool isConnectedCycomm = App.GetCycleComputerAccessor().GetRegisteredCycleComputer()
                .FirstOrDefault(c => c.ID == Value.CycleComputerID).IsConnected;
            
            if (isConnectedCycomm)
            {
                var lightdetails = await bleAccessor.ReadSensorDetailsExtendsAsync(BleID, Sensor.BikeID, SENSOR_TYPE.LIGHT);
                // A non-null read is cast to LightDetailsExtendsData, and its LightStatusList
                // becomes the map. On null, or when disconnected, cached rows become entries
                // marked DISCONNECTED: rows for lights 1 and 3 give {1: DISCONNECTED, 3:
                // DISCONNECTED}. Duplicate LightIDs in the cache would make ToDictionary throw.
                if(lightdetails != null)
                    return (lightdetails as LightDetailsExtendsData).LightStatusList;
            }

            // cycom未接続の場合、もしくはLightDetailsExtendsの取得に失敗した場合
            return GetRegisteredLightDetailsTable().ToDictionary(light => light.LightID, _ => DEVICE_STATUS.DISCONNECTED);
        }

        /// <summary>
        /// 登録済みのセンサー（ライト）の詳細設定データを取得する
        /// </summary>
        /// <returns></returns>
        public async Task<IList<BikeLightDetailsSensor>> GetRegisteredLightDetailsSensors()
        {
            // The cycle computer is found by this sensor's CycleComputerID among the registered
            // ones, and its connection state decides between device and cache.
            CycleComputer cycom = App.GetCycleComputerAccessor().GetRegisteredCycleComputer()
                .FirstOrDefault(c => c.ID == Value.CycleComputerID);

            if (cycom.IsConnected)
            {
                List<BikeLightDetailsSensor> lightDetailsList = new List<BikeLightDetailsSensor>();

                LightIdAndStatusList = await GetRegisteredLightIdAndStatusAsync();

                foreach (var lightId in LightIdAndStatusList.Keys)
                {
                    // Each light read uses the cycle computer's firmware version. A successful
                    // read is written to the cache before it is wrapped, so the cache and the
                    // returned list agree.
                    var lightDetails = await BleAccessor.ReadLightSensorDetailsAsync(BleID, Sensor.BikeID, lightId, cycom.Value.FirmwareVersion);
                    if (lightDetails != null)
                    {
                        DataProvider.RegisterBikeSensor(lightDetails);
                        lightDetailsList.Add(new BikeLightDetailsSensor(Sensor.CycleComputerID, Sensor.BikeID, BleID, lightDetails));
                    }
                    else // 通信に失敗した場合はキャッシュから引っ張ってくる
                    {
                        // On a failed read, the cached row for that ID is used instead. A light
                        // with neither a read nor a cached row is left out of the list.
                        var registerdLightDetailsTable = GetRegisteredLightDetailsTable().FirstOrDefault(table => table.LightID == lightId);
                        if (registerdLightDetailsTable != null)
                        {
                            lightDetailsList.Add(new BikeLightDetailsSensor(
                                    Sensor.CycleComputerID, 
                                    Sensor.BikeID, 
                                    BleID, 
                                    registerdLightDetailsTable));
                        }
                    }
                }
                
                return lightDetailsList;
            }
            else // キャッシュからデータを引っ張ってくる
            {
                // When disconnected, the list is built from every cached detail row, and
                // LightIdAndStatusList is not touched.
                return GetRegisteredLightDetailsTable()
                    .Select(table => new BikeLightDetailsSensor(Sensor.CycleComputerID, Sensor.BikeID, BleID, table)).ToList();
            }
        }

        /// <summary>
        /// 指定されたIDの詳細設定データを取得する
        /// </summary>
        /// <param name="lightId"></param>
        /// <returns></returns>
        public async Task<BikeLightDetailsSensor> GetRegisteredLightDetailsSensor(int lightId)
        {
            // The full list is built first, so when connected this runs a BLE read for every
            // light. Null is returned when no entry matches lightId.
            var lightDetailsList = await GetRegisteredLightDetailsSensors();
            return lightDetailsList.FirstOrDefault(sensor => sensor.Sensor.LightID == lightId);
        }

        /// <summary>
        /// DBにキャッシュしてある登録済みのライト詳細設定データを取得する
        /// </summary>
        /// <returns></returns>
        private IList<BikeLightDetailsTable> GetRegisteredLightDetailsTable()
        {
            // Rows are filtered by this sensor's CycleComputerID and BikeID.
            return DataProvider.GetBikeSensors<BikeLightDetailsTable>(Sensor.CycleComputerID, Sensor.BikeID).ToList();
        }

        public async override Task<ERROR_CODE> DeleteAsync()
        {
            try
            {
                // A delete for SENSOR_TYPE.LIGHT is sent with 0 as the light ID, and the cache is
                // not changed here. An exception gives UNKNOWN_ERROR rather than the
                // FAILED_COMMUNICATION used by BikeLightDetailsSensor.
                var result = await BleAccessor.WriteSensorDeleteAsync(BleID, Sensor.BikeID, SENSOR_TYPE.LIGHT, 0);
                return result;
            }
            catch (Exception e)
            {
                Logger.E(e);
            }
            return ERROR_CODE.UNKNOWN_ERROR;
        }

        /// <summary>
        /// 指定したライトIDの詳細設定を作成する
        /// </summary>
        /// <param name="lightId"></param>
        public async Task<ERROR_CODE> CreateLightDetailsSensor(int lightId)
        {
            // 詳細設定データを取得
            CycleComputer cycom = App.GetCycleComputerAccessor().GetRegisteredCycleComputer()
                .FirstOrDefault(c => c.ID == Value.CycleComputerID);

            // A null read maps to CONNECTION_FAILED before anything is cached.
            var lightDetails = await BleAccessor.ReadLightSensorDetailsAsync(BleID, Sensor.BikeID, lightId, cycom.Value.FirmwareVersion);
            
            if (lightDetails == null) return ERROR_CODE.CONNECTION_FAILED;

            // 取得したデータを登録する
            BikeLightDetailsSensor sensor = new BikeLightDetailsSensor(
                Sensor.CycleComputerID, 
                Sensor.BikeID, 
                BleID,
                lightDetails);

            // AddAsync replaces any cached row for this light with the data just read, and its
            // result is returned.
            var result = await sensor.AddAsync();

            return result;
        }
    }
}
