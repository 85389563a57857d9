/*
 * Reads and saves the app settings row through the shared cache data provider and keeps its date
 * format and measurement unit in step with the user account from the service accessor.
 * GetDeviceAppConfigAsync loads the account into the User property and copies its formats into the
 * stored row. RegisteredDeviceAppConfigAndSyncToSyvoTor then writes the local formats back into
 * that same User object and uploads it, so the upload runs only after an earlier async load on the
 * same instance found a user. CanDownload combines the connectivity plugin state with the
 * Wi-Fi-only setting.
 */
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.SyvoTor;
using DeviceApp.Model.DataProvider;
using Plugin.Connectivity;
using System;
using System.Threading.Tasks;

namespace DeviceApp.Model.DeviceApp
{
	/// <summary>
	/// DeviceAppConfig
	/// </summary>
	public class DeviceAppConfig : DeviceAppConfigTable
	{
		/// <summary>
		/// DeviceAppConfig
		/// </summary>
		public DeviceAppConfig()
		{
		}
		/// <summary>
		/// DeviceAppConfig
		/// </summary>
		/// <param name="table"></param>
		public DeviceAppConfig(DeviceAppConfigTable table) : base(table)
		{
		}
	}
	/// <summary>
	/// DeviceAppConfigAccessor
	/// </summary>
	public class DeviceAppConfigAccessor
	{
		/// <summary>
		/// ユーザーアカウント情報
		/// </summary>
		private Users User { get; set; }

		/// <summary>
		/// Starts with an empty handler so the event has a delegate to call even before anyone
		/// subscribes.
		/// </summary>
		public event EventHandler<DeviceAppConfig> ChangedConfig = (object o, DeviceAppConfig e) => { /* nop */ };

		/// <summary>
		/// DeviceAppConfigAccessor
		/// </summary>
		public DeviceAppConfigAccessor()
		{
		}

		/// <summary>
		/// DeviceAppConfigを取得する
		/// </summary>
		/// <returns>DeviceAppConfig</returns>
		public DeviceAppConfig GetDeviceAppConfig()
		{
			// When the cache holds no row, a default DeviceAppConfig stands in, so this method
			// never returns null.
			DeviceAppConfigTable table = DataProviderAccessor.GetCacheDataProvider().GetDeviceAppConfig();
			if( table == null )
			{
				table = new DeviceAppConfig();
			}
			return new DeviceAppConfig(table);
		}
		/// <summary>
		/// DeviceAppConfigを取得する(GetUser要求進行あり)
		/// </summary>
		/// <returns>DeviceAppConfig</returns>
		public async Task<DeviceAppConfig> GetDeviceAppConfigAsync()
		{
			DeviceAppConfig config = this.GetDeviceAppConfig();
			try
			{
				// The account is fetched only outside maintenance and when an account exists;
				// otherwise User keeps whatever an earlier call stored, which may be null.
				if (SyvoTorAccessor.IsMaintenanceNow == false && App.GetSyvoTorAccessor().GetAccount(false) != null)
				{
					this.User = await App.GetSyvoTorAccessor().GetUsersAsync(false);
				}
				// With a user present, the account's date and unit formats override the local
				// values and are saved to the cache before the reread below.
				if (this.User != null)
				{
					config.DateType = Users.ConvertToDeviceAppDateType(this.User.DateFormat);
					config.UnitType = Users.ConvertToDeviceAppUnitType(this.User.MeasurementUnit);

					DeviceAppConfigTable table = new DeviceAppConfigTable(config);
					DataProviderAccessor.GetCacheDataProvider().RegisterDeviceAppConfig(table);
				}
			}catch(Exception e)
			{
				Logger.LogException(e);
				// The exception is logged and rethrown, so callers still see the failure and
				// nothing is returned.
				throw;
			}

			// The result is reread from the cache rather than taken from the local config object.
			return new DeviceAppConfig(DataProviderAccessor.GetCacheDataProvider().GetDeviceAppConfig());
		}

		/// <summary>
		/// データの送受信を行っていいかを判定する。
		/// </summary>
		/// <returns>true:データ送受信OK, false:NG</returns>
		public bool CanDownload()
		{
			if (CrossConnectivity.Current.IsConnected) {
				// With the Wi-Fi-only setting, true comes only when WiFi is among the connection
				// types; a device connected by cellular alone gets false.
				if (this.GetDeviceAppConfig().IsFileSendWifiOnly)
				{
					// Wi-FiON
					// WiFiによるネットワーク接続の状態を確認する
					System.Collections.Generic.IEnumerable<Plugin.Connectivity.Abstractions.ConnectionType> types = CrossConnectivity.Current.ConnectionTypes;
					foreach (Plugin.Connectivity.Abstractions.ConnectionType type in types)
					{
						// WiFiの場合
						if (type == Plugin.Connectivity.Abstractions.ConnectionType.WiFi)
						{
							// ネットワーク接続状態を戻す
							return CrossConnectivity.Current.IsConnected;
						}
					}
				}
				else
				{
					// Wi-FiOFF
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// DeviceAppConfigTableに保存し、SyvoTorにも設定する
		/// </summary>
		/// <param name="config">DeviceAppConfig</param>
		/// <returns>DeviceAppConfig</returns>
		public async Task<DeviceAppConfig> RegisteredDeviceAppConfigAndSyncToSyvoTor(DeviceAppConfig config)
		{
			// The local save happens first, so it stays in place even if the upload below throws;
			// in that case ChangedConfig is not raised.
			config = this.RegisteredDeviceAppConfig(config);
			if (this.User != null)
			{
				this.User.DateFormat = Users.ConvertToCycleSphereDateType(config.DateType);
				this.User.MeasurementUnit = Users.ConvertToCycleSphereUnitType(config.UnitType);

				// During maintenance, User is still updated in memory but is not uploaded.
				if (SyvoTorAccessor.IsMaintenanceNow == false)
				{
					// サーバへのアップロードを実施する。
					await App.GetSyvoTorAccessor().PutUsers(this.User, false);
				}
			}
			// The event carries the config as reread from the cache.
			this.OnChangedConfig(config);

			return config;
		}
		/// <summary>
		/// DeviceAppConfigTableに保存する
		/// </summary>
		/// <param name="config">DeviceAppConfig</param>
		/// <returns>DeviceAppConfig</returns>
		public DeviceAppConfig RegisteredDeviceAppConfig(DeviceAppConfig config)
		{
			DeviceAppConfigTable table = new DeviceAppConfigTable(config);
			// デバイスアプリのローカルDBを更新する
			DataProviderAccessor.GetCacheDataProvider().RegisterDeviceAppConfig(table);
			return new DeviceAppConfig(DataProviderAccessor.GetCacheDataProvider().GetDeviceAppConfig());
		}

		/// <summary>
		/// 動作設定が変更されたことを通知する。
		/// </summary>
		public void OnChangedConfig(DeviceAppConfig config)
		{
			// 動作設定変更イベントを発行する。
			this.ChangedConfig?.Invoke(this, config);
		}
	}
}
