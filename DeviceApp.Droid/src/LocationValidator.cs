/*
 * Xamarin.Forms dependency-service implementation of ILocationValidator. It reports whether
 * location is switched on and whether fine-location permission is granted, and prompts the user to
 * fix either one. Each prompting method returns at once when its condition already holds;
 * otherwise it shows an alert on the current MainPage, then acts through MainActivity's context.
 */
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Locations;
using AndroidX.Core.Content;
using Xamarin.Forms;
using DeviceApp.Resource;

[assembly: Xamarin.Forms.Dependency(typeof(DeviceApp.Droid.LocationValidator))]

namespace DeviceApp.Droid
{
    internal class LocationValidator : ILocationValidator
    {
        public bool IsEnableLocationSetting => isEnableLocationSetting();

        private bool isEnableLocationSetting()
        {
            var manager = (LocationManager)Android.App.Application.Context.GetSystemService(Context.LocationService);
            var gpsEnabled = manager.IsProviderEnabled(LocationManager.GpsProvider);
            var networkEnabled = manager.IsProviderEnabled(LocationManager.NetworkProvider);

            // Location counts as on when either the GPS provider or the network provider is
            // enabled.
            return gpsEnabled | networkEnabled;
        }

        public bool IsPermittedLocationAccess => isPermittedLocationAccess();

        private bool isPermittedLocationAccess()
        {
            return PermissionChecker.CheckSelfPermission(MainActivity.GetMainAcitivtyContext(), Android.Manifest.Permission.AccessFineLocation) == PermissionChecker.PermissionGranted;
        }

        public async Task PermitLocationAccess()
        {
            if (IsPermittedLocationAccess)
            {
                return;
            }

            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(string.Empty, AppResources.AndroidBluetoothUse, AppResources.OK);
            ((Activity)MainActivity.GetMainAcitivtyContext()).RequestPermissions(new[] { Android.Manifest.Permission.AccessFineLocation }, 1);
        }

        public async Task EnableLocationSetting()
        {
            if (IsEnableLocationSetting)
            {
                return;
            }

            var result = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(string.Empty, AppResources.AndroidLocationConfirm, AppResources.OK, AppResources.Cancel);

            if(result)
            {
                // Opens the system location settings screen with request code 2, and only when the
                // user chose OK.
                Intent intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                ((Activity)MainActivity.GetMainAcitivtyContext()).StartActivityForResult(intent, 2);
            }
        }
    }
}
