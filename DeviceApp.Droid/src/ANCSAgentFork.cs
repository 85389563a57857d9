/*
 * Bridges Android notification listening to the shared notification interface. Start registers
 * this object with MyNotificationReceiver when the given IncomingNotification setting is valid,
 * and unregisters it otherwise; Dispose also unregisters it. Each Notify call is raised again as
 * the Notification event, carrying the same four values. EnableAccessToNotification reports
 * whether the system has granted listener access to this package, and ToSetting opens the system
 * listener settings screen where the user can grant it. The class is exported to Xamarin.Forms
 * DependencyService.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using Android.Views;
using Android.Widget;
using DeviceApp.Common;
using DeviceApp.Model.ANCS;
using DeviceApp.Model.CycleComputer.Config;
using DeviceApp.Model.CycleComputer.Config.Device;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(DeviceApp.Droid.ANCSAgentFork))]

namespace DeviceApp.Droid
{
    public class ANCSAgentFork : IANCSFork, MyNotificationReceiver.INotificationListener
    {
        // CacheDataProvider.ANCS_CATEGORY category, string title, string content, string displayName
        public event System.EventHandler<NotificationEventArgs> Notification;

        /// <summary>
        /// アクセス可否を判定
        /// </summary>
        public bool EnableAccessToNotification
        {
            get
            {
                // The system keeps a list of packages enabled as notification listeners, and this
                // checks that list for this app's package name. Because the check is by package,
                // it is true when any listener service of this app is enabled.
                var enabled = NotificationManagerCompat.GetEnabledListenerPackages(MainActivity.GetMainAcitivtyContext()).Contains(Android.App.Application.Context.PackageName);
                return enabled;
            }
        }

        /// <summary>
        /// メモリ解放
        /// </summary>
        public void Dispose()
        {
            MyNotificationReceiver.UnregisterListener(this);
        }

        /// <summary>
        /// 通知の受信開始
        /// </summary>
        public void Start(IncomingNotification incommingNotification)
        {
            // A null setting and a failed Validation both leave no listener registered, so Start
            // can be called again to turn reception off.
            if (incommingNotification != null && incommingNotification.Value.Validation)
            {
                MyNotificationReceiver.RegisterListener(this);
            }
            else
            {
                MyNotificationReceiver.UnregisterListener(this);
            }
        }

        /// <summary>
        /// 通知の発生
        /// </summary>
        /// <param name="title">タイトル</param>
        /// <param name="content">内容</param>
        public void Notify(CacheDataProvider.ANCS_CATEGORY category, string title, string content, string displayName)
        {
            // The null-conditional invoke makes the call do nothing when no handler is attached.
            Notification?.Invoke(this, new NotificationEventArgs(category, title, content, displayName));
        }

        /// <summary>
        /// 通知の受信プロセスが有効になっていない場合、通知リスナーの設定画面を開く。
        /// </summary>
        public void ToSetting()
        {
            try
            {
                Intent i = new Intent();
                i.SetAction("android.settings.ACTION_NOTIFICATION_LISTENER_SETTINGS");
                // NewTask is needed because the application context, not an activity, starts the
                // settings activity.
                i.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(i);
            }
            catch (Exception ex)
            {
                // A failure to open the settings screen is only logged, so the caller gets no
                // signal that nothing opened.
                Logger.LogException(ex);
            }
        }
    }
}
