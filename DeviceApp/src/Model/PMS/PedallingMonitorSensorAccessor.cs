/*
 * Manages pedalling monitor sensors on the model side: the registered ones, loaded from the cache
 * data provider and keyed by DeviceID, and those found by a BLE scan. Listing sorts the registered
 * sensors and links each one to its pair. Setting the current sensor flips connect flags for one
 * side, the previous sensor and the pairs inside one cache transaction, and deleting removes a
 * sensor, its pair and their maintenance rows in a transaction. Scanning goes through one lazily
 * created BLE accessor held in a static field and shared by every instance, as is IsSearching.
 * StartSearchAsync attaches the Discovered and timeout handlers and StopSearchAsync detaches them,
 * so each start needs a matching stop.
 */
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Common;
using DeviceApp.Model.BLE.PMS;
using DeviceApp.Model.DataProvider;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DeviceApp.Model.PMS
{
	/// <summary>
	/// ペダリングモニタセンサアクセサAPIクラス
	/// </summary>
	public class PedallingMonitorSensorAccessor : IDisposable
	{
		/// <summary>
		/// サーチ中フラグ取得プロパティ
		/// </summary>
		public static bool IsSearching
		{
			get;
			set;
		}

		/// <summary>
		/// 検出したセンサを通知するイベント
		/// </summary>
		public event EventHandler<PedallingMonitorSensorEventArgs> DiscoveredEvent;

		/// <summary>
		/// 検索（スキャン）停止を通知するイベント
		/// </summary>
		public event EventHandler ScanTimeoutElapsed;

		/// <summary>
		/// 現在利用するSensor(ActiveSensor)変更を通知するイベント
		/// </summary>
		public event EventHandler<PedallingMonitorSensorEventArgs> ChangedCurrentPedallingMonitorSensorEvent;

		/// <summary>
		/// PedallingMonitorSensorDelete
		/// </summary>
		public event EventHandler<PedallingMonitorSensorEventArgs> DeletePedallingMonitorSensorEvent;

		/// <summary>
		/// 登録済みセンサリスト
		/// </summary>
		public Dictionary<string, PedallingMonitorSensor> RegisteredPMS = new Dictionary<string, PedallingMonitorSensor>();

		/// <summary>
		/// 検索結果（未登録含む）センサリスト
		/// </summary>
		public Dictionary<string, PedallingMonitorSensor> DiscoveredPMS = new Dictionary<string, PedallingMonitorSensor>();

		/// <summary>
		/// ペダリングモニタセンサBLEアクセサ
		/// </summary>
		private static IPedallingMonitorSensorBLEAccessor BLEAccessor;

		/// <summary>
		/// ペダリングモニタセンサアクセサのコンストラクタ
		/// </summary>
		public PedallingMonitorSensorAccessor()
		{
			// ToDictionary throws if two stored sensors share a DeviceID, so construction fails on
			// duplicates.
			this.RegisteredPMS = DataProviderAccessor.GetCacheDataProvider().GetPMSs().Select(pms => new PedallingMonitorSensor(pms)).ToDictionary(t => t.DeviceID, t => t);
		}

		/// <summary>
		/// PedallingMonitorSensorAccessor.Dispose
		/// </summary>
		public void Dispose()
		{
		}

		/// <summary>
		/// ペダリングモニタセンサBLEアクセサ 取得メソッド
		/// </summary>
		/// <returns>ペダリングモニタセンサBLEアクセサ</returns>
		public static IPedallingMonitorSensorBLEAccessor GetBLEAccessor()
		{
			// The BLE accessor is created on first use and then reused by every instance, so
			// subscriptions from different accessors land on the same object.
			if (PedallingMonitorSensorAccessor.BLEAccessor == null)
			{
				PedallingMonitorSensorAccessor.BLEAccessor = new PedallingMonitorSensorBLEAccessor();
			}

			return PedallingMonitorSensorAccessor.BLEAccessor;
		}

		/// <summary>
		/// 現在利用するセンサを取得する<br/>
		/// 現在利用するセンサが存在しない場合はnullを戻す
		/// </summary>
		/// <param name="type">センサタイプ</param>
		/// <returns>現在使用するセンサ</returns>
		public PedallingMonitorSensor GetCurrentPedallingMonitorSensor(SENSOR_TYPE type)
		{
			// Only the right and left sensor types are accepted; any other type throws
			// NotSupportedException.
			if (type != SENSOR_TYPE.PMS_R && type != SENSOR_TYPE.PMS_L)
			{
				throw new NotSupportedException();
			}

			// The registered list is sorted with connected sensors first, so the first connected
			// sensor of the type is returned; the call also relinks pairPMS on every sensor.
			foreach (PedallingMonitorSensor pms in this.GetRegisteredPedallingMonitorSensors())
			{
				if (pms.IsConnect && pms.SensorType == type)
				{
					return pms;
				}
			}

			return null;
		}

		/// <summary>
		/// 現在利用するセンサを設定する
		/// </summary>
		/// <param name="pms">設定対象のセンサ</param>
		/// <param name="flag">設定フラグ(false:非接続センサに変更、true:接続センサに変更)</param>
		/// <returns>設定後の接続中センサ</returns>
		public PedallingMonitorSensor SetCurrentPedallingMonitorSensor(PedallingMonitorSensor pms, bool flag)
		{
			// 指定したセンサが現在のステータスと同じ、何もしない
			if (pms.IsConnect == flag)
			{
				// No transaction is opened and no event is raised when the sensor is already in
				// the requested state.
				return pms;
			}

			try
			{
				// トランザクション開始
				DataProviderAccessor.GetCacheDataProvider().BeginTransaction();

				// 接続フラグがtrueの場合
				if (flag)
				{
					// 現在の接続センサを取得する
					PedallingMonitorSensor oldPMS = this.GetCurrentPedallingMonitorSensor(pms.SensorType);
					// Connecting replaces the current sensor of the same type: its flag is cleared
					// and its BLE link released, and the same is done for its pair.
					if (oldPMS != null)
					{
						// 接続フラグを無接続フラグにする
						if (!oldPMS.SetConnectFlag(false))
						{
							// Any failed flag write throws, and the catch turns that into a
							// rollback of the whole change.
							throw new Exception("Old Current PMS[" + oldPMS.DeviceID + "] SetConnectFlag Error");
						}

						// BLE接続を解除する
						oldPMS.DisconnectAsync();

						// PMSのペアリングセンサがVALID場合
						if (oldPMS.pairPMS != null)
						{
							// ペアリングセンサに接続フラグを無接続フラグにする
							if (!oldPMS.pairPMS.SetConnectFlag(false))
							{
								throw new Exception("Old Current PMS[" + oldPMS.DeviceID + "] SetConnectFlag Error");
							}
						}

						// PMSのペアリングセンサがVALID場合
						if (oldPMS.pairPMS != null)
						{
							// ペアリングセンサのBLE接続を解除する
							oldPMS.pairPMS.DisconnectAsync();
						}
					}

					// PMSのペアリングセンサがVALID場合
					if (pms.pairPMS != null)
					{
						// With a pair, the sensor currently connected on the pair's side is
						// released unless it is that pair itself, since the pair gets connected
						// below.
						PedallingMonitorSensor oldPMSPair = this.GetCurrentPedallingMonitorSensor(pms.pairPMS.SensorType);
						if (oldPMSPair != null && oldPMSPair.DeviceID != pms.pairPMS.DeviceID)
						{
							// 現在の接続センサのペアリングセンサの接続フラグを無接続フラグにする
							if (!oldPMSPair.SetConnectFlag(false))
							{
								throw new Exception("Old Current PMS[" + oldPMSPair.DeviceID + "] SetConnectFlag Error");
							}
							oldPMSPair.DisconnectAsync();
						}
					}
					else
					{
						// Without a pair, the opposite side is released when the models differ, or
						// when either is PW530 even if the models match.
						PedallingMonitorSensor oldPMSPair = this.GetCurrentPedallingMonitorSensor((pms.SensorType == SENSOR_TYPE.PMS_R ? SENSOR_TYPE.PMS_L : SENSOR_TYPE.PMS_R));
						// Example: connecting a right sensor of model A without a pair while a
						// left model A sensor is current keeps the left one; a left model B sensor
						// would be released.
						if (oldPMSPair != null)
						{
							if (pms.PMSModel != oldPMSPair.PMSModel)
							{
								if (!oldPMSPair.SetConnectFlag(false))
								{
									throw new Exception("Old Current PMS[" + oldPMSPair.DeviceID + "] SetConnectFlag Error");
								}
								oldPMSPair.DisconnectAsync();
							}
							else if(pms.PMSModel == PMS_MODEL.PW530 || oldPMSPair.PMSModel == PMS_MODEL.PW530)
							{
								if (!oldPMSPair.SetConnectFlag(false))
								{
									throw new Exception("Old Current PMS[" + oldPMSPair.DeviceID + "] SetConnectFlag Error");
								}
								oldPMSPair.DisconnectAsync();
							}
						}
					}
				}

				// センサの接続フラグを設定する
				if (!pms.SetConnectFlag(flag))
				{
					// The new sensor's flag is written only after the others are cleared; when
					// flag is false, this and the pair's flag are the only changes.
					throw new Exception("New Current PMS[" + pms.DeviceID + "] SetConnectFlag Error");
				}

				// センサのステータスがConnectedでない場合
				if (!pms.IsConnect)
				{
					// After its flag is cleared the sensor is not connected, so its BLE link is
					// released as well.
					pms.DisconnectAsync();
				}

				// PMSのペアリングセンサがVALID場合
				if (pms.pairPMS != null)
				{
					// センサの接続フラグを設定する
					if (!pms.pairPMS.SetConnectFlag(flag))
					{
						// The pair always follows the sensor's flag, so both sides connect or
						// disconnect together.
						throw new Exception("New Current PMS[" + pms.DeviceID + "] SetConnectFlag Error");
					}
				}

				// PMSのペアリングセンサがVALID場合
				if (pms.pairPMS != null)
				{
					// センサのステータスがConnectedでない場合
					if (!pms.pairPMS.IsConnect)
					{
						pms.pairPMS.DisconnectAsync();
					}
				}

				// トランザクションをコミットする
				DataProviderAccessor.GetCacheDataProvider().CommitTransaction();

				// Subscribers are told only after the commit succeeds; a failure raises no event.
				this.ChangedCurrentPedallingMonitorSensorEvent?.Invoke(this, new PedallingMonitorSensorEventArgs(pms, ERROR.SUCCESS, new PMSError()));
			}
			catch (Exception e)
			{
				// トランザクションをロールバックする
				DataProviderAccessor.GetCacheDataProvider().RollbackTransaction();
				// Failures are logged and not rethrown; the caller sees them only through the
				// returned sensor.
				Logger.LogException(e);
			}

			// The current sensor is reread after the change: on success with true it is the given
			// sensor, after clearing it may be null, and after a failure it is whatever is still
			// current.
			return this.GetCurrentPedallingMonitorSensor(pms.SensorType);
		}

		/// <summary>
		/// 登録済みセンサ一覧を取得する
		/// </summary>
		/// <returns>Sensor</returns>
		public List<PedallingMonitorSensor> GetRegisteredPedallingMonitorSensors()
		{
			// The sort order is connected first, then model, SortSensorType, newest connection
			// first, and finally ID as the tie breaker.
			var sensors = new List<PedallingMonitorSensor>(
					from t in this.RegisteredPMS.Values
					orderby t.IsConnect descending, t.PMSModel, t.SortSensorType, t.LatestConnectionDateTime descending, t.ID
					select t);

			foreach (PedallingMonitorSensor sensor in sensors)
			{
				// Each sensor with a PairDeviceId is linked to the listed sensor with that
				// DeviceID; an empty or unmatched id leaves any earlier pairPMS as it was.
				if (sensor.PairDeviceId != null && sensor.PairDeviceId.Length > 0)
				{
					foreach (PedallingMonitorSensor pms in sensors)
					{
						if (pms.DeviceID != null && sensor.PairDeviceId.Equals(pms.DeviceID))
						{
							sensor.pairPMS = pms;
							break;
						}
					}
				}
			}
			// A new list is returned on each call, but it holds the same sensor objects that
			// RegisteredPMS holds.
			return sensors;
		}

		/// <summary>
		/// センサ履歴を削除する
		/// </summary>
		/// <param name="sensor">削除対象のセンサ</param>
		/// <returns>削除が成功した場合、true</returns>
		public bool DeletePMS(PedallingMonitorSensor sensor)
		{
			// The transaction begins before the try, so the catch can always roll it back.
			DataProviderAccessor.GetCacheDataProvider().BeginTransaction();
			try
			{
				// The pair is captured first so it can be deleted, disconnected and disposed along
				// with the sensor.
				PedallingMonitorSensor pair_PMS = sensor.pairPMS;

				DeviceAppPedallingMonitorSensorTable delete_PMS = new DeviceAppPedallingMonitorSensorTable(sensor);
				// Each step needs the previous one to succeed: the sensor row, its maintenance
				// rows by ID, then the pair's row and maintenance rows; any false result throws.
				if (DataProviderAccessor.GetCacheDataProvider().DeletePMS<DeviceAppPedallingMonitorSensorTable>(delete_PMS))
				{
					if (DataProviderAccessor.GetCacheDataProvider().DeletePMSMaintenances(sensor.ID))
					{
						if (pair_PMS != null)
						{
							DeviceAppPedallingMonitorSensorTable pair_delete_PMS = new DeviceAppPedallingMonitorSensorTable(pair_PMS);
							if (DataProviderAccessor.GetCacheDataProvider().DeletePMS<DeviceAppPedallingMonitorSensorTable>(pair_delete_PMS))
							{
								if (!DataProviderAccessor.GetCacheDataProvider().DeletePMSMaintenances(pair_PMS.ID))
								{
									throw new Exception("Cannot Delete PMS : " + pair_PMS.DeviceID);
								}
							}
							else
							{
								throw new Exception("Cannot Delete PMS : " + pair_PMS.DeviceID);
							}
						}

					}
					else
					{
						throw new Exception("Cannot Delete PMS : " + sensor.DeviceID);
					}
				}
				else
				{
					throw new Exception("Cannot Delete PMS : " + sensor.DeviceID);
				}

				// BLE links are released before the commit, so they are dropped even if the commit
				// later fails.
				GetBLEAccessor().DisconnectAsync(sensor.BleID);
				if (pair_PMS != null)
				{
					GetBLEAccessor().DisconnectAsync(pair_PMS.BleID);
				}

				DataProviderAccessor.GetCacheDataProvider().CommitTransaction();
				// The in-memory dictionary changes only after the commit, so a failed delete
				// leaves RegisteredPMS as it was.
				this.RegisteredPMS.Remove(sensor.DeviceID);
				if (pair_PMS != null)
				{
					this.RegisteredPMS.Remove(pair_PMS?.DeviceID);
				}

				this.DeletePedallingMonitorSensorEvent?.Invoke(this, new PedallingMonitorSensorEventArgs(sensor, ERROR.SUCCESS, new PMSError()));

				// Disposal comes after the event, so handlers still receive a usable sensor
				// object.
				sensor.Dispose();
				if (pair_PMS != null)
				{
					pair_PMS.Dispose();
				}
			}
			catch (Exception e)
			{
				Logger.LogException(e);
				DataProviderAccessor.GetCacheDataProvider().RollbackTransaction();
				// Any failure returns false instead of throwing.
				return false;
			}
			return true;
		}

		/// <summary>
		/// センサの最新ファームウエアバージョンを取得する
		/// </summary>
		/// <returns>ファームウェア情報</returns>
		public Model.SyvoTor.FirmwareInfo GetLatestFirmwareVersion()
		{
			// Only the firmware list for the fixed PMS930 identifier is read, and its first entry
			// is taken as the latest.
			IEnumerable<FirmwareTable> firmwares = DataProviderAccessor.GetCacheDataProvider().GetFirmwares(SyvoTor.SyvoTorAccessor.CYCLO_SPHERE_FIRMWARE_PMS930);
			if (firmwares.Count() > 0)
			{
				FirmwareTable firmware = firmwares.First();
				return new Model.SyvoTor.FirmwareInfo(firmware);
			}
			else
			{
				// An empty list gives a default FirmwareInfo rather than null.
				return new Model.SyvoTor.FirmwareInfo();
			}
		}

		/// <summary>
		/// 検索（スキャン）開始する
		/// </summary>
		/// <param name="type">センサタイプ</param>
		/// <returns>非同期タスク</returns>
		public async Task StartSearchAsync(SENSOR_TYPE type)
		{
			// スキャン開始前に検索指定センサタイプに関わるセンサを切断する
			foreach (PedallingMonitorSensor pms in this.RegisteredPMS.Values)
			{
				// Connected registered sensors of the searched type are released before scanning;
				// sensors of other types stay connected.
				if (pms.SensorType == type && pms.GetConnectionStatus() == 
					CacheDataProvider.DEVICE_STATUS.CONNECTED)
				{
					// BLE接続を解除する
					pms.DisconnectAsync();
				}
			}

			PedallingMonitorSensorAccessor.IsSearching = true;
			// Clearing the list before subscribing means it holds only sensors found in this scan.
			this.ClearDiscoveredPMSList();
			// Handlers are added on every start, so a second start without a stop would attach
			// them twice and double each event.
			GetBLEAccessor().Discovered += this.Discovered;
			GetBLEAccessor().ScanTimeoutElapsed += this.OnScanTimeoutElapsed;
			await GetBLEAccessor().StartSearchAsync(type);
		}

		/// <summary>
		/// 検索（スキャン）停止する
		/// </summary>
		/// <param name="type">センサタイプ</param>
		/// <returns>非同期タスク</returns>
		public async Task StopSearchAsync(SENSOR_TYPE type)
		{
			// Handlers are detached before the stop, so discoveries that arrive while stopping are
			// no longer recorded.
			PedallingMonitorSensorAccessor.IsSearching = false;
			GetBLEAccessor().Discovered -= this.Discovered;
			GetBLEAccessor().ScanTimeoutElapsed -= this.OnScanTimeoutElapsed;
			await GetBLEAccessor().StopSearchAsync(type);
		}

		/// <summary>
		/// 検索結果リストを空にする
		/// </summary>
		private void ClearDiscoveredPMSList()
		{
			foreach (PedallingMonitorSensor pms in this.DiscoveredPMS.Values)
			{
				// Registered sensors are shared with RegisteredPMS, so only unregistered ones are
				// disposed here.
				if (this.RegisteredPMS.ContainsKey(pms.DeviceID) == false)
				{
					pms.Dispose();
				}
			}
			this.DiscoveredPMS.Clear();
		}

		/// <summary>
		/// 検索（スキャン）中かどうかを判定する
		/// </summary>
		/// <returns>true:検索（スキャン）中、false:停止中</returns>
		public bool IsUnderSearch()
		{
			return GetBLEAccessor().IsUnderSearch();
		}

		/// <summary>
		/// センサを検出した際のイベントハンドラ
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">検出したセンサ</param>
		private void Discovered(object sender, PedallingMonitorSensorBLEEventArgs e)
		{
			PedallingMonitorSensor sensor;
			// A registered instance is reused only when the device is both in the cache and in
			// RegisteredPMS; its BLE id and model are refreshed from the scan.
			if (DataProviderAccessor.GetCacheDataProvider().GetPMS(e.DeviceID) != null && this.RegisteredPMS.ContainsKey(e.DeviceID))
			{
				sensor = this.RegisteredPMS[e.DeviceID];
				sensor.BleID = e.BleID;
				sensor.PMSModel = e.PMSModel;
			}
			else
			{
				// Otherwise a new BLE sensor is built from the scan data; it is neither registered
				// nor stored in the cache here.
				sensor = new PedallingMonitorSensor();
				sensor.BleID = e.BleID;
				sensor.DeviceID = e.DeviceID;
				sensor.SensorType = e.SensorType;
				sensor.DeviceType = DEVICE_TYPE.BLE;
				sensor.PMSModel = e.PMSModel;
			}

			// The first instance seen for each DeviceID is kept; repeat discoveries still raise
			// DiscoveredEvent, and for an unregistered device they raise it with a newly built
			// object.
			if (this.DiscoveredPMS.ContainsKey(sensor.DeviceID) == false)
			{
				this.DiscoveredPMS.Add(sensor.DeviceID, sensor);
			}

			this.DiscoveredEvent?.Invoke(this, new PedallingMonitorSensorEventArgs(sensor, ERROR.SUCCESS, new PMSError()));
		}

		/// <summary>
		/// タイムアウト時のイベントハンドラ
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">EventArgs</param>
		private void OnScanTimeoutElapsed(object sender, EventArgs e)
		{
			// Forwards the BLE timeout with this accessor as the sender.
			this.ScanTimeoutElapsed?.Invoke(this, e);
		}
	}

	/// <summary>
	/// ペダリングモニタセンサアクセサ用のイベントデータ
	/// </summary>
	public class PedallingMonitorSensorEventArgs : PMSEventArgs
	{
		/// <summary>
		/// 通知されたイベントのセンサ状態を表すDEVICE_STATEを取得するプロパティ
		/// </summary>
		public DEVICE_STATUS State
		{
			get;
		}

		/// <summary>
		/// PedallingMonitorSensorEventArgsのコンストラクタ
		/// </summary>
		/// <param name="pms">通知されたセンサ</param>
		/// <param name="error">通知されたエラー情報</param>
		/// <param name="pmsError">通知されたセンサステータス・エラー情報</param>
		public PedallingMonitorSensorEventArgs(PedallingMonitorSensor pms, ERROR error, PMSError pmsError) :
			base(pms, PMS_OPERATION.PMS_OPE_NOTIFY, error, pmsError)
		{
		}

		/// <summary>
		/// PedallingMonitorSensorEventArgsのコンストラクタ
		/// </summary>
		/// <param name="pms">通知されたセンサ</param>
		/// <param name="state">通知されたセンサ状態</param>
		/// <param name="error">通知されたエラー情報</param>
		/// <param name="pmsError">通知されたセンサステータス・エラー情報</param>
		public PedallingMonitorSensorEventArgs(PedallingMonitorSensor pms, DEVICE_STATUS state, ERROR error, PMSError pmsError) :
			base(pms, PMS_OPERATION.PMS_OPE_NOTIFY, error, pmsError)
		{
			// Only this constructor sets State; the other constructor leaves it at the enum
			// default.
			this.State = state;
		}
	}

	/// <summary>
	/// ペダリングモニタセンサのイベント（検出、設定変更、状態監視）に使用するイベント引数基底クラス
	/// </summary>
	public class PMSEventArgs : EventArgs
	{
		/// <summary>
		/// 通知されたセンサを取得するプロパティ
		/// </summary>
		public PedallingMonitorSensor PMS
		{
			get;
		}

		/// <summary>
		/// イベントを引き起こしたオペレーションの種類を表すPMS_OPERATIONを取得するプロパティ
		/// </summary>
		public PMS_OPERATION Operation
		{
			get;
		}

		/// <summary>
		/// 通知されたイベントのエラー情報を表すERRORを取得するプロパティ
		/// </summary>
		public ERROR Error
		{
			get;
		}

		/// <summary>
		/// 通知されたイベントのセンサ状態を表すPMSErrorを取得するプロパティ
		/// </summary>
		public PMSError PMSError
		{
			get;
		}

		/// <summary>
		/// PMSEventArgsのコンストラクタ
		/// </summary>
		/// <param name="pms">通知されたセンサ</param>
		/// <param name="ope">オペレーションの種類</param>
		/// <param name="error">エラー情報</param>
		/// <param name="pmsError">センサステータス</param>
		public PMSEventArgs(PedallingMonitorSensor pms, PMS_OPERATION ope, ERROR error, PMSError pmsError)
		{
			this.PMS = pms;
			// The accessor's own event data always passes PMS_OPE_NOTIFY, while
			// ZeroCalibrationEventArgs passes through whatever operation it is given.
			this.Operation = ope;
			this.Error = error;
			this.PMSError = pmsError;
		}
	}

	/// <summary>
	/// ペダリングモニタセンサ - ゼロキャリブレーション時のイベントデータ
	/// </summary>
	public class ZeroCalibrationEventArgs : PMSEventArgs
	{
		/// <summary>
		/// ZeroCalibrationEventArgsのコンストラクタ
		/// </summary>
		/// <param name="pms">通知されたセンサ</param>
		/// <param name="ope">オペレーションの種類</param>
		/// <param name="error">発生したエラーの情報</param>
		/// <param name="pmsError">センサステータス</param>
		public ZeroCalibrationEventArgs(PedallingMonitorSensor pms, PMS_OPERATION ope, ERROR error, PMSError pmsError) : base(pms, ope, error, pmsError)
		{
		}
	}
}
