/*
 * Wraps one sensor of one bike on a cycle computer and keeps the device and the cache matched.
 * AddAsync, DeleteAsync and UpdateAsync each send a BLE write first and change the cache only when
 * the device returns NO_ERROR. A failed cache step turns the result into FAILED_COMMUNICATION, and
 * so does any exception, which is logged. ReadAndRegisterAsync works the other way: it reads the
 * sensor back from the device in several BLE reads and registers it. Subclasses build the settings
 * data through CreateSensorSettingsData.
 */
using System.Linq;
using System.Threading.Tasks;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.BLE.CycleComputer.Data;
using DeviceApp.Model.DataProvider;
using DeviceApp.Resource;
using DeviceApp.View.Popup;

namespace DeviceApp.Model.CycleComputer.Config
{
    /// <summary>
    /// バイク個別コンフィグのうち、センサーの個数・内容・名前が編集可能であるバイクコンフィグ（センサーテーブル）要素を
    /// 共通化するために使用する基底クラス。<br/>
    /// 継承を行う場合、サイクルコンピュータに送信する設定データを作成する処理 ”CreateSensorSettingsData”
    /// を実装させる必要があります。
    /// </summary>
    /// <typeparam name="SENSOR">継承先で使用するセンサーのクラス</typeparam>
    public abstract class SensorTableBase<SENSOR> : ISensorConfigable, IConfigAble where SENSOR : Sensor, new()
    {
        public SENSOR Sensor { get; protected set; }
        public string BleID { get; set; }
        /// <summary>
        /// Set once at construction from the source table; Delete uses this value, not
        /// Sensor.SensorType.
        /// </summary>
        public SENSOR_TYPE SensorType { get; }
        public Sensor Value => Sensor;

        protected ICycleComputerBLEAccessor BleAccessor { get; } = CycleComputerAccessor.GetBLEAccessor();

        protected CacheDataProviderAccessor DataProvider { get; } = DataProviderAccessor.GetCacheDataProvider();

        public SensorTableBase(int cycomId, int bikeId, string bleId, Sensor table)
        {
            // Sensor is a new SENSOR filled by Copy from the given table and then assigned to this
            // cycle computer and bike, so it is a separate object from the table argument.
            Sensor = new SENSOR();
            Sensor.Copy(table);
            Sensor.CycleComputerID = cycomId;
            Sensor.BikeID = bikeId;
            BleID = bleId;
            SensorType = table.SensorType;
        }

        /// <summary>
        /// サイクルコンピュータにSensorクラスの値を設定し、キャッシュ（DB）に更新を行います。
        /// </summary>
        /// <returns>NO_ERRORであれば成功、それ以外は失敗</returns>
        public virtual async Task<ERROR_CODE> AddAsync()
        {
            try
            {
                // CreateAddData runs inside the try block. For an ANT sensor whose DeviceID is not
                // a number, int.Parse throws and the method returns FAILED_COMMUNICATION without
                // writing to the device.
                var ret = await BleAccessor.WriteSensorAddAsync(BleID, CreateAddData(Sensor));
                if (ret == ERROR_CODE.NO_ERROR)
                {
                    // The unit takes an added sensor in enabled (as it reads back): the cache says so too.
                    Sensor.Enable = true;
                    // Cached rows of the same sensor types are removed before the new row is
                    // registered. The result of this delete is not checked, so an add still
                    // succeeds when there was nothing to delete.
                    Delete();
                    if (!Register())
                    {
                        Logger.E(Sensor);
                        // At this point the device already holds the sensor and only the cache
                        // write failed, but this is reported with the same code as a communication
                        // failure.
                        return ERROR_CODE.FAILED_COMMUNICATION;
                    }
                }

                return ret;
            }
            catch (global::System.Exception ex)
            {
                Logger.LogException(ex);
                return ERROR_CODE.FAILED_COMMUNICATION;
            }
        }

        /// <summary>
        /// センサー情報をサイクルコンピュータから削除し、キャッシュ（DB）に保存されているデータも削除を行います。
        /// </summary>
        /// <returns>削除できた場合 NO_ERROR、何かしらの原因で削除できなかった場合は、それ以外（ERROR_CODEを参照）のエラーコードが返されます。</returns>
        public virtual async Task<ERROR_CODE> DeleteAsync()
        {
            try
            {
                // The device delete is addressed by bike and sensor type, not by the sensor's
                // device ID.
                var ret = await BleAccessor.WriteSensorDeleteAsync(BleID, Sensor.BikeID, Sensor.SensorType);
                if (ret == ERROR_CODE.NO_ERROR)
                {
                    // The cache is cleared only after the device confirms the delete; any code
                    // other than NO_ERROR is returned unchanged and the cache is left as it was.
                    if (!Delete())
                    {
                        Logger.E(Sensor);
                        return ERROR_CODE.FAILED_COMMUNICATION;
                    }
                }

                return ret;
            }
            catch (global::System.Exception ex)
            {
                Logger.LogException(ex);
                return ERROR_CODE.FAILED_COMMUNICATION;
            }
        }

        /// <summary>
        /// バイク個別コンフィグの表示アイテムを編集を行いサイクルコンピュータに設定、キャッシュ（DB）に更新を行います。
        /// </summary>
        /// <returns>NO_ERRORであれば成功、それ以外は失敗</returns>
        public virtual async Task<ERROR_CODE> UpdateAsync()
        {
            try
            {
                // The subclass builds the settings from Sensor's current values, and the cache row
                // is rewritten only after the device accepts them.
                var ret = await BleAccessor.WriteSensorSettingsAsync(BleID, CreateSensorSettingsData());
                if (ret == ERROR_CODE.NO_ERROR)
                {
                    if (!Register())
                    {
                        Logger.E(Sensor);
                        return ERROR_CODE.FAILED_COMMUNICATION;
                    }
                }

                return ret;
            }
            catch (global::System.Exception ex)
            {
                Logger.LogException(ex);
                return ERROR_CODE.FAILED_COMMUNICATION;
            }
        }

        /// <summary>
        /// 編集したコンフィグ情報をキャッシュ（DB）に保存します。
        /// </summary>
        /// <returns>キャッシュへの書き込みに成功したかを返す。</returns>
        public bool Register()
        {
            // Writes the whole Sensor row; add, update and read-back all end here.
            return DataProvider.RegisterBikeSensor<SENSOR>(Sensor);
        }

        /// <summary>
        /// 編集対象のコンフィグ情報をキャッシュ（DB）から削除します。
        /// </summary>
        /// <returns>キャッシュへの書き込みに成功したかを返す。</returns>
        public virtual bool Delete()
        {
            var cycomId = Sensor.CycleComputerID;
            var bikeId = Sensor.BikeID;
            // ToSameTypes gives the sensor types that count as this one, and one cache delete is
            // made for each of them.
            var sameTypes = SensorType.ToSameTypes();

            var ret = false;
            foreach (var sameType in sameTypes)
            {
                // The result is true when at least one delete call succeeds, so an empty type
                // list, or a failure on every call, gives false. For example, two calls that
                // return true and false give true.
                ret |= DataProvider.DeleteBikeSensor<SENSOR>(cycomId, bikeId, sameType);
            }

            return ret;
        }

        /// <summary>
        /// サイクルコンピュータからコンフィグの値を読み取った後、クラスのプロパティに格納し、キャッシュに登録（更新）します。
        /// </summary>
        /// <returns>成功の可否</returns>
        public virtual async Task<bool> ReadAndRegisterAsync()
        {
            try
            {
                // The reads run in this order: sensor list, details, manufacturer name, then the
                // model number for two of the types. The method returns false at the first null
                // reply.
                var sensorNumbers = await BleAccessor.ReadSensorNumbersAsync(BleID, Sensor.BikeID);
                if (sensorNumbers == null)
                {
                    Logger.W("Fail to read sensor numbers.");
                    return false;
                }

                // If the device no longer lists this sensor for the bike, nothing more is read and
                // the cache is left unchanged.
                if (!sensorNumbers.SensorTypes.Contains(Sensor.SensorType))
                {
                    Logger.W($"Sensor not found. Sensor={Sensor.SensorType}");
                    return false;
                }

                var sensorTypeDetails = await BleAccessor.ReadSensorDetailsAsync(BleID, Sensor.BikeID, Sensor.SensorType);
                if (sensorTypeDetails == null)
                {
                    Logger.W($"Fail to read sensor details. Sensor={Sensor.SensorType}");
                    return false;
                }

                var manufacturerName = await BleAccessor.ReadSensorManufacturerNameAsync(BleID, Sensor.BikeID, Sensor.SensorType);
                if (manufacturerName == null)
                {
                    Logger.W($"Fail to read sensor manufacturer. Sensor={Sensor.SensorType}");
                    return false;
                }

                SENSOR newSensor;
                // Only PMS_R and PMS_L also read a model number.
                if (Sensor.SensorType == SENSOR_TYPE.PMS_R || Sensor.SensorType == SENSOR_TYPE.PMS_L)
                {
                    var modelName = await BleAccessor.ReadSensorModelNumberAsync(
                            BleID,
                            Sensor.BikeID,
                            Sensor.SensorType);
                    if (modelName == null)
                    {
                        Logger.W($"Fail to read sensor model number. Sensor={Sensor.SensorType}");
                        return false;
                    }

                    // The cast throws if ToSensor builds a different Sensor subclass, and the
                    // catch below then returns false.
                    newSensor = (SENSOR) sensorTypeDetails.ToSensor(Sensor.CycleComputerID, manufacturerName.ManufacturerName,
                                    modelName.ModelNumber);
                }
                else
                {
                    newSensor = (SENSOR) sensorTypeDetails.ToSensor(Sensor.CycleComputerID, manufacturerName.ManufacturerName);
                }

                // ToSensor gets only the cycle computer ID, so the rebuilt sensor takes the
                // current cache ID, owner and bike before it replaces Sensor's contents.
                newSensor.ID = Sensor.ID;
                newSensor.CycleComputerID = Sensor.CycleComputerID;
                newSensor.BikeID = Sensor.BikeID;

                Sensor.Copy(newSensor);
                // Sensor is overwritten before the cache write, so if Register fails, Sensor
                // already holds the values read from the device while the cache does not.
                return Register();
            }
            catch (global::System.Exception e)
            {
                Logger.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// 継承先のコンフィグからサイクルゲージ設定送信要求可際に必要なデータを作成する処理を実装する。
        /// </summary>
        /// <returns>コンフィグに格納された値から作成したBikeSensorSettingsData</returns>
        protected abstract BikeSensorSettingsData CreateSensorSettingsData();

        /// <summary>
        /// サイクルコンピュータにセンサーを追加する時に必要なデータを作る。
        /// </summary>
        /// <param name="sensor">センサー情報クラス</param>
        /// <returns>サイクルコンピュータにセンサーを追加する時に必要なデータ</returns>
        private static BikeSensorAddData CreateAddData(SENSOR sensor)
        {
            // An ANT sensor sends its DeviceID parsed as an integer; every other device type sends
            // DeviceID as text together with Name.
            return sensor.DeviceType == DEVICE_TYPE.ANT
                    ? new BikeSensorAddData(
                            sensor.BikeID,
                            sensor.SensorType,
                            int.Parse(sensor.DeviceID))
                    : new BikeSensorAddData(
                            sensor.BikeID,
                            sensor.SensorType,
                            sensor.DeviceID,
                            sensor.Name);
        }
    }
}
