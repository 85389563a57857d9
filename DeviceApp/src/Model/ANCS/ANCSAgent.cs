/*
 * Forwards phone notifications from the platform notification service to the current cycle
 * computer, filtered by that device's notification settings. The agent listens for three things:
 * current-device changes, device deletions, and the current device's connection-state changes.
 * Each of these calls Start again, which reloads the device's IncomingNotification settings and
 * hands them to the platform service. OnNotifiy then checks the stored settings, drops rapid
 * duplicates, and routes each category to the matching send call. For devices below a given
 * protocol version it merges title and content into one field.
 */
using System;
using CacheDataProvider;
using DeviceApp.Common;
using Xamarin.Forms;
using DeviceApp.Model.CycleComputer.Config.Device;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Properties;

namespace DeviceApp.Model.ANCS
{
    public class ANCSAgent
    {
        /// <summary>
        /// Holds the settings and sender for the current device. It is replaced on every Start and
        /// is null when no device is selected, in which case notifications are ignored.
        /// </summary>
        private IncomingNotification IncomingNotification = null;
        private CycleComputer.CycleComputer CurrentCycleComputer = null;

        /// <summary>
        /// Content and UTC time of the last forwarded notification, used to drop repeats that
        /// arrive within 10 seconds.
        /// </summary>
        private string LastNotificationString = string.Empty;
        private DateTime LastNotificationDateTime = DateTime.MinValue;

        public ANCSAgent()
        {
            App.GetCycleComputerAccessor().ChangedCurrentCycleComputerEvent += OnChangedCurrentCycleComputer;
            App.GetCycleComputerAccessor().DeleteCycleComputerEvent += OnDeleteCycleComputer;
            DependencyService.Get<IANCSFork>().Notification -= OnNotifiy;
            DependencyService.Get<IANCSFork>().Notification += OnNotifiy;
        }

        /// <summary>
        /// Rebinds to whichever device is current now. The handler is removed before it is added
        /// because Start runs on every connection-state change; adding alone would register it
        /// again each time and multiply later Start calls.
        /// </summary>
        public void Start()
        {
            CurrentCycleComputer = App.GetCycleComputerAccessor().GetCurrentCycleComputer();
            if (CurrentCycleComputer != null)
            {
                CurrentCycleComputer.ChangeConnectionStateEvent -= OnChangedConnectionState;
                CurrentCycleComputer.ChangeConnectionStateEvent += OnChangedConnectionState;
            }
            // With no current device, null is passed on. This clears IncomingNotification, so
            // OnNotifiy returns early.
            Start(CurrentCycleComputer?.CreateIncomingNotification());
        }

        /// <summary>
        /// Can also be called directly with a settings object; the stored settings are updated
        /// before the platform service is started with them.
        /// </summary>
        public void Start(IncomingNotification incommingNotification)
        {
            IncomingNotification = incommingNotification;

            var ancsFork = DependencyService.Get<IANCSFork>();
            ancsFork.Start(incommingNotification);
        }

        public void ToSettings()
        {
            DependencyService.Get<IANCSFork>().ToSetting();
        }

        /// <summary>
        /// Unhooks from the previous device first, so connection changes on a device that is no
        /// longer current stop restarting the agent.
        /// </summary>
        private void OnChangedCurrentCycleComputer(object sender, CycleComputerEventArgs eventArgs)
        {
            if (CurrentCycleComputer != null)
            {
                CurrentCycleComputer.ChangeConnectionStateEvent -= OnChangedConnectionState;
            }
            Start();
        }

        /// <summary>
        /// A deletion is handled like a change of current device: unhook, then restart with
        /// whichever device is now current, possibly none.
        /// </summary>
        private void OnDeleteCycleComputer(object sender, CycleComputerEventArgs eventArgs)
        {
            OnChangedCurrentCycleComputer(sender, eventArgs);
        }

        private void OnChangedConnectionState(object sender, CycleComputerEventArgs eventArgs)
        {
            Start();
        }

        private void OnNotifiy(object sender, NotificationEventArgs eventArgs)
        {
            if (IncomingNotification == null || !IncomingNotification.Value.IsAndroid || !IncomingNotification.Value.Validation)
            {
                // Android以外または通知設定が無効の場合は脱出
                return;
            }
            // The duplicate key is the four fields joined with no separator. For example, the same
            // mail delivered twice 3 seconds apart gives equal strings and an interval under 10
            // seconds, so the second copy is dropped. The timestamp is updated only for
            // notifications that pass, so the window counts from the last forwarded one.
            var newNotiString = $"{eventArgs.Category}{eventArgs.DisplayName}{eventArgs.Title}{eventArgs.Content}";
            var intervalSpan = DateTime.UtcNow - LastNotificationDateTime;
            if (newNotiString.Equals(LastNotificationString) && intervalSpan < TimeSpan.FromSeconds(10))
            {
                // 直近の通知と内容&時刻が同じ場合に連続で受けた場合は不具合とみなして脱出
                Logger.D($"Quit notify : Category[{eventArgs.Category}] Interval[{intervalSpan.TotalMilliseconds}ms]");
                return;
            }
            LastNotificationString = newNotiString;
            LastNotificationDateTime = DateTime.UtcNow;

            // Each category is forwarded only when its own switch in the device settings is on;
            // categories not listed here are ignored.
            switch (eventArgs.Category)
            {
                case ANCS_CATEGORY.INCOMING_CALL:
                    // 電話
                    if (IncomingNotification.Value.IncomingCall)
                    {
                        // Devices older than the ANCS display-time protocol version get title and
                        // content merged into the first field with an empty second field; newer
                        // devices receive them separately.
                        if (CurrentCycleComputer.HasOlderdProtocolVersionThan(ProtocolVersionProperties.ANCSDisplayTimeAvailableProtocolVersion))
                        {
                            IncomingNotification?.SendIncomingCallNotificationAsync(
                                eventArgs.Title + " " + System.Environment.NewLine + " " + eventArgs.Content,
                                string.Empty,
                                eventArgs.DisplayName);
                        }
                        else
                        {
                            IncomingNotification?.SendIncomingCallNotificationAsync(eventArgs.Title, eventArgs.Content, eventArgs.DisplayName);
                        }
                    }
                    break;
                case ANCS_CATEGORY.OTHER:
                    // メッセージ
                    if (IncomingNotification.Value.Other)
                    {
                        IncomingNotification?.SendMessageNotificationAsync(eventArgs.Title, eventArgs.Content, eventArgs.DisplayName);
                    }
                    break;
                case ANCS_CATEGORY.EMAIL:
                    // EMAIL
                    if (IncomingNotification.Value.Email)
                    {
                        IncomingNotification?.SendEmailNotificationAsync(eventArgs.Title, eventArgs.Content, eventArgs.DisplayName);
                    }
                    break;
                case ANCS_CATEGORY.SOCIAL:
                    // SNS
                    if (IncomingNotification.Value.Social)
                    {
                        // Social notifications always merge title and content into one field,
                        // whatever the protocol version.
                        IncomingNotification?.SendSocialNotificationAsync(
                            eventArgs.Title + " " + System.Environment.NewLine + " " + eventArgs.Content,
                            eventArgs.DisplayName);
                    }
                    break;
                case ANCS_CATEGORY.SCHEDULE:
                    // スケジュール
                    if (IncomingNotification.Value.Schedule)
                    {
                        if (CurrentCycleComputer.HasOlderdProtocolVersionThan(ProtocolVersionProperties.ANCSDisplayTimeAvailableProtocolVersion))
                        {
                            IncomingNotification?.SendScheduleNotificationAsync(
                                eventArgs.Title + " " + System.Environment.NewLine + " " + eventArgs.Content,
                                string.Empty,
                                eventArgs.DisplayName);
                        }
                        else
                        {
                            IncomingNotification?.SendScheduleNotificationAsync(eventArgs.Title, eventArgs.Content, eventArgs.DisplayName);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Immutable payload raised by the platform notification service; all four fields feed both the
    /// duplicate check and the forwarded message.
    /// </summary>
    public class NotificationEventArgs : EventArgs
    {
        public ANCS_CATEGORY Category { get; }
        public string Title { get; }
        public string Content { get; }
        public string DisplayName { get; }

        public NotificationEventArgs(ANCS_CATEGORY category, string title, string content, string displayName)
        {
            Category = category;
            Title = title;
            Content = content;
            DisplayName = displayName;
        }
    }
}
