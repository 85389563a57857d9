/*
 * Stores and loads linked-service accounts and the shared linked-service config through the cache
 * data provider. Callers get the wrapper types declared here. Saving builds a provider table from
 * a wrapper and passes it on, and loading turns a provider table back into a wrapper. Reads never
 * return null, because a missing row yields a default-constructed wrapper. The accessor keeps no
 * state, so Dispose has nothing to release.
 */
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using System;

namespace DeviceApp.Model.ServiceProvider
{
    /// <summary>
    /// Wrapper handed to callers; the table-taking constructor builds it from a row the provider
    /// returned.
    /// </summary>
    public class CooporationServiceAccount : CooporationServiceTable
    {
        public CooporationServiceAccount() : base()
        {
        }

        public CooporationServiceAccount(CooporationServiceTable table) : base(table)
        {
        }
    }

    public class CooporationServiceConfig : CooporationServiceConfigTable
    {
        public CooporationServiceConfig() : base()
        {
        }

        public CooporationServiceConfig(CooporationServiceConfigTable table) : base(table)
        {
        }
    }

    /// <summary>
    /// Holds no fields; every call fetches the provider from GetCacheDataProvider at the moment it
    /// runs.
    /// </summary>
    public class ServiceProviderAccessor : IDisposable
    {
        public ServiceProviderAccessor()
        {
        }

        public void Dispose()
        {

        }

        /// <summary>
        /// アカウント登録
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public bool SaveAccount(CooporationServiceAccount account)
        {
            var table = new CooporationServiceTable(account);
            // Returns the provider's result unchanged, so false means the registration did not
            // happen.
            return DataProvider.DataProviderAccessor.GetCacheDataProvider().RegisterCooporationService(table);
        }

        public CooporationServiceAccount GetAccount(SERVICE_KIND kind)
        {
            var table = DataProvider.DataProviderAccessor.GetCacheDataProvider().GetCooporationServices(kind);
            // With no stored row for this kind, callers get an empty account rather than null, so
            // they must test its fields, such as AccessToken, instead of testing for null.
            if (table == null)
            {
                return new CooporationServiceAccount();
            }
            return new CooporationServiceAccount(table);
        }

        /// <summary>
        /// 設定情報を取得
        /// </summary>
        /// <returns></returns>
        public CooporationServiceConfig GetConfig()
        {
            var table = DataProvider.DataProviderAccessor.GetCacheDataProvider().GetCooporationServiceConfig();
            // As in GetAccount, a missing config row becomes a default config object.
            if (table == null)
            {
                return new CooporationServiceConfig();
            }
            return new CooporationServiceConfig(table);
        }

        /// <summary>
        /// 設定情報を登録
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public bool RegisterConfig(CooporationServiceConfig config)
        {
            var table = new CooporationServiceConfigTable(config);
            return DataProvider.DataProviderAccessor.GetCacheDataProvider().RegisterCooporationServiceConfig(table);
        }
    }
}
