// PhoneHost: runs the app as a phone would (003's MainActivity: initialise Xamarin.Forms, create
// App, load it), then reads the user's touch from standard input, one command a line, and prints
// what the screen shows after each:
//   show | tab N | tap TEXT | type NAME TEXT | toggle NAME | pick NAME ITEM | answer TEXT | back
//   wait MS | sleep | resume | open ARG | notify APP TITLE TEXT | quit   (end of input quits)
// The phone has Bluetooth on with the bike's devices in range (stubs/Plugin.BLE's BikeDevices).
// The app's data folder: $PHONEHOST_DATA, else DeviceApp under the user's data folder.
using System;
using System.IO;
using DeviceApp;
using Plugin.BLE.StandIn;

namespace PhoneHost
{
    public static class Program
    {
        public static void StartApp(string dataFolder)
        {
            BikeDevices.Install();
            Phone.BackKeyAllowed = () => App.AllowBackButton;
            Phone.Start(() => new App(), dataFolder);
        }

        public static void Main()
        {
            StartApp(Environment.GetEnvironmentVariable("PHONEHOST_DATA")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DeviceApp"));
            Console.WriteLine(Phone.Show());
            while (true)
            {
                var line = Console.ReadLine() ?? "quit";
                if (line.Trim().Length == 0)
                    continue;
                Console.WriteLine("> " + line);
                var screen = Phone.Do(line);
                if (screen == null)
                    break;
                Console.WriteLine(screen);
            }
        }
    }
}
