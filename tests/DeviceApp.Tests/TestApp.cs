using System;
using System.IO;
using DeviceApp.Resource;
using PhoneHost;

namespace DeviceApp.Tests
{
    /// <summary>
    /// The app as the phone starts it (stubs/PhoneHost, with the local servers and the bike
    /// devices), once for the whole test run: Xamarin.Forms' platform, the Bluetooth stand-in and
    /// the app's accessors are one per process.
    /// </summary>
    static class TestApp
    {
        static readonly Lazy<string> firstScreen = new Lazy<string>(() =>
        {
            PhoneHost.Program.StartApp(Path.Combine(Path.GetTempPath(), "DeviceApp.Tests-" + Guid.NewGuid().ToString("N")));
            return Phone.Show();
        });

        /// <summary>What the app showed right after its first start on a fresh data folder.</summary>
        public static string FirstScreen => firstScreen.Value;

        /// <summary>Starts the app if needed and accepts the terms if they are still asked for.</summary>
        public static string PastTerms()
        {
            _ = FirstScreen;
            var screen = Phone.Show();
            return screen.Contains("(G002)") ? Phone.Do("tap " + AppResources.AgreeButton) : screen;
        }
    }
}
