/*
 * Android side of INativeNavigateService, registered with the Xamarin.Forms DependencyService by
 * the assembly attribute. It answers platform queries: time zone, display density, font scale,
 * whether a drawable exists, and battery-optimisation status. It also opens system screens: a
 * Custom Tabs browser page, the battery-optimisation exemption request, and an external PDF
 * viewer. Launches made from the application context add the NewTask flag that a non-activity
 * context needs.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using AndroidX.Browser.CustomTabs;
using Android.Util;
using Android.Views;
using System;
using System.IO;

[assembly: Xamarin.Forms.Dependency(typeof(DeviceApp.Droid.NativeNavigateServices))]

namespace DeviceApp.Droid
{
    public class NativeNavigateServices : INativeNavigateService
    {
        public string LocalTimeZoneId => Java.Util.TimeZone.Default.ID;
        public bool IsIgnoringBatteryOptimizationsForAndroid => IsIgnoringBatteryOptimizations();

        /// <summary>
        /// Read once per instance and used both for the battery-optimisation check and in the
        /// request's package URI.
        /// </summary>
        string packageName = Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).PackageName;

        public float GetDeviceDensity()
        {
            IWindowManager window = Application.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            Display display = window.DefaultDisplay;
            DisplayMetrics metrics = new DisplayMetrics();
            display.GetMetrics(metrics);
            return metrics.Density;
        }
        public float GetDeviceFontScale()
        {
            // Falls back to 1 when the setting is absent.
            float fontScale = Settings.System.GetFloat(Application.Context.ContentResolver, Settings.System.FontScale, 1f);
            return fontScale;
        }

        public void ShowWebPageWithExternalBrowzer(string url)
        {
            var builder = new CustomTabsIntent.Builder()
                .SetShowTitle(true)
                .SetToolbarColor(Android.Graphics.Color.Argb(255, 185, 20, 64))
                .EnableUrlBarHiding();

            var customTabsIntent = builder.Build();
            String packageName = CustomTabsHelper.GetPackageNameToUse(Application.Context);
            // When a package is found, the tab is tied to it; otherwise the system picks the
            // handler.
            if (!String.IsNullOrEmpty(packageName))
            {
                customTabsIntent.Intent.SetPackage(packageName);
            }

            // Launched from the main activity instance, so no NewTask flag is needed here.
            customTabsIntent.LaunchUrl(MainActivity.GetMainAcitivtyContext(), Android.Net.Uri.Parse(url));
        }

        public bool ExistsResource(string image)
        {
            Context context = Application.Context;
            Android.Content.Res.Resources resources = context.Resources;
            string rsc = Path.GetFileNameWithoutExtension(image);
            // GetIdentifier returns 0 when nothing matches. The extension is stripped first, so
            // "icon.png" looks up the drawable named "icon".
            int id = resources.GetIdentifier(rsc, "drawable", context.PackageName);

            return id != 0;
        }

        public string ConvertTimeZoneIdToDisplayName(string timeZoneId)
        {
            // Java's GetTimeZone yields GMT for an unknown id, so an unknown id returns GMT's
            // display name rather than failing.
            return Java.Util.TimeZone.GetTimeZone(timeZoneId).DisplayName;
        }

        public void CheckDozeWhiteList()
        {
            // 6.0以上は Android Beatterys -> Auto -> Unrestricted
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                // The request screen opens only while the app is not exempt. NewTask is set
                // because it is started from the application context.
                if (!IsIgnoringBatteryOptimizationsForAndroid)
                {
                    var intent = new Intent(Android.Provider.Settings.ActionRequestIgnoreBatteryOptimizations);
                    intent.SetFlags(ActivityFlags.NewTask);
                    intent.SetData(Android.Net.Uri.Parse("package:" + packageName));
                    Application.Context.StartActivity(intent);
                }
            }
        }

        public bool OpenPDFWithOtherViewerForAndroid(string uri)
        {
            try
            {
                Intent intent = new Intent(Intent.ActionView);
                intent.SetDataAndType(Android.Net.Uri.Parse(uri), "application/pdf");
                intent.AddFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(intent);
                return true;
            }
            catch (ActivityNotFoundException e)
            {
                DeviceApp.Common.Logger.LogException(e);
                return false;
            }
        }

        private bool IsIgnoringBatteryOptimizations()
        {
            var powerManager = Application.Context.GetSystemService("power") as Android.OS.PowerManager;
            // Checks the package name read at construction.
            return powerManager.IsIgnoringBatteryOptimizations(packageName);
        }
    }
}
