/*
 * Launcher activity that hosts the Xamarin.Forms application. OnCreate sets the status bar colour,
 * stores itself in the static Instance and initialises Popup. When no App exists yet, it also
 * initialises Forms and Auth, asks for location and notification-listener permissions, writes a
 * first-launch marker file and creates the App. Every creation registers a MyNotificationReceiver
 * for the notification action, and OnDestroy unregisters it. On the first resume of each instance,
 * the user is offered the location settings screen if neither the gps nor the network provider is
 * on. Back presses reach the base class only while App.AllowBackButton is true.
 */
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Locations;
using Xamarin.Forms.Platform.Android;
using DeviceApp.Resource;
using DeviceApp.View.Popup;
using DeviceApp.Common;

namespace DeviceApp.Droid
{
    [Activity(Icon = "@mipmap/p1401_app_icon", Theme = "@style/TranslucentTheme.Main",
        RoundIcon = "@mipmap/p1401_app_icon",
        MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait, ResizeableActivity = false)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// The same App object is reloaded into each new activity instance through LoadApplication.
        /// </summary>
        public static App app;
        /// <summary>
        /// Assigned at the start of every OnCreate, so GetMainAcitivtyContext returns the most
        /// recently created instance.
        /// </summary>
        public static MainActivity Instance;
        public static bool OverridePopupInit = false;
        private Android.OS.Bundle SavedInstanceState;
        private BroadcastReceiver mReceiver;

        /// <summary>
        /// An instance property that starts false; it limits the location-services check in
        /// OnResume to the first resume of this instance.
        /// </summary>
        private bool IsShowRequestPermissionRationale { get; set; }

        /// <summary>
        /// The marker file is written at the end of the first-run setup below. Its existence on a
        /// later launch adds ApproveLocationMsg to the permission message.
        /// </summary>
        private static string FirstLaunchMakerFilePath
        {
            get
            {
                return System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "FirstLaunch");
            }
        }

        public static Context GetMainAcitivtyContext()
        {
            return MainActivity.Instance;
        }

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.SetStatusBarColor(Android.Graphics.Color.Argb(255, 185, 20, 64));
            Instance = this;
            SavedInstanceState = savedInstanceState;

            TabLayoutResource = Resource.Layout._tabs;
            ToolbarResource = Resource.Layout._toolbar;

            base.OnCreate(savedInstanceState);

            // Canvas size Andoid
            DisplayMetrics dm = new DisplayMetrics();
            this.WindowManager.DefaultDisplay.GetMetrics(dm);
            Logger.I(string.Format("DisplayMetrics For Android({0}/{1}/{2}x{3}", dm.Density, dm.DensityDpi, dm.WidthPixels, dm.HeightPixels));
            Rg.Plugins.Popup.Popup.Init(Instance);

            // app is static and survives the activity being recreated. One-time setup and the
            // permission request run only for the first instance in the process; every instance
            // registers its receiver, as OnDestroy unregisters it.
            if (app == null)
            {
                Xamarin.Forms.Forms.Init(Instance, savedInstanceState);
                Xamarin.Auth.Presenters.XamarinAndroid.AuthenticationConfiguration.Init(Instance, savedInstanceState);

                // Runtime permission requests exist from API 23 onward; on older versions this
                // whole step is skipped.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
                {
                    var permittions = new[] { Android.Manifest.Permission.AccessFineLocation, "android.permission.BIND_NOTIFICATION_LISTENER_SERVICE" };
                    // From API 29, if fine location is already granted, only the notification
                    // listener permission is requested.
                    if ((int)Android.OS.Build.VERSION.SdkInt >= 29 && this.CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) == Permission.Granted)
                    {
                        permittions = new[] { "android.permission.BIND_NOTIFICATION_LISTENER_SERVICE" };
                    }

                    // If location is not yet granted, an explanation popup is shown first and the
                    // request is made only from the popup's callback.
                    if (this.CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) != Permission.Granted)
                    {
                        string msg = AppResources.AndroidBluetoothUse;
                        if (File.Exists(FirstLaunchMakerFilePath))
                        {
                            msg = msg + "\n\n" + AppResources.ApproveLocationMsg;
                        }

                        PopupUtility.PushAndRemovePage(msg, () =>
                        {
                            this.RequestPermissions(permittions, 1);
                            return Task.CompletedTask;
                        });
                    }
                    else
                    {
                        // Request code 1 is used in both paths.
                        base.RequestPermissions(permittions, 1);
                    }
                }

                // Written after the permission step, so on the very first launch the message above
                // lacks the extra paragraph.
                if (!File.Exists(FirstLaunchMakerFilePath))
                {
                    using (StreamWriter sw = new StreamWriter(FirstLaunchMakerFilePath))
                    {
                        sw.Write("Did first launch.");
                    }
                }

                app = new App();
            }
            // A new receiver is made on each creation, so each instance unregisters only its own
            // one in OnDestroy.
            mReceiver = new MyNotificationReceiver();
            IntentFilter intentFilter = new IntentFilter();
            intentFilter.AddAction("DeviceApp.Droid.NOTIFICATION");
            this.RegisterReceiver(mReceiver, intentFilter);
            LoadApplication(app);
            // The window resizes when the soft keyboard opens.
            this.Window.SetSoftInputMode(SoftInput.AdjustResize);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Unregisters what this instance registered.
            if (mReceiver != null)
            {
                this.UnregisterReceiver(mReceiver);
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        protected override void OnStop()
        {
            base.OnStop();
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        /// <summary>
        /// Declared async void so the location alert can be awaited without holding up the resume.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            // Set elsewhere to make Popup re-initialise against this activity on the next resume.
            if (OverridePopupInit)
            {
                Rg.Plugins.Popup.Popup.Init(Instance);
                OverridePopupInit = false;
            }

            if (!IsShowRequestPermissionRationale)
            {
                IsShowRequestPermissionRationale = true;

                if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
                {
                    var lm = Application.Context.GetSystemService("location") as LocationManager;
                    var isGpsEnabled = lm.IsProviderEnabled("gps");
                    var isNetworkEnabled = lm.IsProviderEnabled("network");
                    // The prompt appears only when both providers are off; either one on is enough
                    // to skip it.
                    if (!isGpsEnabled && !isNetworkEnabled)
                    {
                        var result = await App.Current.MainPage.DisplayAlert("", AppResources.AndroidLocationConfirm, AppResources.OK, AppResources.Cancel);
                        if (result)
                        {
                            Intent viewIntent = new Intent("android.settings.LOCATION_SOURCE_SETTINGS");
                            // Request code 2; OnActivityResult only calls the base class, so
                            // nothing follows the return from settings.
                            this.StartActivityForResult(viewIntent, 2);
                        }
                    }
                }
            }
        }

        protected override void OnSaveInstanceState(Android.OS.Bundle outState)
        {
            base.OnSaveInstanceState(outState);
        }

        protected override void OnRestoreInstanceState(Android.OS.Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
        }

        public override void OnBackPressed()
        {
            // While AllowBackButton is false, the back press is swallowed.
            if (App.AllowBackButton)
            {
                base.OnBackPressed();
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
        }
    }
}
