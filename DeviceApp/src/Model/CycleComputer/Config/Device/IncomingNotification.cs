/*
 * Holds and synchronises the phone-notification forwarding settings, an IncomingTable, for one
 * cycle computer, and forwards individual phone notifications to the device on Android.
 * ReadCharacteristicAsync and WriteCharacteristicAsync implement the base class's device read and
 * write with the accessor's ANCS config calls. Each Send method forwards only when the master
 * Validation switch, its category switch and IsAndroid are all true. It then delegates to
 * SendNotificationAsync, which checks the platform again and turns exceptions into false. After a
 * sync in either direction the ANCS agent is started with this object.
 */
using System;
using System.Threading.Tasks;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Resource;
using CacheDataProvider;
using CacheDataProvider.Table;

namespace DeviceApp.Model.CycleComputer.Config.Device
{
    public class IncomingNotification : SyncableTableBase<IncomingTable>
    {
        /// <summary>
        /// Identifies this table to the base class as the INCOMING configuration.
        /// </summary>
        public override CYCLE_COMPUTER_CONFIGS Configs
        {
            get { return CYCLE_COMPUTER_CONFIGS.INCOMING; }
        }

        public IncomingNotification(int cycomId, string bleId) : base(cycomId, bleId)
        {
            // IsAndroid is written into the table value at construction from the runtime platform,
            // and every Send method requires it.
            Value.IsAndroid = (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android);
        }

        public override async Task<IncomingTable> ReadCharacteristicAsync()
        {
            try
            {
                return await BleAccessor.ReadANCSConfigAsync(BleID);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                // Null signals a failed read; a successful read returns the accessor's table as
                // is.
                return null;
            }
        }

        public override async Task<ERROR_CODE> WriteCharacteristicAsync()
        {
            try
            {
                bool isNotified = await BleAccessor.WriteANCSConfigAsync(BleID, Value);
                // A false result and an exception both map to FAILED_COMMUNICATION; only true
                // yields NO_ERROR.
                if (isNotified)
                {
                    return ERROR_CODE.NO_ERROR;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return ERROR_CODE.FAILED_COMMUNICATION;
        }

        public async Task<bool> SendMessageNotificationAsync(string from, string message, string displayName)
        {
            // The && operator short-circuits, so when any switch is off no BLE write is attempted.
            // For example, Validation true and Other false returns false with no traffic.
            return Value.Validation && Value.Other && Value.IsAndroid
                && await SendNotificationAsync(() =>
                {
                    return BleAccessor.WriteANCSforAndroidAsync(
                        BleID, ANCS_CATEGORY.OTHER, from, message, displayName);
                });
        }

        public async Task<bool> SendIncomingCallNotificationAsync(string from, string detail, string displayName)
        {
            return Value.Validation && Value.IncomingCall && Value.IsAndroid
                && await SendNotificationAsync(() =>
                {
                    return BleAccessor.WriteANCSforAndroidAsync(
                        BleID, ANCS_CATEGORY.INCOMING_CALL, from, detail, displayName);
                });
        }

        public async Task<bool> SendMissedCallNotificationAsync(string from, string displayName)
        {
            return Value.Validation && Value.MissedCall && Value.IsAndroid
                && await SendNotificationAsync(() =>
                {
                    // Missed calls carry no body text, so string.Empty fills the message slot.
                    return BleAccessor.WriteANCSforAndroidAsync(
                        BleID, ANCS_CATEGORY.MISSED_CALL, from, string.Empty, displayName);
                });
        }

        public async Task<bool> SendSocialNotificationAsync(string from, string displayName)
        {
            return Value.Validation && Value.Social && Value.IsAndroid
                && await SendNotificationAsync(() =>
                {
                    return BleAccessor.WriteANCSforAndroidAsync(
                        BleID, ANCS_CATEGORY.SOCIAL, from, string.Empty, displayName);
                });
        }

        public async Task<bool> SendScheduleNotificationAsync(string title, string content, string displayName)
        {
            return Value.Validation && Value.Schedule && Value.IsAndroid
                && await SendNotificationAsync(() =>
                {
                    // The title goes in the sender slot and the content in the body slot.
                    return BleAccessor.WriteANCSforAndroidAsync(
                        BleID, ANCS_CATEGORY.SCHEDULE, title, content, displayName);
                });
        }

        public async Task<bool> SendEmailNotificationAsync(string from, string subject, string displayName)
        {
            return Value.Validation && Value.Social && Value.IsAndroid
                && await SendNotificationAsync(() =>
                {
                    return BleAccessor.WriteANCSforAndroidAsync(
                        BleID, ANCS_CATEGORY.EMAIL, from, subject, displayName);
                });
        }

        private async Task<bool> SendNotificationAsync(Func<Task<bool>> callback)
        {
            // The platform is checked again at send time, apart from Value.IsAndroid. On other
            // platforms the callback is never invoked and a warning names the platform.
            if (Xamarin.Forms.Device.RuntimePlatform != Xamarin.Forms.Device.Android)
            {
                Logger.W("Current device is " + Xamarin.Forms.Device.RuntimePlatform);
                return false;
            }

            try
            {
                return await callback.Invoke();
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return false;
            }
        }

        public override async Task<bool> SyncFromCycleComputerAsync()
        {
            var result = await base.SyncFromCycleComputerAsync();

            // The agent is started after the base sync whatever its result, and that result is
            // passed through unchanged.
            App.GetANCSAgent().Start(this);

            return result;
        }

        public override async Task<ERROR_CODE> SyncToCycleComputerAsync()
        {
            var result = await base.SyncToCycleComputerAsync();

            App.GetANCSAgent().Start(this);

            return result;
        }
    }
}
