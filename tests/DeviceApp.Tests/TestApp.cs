using System;
using System.IO;
using DeviceApp.Resource;
using PhoneHost;

namespace DeviceApp.Tests
{
    /// <summary>
    /// The app as the phone starts it (stubs/PhoneHost, with the local servers and the bike
    /// devices), once per test process: Xamarin.Forms' platform, the Bluetooth stand-in and
    /// the app's accessors are one per process.
    /// </summary>
    static class TestApp
    {
        static readonly Lazy<(string, string, string)> firstLaunch = new Lazy<(string, string, string)>(() =>
        {
            PhoneHost.Program.StartApp(Path.Combine(Path.GetTempPath(), "DeviceApp.Tests-" + Guid.NewGuid().ToString("N")));
            var first = Phone.Show();
            var refused = Phone.Do("tap " + AppResources.DisagreeButton);
            Phone.Do("tap " + AppResources.OK);
            return (first, refused, Phone.Do("tap " + AppResources.AgreeButton));
        });

        /// <summary>What the app showed right after its first start on a fresh data folder.</summary>
        public static string FirstScreen => firstLaunch.Value.Item1;

        /// <summary>What the app showed when the terms were first refused.</summary>
        public static string TermsRefused => firstLaunch.Value.Item2;

        /// <summary>Starts the app if needed; returns what it showed once the terms were accepted.</summary>
        public static string PastTerms() => firstLaunch.Value.Item3;

        /// <summary>Waits (at most the time given) until the condition holds; returns whether it does.</summary>
        public static bool Until(int milliseconds, Func<bool> condition)
        {
            var until = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (!condition() && DateTime.UtcNow < until)
                Phone.Do("wait 100");
            return condition();
        }

        /// <summary>Shows the screen until it holds every text given, for at most the time given.</summary>
        public static string WaitFor(int milliseconds, params string[] texts)
        {
            var until = DateTime.UtcNow.AddMilliseconds(milliseconds);
            var screen = Phone.Show();
            while (!Array.TrueForAll(texts, screen.Contains) && DateTime.UtcNow < until)
                screen = Phone.Do("wait 100");
            return screen;
        }

        /// <summary>
        /// Pairs the stand-in cycle computer as a user does (G003 → G004 → G005), if it isn't
        /// registered yet, and declines the setup wizard; returns the device list.
        /// </summary>
        public static string PairedCycleComputer()
        {
            PastTerms();
            var list = Phone.Do("tab 2");
            if (list.Contains("P-000001"))
                return list;
            Phone.Do("tap " + AppResources.G003AddNewDevice);
            Phone.Do("tap " + AppResources.SGX_CA600);
            WaitFor(10000, "P-000001");
            Phone.Do("tap P-000001");
            WaitFor(30000, "alert: " + AppResources.G003DialogToWizard);
            var blank = !Plugin.BLE.StandIn.BikeDevices.CycleComputer.IsInitialized;
            var screen = Phone.Do("answer " + AppResources.Cancel);
            if (!blank)
                return screen;
            WaitFor(30000, "alert: " + AppResources.C019SetupFinishedPopup);
            return Phone.Do("answer " + AppResources.OK);
        }
    }
}
