/*
 * Gives the shared code the app's and phone's identity, registered with Xamarin.Forms' dependency
 * service. Each property reads Android's package, build or settings values again on every access.
 */
using Android.App;
using Android.OS;
using Android.Provider;

[assembly: Xamarin.Forms.Dependency(typeof(DeviceApp.Droid.AppVersionAndBuild))]

namespace DeviceApp.Droid
{
    public class AppVersionAndBuild : IAppVersionAndBuild
    {
        /// <summary>
        /// Looked up anew on each read, so AppVersionAndBuildNumber queries the package manager
        /// twice.
        /// </summary>
        static Android.Content.PM.PackageInfo Package => Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0);

        /// <summary>
        /// Version name and version code joined by a dot, e.g. "2.1" and 45 give "2.1.45".
        /// </summary>
        public string AppVersionAndBuildNumber => AppVersion + "." + BuildNumber;
        public string AppVersion => Package.VersionName;
        public string BuildNumber => Package.VersionCode.ToString();
        // The shared code reads the major version from the text after "Android ".
        public string OSVersion => "Android " + Build.VERSION.Release;
        public string Model => Build.Model;
        public string AppName => Application.Context.ApplicationInfo.LoadLabel(Application.Context.PackageManager);
        public string PlatformUniqueID => Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
        public string DeviceName => Build.Manufacturer + " " + Build.Model;
    }
}
