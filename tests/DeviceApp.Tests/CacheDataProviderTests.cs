/*
 * Opens a cache database at a new temporary path and checks that it starts with no app config,
 * then stores one. A second accessor reopens the file and reads the config back, and a raw SQLite
 * connection then checks the schema version and a table.
 */
using System;
using System.IO;
using CacheDataProvider;
using CacheDataProvider.Table;
using SQLite;
using Xunit;

namespace DeviceApp.Tests
{
    public class CacheDataProviderTests
    {
        [Fact]
        public void FreshDatabaseGetsSchemaAndKeepsRowsAcrossReopen()
        {
            // The GUID gives each run its own file, so no earlier database is reused.
            var path = Path.Combine(Path.GetTempPath(), "cache-" + Guid.NewGuid() + ".db");
            try
            {
                using (var accessor = new CacheDataProviderAccessor(path))
                {
                    Assert.Null(accessor.GetDeviceAppConfig());
                    Assert.True(accessor.RegisterDeviceAppConfig(new DeviceAppConfigTable { EnableDebug = true, UnitType = UNIT_TYPE.NOT_SI }));
                }

                // The first accessor has been disposed, so these values must come from the file.
                using (var accessor = new CacheDataProviderAccessor(path))
                {
                    var config = accessor.GetDeviceAppConfig();
                    Assert.True(config.EnableDebug);
                    Assert.Equal(UNIT_TYPE.NOT_SI, config.UnitType);
                }

                using (var db = new SQLiteConnection(path))
                {
                    // Exactly one version row, holding 2, is expected.
                    Assert.Equal(new[] { 2 }, db.Query<DBVersion>("SELECT Version FROM DBVersion").ConvertAll(v => v.Version));
                    Assert.NotEmpty(db.GetTableInfo("CycleComputerTable"));
                }
            }
            finally
            {
                // Runs even when an assertion fails.
                File.Delete(path);
            }
        }
    }
}
