/*
 * Wraps battery reporting for one cycle computer identified by BleID. It subscribes to the BLE
 * accessor's battery event, asks the device to start or stop notifications, and relays each
 * notification through its own BatteryStatusNotificated event with this object as sender. The
 * isEnableNotification flag makes start and stop idempotent, so repeated calls neither subscribe
 * twice nor send redundant requests. ReadBatteryStatusAsync is a one-off read that never throws
 * and falls back to a default BatteryData.
 */
using System;
using System.Threading.Tasks;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.BLE.CycleComputer.Data;
using DeviceApp.Model.BLE.CycleComputer.EventArgs;

namespace DeviceApp.Model.CycleComputer.Config.Device
{
    public class BatteryStatusNotification
    {
        public string BleID { get; set; }

        public event EventHandler<BatteryNotifiedEventArgs> BatteryStatusNotificated;

        /// <summary>
        /// Accessor obtained when the object is created; the handler attached to it must be removed
        /// on stop or failure so events are not relayed after notifications end.
        /// </summary>
        private ICycleComputerBLEAccessor bleAccessor = CycleComputerAccessor.GetBLEAccessor();
        private bool isEnableNotification = false;

        public BatteryStatusNotification(string bleId)
        {
            BleID = bleId;
        }

        public async Task StartBatteryNotificationAsync()
        {
            try
            {
                if (!isEnableNotification)
                {
                    Logger.I("Start Battery Notification");
                    // The handler is attached before the start request. The flag is set only after
                    // the request completes, so a failed start leaves it false, the catch removes
                    // the handler, and a later call can retry.
                    bleAccessor.BatteryDataNotified += BleAccessor_BatteryDataNotified;
                    await bleAccessor.StartBatteryNotificationAsync(BleID);
                    isEnableNotification = true;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                bleAccessor.BatteryDataNotified -= BleAccessor_BatteryDataNotified;
            }
        }

        public async Task StopBatteryNotificationAsync()
        {
            try
            {
                if (isEnableNotification)
                {
                    Logger.I("Stop Log Notification");
                    // The flag is cleared and the handler removed before the stop request. If the
                    // request throws, which is only logged as a warning, no further events are
                    // relayed and a later start can subscribe again.
                    isEnableNotification = false;
                    bleAccessor.BatteryDataNotified -= BleAccessor_BatteryDataNotified;
                    await bleAccessor.StopBatteryNotificationAsync(BleID);
                }
            }
            catch (Exception e)
            {
                Logger.W(e.Message);
            }
        }

        public async Task<BatteryData> ReadBatteryStatusAsync()
        {
            try
            {
                var data = await bleAccessor.ReadBatteryDataAsync(BleID);
                // A null read and an exception both yield a newly constructed BatteryData rather
                // than null, so callers need not null-check.
                if (data == null)
                {
                    Logger.W("Failed to read battery status");
                    return new BatteryData();
                }
                else
                {
                    return data;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return new BatteryData();
            }
        }

        private void BleAccessor_BatteryDataNotified(object sender, BatteryNotifiedEventArgs e)
        {
            // Forwards the accessor's event args unchanged, with this wrapper as sender.
            BatteryStatusNotificated?.Invoke(this, e);
        }
    }
}
