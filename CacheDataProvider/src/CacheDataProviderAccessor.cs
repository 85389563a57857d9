/*
 * Keeps a local SQLite database (through the sqlite-net library) of cycle computer, bike, sensor,
 * account and app settings, and gives typed read, register and delete calls over its tables. The
 * constructor must finish first: it opens the connection, drops the first-schema tables when no
 * DBVersion table exists, writes the version row, then creates every table the other methods
 * query. Most register methods are upserts that insert when the record's ID is 0 or no matching
 * row is found, and update otherwise. They return true only when exactly one row changed. Callers
 * can group calls with BeginTransaction, CommitTransaction and RollbackTransaction, or with
 * UsingTransaction. Dispose closes the single connection, after which the accessor must not be
 * used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CacheDataProvider.Table;
using SQLite;

namespace CacheDataProvider
{
    /// <summary>
    /// Owns one SQLiteConnection for its whole lifetime, shared by every method, so all reads and
    /// writes go through the same connection and the same transaction state.
    /// </summary>
    public class CacheDataProviderAccessor : IDisposable
    {
        #region データベース管理
        /// <summary>
        /// Opening the accessor also migrates and prepares the schema, so constructing it can be
        /// slow and can throw if the file cannot be opened or a table cannot be created or dropped.
        /// </summary>
        public CacheDataProviderAccessor(string dbPath)
        {
            // The path is handed straight to sqlite-net, which opens the database file at that
            // location.
            db = new SQLiteConnection(dbPath);

            // GetTableInfo lists the columns of the named table; an empty list means the table is
            // absent, which is how a database from the first schema is recognised.
            var cycomdbinfo = db.GetTableInfo("DBVersion");
            // A brand-new empty file also has no DBVersion table, so this branch runs on first
            // creation too, before any table exists.
            if (cycomdbinfo.Count == 0)
            {
                // Must happen before the CreateTable calls below, so the dropped tables are
                // recreated with the current column layout instead of keeping the old one.
                DropFirstVersionCycleComputerTable();
            }

            // パッケージ完成時のデータベーススキーマバージョン
            db.CreateTable<DBVersion>();
            // Keeps DBVersion to a single row: the first open inserts it and every later open
            // rewrites it, so the stored version always matches DB_VERSION after construction.
            if (db.Table<DBVersion>().Count() == 0)
            {
                // With DB_VERSION at 2, a new database gets a version row holding 2.
                db.Insert(new DBVersion(DB_VERSION));
            }
            else
            {
                // Runs on every open of an existing database, even when the stored version already
                // equals DB_VERSION.
                db.Update(new DBVersion(DB_VERSION));
            }

            // AGPSTable 
            db.CreateTable<AGPSTable>();
            // AvailableMapSizeTable 
            db.CreateTable<AvailableMapSizeTable>();
            // AverageTable
            db.CreateTable<AverageTable>();
            // CourseConfigTable
            db.CreateTable<CourseConfigTable>();
            // CycleComputerDeviceTable
            db.CreateTable<CycleComputerDeviceTable>();
            // CycleComputerRiderTable
            db.CreateTable<CycleComputerRiderTable>();
            // CycleComputerTable
            db.CreateTable<CycleComputerTable>();
            // SyvoTorSyncConfigTable
            db.CreateTable<SyvoTorSyncConfigTable>();
            // DownloadedMapsTable
            db.CreateTable<DownloadedMapsTable>();
            // GPSInformationTable
            db.CreateTable<GPSInformationTable>();
            // IncomingTable
            db.CreateTable<IncomingTable>();
            // LivePartnerAlertTable
            db.CreateTable<LivePartnerAlertTable>();
            // LiveSegmentTable
            db.CreateTable<LiveSegmentTable>();
            // LogTable
            db.CreateTable<LogTable>();
            // LogUploadTable
            db.CreateTable<LogUploadTable>();
            // MMPTable
            db.CreateTable<MMPTable>();
            // PageSetConfigTable
            db.CreateTable<PageSetConfigTable>();
            // PartnerTable
            db.CreateTable<PartnerTable>();
            // RideWithGPSTable
            db.CreateTable<RideWithGPSTable>();
            // StravaTable
            db.CreateTable<StravaTable>();
            // System1Table
            db.CreateTable<System1Table>();
            // System2Table
            db.CreateTable<System2Table>();
            // System3Table
            db.CreateTable<System3Table>();
            // TrainingAlertTable
            db.CreateTable<TrainingAlertTable>();
            // TrainingConfigTable
            db.CreateTable<TrainingConfigTable>();
            // TrainingPeaksTable
            db.CreateTable<TrainingPeaksTable>();
            // WifiConfigTable
            db.CreateTable<WifiConfigTable>();
            // WifiAccessPointTable
            db.CreateTable<WifiAccessPointTable>();
            // LogTransferTable
            db.CreateTable<LogTransferTable>();
            // AGPSTransferDateTimeTable
            db.CreateTable<AGPSTransferDateTimeTable>();
            // BLEChannelSettingTable
            db.CreateTable<BLEChannelSettingTable>();
            // VirtualPowerSettingTable
            db.CreateTable<VirtualPowerSettingTable>();
            // WindInformationTable
            db.CreateTable<WindInformationTable>();

            // BikeConfigTable
            db.CreateTable<BikeConfigTable>();
            // BikeANTPlusTable
            db.CreateTable<BikeANTPlusTable>();
            // BikeDisplayTable
            db.CreateTable<BikeDisplayTable>();
            // BikeChainRingTable
            db.CreateTable<BikeChainRingTable>();
            // BikeSprocketGearTable
            db.CreateTable<BikeSprocketGearTable>();
            // BikeGPSTable
            db.CreateTable<BikeGPSTable>();
            // BikePedallingMonitorSensorTable
            db.CreateTable<BikePedallingMonitorSensorTable>();
            // BikeShifterTable
            db.CreateTable<BikeShifterTable>();
            // BikeSmartTrainerTable
            db.CreateTable<BikeSmartTrainerTable>();
            // BikeSoundTable
            db.CreateTable<BikeSoundTable>();
            // BikeToolTable
            db.CreateTable<BikeToolTable>();
            // BikeInformation1Table
            db.CreateTable<BikeInformation1Table>();
            // BikeInformation2Table
            db.CreateTable<BikeInformation2Table>();
            // BikeSpeedPriorityTable
            db.CreateTable<BikeSpeedPriorityTable>();

            // BikeLightTable
            db.CreateTable<BikeLightTable>();
            // BikeLightDetailsTable
            db.CreateTable<BikeLightDetailsTable>();

            // DeviceAppPedallingMonitorSensorTable
            db.CreateTable<DeviceAppPedallingMonitorSensorTable>();
            // PMSMaintenanceTable
            db.CreateTable<PMSMaintenanceTable>();
            // SyvoTorLegalTable
            db.CreateTable<SyvoTorLegalTable>();
            // SyvoTorRiderTable
            db.CreateTable<SyvoTorRiderTable>();
            // SyvoTorAccountTable
            db.CreateTable<SyvoTorAccountTable>();
            // CourseFileInformationTable
            db.CreateTable<CourceFileInformationTable>();
            // CooporationServiceTable
            db.CreateTable<CooporationServiceTable>();
            // CooporationServiceConfigTable
            db.CreateTable<CooporationServiceConfigTable>();
            // DeviceAppConfigTable
            db.CreateTable<DeviceAppConfigTable>();
            // FirmwareTable
            db.CreateTable<FirmwareTable>();
        }

        /// <summary>
        /// Drops the cycle computer and bike tables of the first schema so the constructor can
        /// recreate them empty. Tables the constructor creates but this list leaves out, such as
        /// GPSInformationTable, AvailableMapSizeTable or FirmwareTable, keep their rows if they
        /// already exist.
        /// </summary>
        private void DropFirstVersionCycleComputerTable()
        {
            db.DropTable<AGPSTable>();
            db.DropTable<AverageTable>();
            db.DropTable<CourseConfigTable>();
            db.DropTable<CycleComputerDeviceTable>();
            db.DropTable<CycleComputerRiderTable>();
            db.DropTable<CycleComputerSyncTable>();
            db.DropTable<CycleComputerTable>();
            db.DropTable<SyvoTorSyncConfigTable>();
            db.DropTable<DownloadedMapsTable>();
            db.DropTable<IncomingTable>();
            db.DropTable<LivePartnerAlertTable>();
            db.DropTable<LiveSegmentTable>();
            db.DropTable<LogTable>();
            db.DropTable<LogUploadTable>();
            db.DropTable<MMPTable>();
            db.DropTable<PageSetConfigTable>();
            db.DropTable<PartnerTable>();
            db.DropTable<RideWithGPSTable>();
            db.DropTable<StravaTable>();
            db.DropTable<System1Table>();
            db.DropTable<System2Table>();
            db.DropTable<System3Table>();
            db.DropTable<TrainingAlertTable>();
            db.DropTable<TrainingConfigTable>();
            db.DropTable<TrainingPeaksTable>();
            db.DropTable<WifiConfigTable>();
            db.DropTable<WifiAccessPointTable>();

            // BikeConfigTable
            db.DropTable<BikeConfigTable>();
            // BikeANTPlusTable
            db.DropTable<BikeANTPlusTable>();
            // BikeDisplayTable
            db.DropTable<BikeDisplayTable>();
            // BikeChainRingTable
            db.DropTable<BikeChainRingTable>();
            // BikeSprocketGearTable
            db.DropTable<BikeSprocketGearTable>();
            // BikeGPSTable
            db.DropTable<BikeGPSTable>();
            // BikePedallingMonitorSensorTable
            db.DropTable<BikePedallingMonitorSensorTable>();
            // BikeShifterTable
            db.DropTable<BikeShifterTable>();
            // BikeSmartTrainerTable
            db.DropTable<BikeSmartTrainerTable>();
            // BikeSoundTable
            db.DropTable<BikeSoundTable>();
            // BikeToolTable
            db.DropTable<BikeToolTable>();
            // BikeInformation1Table
            db.DropTable<BikeInformation1Table>();
            // BikeInformation2Table
            db.DropTable<BikeInformation2Table>();

            // These four sensor tables are removed here but never created by the constructor, so
            // after the drop they stay absent from the database.
            db.DropTable<BikeSensorNumbersTable>();
            db.DropTable<BikeSensorDetailsTable>();
            db.DropTable<BikeSensorManufacturerNameTable>();
            db.DropTable<BikeSensorModelNumberTable>();

            // BikeSpeedPriorityTable
            db.DropTable<BikeSpeedPriorityTable>();

            // BikeLightTable
            db.DropTable<BikeLightTable>();
            // BikeLightDetailsTable
            db.DropTable<BikeLightDetailsTable>();

        }
        #endregion

        /// <summary>
        /// Starts a transaction on the shared connection; it covers every call made through this
        /// accessor until it is committed or rolled back.
        /// </summary>
        public void BeginTransaction()
        {
            db.BeginTransaction();
        }

        /// <summary>
        /// Commits the transaction opened by BeginTransaction on the same connection.
        /// </summary>
        public void CommitTransaction()
        {
            db.Commit();
        }

        /// <summary>
        /// Discards every change made since BeginTransaction on the same connection.
        /// </summary>
        public void RollbackTransaction()
        {
            db.Rollback();
        }
        /// <summary>
        /// Runs the callback inside one transaction and commits it; if the callback or the commit
        /// throws, the work is rolled back and the original exception is rethrown with its stack
        /// intact. The callback gets this same accessor, so its calls share the connection and
        /// transaction.
        /// </summary>
        public void UsingTransaction(Action<CacheDataProviderAccessor> callback)
        {
            try
            {
                this.BeginTransaction();
                callback(this);
                this.CommitTransaction();
            }
            catch (Exception)
            {
                this.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Looks the row up by primary key, so TABLE's key must be the cycle computer ID; returns
        /// null when no row has that key.
        /// </summary>
        public TABLE GetCycleComputerConfig<TABLE>(int cycomId)
                                                    where TABLE : class, ICycleComputerConfig, new()
        {

            return db.Find<TABLE>(cycomId);
        }

        /// <summary>
        /// Stamps updates with the current UTC time.
        /// </summary>
        public bool RegisterCycleComputerConfig<TABLE>(TABLE table)
                                                    where TABLE : class, ICycleComputerConfig, new()
        {
            return RegisterCycleComputerConfig(table, DateTime.UtcNow);
        }

        /// <summary>
        /// Upserts by asking the database whether a row with this cycle computer ID exists.
        /// LastUpdateDateTime is set only on the update path, so a newly inserted row keeps
        /// whatever time the caller put in it.
        /// </summary>
        public bool RegisterCycleComputerConfig<TABLE>(TABLE table, System.DateTime updateDateTime)
                                                    where TABLE : class, ICycleComputerConfig, new()
        {
            var config = GetCycleComputerConfig<TABLE>(table.CycleComputerID);
            if (config == null)
            {
                return db.Insert(table) == 1;
            }
            else
            {
                table.LastUpdateDateTime = updateDateTime;
                return db.Update(table) == 1;
            }
        }

        /// <summary>
        /// Returns the rows of every cycle computer, not just one; the query runs when the result
        /// is enumerated.
        /// </summary>
        public IEnumerable<TABLE> GetAllConfig<TABLE>() where TABLE : class, ICycleComputerMultipleConfig, new()
        {
            return db.Table<TABLE>().AsEnumerable();
        }

        /// <summary>
        /// Filters on CycleComputerID in the query, so only that device's rows are read, in
        /// whatever order the table returns them.
        /// </summary>
        public IEnumerable<TABLE> GetCycleComputerMultipleConfig<TABLE>(int cycomId)
                                                                        where TABLE : class, ICycleComputerMultipleConfig, new()
        {
            return db.Table<TABLE>().Where(t => t.CycleComputerID == cycomId).AsEnumerable();
        }

        /// <summary>
        /// Same as the overload below, with the current UTC time as the update stamp.
        /// </summary>
        public bool RegisterCycleComputerMultipleConfig<TABLE>(TABLE table)
                                                        where TABLE : ICycleComputerMultipleConfig, new()
        {
            return RegisterCycleComputerMultipleConfig(table, DateTime.UtcNow);
        }

        /// <summary>
        /// ID 0 marks a record that has never been stored: for example ID 0 leads to an insert,
        /// while ID 5 has its LastUpdateDateTime set and updates the row with ID 5. An ID that
        /// matches no row makes Update affect 0 rows and return false.
        /// </summary>
        public bool RegisterCycleComputerMultipleConfig<TABLE>(TABLE table, DateTime updateDateTime)
                                                        where TABLE : ICycleComputerMultipleConfig, new()
        {
            if (table.ID == 0)
            {
                return db.Insert(table) == 1;
            }
            else
            {
                table.LastUpdateDateTime = updateDateTime;
                return db.Update(table) == 1;
            }
        }

        /// <summary>
        /// Matches both the cycle computer and the bike; returns null when that pair has no row.
        /// </summary>
        public TABLE GetBikeConfig<TABLE>(int cycomId, int bikeId)
                                        where TABLE : class, IBikeConfig, new()
        {
            return db.Table<TABLE>().FirstOrDefault(t => t.CycleComputerID == cycomId && t.BikeID == bikeId);
        }

        public bool RegisterBikeConfig<TABLE>(TABLE table)
                                                where TABLE : class, IBikeConfig, new()
        {
            return RegisterBikeConfig(table, DateTime.UtcNow);
        }

        /// <summary>
        /// Same ID-based rule as RegisterCycleComputerMultipleConfig: 0 inserts, anything else sets
        /// the timestamp and updates.
        /// </summary>
        public bool RegisterBikeConfig<TABLE>(TABLE table, DateTime updateDateTime)
                                                where TABLE : class, IBikeConfig, new()
        {
            if (table.ID == 0)
            {
                return db.Insert(table) == 1;
            }
            else
            {
                table.LastUpdateDateTime = updateDateTime;
                return db.Update(table) == 1;
            }
        }

        /// <summary>
        /// Returns the rows for every bike of one cycle computer; the lambda casts to
        /// ICycleComputerConfig to reach CycleComputerID.
        /// </summary>
        public IEnumerable<TABLE> GetBikeMultipleConfig<TABLE>(int cycomId)
                                                                where TABLE : IBikeConfig, new()
        {
            return db.Table<TABLE>().Where(t => ((ICycleComputerConfig)t).CycleComputerID == cycomId).AsEnumerable();
        }

        /// <summary>
        /// Narrows the previous query to one bike of that cycle computer.
        /// </summary>
        public IEnumerable<TABLE> GetBikeMultipleConfig<TABLE>(int cycomId, int bikeId)
                                                                where TABLE : IBikeConfig, new()
        {
            return db.Table<TABLE>().Where(t => ((ICycleComputerConfig)t).CycleComputerID == cycomId && t.BikeID == bikeId).AsEnumerable();
        }

        /// <summary>
        /// Reads every sensor row of type TABLE bound to one bike of one cycle computer.
        /// </summary>
        public IEnumerable<TABLE> GetBikeSensors<TABLE>(int cycomId, int bikeId)
                                                            where TABLE : Sensor, new()
        {
            return db.Table<TABLE>().Where(t => t.CycleComputerID == cycomId && t.BikeID == bikeId).AsEnumerable();
        }

        /// <summary>
        /// Returns true when at least one row was removed, so false only means nothing matched, not
        /// that the delete failed.
        /// </summary>
        public bool DeleteBikeSensors<TABLE>(int cycomId, int bikeId)
                                            where TABLE : Sensor, new()
        {
            return db.Table<TABLE>().Delete(t => t.CycleComputerID == cycomId && t.BikeID == bikeId) > 0;
        }

        /// <summary>
        /// Both sides of the sensor type test are compared as integers, matching the stored numeric
        /// value; every row of that type for the bike is removed.
        /// </summary>
        public bool DeleteBikeSensor<TABLE>(int cycomId, int bikeId, SENSOR_TYPE sensorType)
                                            where TABLE : Sensor, new()
        {
            return db.Table<TABLE>().Delete(t => t.CycleComputerID == cycomId && t.BikeID == bikeId && (int)t.SensorType == (int)sensorType) > 0;
        }

        /// <summary>
        /// Uses only the sensor's cycle computer, bike and sensor type, so any other row of TABLE
        /// sharing those three values is deleted along with this one.
        /// </summary>
        public bool DeleteBikeSensor<TABLE>(Sensor sensor)
            where TABLE : Sensor, new()
        {
            return DeleteBikeSensor<TABLE>(sensor.CycleComputerID, sensor.BikeID, sensor.SensorType);
        }

        /// <summary>
        /// Removes all light detail rows of one bike; false when there were none.
        /// </summary>
        public bool DeleteLightDetailsSensors(int cycomId, int bikeId)
        {
            return db.Table<BikeLightDetailsTable>().Delete(t => t.CycleComputerID == cycomId && t.BikeID == bikeId) > 0;
        }
        /// <summary>
        /// Narrows the delete to one light of the bike.
        /// </summary>
        public bool DeleteLightDetailsSensor(int cycomId, int bikeId, int lightId)
        {
            return db.Table<BikeLightDetailsTable>().Delete(t => t.CycleComputerID == cycomId && t.BikeID == bikeId && t.LightID == lightId) > 0;
        }

        /// <summary>
        /// Same ID 0 insert rule as the other registers, but the update stamp is always the current
        /// UTC time, with no overload to pass one in.
        /// </summary>
        public bool RegisterBikeSensor<TABLE>(TABLE table)
                                                where TABLE : Sensor, new()
        {
            if (table.ID == 0)
            {
                return db.Insert(table) == 1;
            }
            else
            {
                table.LastUpdateDateTime = DateTime.UtcNow;
                return db.Update(table) == 1;
            }
        }

        /// <summary>
        /// Finds the first cycle computer whose DeviceID equals deviceId, or null when none
        /// matches.
        /// </summary>
        public CycleComputerTable GetCycleComputer(string deviceId)
        {
            return db.Find<CycleComputerTable>(t => t.DeviceID == deviceId);
        }

        /// <summary>
        /// Most recently connected devices come first and ties are ordered by ascending ID; for
        /// example rows connected at the same time with IDs 4 and 2 come back as 2 then 4.
        /// </summary>
        public IEnumerable<CycleComputerTable> GetCycleComputer()
        {
            return db.Query<CycleComputerTable>("SELECT * FROM CycleComputerTable ORDER BY LatestConnectionDateTime DESC, ID");
        }

        /// <summary>
        /// Removes a cycle computer and its rows from the per-device tables: single-row tables
        /// through Delete by primary key, multi-row ones through DeleteAll. The return value of
        /// each delete is ignored, so tables without a row for the device do not stop the sequence.
        /// Nothing here opens a transaction, so if one step throws, the earlier deletions stay done
        /// unless the caller used UsingTransaction.
        /// </summary>
        public bool DeleteCycleComputer(int cycomId)
        {
            try
            {
                Delete<AGPSTable>(cycomId);
                Delete<AvailableMapSizeTable>(cycomId);
                Delete<AverageTable>(cycomId);
                Delete<CourseConfigTable>(cycomId);
                Delete<CycleComputerDeviceTable>(cycomId);
                Delete<CycleComputerRiderTable>(cycomId);
                Delete<SyvoTorSyncConfigTable>(cycomId);
                DeleteAll<DownloadedMapsTable>(cycomId);
                Delete<GPSInformationTable>(cycomId);
                Delete<IncomingTable>(cycomId);
                Delete<LivePartnerAlertTable>(cycomId);
                Delete<LiveSegmentTable>(cycomId);
                Delete<LogTable>(cycomId);
                Delete<LogUploadTable>(cycomId);
                Delete<MMPTable>(cycomId);
                Delete<PageSetConfigTable>(cycomId);
                DeleteAll<PartnerTable>(cycomId);
                Delete<RideWithGPSTable>(cycomId);
                Delete<StravaTable>(cycomId);
                Delete<System1Table>(cycomId);
                Delete<System2Table>(cycomId);
                Delete<System3Table>(cycomId);
                Delete<TrainingAlertTable>(cycomId);
                Delete<TrainingConfigTable>(cycomId);
                Delete<TrainingPeaksTable>(cycomId);
                Delete<WifiConfigTable>(cycomId);
                Delete<AGPSTransferDateTimeTable>(cycomId);
                Delete<BLEChannelSettingTable>(cycomId);
                DeleteAll<WifiAccessPointTable>(cycomId);
                DeleteAll<LogTransferTable>(cycomId);
                Delete<WindInformationTable>(cycomId);

                // BikeConfigTable
                Delete<BikeConfigTable>(cycomId);
                // BikeANTPlusTable
                DeleteAll<BikeANTPlusTable>(cycomId);
                // BikeChainRingTable
                DeleteAll<BikeChainRingTable>(cycomId);
                // BikeDisplayTable
                DeleteAll<BikeDisplayTable>(cycomId);
                // BikeSprocketGearTable
                DeleteAll<BikeSprocketGearTable>(cycomId);
                // BikeGPSTable
                DeleteAll<BikeGPSTable>(cycomId);
                // BikePedallingMonitorSensorTable
                DeleteAll<BikePedallingMonitorSensorTable>(cycomId);
                // BikeShifterTable
                DeleteAll<BikeShifterTable>(cycomId);
                // BikeSmartTrainerTable
                DeleteAll<BikeSmartTrainerTable>(cycomId);
                // BikeSoundTable
                DeleteAll<BikeSoundTable>(cycomId);
                // BikeToolTable
                DeleteAll<BikeToolTable>(cycomId);
                // BikeSpeedPriorityTable
                DeleteAll<BikeSpeedPriorityTable>(cycomId);
                // BikeInformation1Table
                DeleteAll<BikeInformation1Table>(cycomId);
                // BikeInformation2Table
                DeleteAll<BikeInformation2Table>(cycomId);

                DeleteAll<BikeLightTable>(cycomId);
                DeleteAll<BikeLightDetailsTable>(cycomId);

                // Removed with DeleteAll, so every VirtualPowerSettingTable row of the device
                // goes, not only one keyed row.
                DeleteAll<VirtualPowerSettingTable>(cycomId);

                // 最後に、CycleComputerTableからサイクルコンピュータ情報を削除します。仕様です。
                Delete<CycleComputerTable>(cycomId);
            }
            catch (Exception) { throw; }

            // Returns true whenever no exception was raised, even if the device had no rows at
            // all.
            return true;
        }

        /// <summary>
        /// A null record counts as already deleted and returns true; otherwise true only when
        /// exactly one row was removed.
        /// </summary>
        public bool Delete<TABLE>(ICycleComputerConfig record)
                                            where TABLE : class, ICycleComputerConfig, new()
        {

            if (record == null)
            {
                return true;
            }
            return db.Delete<TABLE>(record) == 1;
        }

        /// <summary>
        /// Deletes by primary key, so this suits tables keyed by the cycle computer ID; returns
        /// false when no row has that key.
        /// </summary>
        public bool Delete<TABLE>(int cycomId)
                                            where TABLE : class, ICycleComputerConfig, new()
        {
            return db.Delete<TABLE>(cycomId) == 1;
        }

        /// <summary>
        /// Deletes every row of the device in a multi-row table; false when it had none.
        /// </summary>
        public bool DeleteAll<TABLE>(int cycomId)
                                    where TABLE : class, ICycleComputerMultipleConfig, new()
        {
            return db.Table<TABLE>().Delete(t => t.CycleComputerID == cycomId) > 0;
        }

        /// <summary>
        /// Deletes only the device's map rows for one continent name, leaving its other continents
        /// in place.
        /// </summary>
        public bool DeleteAllMaps(int cycomId, string continentName)
        {
            return db.Table<DownloadedMapsTable>().Delete(x => x.CycleComputerID == cycomId && x.ContinentName == continentName) > 0;
        }

        /// <summary>
        /// Matches on cycle computer ID and file path rather than the record's key, so every row of
        /// that device with the same path is removed.
        /// </summary>
        public bool DeleteLog(LogTransferTable table)
        {
            return db.Table<LogTransferTable>()
                .Delete(x => x.CycleComputerID == table.CycleComputerID
                        && x.FilePath == table.FilePath) > 0;
        }
        /// <summary>
        /// A device with no upload settings row is treated as not uploading through the app.
        /// </summary>
        public bool IsEnableUploadByDeviceApp(int cycomId)
        {
            var uploadtable = db.Find<LogUploadTable>(cycomId);
            if (uploadtable == null)
            {
                return false;
            }
            return uploadtable.ByDeviceApp;
        }

        /// <summary>
        /// A missing wind settings row is treated as auto wind turned off.
        /// </summary>
        public bool IsEnableAutoWind(int cycomId)
        {
            var uploadtable = db.Find<WindInformationTable>(cycomId);
            if (uploadtable == null)
            {
                return false;
            }
            return uploadtable.EnableAutoWind;
        }

        /// <summary>
        /// The object is cast to TABLE, so passing an object of another type throws
        /// InvalidCastException; null returns true as nothing to delete.
        /// </summary>
        public bool DeletePMS<TABLE>(object table)
        {
            if (table == null)
            {
                return true;
            }

            return db.Delete((TABLE)table) == 1;
        }

        /// <summary>
        /// Connected sensors come first, then the most recently connected, then SortSensorType,
        /// then ID, so the list stays stable for equal values.
        /// </summary>
        public IEnumerable<DeviceAppPedallingMonitorSensorTable> GetPMSs()
        {
            return db.Query<DeviceAppPedallingMonitorSensorTable>("SELECT * FROM DeviceAppPedallingMonitorSensorTable ORDER BY IsConnect DESC, LatestConnectionDateTime DESC, SortSensorType, ID");
        }

        /// <summary>
        /// Looks the sensor up by DeviceID; returns null when it is not registered.
        /// </summary>
        public DeviceAppPedallingMonitorSensorTable GetPMS(string deviceId)
        {
            return db.Table<DeviceAppPedallingMonitorSensorTable>()
                .FirstOrDefault(t => t.DeviceID.Equals(deviceId));
        }

        /// <summary>
        /// Decides insert or update by whether a row with the same DeviceID exists. The update
        /// still finds the row by the primary key in table, so the object must carry the stored
        /// row's key for the update to hit it.
        /// </summary>
        public bool RegisterDeviceAppPMS(DeviceAppPedallingMonitorSensorTable table)
        {
            var old = this.GetPMS(table.DeviceID);
            if (old == null)
            {
                return db.Insert(table) == 1;
            }
            else
            {
                return db.Update(table) == 1;
            }
        }

        /// <summary>
        /// The app config lives in one row; this returns the first row, or null before one is
        /// registered.
        /// </summary>
        public DeviceAppConfigTable GetDeviceAppConfig()
        {
            return db.Table<DeviceAppConfigTable>().FirstOrDefault();
        }

        /// <summary>
        /// Insert when ID is 0, otherwise update; unlike the device registers, no timestamp is set
        /// here.
        /// </summary>
        public bool RegisterDeviceAppConfig(DeviceAppConfigTable table)
        {
            if (table.ID == 0)
            {
                return db.Insert(table) == 1;
            }
            else
            {
                return db.Update(table) == 1;
            }
        }

        /// <summary>
        /// Returns the first legal row, or null when none is stored.
        /// </summary>
        public SyvoTorLegalTable GetSyvoTorLegal()
        {
            return db.Table<SyvoTorLegalTable>().FirstOrDefault();
        }

        /// <summary>
        /// Same ID 0 insert rule; the update returns false if no row has this ID.
        /// </summary>
        public bool RegisterSyvoTorLegal(SyvoTorLegalTable table)
        {
            if (table.ID == 0)
            {
                return db.Insert(table) == 1;
            }
            else
            {
                return db.Update(table) == 1;
            }
        }

        /// <summary>
        /// With isCredential true only CLIENT_CREDENTIALS accounts qualify, otherwise every other
        /// account type. Count and First run as two queries, and null comes back when none match.
        /// </summary>
        public SyvoTorAccountTable GetSyvoTorAccount(bool isCredential)
        {
            TableQuery<SyvoTorAccountTable> query;
            if (isCredential)
            {
                query = from t in db.Table<SyvoTorAccountTable>()
                        where ((int)t.AccountType) == (int)ACCOUNT_TYPE.CLIENT_CREDENTIALS
                        select t;
            }
            else
            {
                query = from t in db.Table<SyvoTorAccountTable>()
                        where ((int)t.AccountType) != (int)ACCOUNT_TYPE.CLIENT_CREDENTIALS
                        select t;
            }

            if (query.Count() == 0)
            {
                return null;
            }
            else
            {
                return query.First();
            }

        }

        /// <summary>
        /// Returns every stored account of any type, unfiltered.
        /// </summary>
        public IEnumerable<SyvoTorAccountTable> GetSyvoTorAccounts()
        {
            return db.Table<SyvoTorAccountTable>();
        }

        /// <summary>
        /// Looks the account up by user ID and returns the first match, or null.
        /// </summary>
        public SyvoTorAccountTable GetSyvoTorAccount(string userid)
        {
            var query = from t in db.Table<SyvoTorAccountTable>()
                        where t.UserID.Equals(userid)
                        select t;

            if (query.Count() == 0)
            {
                return null;
            }
            else
            {
                return query.First();
            }
        }

        /// <summary>
        /// Insert when ID is 0, otherwise update by ID.
        /// </summary>
        public bool RegisterSyvoTorAccount(SyvoTorAccountTable table)
        {
            if (table.ID == 0)
            {
                return db.Insert(table) == 1;
            }
            else
            {
                return db.Update(table) == 1;
            }
        }

        /// <summary>
        /// Deletes by the primary key of the passed row; true only when exactly one row went.
        /// </summary>
        public bool DeleteSyvoTorAccount(SyvoTorAccountTable table)
        {
            return db.Delete(table) == 1;
        }

        /// <summary>
        /// Returns the first rider row, or null when none is stored.
        /// </summary>
        public SyvoTorRiderTable GetSyvoTorRider()
        {
            return db.Table<SyvoTorRiderTable>().FirstOrDefault();
        }

        /// <summary>
        /// Same ID 0 insert rule as the other single-row registers.
        /// </summary>
        public bool RegisterSyvoTorRider(SyvoTorRiderTable table)
        {
            if (table.ID == 0)
            {
                return db.Insert(table) == 1;
            }
            else
            {
                return db.Update(table) == 1;
            }
        }

        /// <summary>
        /// Returns the first row for the given service kind, or null; each kind is treated as
        /// having at most one row.
        /// </summary>
        public CooporationServiceTable GetCooporationServices(SERVICE_KIND serviceKind)
        {
            return db.Table<CooporationServiceTable>().FirstOrDefault(t => (int)t.ServiceKind == (int)serviceKind);
        }

        /// <summary>
        /// Upserts by service kind rather than by ID, so a second record of a kind already stored
        /// goes down the update path.
        /// </summary>
        public bool RegisterCooporationService(CooporationServiceTable table)
        {
            if (GetCooporationServices(table.ServiceKind) == null)
            {
                return db.Insert(table) == 1;
            }
            else
            {
                return db.Update(table) == 1;
            }
        }

        /// <summary>
        /// Returns the first service config row, or null.
        /// </summary>
        public CooporationServiceConfigTable GetCooporationServiceConfig()
        {
            return db.Table<CooporationServiceConfigTable>().FirstOrDefault();
        }

        /// <summary>
        /// Inserts when no row exists or the stored row's Id is 0; otherwise updates with the
        /// passed object.
        /// </summary>
        public bool RegisterCooporationServiceConfig(CooporationServiceConfigTable table)
        {
            var config = GetCooporationServiceConfig();
            if (config == null || config.Id == 0)
            {
                return db.Insert(table) == 1;
            }
            else
            {
                return db.Update(table) == 1;
            }
        }

        /// <summary>
        /// The model number is bound as a query parameter, and null is replaced by an empty string.
        /// Results run from the highest firmware version down, newest release date first on ties.
        /// </summary>
        public IEnumerable<FirmwareTable> GetFirmwares(string modelNumber)
        {
            return db.Query<FirmwareTable>("SELECT * FROM FirmwareTable WHERE model_number = ? ORDER BY firmware_version DESC, release_date DESC", modelNumber ?? string.Empty);
        }

        /// <summary>
        /// Replaces the stored firmware list of a model inside one transaction: old rows are
        /// deleted, then the new list is inserted. Any exception rolls all of it back and makes the
        /// method return false instead of throwing.
        /// </summary>
        public bool UpdateFirmwares(string modelNumber, List<FirmwareTable> firmwares)
        {
            try
            {
                this.UsingTransaction((provider) =>
                {
                    // Query loads the whole result into a list first, so deleting rows inside the
                    // loop does not disturb the iteration.
                    var tables = GetFirmwares(modelNumber);
                    foreach (var table in tables)
                    {
                        // With a null modelNumber this Equals call throws when a row was returned,
                        // which rolls the transaction back and ends in false.
                        if (modelNumber.Equals(table.model_number))
                        {
                            db.Delete(table);
                        }
                    }
                    foreach (var table in firmwares)
                    {
                        // Insert results are not checked; only an exception makes the update fail.
                        db.Insert(table);
                    }
                });
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Finds the maintenance row for one sensor ID, or null when there is none.
        /// </summary>
        public PMSMaintenanceTable GetPMSMaintenance(int pmdId)
        {
            return db.Table<PMSMaintenanceTable>()
                .FirstOrDefault(t => t.PMS_ID == pmdId);
        }

        /// <summary>
        /// Upserts keyed by PMS_ID: insert when that sensor has no maintenance row, update
        /// otherwise.
        /// </summary>
        public bool RegisterPMSMaintenance(PMSMaintenanceTable table)
        {
            var tmp = this.GetPMSMaintenance(table.PMS_ID);
            if (tmp == null)
            {
                return db.Insert(table) == 1;
            }
            else
            {
                return db.Update(table) == 1;
            }
        }

        /// <summary>
        /// A sensor without a maintenance row counts as done and returns true.
        /// </summary>
        public bool DeletePMSMaintenances(int pmdId)
        {
            var table = GetPMSMaintenance(pmdId);
            return (table == null) ? true : db.Delete(table) == 1;
        }

        /// <summary>
        /// Returns every registered course file record.
        /// </summary>
        public IEnumerable<CourceFileInformationTable> GetRegisteredCourseFileInformations()
        {
            return db.Table<CourceFileInformationTable>();
        }

        /// <summary>
        /// A course file is identified by its Id and Name together; returns the first match or
        /// null.
        /// </summary>
        public CourceFileInformationTable GetRegisteredCourseFileInformation(string id, string name)
        {
            var query = from t in db.Table<CourceFileInformationTable>()
                        where t.Id.Equals(id) && t.Name.Equals(name)
                        select t;

            if (query.Count() > 0)
            {
                return query.First();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// On an existing Id and Name pair, the stored AutoIncrementId is copied into table before
        /// Update, so the update is tied to the stored row and not to whatever AutoIncrementId the
        /// caller's object held.
        /// </summary>
        public bool RegisterCourseFileInformation(CourceFileInformationTable table)
        {
            var tmp = GetRegisteredCourseFileInformation(table.Id, table.Name);
            if (tmp == null)
            {
                return db.Insert(table) == 1;
            }
            else
            {
                table.AutoIncrementId = tmp.AutoIncrementId;
                return db.Update(table) == 1;
            }
        }

        /// <summary>
        /// Deletes by the primary key held in table; true only when one row went.
        /// </summary>
        public bool DeleteCourseFileInformation(CourceFileInformationTable table)
        {
            return db.Delete(table) == 1;
        }

        #region IDisposable Support
        /// <summary>
        /// Public entry of the dispose pattern; no finalizer exists, so the connection closes only
        /// when this is called.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Clearing db after disposing makes a second Dispose do nothing; with disposing false
        /// nothing is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (db != null)
                {
                    db.Dispose();
                    db = null;
                }
            }
        }
        #endregion

        /// <summary>
        /// Never returns null: when the bike has no light row, a new default BikeLightTable is
        /// returned that has not been stored.
        /// </summary>
        public BikeLightTable GetBikeLightTable(int cycleComputerId, int bikeId)
        {
            return db.Table<BikeLightTable>()
                .FirstOrDefault(t => t.CycleComputerID == cycleComputerId && t.BikeID == bikeId) ?? new BikeLightTable();
        }

        /// <summary>
        /// Set once in the constructor and cleared in Dispose; every other method dereferences it.
        /// </summary>
        private SQLiteConnection db;

        /// <summary>
        /// Written to the DBVersion row on every open of the database.
        /// </summary>
        private readonly int DB_VERSION = 2;
    }
}
