/*
 * A notification listener service that runs in its own ":controlnotificationservice" process. For
 * each posted notification it looks up the posting app's label and logs the extras. It then sends
 * category, package name, title, text, big text and app label in an explicit broadcast to
 * MyNotificationReceiver. The title, text, big text and label are each cut to at most 64 UTF-8
 * bytes before sending. The package-to-label map is built on the first posted notification and
 * kept in a static field for the life of the process.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Service.Notification;
using Android.Views;
using Android.Widget;
using DeviceApp.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DeviceApp.Droid
{
    [Service(Name = "deviceapp.droid.ControlAppNotificationService", Enabled = true, Exported = false, Permission = "android.permission.BIND_NOTIFICATION_LISTENER_SERVICE", Process =":controlnotificationservice")]
    [IntentFilter(new[] { "android.service.notification.NotificationListenerService" })]
    public class ControlAppNotificationService : NotificationListenerService
    {
        // Upper bound, in UTF-8 bytes, for each shortened field, counting the "..." that is
        // appended when text is cut.
        static int MaximumByteLength = 64;

        // Maps package names to application labels; filled lazily by OnNotificationPosted and
        // never refreshed.
        private static IDictionary<string, string> applicationNameDictionary;

        public ControlAppNotificationService()
        { }

        public override void OnCreate()
        {
            base.OnCreate();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        public override void OnListenerConnected()
        {
            base.OnListenerConnected();
        }

        public override void OnListenerDisconnected()
        {
            base.OnListenerDisconnected();
        }

        public override void OnNotificationPosted(StatusBarNotification sbn)
        {
            base.OnNotificationPosted(sbn);
            if (sbn == null || sbn.Notification == null)
            {
                return;
            }
            // The lock guards the lazy fill. Because the map is built once, apps installed
            // afterwards map to an empty display name.
            lock (this)
            {
                if (applicationNameDictionary == null)
                {
                    var appInfoList = PackageManager.GetInstalledApplications(PackageInfoFlags.Activities);
                    // Every installed application's label is loaded in this single pass, outside
                    // the try block below.
                    applicationNameDictionary = appInfoList.ToDictionary(x => x.PackageName, x => x.LoadLabel(PackageManager));
                }
            }
            
            try
            {
                // A missing category or package name becomes "", so the lookup and the log line
                // never see null.
                var category = sbn.Notification.Category ?? "";
                var packageName = sbn.PackageName ?? "";
                Bundle extras = sbn.Notification.Extras;
                // An unknown package yields an empty display name rather than an exception.
                var applicationName = applicationNameDictionary.ContainsKey(packageName) ? applicationNameDictionary[packageName]: string.Empty;

                Logger.D(packageName + " : " + category + " [" + applicationName + "]");
                
                // Writes every extra key and value to the debug log.
                Log(extras);

                // Reads the standard title, text and bigText extras. A missing key gives null,
                // which GetContentBytesWithin64Bytes turns into "".
                Notify(category, extras.Get("android.title")?.ToString(), extras.Get("android.text")?.ToString(), extras.Get("android.bigText")?.ToString(), applicationName, packageName);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void Log(Bundle extras)
        {
            var keyList = extras.KeySet();
            foreach (var key in keyList)
            {
                Logger.D(key + " : " + extras.Get(key)?.ToString());
            }
        }

        public override void OnNotificationRemoved(StatusBarNotification sbn)
        {
            base.OnNotificationRemoved(sbn);
        }

        private void Notify(string category, string title, string text, string bigText, string displayName, string packageName)
        {
            Logger.D("Notify " + category + ":" + title + " (" + displayName + ")");

            //多バイトを51文字を超えて含む場合、Broadcastで取得できなくなるな対応
            var intent = new Intent(this.ApplicationContext, typeof(MyNotificationReceiver));
            intent.SetAction(MyNotificationReceiver.ACTION_NOTIFICATION);
            // Category and package name are sent unshortened; only the four text fields below are
            // limited.
            intent.PutExtra("category", category);
            intent.PutExtra("packageName", packageName);
            intent.PutExtra("title", GetContentBytesWithin64Bytes(title));
            intent.PutExtra("text", GetContentBytesWithin64Bytes(text));
            intent.PutExtra("bigText", GetContentBytesWithin64Bytes(bigText));
            intent.PutExtra("displayName", GetContentBytesWithin64Bytes(displayName));

            this.SendBroadcast(intent);
        }

        // 64バイトに収まるconten を取得
        private string GetContentBytesWithin64Bytes(string content){
            // Null and empty input both return "".
            if (string.IsNullOrEmpty(content)){
                return "";
            }

            byte[] bytes = Encoding.UTF8.GetBytes(content);
            if (bytes.Length <= MaximumByteLength){
                return content;
            }

            // c# は UTF-16を利用
            var limitedContent = content;
            // Each pass drops one UTF-16 char and measures again with "..." appended. Example: a
            // 70-byte ASCII string keeps 61 chars, giving 61 + 3 = 64 bytes.
            while (bytes.Length > MaximumByteLength){
                limitedContent = limitedContent.Substring(0, limitedContent.Length - 1);
                bytes = Encoding.UTF8.GetBytes(limitedContent + "...");
            }

            // The returned text includes the "..." suffix; the original is returned only when it
            // already fits.
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
