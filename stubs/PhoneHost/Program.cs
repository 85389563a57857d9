// PhoneHost: runs the app as a phone would (DeviceApp.Droid's MainActivity: initialise Xamarin.Forms, create
// App, load it), then reads the user's touch from standard input, one command a line, and prints
// what the screen shows after each on standard output (the app's and the servers' logs go to
// standard error):
//   show | tab N | tap TEXT | hold TEXT | type NAME TEXT | toggle NAME | pick NAME ITEM | slide NAME VALUE
//   drag ROW POSITION | pull | answer TEXT | back | wait MS | sleep | resume | open ARG | notify APP TITLE TEXT
//   quit   (end of input quits)
// and what the user does outside the app (World.cs):
//   bluetooth on|off                 the phone's Bluetooth switch (off drops every link; a scan finds nothing, a connect fails)
//   bike gps LAT LON                 the cycle computer gets a GPS fix (its GPS-info record and location message report it)
//   bike battery DEVICE PERCENT      DEVICE: unit, left, right or a device's name (e.g. P-000003)
//   bike ride MINUTES                a ride of MINUTES minutes ending now is recorded on the cycle computer
// The phone has Bluetooth on ($PHONEHOST_BLUETOOTH=off: off) with the bike's devices in range (stubs/Plugin.BLE's
// BikeDevices), which keep their state in the folder beside the app's data (DATA.devices), and
// the web services' addresses point at the local replacements: $PHONEHOST_SERVERS when given, else
// stubs/Servers run in this process. The app's data folder: $PHONEHOST_DATA, else DeviceApp under
// the user's data folder (the servers keep theirs next to it).
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using DeviceApp;
using DeviceApp.Model.AGPS;
using DeviceApp.Model.SyvoTor;
using DeviceApp.View.OAuthAccountSignIn;
using Plugin.BLE.StandIn;
using Xamarin.Auth;
using Xamarin.Auth.Presenters;

namespace PhoneHost
{
    public static class Program
    {
        public static void StartApp(string dataFolder, string servers = null)
        {
            servers ??= StartServers(dataFolder.TrimEnd('/') + ".servers");
            BikeDevices.Install(dataFolder.TrimEnd('/') + ".devices", Environment.GetEnvironmentVariable("PHONEHOST_BLUETOOTH") != "off");
            OAuthLoginPresenter.PlatformLogin = Browser.SignIn;
            Phone.BackKeyAllowed = () => App.AllowBackButton;
            Phone.Start(() =>
            {
                PointAt(servers.TrimEnd('/'));
                return new App();
            }, dataFolder);
        }

        /// <summary>Runs stubs/Servers on a free port of 127.0.0.1 in this process; returns its address.</summary>
        static string StartServers(string storeFolder)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var main = Assembly.Load("Servers").EntryPoint;
            new Thread(() => main.Invoke(null, new object[] { new[] { storeFolder, port.ToString() } })) { IsBackground = true }.Start();
            for (var tries = 0; tries < 100; tries++, Thread.Sleep(100))
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        break;
                }
                catch (SocketException) { }
            return "http://127.0.0.1:" + port;
        }

        /// <summary>Each web service at its path on the local replacement (stubs/Servers/Program.cs lists them).</summary>
        static void PointAt(string server)
        {
            SyvoTorAccessor.CYCLO_SPHERE_URI = SyvoTorAccessor.VERI_CYCLO_SPHERE_URI = server + "/portal/";
            SyvoTorAccessor.CYCLO_SPHERE_RESOURCES_URI = SyvoTorAccessor.VERI_CYCLO_SPHERE_RESOURCES_URI = server + "/api/v1/resources/";
            SyvoTorAccessor.CYCLO_SPHERE_DEVICES_URI = SyvoTorAccessor.VERI_CYCLO_SPHERE_DEVICES_URI = server + "/api/v2/devices/";
            CycleComputerStandIn.CloudTokenUrl = SyvoTorAccessor.CYCLO_SPHERE_URI + SyvoTorAccessor.CYCLO_SPHERE_ACCOUNT + SyvoTorAccessor.CLIENT_ID;
            CycleComputerStandIn.CloudUsersUrl = SyvoTorAccessor.CYCLO_SPHERE_RESOURCES_URI + SyvoTorAccessor.CYCLO_SPHERE_USERS;
            AGPSAccessor.AGPS_URL = server + "/ublox/GetOfflineData.ashx";
            DeviceApp.Model.Weather.OpenWeatherMap.URL_OWM_INFO = server + "/openweathermap/data/2.5/weather?lat={0}&lon={1}&appid={2}";
            var address = new Uri(server);
            App.ReachabilityProbeHost = address.Host;
            App.ReachabilityProbePort = address.Port;
            Constants.StravaServerUrl = server + "/strava/";
            Constants.TrainingPeaksOAuthServerUrl = Constants.TrainingPeaksApiServerUrl = server + "/trainingpeaks/";
            Constants.RideWithGPSServerUrl = server + "/ridewithgps/";
            Constants.Google_AuthorizeUrl = server + "/google/oauth/authorize";
            Constants.Google_AccessTokenUrl = server + "/google/oauth/token";
            Constants.Facebook_AuthorizeUrl = server + "/facebook/oauth/authorize";
        }

        public static void Main()
        {
            var screen = Console.Out;
            Console.SetOut(Console.Error);
            StartApp(Environment.GetEnvironmentVariable("PHONEHOST_DATA")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DeviceApp"),
                Environment.GetEnvironmentVariable("PHONEHOST_SERVERS"));
            screen.WriteLine(Phone.Show());
            while (true)
            {
                var line = Console.ReadLine() ?? "quit";
                if (line.Trim().Length == 0)
                    continue;
                screen.WriteLine("> " + line);
                var shown = Phone.Do(line);
                if (shown == null)
                    break;
                screen.WriteLine(shown);
            }
        }
    }
}
