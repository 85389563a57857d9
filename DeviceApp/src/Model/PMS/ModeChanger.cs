/*
 * Runs one sensor mode change over BLE and reports its progress through ChangeModeEvent.
 * ChangeModeAsync subscribes to the shared BLE accessor's ChangeMode event, sends the command,
 * then waits up to two minutes on Wait. OnChangeMode records the error results for this sensor and
 * raises the start notification. The caller must forward connection changes to
 * OnChageConnectionState, which reconnects after the first disconnect, checks the mode after a
 * reconnect and sets Wait.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CacheDataProvider;
using CacheDataProvider.Table;
using DeviceApp.Model.BLE.PMS;

namespace DeviceApp.Model.PMS
{
    public class ModeChanger : IDisposable
    {
        public event EventHandler<ChangeModeEventArgs> ChangeModeEvent;

        private PedallingMonitorSensor PMS { get; set; }
        /// <summary>
        /// Completion signal: only OnChageConnectionState sets it, so a change ends on a connection
        /// event or on timeout.
        /// </summary>
        private ManualResetEventSlim Wait = new ManualResetEventSlim(false, 1);
        private ERROR CommandError { get; set; }


        private PMS_MODE OldMode { get; set; }
        private PMS_MODE TargetMode { get; set; }
        private bool IsDisconnectReceived { get; set; }
        private global::DeviceApp.Model.BLE.PMS.PMSError BLEPMSError { get; set; }

        public ModeChanger(PedallingMonitorSensor pms)
        {
            this.PMS = pms;
            Wait.Reset();
        }

        public void Dispose()
        {
            // Unsubscribes here too, since the handler removes itself only when a stop operation
            // arrives.
            PedallingMonitorSensorAccessor.GetBLEAccessor().ChangeMode -= OnChangeMode;
            Wait.Dispose();
        }

        public async Task ChangeModeAsync(PMS_MODE mode, string deviceId = null)
        {
            TargetMode = mode;
            OldMode = this.PMS.PMSMode;
            // Subscribing before sending the command means responses that arrive during the send
            // are not missed.
            PedallingMonitorSensorAccessor.GetBLEAccessor().ChangeMode += OnChangeMode;
            await PedallingMonitorSensorAccessor.GetBLEAccessor()
                      .ChangeModeAsync(this.PMS.BleID, mode, deviceId);

            await Task.Run(() =>
            {
                // Blocks a pool thread, not the caller, for at most 120000 ms (two minutes).
                Wait.Wait(120000);
            });

            if(!Wait.IsSet)
            {
                // An error recorded earlier is kept, and only a clean result becomes a timeout.
                if (CommandError == ERROR.SUCCESS)
                {
                    CommandError = ERROR.TIMEOUT_ERROR;
                }
                NotifyModeChange(PMS_OPERATION.PMS_OPE_STOP);
            }

        }

        /// <summary>
        /// モード変更イベント
        /// </summary>
        private void OnChangeMode(object o, ChangeModeBLEEventArgs e)
        {
            // The accessor is shared by all sensors, so events for other BleIDs are ignored.
            if(!e.BleID.Equals(this.PMS.BleID))
            {
                return;
            }

            CommandError = e.Error;
            BLEPMSError = e.PMSError;
            switch (e.Operation)
            {
                case PMS_OPERATION.PMS_OPE_START:
                    NotifyModeChange(PMS_OPERATION.PMS_OPE_START);
                    break;
                case PMS_OPERATION.PMS_OPE_STOP:
                    // Stops listening, but the change still completes only through a connection
                    // event.
                    PedallingMonitorSensorAccessor.GetBLEAccessor().ChangeMode -= OnChangeMode;
                    break;
            }
        }

        /// <summary>
        /// 接続状態が変化したときのイベント
        /// </summary>
        public async Task<bool> OnChageConnectionState(object o, PedallingMonitorSensorBLEEventArgs e)
        {
            if(!e.BleID.Equals(this.PMS.BleID))
            {
                return false;
            }

            switch (e.State)
            {
                case DEVICE_STATUS.DISCONNECTED:
                    // The flag is never cleared, so only the first disconnect on this instance
                    // triggers a reconnect, and any later one ends the change with an error.
                    if (!IsDisconnectReceived)
                    {
                        IsDisconnectReceived = true;
                        // 再接続
                        PedallingMonitorSensorAccessor.GetBLEAccessor()
                            .ConnectToKnownDeviceAsync(this.PMS.BleID, this.PMS.DeviceID, this.PMS.SensorType);
                    }
                    else
                    {
                        if (CommandError == ERROR.SUCCESS)
                        {
                            CommandError = ERROR.DISCONNECTED_ERROR;
                        }
                        NotifyModeChange(PMS_OPERATION.PMS_OPE_STOP);
                        Wait.Set();
                    }
                    return true;
                case DEVICE_STATUS.CONNECTED:
                    int max = 0;
                    PMS_MODE newMode = OldMode;
                    // For sensor error state 6, the error is cleared and the mode is read up to 7
                    // times, 5 seconds apart, until the detail mode matches this sensor's side.
                    if (BLEPMSError != null && BLEPMSError.State == 6)
                    {
                        max = 7;
                        CommandError = ERROR.SUCCESS;
                        for (int i = 0; i < max; i++)
                        {
                            PMS_DETAIL_MODE detailMode = await PedallingMonitorSensorAccessor.GetBLEAccessor().ReadModeAsync(this.PMS.BleID);
                            newMode = detailMode.GetMode();
                            if (this.PMS.SensorType == SENSOR_TYPE.PMS_R && detailMode == PMS_DETAIL_MODE.PEDALING_RIGHT ||
                                this.PMS.SensorType == SENSOR_TYPE.PMS_L && detailMode == PMS_DETAIL_MODE.PEDALING_LEFT)
                            {
                                break;
                            }

                            await Task.Delay(5000);
                        }
                    }
                    else
                    {
                        // Otherwise the mode is taken from the sensor model.
                        newMode = this.PMS.PMSMode;
                    }

                    // A mode other than the target counts as UNKNOWN_ERROR only if no earlier
                    // error was recorded.
                    if (TargetMode != newMode && CommandError == ERROR.SUCCESS)
                    {
                        CommandError = ERROR.UNKNOWN_ERROR;
                    }

                    NotifyModeChange(PMS_OPERATION.PMS_OPE_STOP);
                    Wait.Set();
                    return true;
            } 

            return false;
        }

        /// <summary>
        /// モード変更通知イベントの発火
        /// </summary>
        /// <param name="operation">送信PMS動作範囲</param>
        private void NotifyModeChange(PMS_OPERATION operation)
        {
            // Sends the current CommandError with the last BLE sensor error wrapped in the model
            // PMSError type.
            ChangeModeEvent?.Invoke(this, new ChangeModeEventArgs(this.PMS, operation, CommandError, new PMSError(this.BLEPMSError)));
        }
    }
}
