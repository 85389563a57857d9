/*
 * Manages Bluetooth LE scanning and connection for the current cycle computer and the right and
 * left pedalling sensors. Connect sorts the devices selected by Target into connectTargets, for
 * those still to be found, and connectedTargets, for those already linked, then subscribes to
 * their state events and scans. OnDeviceDiscovered matches advertised names against
 * connectTargets, stops scanning and connects. Connection-state events then move the device
 * between the two lists through DoDeviceConnected and DoDeviceDisconnected, which rescan while
 * anything is left to connect. IsActive, a pause counter and a set of processing flags gate all of
 * this, and changes to the current device in the accessors trigger a cancel-and-reconnect with the
 * same Target.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.DataProvider;
using DeviceApp.Model.PMS;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Xamarin.Forms;
using DeviceApp.Model.BLE.PMS;

namespace DeviceApp.Model.Common
{
	/// <summary>
	/// Handlers registered in the constructor on the accessors and the firmware update source are
	/// removed only in Dispose.
	/// </summary>
	public class BLEConnector : IDisposable
	{
		/// <summary>
		/// Only the most recently pushed observer is notified: OnResume at the end of Connect,
		/// OnSleep at the end of CancelConnect.
		/// </summary>
		public interface IObserver
		{
			void OnResume();

			void OnSleep();
		}

		/// <summary>
		/// While any of these is set through SetProcessing, Connect returns without starting
		/// anything and CancelConnect leaves the sensors connected.
		/// </summary>
		public enum PROCESSING_TYPE
		{
			PAIRING,
			FIRMWARE_UPDATE,
			MODE_CHANGE,
			ZERO_CALIBRATION,
			MAGNET_CALIBRATION
		}

		/// <summary>
		/// Values are bit flags tested with bitwise AND; ALL (0x03) is CYCLE_COMPUTER | PMS, so
		/// both IsCycleComputerTarget and IsPMSTarget hold for it.
		/// </summary>
		public enum TARGET
		{
			CYCLE_COMPUTER = 0x01,
			PMS = 0x02,
			ALL = 0x03
		}

		/// <summary>
		/// Looked for in the ASCII text of a discovered sensor's manufacturer-specific
		/// advertisement data to choose its PMS_MODEL.
		/// </summary>
		private static readonly string MANUFACTURER_DATA_PM930 = "PM930";

		private static readonly string MANUFACTURER_DATA_PW530 = "PW530";

		private readonly IBluetoothLE bluetoothLE;

		private readonly IAdapter bleAdapter;

		/// <summary>
		/// Refreshed from the accessor on each Connect and kept after CancelConnect, so
		/// StopObservation and Dispose can still detach from it.
		/// </summary>
		private CycleComputer.CycleComputer cycom;

		/// <summary>
		/// Right sensor, read with SENSOR_TYPE.PMS_R in Connect.
		/// </summary>
		private PedallingMonitorSensor pms;

		/// <summary>
		/// Left sensor, read with SENSOR_TYPE.PMS_L in Connect.
		/// </summary>
		private PedallingMonitorSensor pairPms;

		/// <summary>
		/// Set by Connect and cleared by CancelConnect; discovery, scan-timeout and state handlers
		/// do nothing while it is false.
		/// </summary>
		public bool IsActive { get; private set; }

		/// <summary>
		/// Connect writes this before any early return, so a later reconnect from the
		/// current-device handlers reuses the last requested target.
		/// </summary>
		public TARGET Target { get; set; }
		/// <summary>
		/// CacheDB更新、更新取りやめ確認ダイアログ表示中フラグ
		/// </summary>
		public bool IsAskingReflectDBOrNot { get; private set; }

		/// <summary>
		/// The connect targets.
		/// </summary>
		private List<IBLEObject> connectTargets = new List<IBLEObject>();

		/// <summary>
		/// The connected targets.
		/// </summary>
		private List<IBLEObject> connectedTargets = new List<IBLEObject>();

		/// <summary>
		/// The observers.
		/// </summary>
		private List<IObserver> Observers = new List<IObserver>();

		/// <summary>
		/// Guards StartObservation against subscribing twice; StopObservation clears it.
		/// </summary>
		private bool isObserving = false;

		/// <summary>
		/// DeviceID of the device with a connect attempt in flight; while non-empty, StartScaning
		/// returns at once. It is cleared when that device reports connected or disconnected, or
		/// when Connect disconnects it.
		/// </summary>
		private string connectingDevice = string.Empty;

		/// <summary>
		/// Means a scan is wanted, not that the adapter is scanning; StartScaning sets it before
		/// the pause check so that ReStartScanningAsync can resume a scan asked for while paused.
		/// </summary>
		private bool isScaning = false;

		/// <summary>
		/// Nesting count of pauses: two PauseScanningAsync calls and one ReStartScanningAsync leave
		/// it at 1, so scanning stays stopped until the second restart brings it to 0.
		/// </summary>
		private int isPausingCount = 0;

		/// <summary>
		/// Holds each processing type at most once, because SetProcessing checks for it before
		/// adding.
		/// </summary>
		private IList<PROCESSING_TYPE> proccessings = new List<PROCESSING_TYPE>();

		/// <summary>
		/// The token.
		/// </summary>
		private CancellationTokenSource Token;

		/// <summary>
		/// Takes the shared Plugin.BLE adapter and subscribes to the delete, current-device-change
		/// and firmware progress events that Dispose later removes.
		/// </summary>
		public BLEConnector()
		{
			bluetoothLE = CrossBluetoothLE.Current;
			bleAdapter = bluetoothLE.Adapter;

			App.GetCycleComputerAccessor().DeleteCycleComputerEvent += OnDeleteCycleComputer;
			App.GetPedallingMonitorSensorAccessor().DeletePedallingMonitorSensorEvent += OnDeletePMS;
			App.GetCycleComputerAccessor().ChangedCurrentCycleComputerEvent += OnChangedCurrentCycleComputer;
			App.GetPedallingMonitorSensorAccessor().ChangedCurrentPedallingMonitorSensorEvent += OnChangedCurrentPMS;
			PedallingMonitorSensorAccessor.GetBLEAccessor().FirmwareUpdteProgress += OnFirmwareUpdateCompleted;
		}

		/// <summary>
		/// Detaches every handler this class attaches, but does not stop a scan or disconnect any
		/// device.
		/// </summary>
		public void Dispose()
		{
			bleAdapter.DeviceDiscovered -= OnDeviceDiscovered;

			if (cycom != null)
			{
				cycom.ChangeConnectionStateEvent -= OnChangedCycleComputerConnection;
				cycom.ConnectedEvent -= OnConnectedToCycleComputer;
			}
			if (pms != null)
			{
				pms.ChangeConnectionStateEvent -= OnChangedPMSConnection;
			}
			if (pairPms != null)
			{
				pairPms.ChangeConnectionStateEvent -= OnChangedPMSConnection;
			}


			App.GetCycleComputerAccessor().DeleteCycleComputerEvent -= OnDeleteCycleComputer;
			App.GetPedallingMonitorSensorAccessor().DeletePedallingMonitorSensorEvent -= OnDeletePMS;
			App.GetCycleComputerAccessor().ChangedCurrentCycleComputerEvent -= OnChangedCurrentCycleComputer;
			App.GetPedallingMonitorSensorAccessor().ChangedCurrentPedallingMonitorSensorEvent -= OnChangedCurrentPMS;
			PedallingMonitorSensorAccessor.GetBLEAccessor().FirmwareUpdteProgress -= OnFirmwareUpdateCompleted;
		}


		public bool IsConnected(IBLEObject bLEObject)
		{
			// CONNECTING counts as connected, so a device mid-connection goes to connectedTargets
			// instead of being scanned for; a null object gives false because both
			// null-conditional comparisons are false.
			return (bLEObject?.GetConnectionStatus() == DEVICE_STATUS.CONNECTED | bLEObject?.GetConnectionStatus() == DEVICE_STATUS.CONNECTING);
		}


		private async Task StartScaning()
		{
			Logger.D();
			// Returns early while a scan is already wanted or a connect is in flight, so discovery
			// and connection never overlap.
			if (this.isScaning)
			{
				DebugModeUtility.WriteDLog("StartScaning Scaning...");
				return;
			}
			if (this.connectingDevice.Length > 0)
			{
				DebugModeUtility.WriteDLog("StartScaning Connecting...");
				return;
			}
			this.isScaning = true;
			// Removing before adding keeps a repeated call from attaching a second handler.
			bleAdapter.DeviceDiscovered -= OnDeviceDiscovered;
			bleAdapter.DeviceDiscovered += OnDeviceDiscovered;
			bleAdapter.ScanTimeoutElapsed -= OnScanTimeoutElapsed;
			bleAdapter.ScanTimeoutElapsed += OnScanTimeoutElapsed;
			// When paused, the scan stays marked as wanted with handlers attached, and
			// ReStartScanningAsync starts it later.
			if (this.isPausingCount > 0)
			{
				DebugModeUtility.WriteDLog("StartScaning Pausing...");
				return;
			}
			try
			{
				// A scan left running is stopped first; a failure to stop is only logged so that
				// the start is still tried.
				try
				{
					await bleAdapter.StopScanningForDevicesAsync();
				}
				catch (Exception e2)
				{
					DebugModeUtility.WriteWLog($"Failed to stop BLE scanning : [{e2}]");
				}

				// A fresh token source is made for each start and disposed once the awaited start
				// returns.
				using (Token = new CancellationTokenSource())
				{
					DebugModeUtility.WriteDLog("Start BLE scanning.");
					// With no service or device filter, every advertising device reaches
					// OnDeviceDiscovered, which does its own matching.
					await bleAdapter.StartScanningForDevicesAsync(null, null, false, Token.Token);
					DebugModeUtility.WriteDLog("Start BLE scanning complete.");
				}
			}
			catch (Exception ex)
			{
				DebugModeUtility.WriteWLog($"Failed to start BLE scanning : [{ex}]");
				// Clearing the flag lets a later StartScaning try again instead of returning as
				// already scanning.
				this.isScaning = false;
			}
		}

		private async Task StopScaning()
		{
			Logger.D();
			// The flag and handlers are cleared before the adapter stops, so a scan timeout or a
			// discovery arriving afterwards is not handled.
			this.isScaning = false;
			bleAdapter.DeviceDiscovered -= OnDeviceDiscovered;
			bleAdapter.ScanTimeoutElapsed -= OnScanTimeoutElapsed;
			if (bleAdapter.IsScanning)
			{
				try
				{
					DebugModeUtility.WriteDLog("Stop BLE scanning.");
					await bleAdapter.StopScanningForDevicesAsync();
				}
				catch (Exception e2)
				{
					DebugModeUtility.WriteWLog($"Failed to stop BLE scanning : [{e2}]");
				}
			}
			else
			{
				Logger.D("StopScaning Not Scaning...");
			}
		}

		public void SetProcessing(PROCESSING_TYPE type)
		{
			// A type already present is ignored, so one UnsetProcessing always clears it.
			foreach (PROCESSING_TYPE proccessing in proccessings)
			{
				if (proccessing == type)
				{
					return;
				}
			}
			proccessings.Add(type);
		}

		public void UnsetProcessing(PROCESSING_TYPE type)
		{
			foreach (PROCESSING_TYPE proccessing in proccessings)
			{
				if (proccessing == type)
				{
					// Removing inside the foreach works only because the break leaves the loop
					// before the enumerator moves again.
					proccessings.Remove(proccessing);
					break;
				}
			}
		}

		public void PushObserver(IObserver observer)
		{
			// Observers form a stack with no duplicate check; pushing the same observer twice
			// takes two pops to remove it.
			Observers.Add(observer);
		}

		public void PopObserver(IObserver observer)
		{
			if (Observers.Contains(observer))
			{
				Observers.Remove(observer);
			}
		}

		public async Task SetTargetAsync(TARGET target, [System.Runtime.CompilerServices.CallerFilePath] string filePath = "", [System.Runtime.CompilerServices.CallerMemberName] string methodName = "", [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = 0)
		{
			DebugModeUtility.WriteILog("SetTargetAsync : [" + Target.ToString() + "] -> [" + target.ToString() + "]", false, filePath, methodName, lineNumber);
			// Only a running connector is re-targeted; when inactive nothing happens and Target
			// keeps its old value.
			if (!IsActive)
			{
				Logger.D("SetTargetAsync : Not Active...");
				return;
			}

			// Cancelling with false keeps existing links, and Connect then files devices that are
			// still connected under connectedTargets instead of scanning for them.
			await CancelConnect(false);
			await Connect(target, false);
		}

		public async Task Connect(TARGET target = TARGET.ALL, bool onResume = false, [System.Runtime.CompilerServices.CallerFilePath] string filePath = "", [System.Runtime.CompilerServices.CallerMemberName] string methodName = "", [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = 0)
		{
			DebugModeUtility.WriteDLog($"Connect : Target[{target}]", false, filePath, methodName, lineNumber);

			Target = target;

			// With processing pending the call only records Target and starts nothing.
			if (proccessings.Count > 0)
			{
				DebugModeUtility.WriteDLog("Connect Processing...");
				return;
			}

			if (IsActive)
			{
				DebugModeUtility.WriteDLog("Connect Already Active...");
				return;
			}

			// Both lists are rebuilt from scratch from the accessors' current devices.
			connectTargets.Clear();
			connectedTargets.Clear();
			IsActive = true;
			cycom = App.GetCycleComputerAccessor().GetCurrentCycleComputer();
			pms = App.GetPedallingMonitorSensorAccessor().GetCurrentPedallingMonitorSensor(SENSOR_TYPE.PMS_R);
			pairPms = App.GetPedallingMonitorSensorAccessor().GetCurrentPedallingMonitorSensor(SENSOR_TYPE.PMS_L);

			// A targeted device goes to connectTargets if not connected or connecting, otherwise
			// to connectedTargets. A device outside Target that is not fully CONNECTED is
			// disconnected, and its in-flight marker is cleared so scanning is not blocked. One
			// that is CONNECTED is left alone.
			if (cycom != null && this.IsCycleComputerTarget())
			{
				if (!IsConnected(cycom))
				{
					Logger.D("connectTargets.Add : [" + cycom.DeviceID + "]");
					connectTargets.Add(cycom);
				}
				else
				{
					Logger.D("connectedTargets.Add : [" + cycom.DeviceID + "]");
					connectedTargets.Add(cycom);
				}
			}
			else if (cycom != null && cycom.GetConnectionStatus() != DEVICE_STATUS.CONNECTED)
			{
				await cycom.DisconnectAsync();
				if (connectingDevice.Equals(cycom.DeviceID))
				{
					connectingDevice = string.Empty;
				}
			}

			if (pms != null && this.IsPMSTarget())
			{
				if (!IsConnected(pms))
				{
					Logger.D("connectTargets.Add : [" + pms.DeviceID + "]");
					connectTargets.Add(pms);
				}
				else
				{
					Logger.D("connectedTargets.Add : [" + pms.DeviceID + "]");
					connectedTargets.Add(pms);
				}
			}
			else if (pms != null && pms.GetConnectionStatus() != DEVICE_STATUS.CONNECTED)
			{
				await pms.DisconnectAsync();
				if (connectingDevice.Equals(pms.DeviceID))
				{
					connectingDevice = string.Empty;
				}
			}

			if (pairPms != null && this.IsPMSTarget())
			{
				if (!IsConnected(pairPms))
				{
					Logger.D("connectTargets.Add : [" + pairPms.DeviceID + "]");
					connectTargets.Add(pairPms);
				}
				else
				{
					Logger.D("connectedTargets.Add : [" + pairPms.DeviceID + "]");
					connectedTargets.Add(pairPms);
				}
			}
			else if (pairPms != null && pairPms.GetConnectionStatus() != DEVICE_STATUS.CONNECTED)
			{
				await pairPms.DisconnectAsync();
				if (connectingDevice.Equals(pairPms.DeviceID))
				{
					connectingDevice = string.Empty;
				}
			}

			DebugModeUtility.WriteDLog($"ConnectTargets[{connectTargets.Count}] ConnectedTarget[{connectedTargets.Count}] connectingTarget[{connectingDevice}]");

			try
			{
				if (this.connectTargets.Count > 0 || this.connectedTargets.Count > 0)
				{
					StartObservation();
					// iOS 19年仕様のBLE-IFで、2度目など 1回の接続でサービスが正常に扱えない場合があるので失敗しそうな時は最初から接続処理を行う
					if (Device.RuntimePlatform == Device.iOS && onResume && !WizardManage.IsWizardRunning)
					{
						bool isFailedToInitialize = cycom != null && cycom.GetConnectionStatus() == DEVICE_STATUS.CONNECTED;
						if (isFailedToInitialize)
						{
							var statusData = await cycom.ReadDeviceStatusAsync();
							isFailedToInitialize = !statusData.IsInitialized;
						}
						if (isFailedToInitialize)
						{
							this.OnChangedCycleComputerConnection(this, new CycleComputerEventArgs(cycom, DEVICE_STATUS.CONNECTED, ERROR.SUCCESS));
						}
					}
				}
				// Scanning is needed only for devices still to be found; already linked ones are
				// only observed.
				if (this.connectTargets.Count > 0)
				{
					await StartScaning();
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);
			}

			if (Observers.Count > 0)
			{
				Observers.LastOrDefault().OnResume();
			}
		}

		public async Task CancelConnect(bool isDisconnect = true)
		{
			Logger.D();
			// Clearing IsActive first makes discovery and state handlers that are still in flight
			// return without changing the lists.
			IsActive = false;
			StopObservation();
			await StopScaning();

			// Only the sensors are disconnected here, and only when no processing is pending; the
			// cycle computer keeps its link. The lists are left as they are until the next Connect
			// rebuilds them.
			if (proccessings.Count == 0 && isDisconnect)
			{
				if (pms != null)
				{
					await pms.DisconnectAsync();
				}
				if (pairPms != null)
				{
					await pairPms.DisconnectAsync();
				}
			}

			if (Observers.Count > 0)
			{
				Observers.LastOrDefault().OnSleep();
			}
		}

		public async Task PauseScanningAsync()
		{
			Logger.D();
			// The adapter scan is stopped but isScaning stays set, marking that the scan should
			// resume on restart.
			this.isPausingCount++;
			if (this.isPausingCount > 0 && this.bleAdapter.IsScanning)
			{
				try
				{
					DebugModeUtility.WriteDLog("Pause BLE scanning.");
					await this.bleAdapter.StopScanningForDevicesAsync();
				}
				catch (Exception)
				{
					DebugModeUtility.WriteDLog("Failed to pause BLE scanning.");
				}
			}
		}

		public async Task ReStartScanningAsync()
		{
			Logger.D();
			// At zero or below, a still-wanted scan is started directly, skipping StartScaning's
			// checks. For example, a count of 1 with isScaning true drops to 0 and the scan
			// restarts.
			this.isPausingCount--;
			if (this.isPausingCount > 0)
			{
				Logger.D($"ReStartScanningAsync Still Pausing (Counter:{this.isPausingCount})");
				return;
			}
			if (this.isScaning)
			{
				try
				{
					using (Token = new CancellationTokenSource())
					{
						DebugModeUtility.WriteDLog("Restart BLE scanning.");
						await this.bleAdapter.StartScanningForDevicesAsync(null, null, false, Token.Token);
					}
				}
				catch (Exception)
				{
					DebugModeUtility.WriteDLog("Failed to restart BLE scanning.");
					this.isScaning = false;
				}
			}
		}

		/// <summary>
		/// Works on a copy of connectTargets because the awaited connect calls can change the list
		/// through DoDeviceConnected or DoDeviceDisconnected, and it handles at most one target per
		/// advertisement.
		/// </summary>
		private async void OnDeviceDiscovered(object sender, DeviceEventArgs e)
		{
			if (!this.IsActive)
			{
				return;
			}
			Logger.D("Searched Device : Name[" + e.Device.Name + "], Id[" + e.Device.Id.ToString() + "]");

			List<IBLEObject> targetTmpList = new List<IBLEObject>();
			targetTmpList.AddRange(this.connectTargets);
			foreach (var target in targetTmpList)
			{
				var isExist = false;
				switch (target.Type)
				{
					case BLE_OBJECT_TYPE.CYCLE_COMPUTER:
						var cycomObj = (CycleComputer.CycleComputer)target;
						// A cycle computer matches when the advertised name equals its DeviceID; a
						// changed platform Id is stored and written to the cache so later lookups
						// use it.
						if (cycomObj.DeviceID.Equals(e.Device.Name))
						{
							isExist = true;
							DebugModeUtility.WriteDLog("Discover target CA600 : DeviceID[" + cycomObj.DeviceID + "]");
							if (!cycomObj.BleID.Equals(e.Device.Id.ToString()))
							{
								cycomObj.Value.BleID = e.Device.Id.ToString();
								CacheDataProvider.Table.CycleComputerTable register = new CacheDataProvider.Table.CycleComputerTable(cycomObj.Value);
								DataProviderAccessor.GetCacheDataProvider().RegisterCycleComputerConfig<CacheDataProvider.Table.CycleComputerTable>(register);
							}

							// Scanning stops before connecting, and connectingDevice is set so
							// StartScaning calls during the attempt return early.
							await StopScaning();

							cycomObj.ChangeConnectionStateEvent -= OnChangedCycleComputerConnection;
							cycomObj.ChangeConnectionStateEvent += OnChangedCycleComputerConnection;

							cycomObj.ConnectedEvent -= OnConnectedToCycleComputer;
							cycomObj.ConnectedEvent += OnConnectedToCycleComputer;

							connectingDevice = cycomObj.DeviceID;
							// If the unhandled-exception file exists, the error is shown, the file
							// deleted, and the device treated as disconnected; it is still in
							// connectTargets, so scanning starts again.
							if (File.Exists(DeviceAppPath.UnhandledExceptionPath))
							{
								DebugModeUtility.WriteDLog("Incorrect BLE-IF : UnhandledException has occurred");
								await App.ShowMessageForEachErrorAsync(ERROR.SERVICE_NOT_FOUND);
								File.Delete(DeviceAppPath.UnhandledExceptionPath);
								await StopScaning();
								DoDeviceDisconnected(this, e.Device.Name);
								return;
							}
							// A failed connect takes the same disconnected path, which clears the
							// in-flight marker and rescans.
							if (!await cycomObj.ConnectAsync())
							{
								DoDeviceDisconnected(this, e.Device.Name);
							}
						}
						break;

					case BLE_OBJECT_TYPE.PMS:
						var pmsObj = (PedallingMonitorSensor)target;
						// Advertisements with no name are never matched to a sensor.
						if (e.Device.Name != null)
						{
							if (!pmsObj.DeviceID.Equals(e.Device.Name))
							{
								// A named device that does not match this sensor is skipped, so
								// later targets in the list are still checked for this
								// advertisement.
								continue;
							}
							DebugModeUtility.WriteDLog("Discover target PMS : DeviceID[" + pmsObj.DeviceID + "]");
							// The first manufacturer-specific record is decoded as ASCII; with no
							// such record the text is empty and the model stays UNKNOWN.
							var manufacturer = System.Text.Encoding.ASCII.GetString(e.Device.AdvertisementRecords.FirstOrDefault((a) => { return a.Type == Plugin.BLE.Abstractions.AdvertisementRecordType.ManufacturerSpecificData; })?.Data ?? new byte[0]);
							CacheDataProvider.PMS_MODEL model = PMS_MODEL.UNKNOWN;

							// The PM930 marker needs a name matching either the left or right
							// pattern, while PW530 needs the left one. Otherwise the model stays
							// UNKNOWN and the stored PMSModel is kept, for example PW530 data with
							// a name matching only the right pattern.
							if (manufacturer.Length > 0)
							{
								if (manufacturer.Contains(MANUFACTURER_DATA_PM930))
								{
									if (System.Text.RegularExpressions.Regex.IsMatch(e.Device.Name, Define.PMS_L_DEVICE_NAME_REGULAR_EXP)||System.Text.RegularExpressions.Regex.IsMatch(e.Device.Name, Define.PMS_R_DEVICE_NAME_REGULAR_EXP))
									{
										model = PMS_MODEL.PM930;
									}
								}
								else if (manufacturer.Contains(MANUFACTURER_DATA_PW530))
								{
									if (System.Text.RegularExpressions.Regex.IsMatch(e.Device.Name, Define.PMS_L_DEVICE_NAME_REGULAR_EXP))
									{
										model = PMS_MODEL.PW530;
									}
								}
							}

							isExist = true;

							if (!pmsObj.BleID.Equals(e.Device.Id.ToString()))
							{
								pmsObj.BleID = e.Device.Id.ToString();
							}

							if (model != PMS_MODEL.UNKNOWN)
							{
								Logger.D($"PMS model changed : [{pmsObj.PMSModel}→{model}]");
								pmsObj.PMSModel = model;
							}

							// The sensor record is written to the cache on every match, whether or
							// not the BleID or model changed.
							CacheDataProvider.Table.DeviceAppPedallingMonitorSensorTable register = new CacheDataProvider.Table.DeviceAppPedallingMonitorSensorTable(pmsObj);
							DataProviderAccessor.GetCacheDataProvider().RegisterDeviceAppPMS(register);

							await StopScaning();

							pmsObj.ChangeConnectionStateEvent -= OnChangedPMSConnection;
							pmsObj.ChangeConnectionStateEvent += OnChangedPMSConnection;

							connectingDevice = pmsObj.DeviceID;

							if (!await pmsObj.ConnectToKnownDeviceAsync())
							{
								DoDeviceDisconnected(this, e.Device.Name);
							}

						}
						break;
				}
				// The first matching target ends the loop, so one advertisement leads to at most
				// one connect attempt.
				if (isExist)
				{
					break;
				}
			}
		}

		private async void OnScanTimeoutElapsed(object sender, EventArgs e)
		{
			DebugModeUtility.WriteDLog($"BLE scanning timout elapsed : IsActive({IsActive}), isScanning({this.isScaning}), isPauseingCount({this.isPausingCount})");
			// Once a scan times out it restarts only while a scan is still wanted and no pause is
			// held. A failure clears the scan request, and the next state change tries again.
			if (this.IsActive && this.isScaning && this.isPausingCount == 0)
			{
				try
				{
					using (Token = new CancellationTokenSource())
					{
						DebugModeUtility.WriteDLog("Restart BLE scanning.");
						await this.bleAdapter.StartScanningForDevicesAsync(null, null, false, Token.Token);
					}
				}
				catch (Exception)
				{
					DebugModeUtility.WriteDLog("Failed to restart BLE scanning.");
					this.isScaning = false;
				}
			}
		}

		private void OnConnectedToCycleComputer(object sender, CycleComputerEventArgs e)
		{
			// SERVICE_NOT_FOUND shows an error; on iOS the dialog task is not awaited, elsewhere
			// it is posted to the main thread and this thread waits until the dialog has closed.
			if (e.Error == ERROR.SERVICE_NOT_FOUND)
			{
				DebugModeUtility.WriteDLog("Incorrect BLE-IF : Failed to initialize cycom");
				if (Device.RuntimePlatform == Device.iOS)
				{
					App.ShowMessageForEachErrorAsync(e.Error);
				}
				else
				{
					ManualResetEventSlim manualResetEventSlim = new ManualResetEventSlim(false, 1);
					Device.BeginInvokeOnMainThread(async () =>
					{
						await App.ShowMessageForEachErrorAsync(e.Error);
						manualResetEventSlim.Set();
					});
					manualResetEventSlim.Wait();
				}
			}

			// Any error sends the device through the disconnected path so it is put back in the
			// scan list.
			if (e.Error != ERROR.SUCCESS)
			{
				DoDeviceDisconnected(sender, e.Cycom.DeviceID);
			}
		}

		private void OnChangedCycleComputerConnection(object sender, CycleComputerEventArgs e)
		{
			Logger.D($"OnChangedCycleComputerConnection: [{e.State}]");

			if (e.State == DEVICE_STATUS.CONNECTED)
			{
				DebugModeUtility.WriteILog("Call Sync : Change connection status");

				// The dialog and sync run on the main thread after this handler returns, so
				// DoDeviceConnected runs only when the sync has finished.
				Device.BeginInvokeOnMainThread(async () =>
				{
					// アラート表示中はCA700本体Cacheデータ比較のための永久ループに入ってしまうので、念の為止める
					if (IsAskingReflectDBOrNot)
					{
						return;
					}
					IsAskingReflectDBOrNot = true;

					BLE.CycleComputer.Data.StatusData deviceStatusData = await e.Cycom.ReadDeviceStatusAsync();
					// When the device is not initialized the user is asked whether to apply the
					// stored settings, and OK becomes isInitializeDB for the sync; an initialized
					// device syncs with false.
					bool isInitializeDB = false;
					if (deviceStatusData.IsInitialized == false)
					{
						CacheDataProvider.DATE_TYPE dateType = e.Cycom.CreateSystemConfig3().Value.DateType;
						var message = string.Format(Resource.AppResources.WizardExistSettings, e.Cycom.DeviceIDWithHeader) + "\n";
						message += Resource.AppResources.C019LastestUpdatedDate + " " + dateType.ToDateString(new DateTimeOffset(e.Cycom.Value.LatestConnectionDateTime).LocalDateTime) + "\n\n";
						message += string.Format(Resource.AppResources.WizardWhetherToReflect, e.Cycom.DeviceIDWithHeader) + string.Format(Resource.AppResources.WizardWillReset, e.Cycom.DeviceIDWithHeader);
						isInitializeDB = await App.Current.MainPage.DisplayAlert(string.Empty, message, Resource.AppResources.OK, Resource.AppResources.Cancel);
					}
					// The flag covers only the status read and dialog, so a second CONNECTED event
					// during that time is dropped but one during the sync is not.
					IsAskingReflectDBOrNot = false;

					await App.GetSyncWatcher().SyncWithCycleComputerAsync(e.Cycom, isInitializeDB);
					DoDeviceConnected(e.Cycom.DeviceID);
				});
			}
			else
			{
				// After the list update, the handlers are detached unless the current cycle
				// computer is still in connectedTargets; StartObservation or discovery attaches
				// them again.
				DoDeviceDisconnected(sender, e.Cycom.DeviceID);

				if (!connectedTargets.Contains(cycom))
				{
					e.Cycom.ChangeConnectionStateEvent -= OnChangedCycleComputerConnection;
					e.Cycom.ConnectedEvent -= OnConnectedToCycleComputer;
				}
			}
		}

		private void OnChangedPMSConnection(object sender, PedallingMonitorSensorEventArgs e)
		{
			Logger.D($"OnChangedPMSConnection: [{e.State}]");

			if (e.State == DEVICE_STATUS.CONNECTED)
			{
				DoDeviceConnected(e.PMS.DeviceID);
			}
			else
			{
				DoDeviceDisconnected(sender, e.PMS.DeviceID);

				// Handlers stay attached while either current sensor is still in connectedTargets,
				// since both sensors share this handler.
				if (!this.connectedTargets.Contains(pms) && !connectedTargets.Contains(pairPms))
				{
					e.PMS.ChangeConnectionStateEvent -= OnChangedPMSConnection;
				}
			}
		}

		private async void DoDeviceConnected(string deviceName)
		{
			// The in-flight marker is cleared even when inactive so a later Connect can scan.
			if (this.connectingDevice.Equals(deviceName))
			{
				this.connectingDevice = string.Empty;
			}

			if (!this.IsActive)
			{
				return;
			}

			List<IBLEObject> targetTmpList = new List<IBLEObject>();
			targetTmpList.AddRange(connectTargets);
			foreach (var target in targetTmpList)
			{
				// Matching is by DeviceIdentifier, and the device moves from connectTargets to
				// connectedTargets.
				if (target.DeviceIdentifier.Equals(deviceName))
				{
					if (!connectedTargets.Contains(target))
					{
						Logger.D("connectedTargets.Add : [" + target.DeviceIdentifier + "]");
						connectedTargets.Add(target);
					}
					if (connectTargets.Contains(target))
					{
						Logger.D("connectTargets.Remove : [" + target.DeviceIdentifier + "]");
						connectTargets.Remove(target);
					}
					break;
				}
			}
			DebugModeUtility.WriteDLog($"ConnectTargets[{connectTargets.Count}] ConnectedTarget[{connectedTargets.Count}] connectingTarget[{connectingDevice}]");

			if (connectTargets.Count > 0 || connectedTargets.Count > 0)
			{
				StartObservation();
			}
			// Any devices still missing are scanned for again now that this connect has finished.
			if (connectTargets.Count > 0)
			{
				await StartScaning();
			}
		}

		public async void DoDeviceDisconnected(object sender, string deviceId)
		{
			if (this.connectingDevice.Equals(deviceId))
			{
				this.connectingDevice = string.Empty;
			}

			if (!this.IsActive)
			{
				return;
			}

			List<IBLEObject> targetTmpList = new List<IBLEObject>();
			targetTmpList.AddRange(connectedTargets);
			foreach (var target in targetTmpList)
			{
				if (target.DeviceIdentifier.Equals(deviceId))
				{
					if (connectedTargets.Contains(target))
					{
						Logger.D("connectedTargets.Remove : [" + target.DeviceIdentifier + "]");
						connectedTargets.Remove(target);
					}
					// The device goes back to connectTargets only if the accessor still lists it
					// as current and Target still includes its type. For example, with Target ALL
					// a dropped right sensor that is still current is re-added and scanning
					// restarts.
					if (!connectTargets.Contains(target) && IsCurrent(target) && ((target.Type == BLE_OBJECT_TYPE.CYCLE_COMPUTER && IsCycleComputerTarget()) || (target.Type == BLE_OBJECT_TYPE.PMS && this.IsPMSTarget())))
					{
						Logger.D("connectTargets.Add : [" + target.DeviceIdentifier + "]");
						connectTargets.Add(target);
					}
					break;
				}
			}
			DebugModeUtility.WriteDLog($"ConnectTargets[{connectTargets.Count}] ConnectedTarget[{connectedTargets.Count}] connectingTarget[{connectingDevice}]");

			if (connectTargets.Count > 0)
			{
				await StartScaning();
			}

			// Observation ends only when nothing is left to connect or keep.
			if (connectTargets.Count == 0 && connectedTargets.Count == 0)
			{
				StopObservation();
			}
		}

		public void StartObservation()
		{
			Logger.D();
			// The flag keeps repeated calls from touching subscriptions; remove-then-add below
			// keeps one handler per event.
			if (this.isObserving)
			{
				Logger.D("StartObservation Already Observing...");
				return;
			}
			this.isObserving = true;

			if (cycom != null)
			{
				cycom.ChangeConnectionStateEvent -= OnChangedCycleComputerConnection;
				cycom.ChangeConnectionStateEvent += OnChangedCycleComputerConnection;

				cycom.ConnectedEvent -= OnConnectedToCycleComputer;
				cycom.ConnectedEvent += OnConnectedToCycleComputer;
			}
			if (pms != null)
			{
				pms.ChangeConnectionStateEvent -= OnChangedPMSConnection;
				pms.ChangeConnectionStateEvent += OnChangedPMSConnection;
			}
			if (pairPms != null)
			{
				pairPms.ChangeConnectionStateEvent -= OnChangedPMSConnection;
				pairPms.ChangeConnectionStateEvent += OnChangedPMSConnection;
			}
		}

		public void StopObservation()
		{
			Logger.D();
			// Runs whether or not observing, detaching from whichever devices are currently
			// stored.
			this.isObserving = false;

			if (cycom != null)
			{
				cycom.ChangeConnectionStateEvent -= OnChangedCycleComputerConnection;
				cycom.ConnectedEvent -= OnConnectedToCycleComputer;
			}
			if (pms != null)
			{
				pms.ChangeConnectionStateEvent -= OnChangedPMSConnection;
			}
			if (pairPms != null)
			{
				pairPms.ChangeConnectionStateEvent -= OnChangedPMSConnection;
			}
		}

		public async void OnChangedCurrentCycleComputer(object sender, CycleComputerEventArgs e)
		{
			Logger.D($"OnChangedCurrentCycleComputer : IsActive({this.IsActive})");
			// Only a running connector reconnects; links are kept and Connect re-sorts devices
			// against the new current ones.
			if (!this.IsActive)
			{
				return;
			}

			await CancelConnect(false);
			// Connect is not awaited, so this handler returns while the reconnect is still
			// running.
			Connect(Target);
		}

		public void OnDeleteCycleComputer(object sender, CycleComputerEventArgs e)
		{
			Logger.D();
			// Deleting a cycle computer is handled the same as changing the current one.
			OnChangedCurrentCycleComputer(sender, e);
		}

		public async void OnChangedCurrentPMS(object sender, PedallingMonitorSensorEventArgs e)
		{
			Logger.D($"OnChangedCurrentPMS : IsActive({this.IsActive})");
			if (!this.IsActive)
			{
				return;
			}

			await CancelConnect(false);
			Connect(Target);
		}

		public void OnDeletePMS(object sender, PedallingMonitorSensorEventArgs e)
		{
			Logger.D();
			// Deleting a sensor is handled the same as changing the current one.
			OnChangedCurrentPMS(sender, e);
		}

		protected void OnFirmwareUpdateCompleted(object sender, FirmwareUpdateBLEEventArgs eventArgs)
		{
			// On start and stop operations, a stored sensor whose DeviceID matches but whose BleID
			// differs takes the new BleID and is written to the cache; other operations are
			// ignored.
			switch (eventArgs.Operation)
			{
				case PMS_OPERATION.PMS_OPE_START:
				case PMS_OPERATION.PMS_OPE_STOP:
					if (this.pms != null &&
					this.pms.DeviceID.Equals(eventArgs.DeviceID) &&
					!this.pms.BleID.Equals(eventArgs.BleID))
					{
						this.pms.BleID = eventArgs.BleID;
						CacheDataProvider.Table.DeviceAppPedallingMonitorSensorTable register = new CacheDataProvider.Table.DeviceAppPedallingMonitorSensorTable(this.pms);
						DataProviderAccessor.GetCacheDataProvider().RegisterDeviceAppPMS(register);
					}
					if (this.pairPms != null &&
						this.pairPms.DeviceID.Equals(eventArgs.DeviceID) &&
						!this.pairPms.BleID.Equals(eventArgs.BleID))
					{
						this.pairPms.BleID = eventArgs.BleID;
						CacheDataProvider.Table.DeviceAppPedallingMonitorSensorTable pairRegister = new CacheDataProvider.Table.DeviceAppPedallingMonitorSensorTable(this.pairPms);
						DataProviderAccessor.GetCacheDataProvider().RegisterDeviceAppPMS(pairRegister);
					}
					break;
				default:
					return;
			}
		}
		/// <summary>
		/// Determines whether this instance is cycle computer target.
		/// </summary>
		/// <returns><c>true</c> if this instance is cycle computer target; otherwise, <c>false</c>.</returns>
		private bool IsCycleComputerTarget()
		{
			// With Target ALL, 0x03 & 0x01 is 1, giving true; with Target PMS, 0x02 & 0x01 is 0,
			// giving false.
			return ((this.Target & TARGET.CYCLE_COMPUTER) != 0);
		}
		/// <summary>
		/// Determines whether this instance is PMS target.
		/// </summary>
		/// <returns><c>true</c> if this instance is PMS target; otherwise, <c>false</c>.</returns>
		private bool IsPMSTarget()
		{
			return ((this.Target & TARGET.PMS) != 0);
		}
		/// <summary>
		/// Determines whether this instance is current the specified IBLEObject.
		/// </summary>
		/// <returns><c>true</c> if this instance is current the specified IBLEObject; otherwise, <c>false</c>.</returns>
		/// <param name="obj">Object.</param>
		private bool IsCurrent(IBLEObject obj)
		{
			// Compares DeviceID with the accessor's current device of the same kind, using the
			// same SensorType for sensors; false when nothing is current or the type is neither.
			if (obj.Type == BLE_OBJECT_TYPE.CYCLE_COMPUTER)
			{
				CycleComputer.CycleComputer cycom = (CycleComputer.CycleComputer)obj;
				CycleComputer.CycleComputer curr = App.GetCycleComputerAccessor().GetCurrentCycleComputer();
				if (curr == null)
				{
					return false;
				}
				return cycom.DeviceID.Equals(curr.DeviceID);

			}
			else if (obj.Type == BLE_OBJECT_TYPE.PMS)
			{
				PMS.PedallingMonitorSensor pms = (PMS.PedallingMonitorSensor)obj;
				PMS.PedallingMonitorSensor curr = App.GetPedallingMonitorSensorAccessor().GetCurrentPedallingMonitorSensor(pms.SensorType);
				if (curr == null)
				{
					return false;
				}
				return pms.DeviceID.Equals(curr.DeviceID);

			}
			return false;
		}
	}
}
