/*
 * Maps an Android app package name to one of the ANCS notification category strings "email",
 * "msg", "call" or "event", using a fixed table of package names. A null, empty or unlisted name
 * gives an empty string, so callers get no category rather than an error.
 */
namespace DeviceApp.Droid
{
    public static class ANCSCategoryMapper
    {
        /// <summary>
        /// The null and empty check comes before the switch. After that, only an exact,
        /// case-sensitive match counts. Several packages share a category by listing their cases
        /// above one return.
        /// </summary>
        public static string ToCategoryStr(string packageName)
        {
            if (string.IsNullOrEmpty(packageName))
            {
                return "";
            }

            /// https://developer.apple.com/library/archive/documentation/NetworkingInternet/Conceptual/NotificationCenterANCSSpec/Introduction/Introduction.html
            switch (packageName)
            {
                case "jp.co.yahoo.android.ymail":
                    return "email";

                case "jp.ecstudio.chatworkandroid":
                    return "msg";
                
                /// call
                case "com.gworks.oneapp.works":
                case "com.google.android.talk":
                case "com.android.server.telecom":
                case "com.google.android.dialer":
                case "com.android.incallui": 
                case "com.android.dialer":
                    return "call";
                    
                /// event
                case "works.jubilee.timetree":
                case "jp.co.lifebear":
                case "jp.co.yahoo.android.ycalendar":
                case "com.google.android.apps.tasks":
                case "jp.co.elecom.android.elenote2":
                case "com.anydo":
                    return "event";

                // Any package not in the table gets no category, even if it handles mail, chat,
                // calls or calendars.
                default:
                    return "";
            }
        }
    }
}
