/*
 * Contract for a notification source. Callers check EnableAccessToNotification, call Start with
 * the incoming-notification settings, and receive items through the Notification event.
 */
using System;
using DeviceApp.Model.CycleComputer.Config.Device;

namespace DeviceApp.Model.ANCS
{
    public interface IANCSFork
    {
        event EventHandler<NotificationEventArgs> Notification;

        /// <summary>
        /// 通知情報にアクセス可能かどうかを取得する
        /// </summary>
        bool EnableAccessToNotification { get; }

        /// <summary>
        /// ANCSスタート
        /// </summary>
        /// <param name="incommingNotification">着信通知受け取り</param>
        void Start(IncomingNotification incommingNotification);

        void ToSetting();
    }
}
