/*
 * Keeps the screen awake by holding a single bright-screen wake lock from DisableSleep until
 * EnableSleep. The class is exported to Xamarin.Forms DependencyService.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DeviceApp.Common;
using DeviceApp.ViewModel;
using Power = Android.OS.PowerManager;
using ShareIntent = Android.Content.Intent;

[assembly: Xamarin.Forms.Dependency(typeof(DeviceApp.Droid.SleepScreen))]
namespace DeviceApp.Droid
{
    /// <summary>
    /// スリープ抑止管理
    /// </summary>
    public class SleepScreen : ISleepScreen
    {
        /// <summary>
        /// Null while sleep is allowed; holds the acquired lock while sleep is suppressed.
        /// </summary>
        Power.WakeLock wl;

        public SleepScreen()
        { }

        public void EnableSleep()
        {
            if (wl != null)
            {
                wl.Release();
                wl = null;
            }
        }

        public void DisableSleep()
        {
            if (wl != null)
            {
                // A repeated call acquires no second lock, so one EnableSleep call releases it.
                return;
            }
            var pm = (Power)Android.App.Application.Context.GetSystemService(Context.PowerService);
            // OnAfterRelease counts the release as user activity, so the screen stays on a little
            // longer before turning off.
            wl = pm.NewWakeLock(WakeLockFlags.ScreenBright | WakeLockFlags.OnAfterRelease, "ControlAppTag");
            wl.Acquire();
        }
    }
}
