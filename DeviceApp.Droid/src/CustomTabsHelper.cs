using Android.Content;

namespace DeviceApp.Droid
{
    static class CustomTabsHelper
    {
        /// <summary>
        /// The package of the first browser that opens web pages and serves custom tabs, or null
        /// when none does (the system then picks the handler).
        /// </summary>
        public static string GetPackageNameToUse(Context context)
        {
            var pm = context.PackageManager;
            foreach (var info in pm.QueryIntentActivities(new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://www.example.com")), 0))
            {
                var service = new Intent("android.support.customtabs.action.CustomTabsService").SetPackage(info.ActivityInfo.PackageName);
                if (pm.ResolveService(service, 0) != null)
                {
                    return info.ActivityInfo.PackageName;
                }
            }
            return null;
        }
    }
}
