/*
 * Drives the device's current-setting status over BLE while the app configures one cycle computer.
 * Start sets IsConfiguring and writes status true with a timezone; ReStart rewrites that status
 * only while configuring; Pause writes false but stays in the configuring state; Stop leaves the
 * state and writes false. Start and ReStart report their outcome through
 * CycleComputerAccessor.NotifyConfigStatus, and both NO_ERROR and NO_CONNECTION count as sent.
 */
using System;
using System.Threading.Tasks;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;

namespace DeviceApp.Model.CycleComputer.Config.Device
{
    public class CycleComputerSettings
    {
        public string BleID { get; set; }

        public bool IsConfiguring { get; private set; }

        readonly ICycleComputerBLEAccessor bleAccessor =
             CycleComputerAccessor.GetBLEAccessor();

        public CycleComputerSettings(string bleId)
        {
            BleID = bleId;
        }

        public async Task StartConfigAsync(string timezone)
        {
            // Defaults to true, so a call that skips the write because configuration is already
            // running still reports sent.
            bool isSended = true;
            try
            {
                if (!IsConfiguring)
                {
                    // Set before the await, so a second Start that arrives during the write is
                    // ignored.
                    IsConfiguring = true;
                    var errorCode = await bleAccessor
                        .WriteCurrentSettingStatusAsync(BleID, true, timezone);
                    // NO_ERROR and NO_CONNECTION both count as sent; any other error code reports
                    // false.
                    isSended = errorCode == ERROR_CODE.NO_ERROR ||
                        errorCode == ERROR_CODE.NO_CONNECTION;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                // An exception is logged and still reported as sent.
                isSended = true;
            }
            // Reached on every path, including when nothing was written.
            CycleComputerAccessor.NotifyConfigStatus(this, isSended);
        }

        public async Task ReStartConfigAsync(string timezone)
        {
            bool isSended = true;
            try
            {
                if (IsConfiguring)
                {
                    var errorCode = await bleAccessor
                        .WriteCurrentSettingStatusAsync(BleID, true, timezone);
                    isSended = errorCode == ERROR_CODE.NO_ERROR ||
                        errorCode == ERROR_CODE.NO_CONNECTION;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                isSended = true;
            }
            CycleComputerAccessor.NotifyConfigStatus(this, isSended);
        }

        public async Task PauseConfigAsync()
        {
            try
            {
                if (IsConfiguring)
                {
                    // Unlike StopConfigAsync, this leaves IsConfiguring true, so
                    // ReStartConfigAsync can resume later; the empty timezone goes with the false
                    // status.
                    await bleAccessor.WriteCurrentSettingStatusAsync(BleID, false, "");
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        public async Task StopConfigAsync()
        {
            try
            {
                if (IsConfiguring)
                {
                    // Cleared before the write, so the object is idle again even if the write
                    // throws.
                    IsConfiguring = false;
                    await bleAccessor.WriteCurrentSettingStatusAsync(BleID, false, "");
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }
    }
}
