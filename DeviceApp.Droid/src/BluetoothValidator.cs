/*
 * Asks the user to turn Bluetooth on through the system enable prompt. Refresh first turns an
 * enabled adapter off and waits up to 30 seconds for it to reach Off before showing the same
 * prompt.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using Android.Content;
using Android.App;
using System.Threading;
using Android.Bluetooth;

[assembly: Xamarin.Forms.Dependency(typeof(DeviceApp.Droid.BluetoothValidator))]

namespace DeviceApp.Droid
{
    public class BluetoothValidator : IBluetoothValidator
    {
        public BluetoothValidator()
        { }

        public bool Validate()
        {
            var intent = new Intent(Android.Bluetooth.BluetoothAdapter.ActionRequestEnable);
            MainActivity.GetMainAcitivtyContext().StartActivity(intent);
            // Returns true as soon as the prompt is started, not when the user accepts it.
            return true;
        }

        public async Task<bool> Refresh()
        {
            var blutoothAdapter = BluetoothAdapter.DefaultAdapter;
            if (blutoothAdapter != null && blutoothAdapter.IsEnabled)
            {
                var flag = blutoothAdapter.Disable();
                // The polling task sets this event once the adapter reports Off, and the awaited
                // wait below gives up after 30 seconds.
                var wait = new System.Threading.ManualResetEventSlim(false, 1);
                var task = Task.Run(() =>
                {
                    // Polls the adapter state every 100 ms.
                    while (blutoothAdapter.State != State.Off)
                    {
                        Thread.Sleep(100);
                    }
                    wait.Set();
                });

                await Task.Run(() => wait.Wait(TimeSpan.FromSeconds(30)));
                // If the adapter is still not Off after the timeout, this returns false without
                // showing the enable prompt.
                if (blutoothAdapter.State != State.Off)
                {
                    return false;
                }
            }
            // Also reached when there is no adapter or it was already off; in those cases the
            // prompt is shown straight away.
            var intent = new Intent(Android.Bluetooth.BluetoothAdapter.ActionRequestEnable);
            MainActivity.GetMainAcitivtyContext().StartActivity(intent);
            return true;
        }

    }
}
