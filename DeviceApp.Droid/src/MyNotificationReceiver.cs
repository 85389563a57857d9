/*
 * Receives the app's notification broadcasts and maps each one to an ANCS_CATEGORY with a body
 * text. It then passes the result to every registered listener. When the intent carries no
 * category, one is derived from the package name before mapping. Listeners are held in a static
 * list shared by all receiver instances, and a listener that is already present is not added
 * again.
 */
using Android.App;
using Android.Content;
using CacheDataProvider;
using DeviceApp.Common;
using System.Collections.Generic;

namespace DeviceApp.Droid
{
    [BroadcastReceiver(Name = "deviceapp.droid.MyNotificationReceiver", Enabled = true, Exported = false)]
    [IntentFilter(new[] { "DeviceApp.Droid.NOTIFICATION" })]
    public class MyNotificationReceiver : BroadcastReceiver
    {
        // Matches both the IntentFilter attribute and the action that MainActivity registers the
        // receiver for.
        public const string ACTION_NOTIFICATION = "DeviceApp.Droid.NOTIFICATION";

        public interface INotificationListener
        {
            void Notify(ANCS_CATEGORY category, string title, string content, string displayName);
        }

        // Static, so a listener registered once is notified by whichever receiver instance gets
        // the broadcast.
        private static IList<INotificationListener> Listeners = new List<INotificationListener>();

        // Contains uses the listener's equality, so registering the same object twice leaves one
        // entry.
        public static void RegisterListener(INotificationListener listener)
        {
            if (!Listeners.Contains(listener))
            {
                Listeners.Add(listener);
            }
        }

        public static void UnregisterListener(INotificationListener listener)
        {
            if (Listeners.Contains(listener))
            {
                Listeners.Remove(listener);
            }
        }

        public override void OnReceive(Context context, Intent intent)
        {
            string category = intent.GetStringExtra("category");
            string title = intent.GetStringExtra("title");
            string text = intent.GetStringExtra("text");
            string bigText = intent.GetStringExtra("bigText");
            string displayName = intent.GetStringExtra("displayName");
            var packageName = intent.GetStringExtra("packageName");

            DebugModeUtility.WriteILog($"Receive notification : Category[{category}] DisplayName[{displayName}] PackageName[{packageName}]", false);

            if (string.IsNullOrEmpty(category))
            {
                category = ANCSCategoryMapper.ToCategoryStr(packageName);
            }

            // Stays null for any category not matched below, so unknown categories are dropped
            // along with those that fail the checks.
            ANCS_CATEGORY? type = null;
            string content = "";

            // Each category needs a title, and messages and events also need body text. A
            // notification that fails this is dropped. Messages go out as OTHER.
            if (category.Equals("call"))
            {
                if (!string.IsNullOrEmpty(title))
                {
                    type = ANCS_CATEGORY.INCOMING_CALL;
                    // Calls need only a title; the content may be null or empty.
                    content = text;
                }
            }
            else if (category.Equals("msg") || category.Equals("social"))
            {
                if (!string.IsNullOrEmpty(title) && (!string.IsNullOrEmpty(text) || !string.IsNullOrEmpty(bigText)))
                {
                    type = ANCS_CATEGORY.OTHER;
                    // Long text is preferred when present. For example, text "short" with bigText
                    // "" gives "short", and with bigText "long version" gives "long version".
                    content = string.IsNullOrEmpty(bigText) ? text : bigText;
                }
            }
            else if (category.Equals("email"))
            {
                if (!string.IsNullOrEmpty(title))
                {
                    type = ANCS_CATEGORY.EMAIL;
                    content = string.IsNullOrEmpty(bigText) ? text : bigText;
                }
            }
            else if (category.Equals("event") || category.Equals("alarm") || category.Equals("reminder"))
            {
                if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(text))
                {
                    type = ANCS_CATEGORY.SCHEDULE;
                    content = text;
                }
            }

            if (type == null)
            {
                return;
            }

            // Listeners are called in the order they were registered.
            foreach (var listener in Listeners)
            {
                listener.Notify(type.Value, title, content, displayName);
            }
        }
    }
}
