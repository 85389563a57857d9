using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using CacheDataProvider;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Map;
using DeviceApp.Resource;
using DeviceApp.View.OAuthAccountSignIn;
using PhoneHost;
using Plugin.BLE.StandIn;
using Xamarin.Forms;
using Xunit;

namespace DeviceApp.Tests
{
    /// <summary>
    /// The linked services (Strava, TrainingPeaks, RideWithGPS), their downloads sent to
    /// the cycle computer, the saved files, maps, firmware, A-GPS and wind, against the local
    /// servers and the stand-in unit. The machine has no Wi-Fi, so the tests that download turn the
    /// app's Wi-Fi-only setting (G010) off and back.
    /// </summary>
    public class ServicesTests
    {
        static string Server => Constants.StravaServerUrl.Substring(0, Constants.StravaServerUrl.Length - "strava/".Length);
        static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// From G006 → C009, Strava and TrainingPeaks sign in through their authorize and
        /// token endpoints (Strava, unpaid, tells that live segments are for subscribers), and
        /// RideWithGPS through its login form, where a wrong password gives the app's failure
        /// message; each shows as authorized with the server's token stored. Switching each off
        /// and confirming unlinks it: the Strava and TrainingPeaks tokens are revoked on the server.
        /// </summary>
        [Fact]
        public void ServicesAreLinkedAndUnlinked()
        {
            TestApp.PastTerms();
            var wifiOnly = WifiOnly(false);
            try
            {
                var page = LinkStravaAndTrainingPeaks();
                Assert.Contains(AppResources.C003Auth + "(" + AppResources.C009StravaFreeMemberPop + ")", page);
                Assert.Equal(AppResources.C003Auth, Line(page, AppResources.C009TrainingPeaksAuth, 1));

                Phone.Do("toggle rideGps");
                Phone.Do("tap rideAuth");
                Phone.Do("type user rider@example.com");
                Phone.Do("type pass wrong");
                Assert.Contains($"alert: {AppResources.ELabel}{AppResources.Failure}(Unauthorized)", Phone.Do("tap btnLogIn"));
                Phone.Do("answer " + AppResources.OK);
                Phone.Do("type pass pedal-on");
                Assert.Contains($"alert: {AppResources.ELabel}{AppResources.S002ResultSuccess}", Phone.Do("tap btnLogIn"));
                page = Phone.Do("answer " + AppResources.OK);
                Assert.Equal(AppResources.C003Auth, Line(page, AppResources.C009RideWithGpsAuth, 1));

                var tokens = State()["tokens"].AsObject();
                foreach (var (kind, service) in new[] { (SERVICE_KIND.STRAVA, "strava"), (SERVICE_KIND.TRAINING_PEAKS, "trainingpeaks"), (SERVICE_KIND.RIDE_WITH_GPS, "ridewithgps") })
                    Assert.Equal(service, (string)tokens[Token(kind)]["service"]);
                var strava = Token(SERVICE_KIND.STRAVA);

                Unlink();
                page = Phone.Show();
                Assert.DoesNotContain(AppResources.C003Auth, page);
                Assert.All(new[] { SERVICE_KIND.STRAVA, SERVICE_KIND.TRAINING_PEAKS, SERVICE_KIND.RIDE_WITH_GPS }, kind => Assert.True(string.IsNullOrEmpty(Token(kind))));
                Assert.False(State()["tokens"].AsObject().ContainsKey(strava));
            }
            finally
            {
                Unlink();
                WifiOnly(wifiOnly);
            }
        }

        /// <summary>
        /// Once linked, the downloads on resume and the sync that follows put the Strava and
        /// RideWithGPS routes and today's TrainingPeaks workout (named by its day, yyyyMMdd) on the
        /// unit. Live segments stay off it while Strava answers unpaid; once the account is paid,
        /// the starred ride segments go to the unit, listed under their digests (the run segment
        /// is left out).
        /// </summary>
        [Fact]
        public void DownloadsGoToTheCycleComputerAndLiveSegmentsNeedAPaidAccount()
        {
            TestApp.PairedCycleComputer();
            var wifiOnly = WifiOnly(false);
            try
            {
                LinkStravaAndTrainingPeaks();
                LinkRideWithGps();
                var today = DateTime.Now.ToString("yyyyMMdd");
                Resync();
                OnUnit(FILE_TYPE.COURSE_FILE, "River loop_strava3001.tcx", "Hill climb_strava3002.tcx", "Coast road_ridewithgps9001.tcx");
                OnUnit(FILE_TYPE.TRAINING_FILE, $"Sweet spot 3x10_{today}_trainingpeaks5001.fit");
                Assert.Empty(OnUnit(FILE_TYPE.LIVE_SEGMENT_FILE));
                Assert.Equal("FREE", App.GetServiceProviderAccessor().GetAccount(SERVICE_KIND.STRAVA).PaidType);

                Admin("strava_paid=true");
                Resync();
                var segments = OnUnit(FILE_TYPE.LIVE_SEGMENT_FILE, "4001=", "4002=");
                Assert.Equal(new[] { "4001", "4002" }, segments.Select(s => s.Split('=')[0]).OrderBy(s => s));
                Assert.Equal(3, segments[0].Split('=')[1].Split('/').Length);
            }
            finally
            {
                Admin("strava_paid=false");
                Unlink();
                WifiOnly(wifiOnly);
            }
        }

        /// <summary>
        /// G006 → G012 counts what the unit holds of the saved courses, live segments and
        /// training menus; G009, G014 and G013 list them with the transferred mark, the training
        /// menu with its day. A downloaded (Strava) course can't be deleted: the app says so.
        /// </summary>
        [Fact]
        public void SavedFilesShowWhatTheCycleComputerHolds()
        {
            TestApp.PairedCycleComputer();
            var wifiOnly = WifiOnly(false);
            Admin("strava_paid=true");
            try
            {
                LinkStravaAndTrainingPeaks();
                Resync();
                OnUnit(FILE_TYPE.TRAINING_FILE, "_trainingpeaks5001.fit");
                OnUnit(FILE_TYPE.LIVE_SEGMENT_FILE, "4001=", "4002=");
                Phone.Do("back");
                Phone.Do("tap " + AppResources.G012Title);
                var saved = TestApp.WaitFor(5000, "2/2");
                Assert.Equal(3, saved.Split('\n').Count(l => l.EndsWith(AppResources.Transferred)));

                Assert.Contains("- * River loop | ", Phone.Do("tap " + AppResources.Course));
                Delete("River loop");
                Assert.Contains("alert: " + AppResources.G009CannotDelete, Phone.Show());
                Assert.Contains("- * River loop | ", Phone.Do("answer " + AppResources.OK));
                Phone.Do("back");
                Assert.Contains("- * Bridge sprint (4001)", Phone.Do("tap " + AppResources.LiveSegment));
                Phone.Do("back");
                var menus = Phone.Do("tap " + AppResources.TrainingMenu);
                Assert.Contains("* Sweet spot 3x10 (5001)", menus);
                Assert.Contains(AppResources.TrainingDate + " : " + DateTime.Now.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture), menus);
                Phone.Do("back");
            }
            finally
            {
                Home();
                Admin("strava_paid=false");
                Unlink();
                WifiOnly(wifiOnly);
            }
        }

        /// <summary>
        /// The course-file import (the `open` command doing CourceFitReceiveActivity's part):
        /// a FIT file handed to the app is named, registered, and sent to the unit when G009 opens;
        /// there it carries the transferred mark, and deleting it (confirmed) removes it from the
        /// app and, on the next transfer, from the unit.
        /// </summary>
        [Fact]
        public void ImportedCourseIsSentAndDeleted()
        {
            TestApp.PairedCycleComputer();
            var fit = Path.Combine(Directory.CreateTempSubdirectory("course-").FullName, "Lake ride.fit");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data", "trainingpeaks", "endurance.fit"), fit);
            Phone.Do("open " + fit);
            var imported = Phone.Do("tap " + AppResources.Update);
            Phone.Do("tap " + AppResources.OK);
            var course = Course.GetCourseList().Single(c => imported.Contains("(" + c.FileName + ")"));
            try
            {
                Other();
                Phone.Do("tap " + AppResources.G012Title);
                Phone.Do("tap " + AppResources.Course);
                OnUnit(FILE_TYPE.COURSE_FILE, course.FileName);
                Phone.Do("back");
                Assert.Contains("- * " + course.FileName + " | ", Phone.Do("tap " + AppResources.Course));

                Delete(course.FileName);
                Phone.Do("answer " + AppResources.OK);
                Assert.DoesNotContain(course.FileName, Phone.Show());
                Assert.DoesNotContain(Course.GetCourseList(), c => c.FileName == course.FileName);
                Assert.False(File.Exists(course.FilePath));
                Resync();
                Assert.True(TestApp.Until(15000, () => !OnUnit(FILE_TYPE.COURSE_FILE).Contains(course.FileName)));
            }
            finally
            {
                Home();
                Course.GetCourseList().Where(c => c.FileName == course.FileName).ToList().ForEach(c => Course.DeleteCourse(c));
            }
        }

        /// <summary>
        /// C001 → C010 → C012 → C013: with nothing selected, the continent's areas go to the
        /// unit (AddArea) and C010 lists the continent; a selected area that does not fit in the
        /// free space is refused, and with nothing left to download the app says so. An area the
        /// unit holds in an older version is updated from C011; one area is deleted from its row's
        /// long press, and "delete all" there empties the continent on the unit.
        /// </summary>
        [Fact]
        public void MapAreasAreDownloadedUpdatedAndDeleted()
        {
            TestApp.PairedCycleComputer();
            var unit = BikeDevices.CycleComputer;
            unit.Maps.Clear();
            unit.Maps["europe_germany_2023.10"] = 100L << 20;
            var free = unit.FreeSpace;
            try
            {
                OpenC001();
                Assert.Contains("- " + Translated("europe"), Phone.Do("tap " + AppResources.C001MapControl));
                Phone.Do("tap " + AppResources.AddMap);
                Phone.Do("tap " + Translated("asia"));
                Phone.Do("tap " + AppResources.C013DownloadMapAll);
                Phone.Do("answer " + AppResources.S004Download);
                Assert.Contains(AppResources.C013DownloadMapStart, Phone.Show());
                Assert.Equal(new[] { "asia_japan_2024.03", "asia_taiwan_2024.03", "europe_germany_2023.10" }, unit.Maps.Keys.OrderBy(k => k));
                Phone.Do("tap " + AppResources.OK);

                unit.FreeSpace = 10;
                Assert.Contains("- " + Translated("asia"), Phone.Do("tap " + AppResources.C001MapControl));
                Phone.Do("tap " + AppResources.AddMap);
                Phone.Do("tap " + Translated("europe"));
                Phone.Do("tap " + Translated("europe/france"));
                Assert.Contains(AppResources.C011StorageSpaceInsufficient, Phone.Do("tap " + AppResources.C013DownloadMapSelect));
                Phone.Do("tap " + AppResources.OK);
                Phone.Do("back");
                Phone.Do("tap " + Translated("asia"));
                Assert.Contains(AppResources.C013NoMapDownload, Phone.Do("tap " + AppResources.C013DownloadMapAll));
                Phone.Do("tap " + AppResources.OK);
                Home();
                unit.FreeSpace = free;

                OpenC001();
                Phone.Do("tap " + AppResources.C001MapControl);
                Phone.Do("tap " + Translated("europe"));
                Phone.Do("tap " + AppResources.Update);
                Phone.Do("answer " + AppResources.S004Download);
                Assert.Contains(AppResources.C013DownloadMapStart, Phone.Show());
                Assert.Contains("europe_germany_2024.02", unit.Maps.Keys);
                Assert.DoesNotContain("europe_germany_2023.10", unit.Maps.Keys);
                Phone.Do("answer " + AppResources.OK);

                Phone.Do("tap " + AppResources.C001MapControl);
                Phone.Do("tap " + Translated("asia"));
                Phone.Do("hold " + Translated("asia/taiwan"));
                Phone.Do("tap " + AppResources.Delete);
                Phone.Do("answer " + AppResources.Delete);
                Assert.Contains(AppResources.C011MapDeleted, Phone.Show());
                Phone.Do("answer " + AppResources.OK);
                Assert.Equal(new[] { "asia_japan_2024.03", "europe_germany_2024.02" }, unit.Maps.Keys.OrderBy(k => k));

                Phone.Do("tap " + AppResources.C001MapControl);
                Phone.Do("tap " + Translated("asia"));
                Phone.Do("tap " + AppResources.C011DeleteMapAll);
                Phone.Do("answer " + AppResources.Delete);
                Assert.Contains(AppResources.C011MapDeleted, Phone.Show());
                Phone.Do("answer " + AppResources.OK);
                Assert.Equal(new[] { "europe_germany_2024.02" }, unit.Maps.Keys);
            }
            finally
            {
                Home();
                unit.Maps.Clear();
                unit.FreeSpace = free;
            }
        }

        /// <summary>
        /// A unit on older firmware than the server's latest is offered the update in C016;
        /// under 51 % battery the app refuses; at 80 % but on no Wi-Fi the unit cannot fetch it and
        /// the app opens C026, where it joins a network; then the unit fetches the latest version and runs it.
        /// </summary>
        [Fact]
        public void FirmwareUpdateNeedsBatteryAndStartsOnTheUnit()
        {
            const string Latest = "20191001.01.0.00"; // the release in stubs/Servers/data/firmwares.json
            TestApp.PairedCycleComputer();
            var unit = BikeDevices.CycleComputer;
            var running = unit.SystemVersion;
            Admin("firmware_release=on");
            Phone.Do("bike battery unit 50");
            try
            {
                Resync();
                OpenC001();
                var update = Phone.Do("tap " + AppResources.C001FirmwareUpdate);
                Assert.Contains(running + "\n", update);
                Assert.Contains(Latest, update);
                Assert.Contains("alert: " + AppResources.LowBatteryRemainWarning, Phone.Do("tap " + AppResources.C016UpdateFirmwareVersion));
                Phone.Do("answer " + AppResources.OK);

                Phone.Do("bike battery unit 80");
                Assert.Contains("alert: " + AppResources.C016AskFWUpdate, Phone.Do("tap " + AppResources.C016UpdateFirmwareVersion));
                Assert.Contains("alert: " + AppResources.C016PopupWifiNotConnect, Phone.Do("answer " + AppResources.S004Update));
                Phone.Do("answer " + AppResources.C016WifiSetting);
                Assert.Contains("- lab-ap", TestApp.WaitFor(8000, "(C026)", "- lab-ap"));
                Assert.Equal(running, unit.SystemVersion);
                Phone.Do("tap lab-ap");
                Phone.Do("type EntryInputPassword correct-horse");
                Phone.Do("tap " + AppResources.Decision);
                TestApp.WaitFor(8000, AppResources.C026SavedAccessPoint + "\n- lab-ap");
                Phone.Do("back");

                Assert.Contains("alert: " + AppResources.C016AskFWUpdate, Phone.Do("tap " + AppResources.C016UpdateFirmwareVersion));
                Assert.Contains(AppResources.C016PopupStartUpdate, Phone.Do("answer " + AppResources.S004Update));
                Phone.Do("answer " + AppResources.OK);
                Assert.Equal(Latest, unit.SystemVersion);
            }
            finally
            {
                Admin("firmware_release=off");
                Phone.Do("bike battery unit 100");
                Home();
                Resync();
            }
        }

        /// <summary>
        /// Turning A-GPS on in C014 fetches the assistance file and sends it to the unit;
        /// turning it off deletes the app's copy.
        /// </summary>
        [Fact]
        public void AgpsFileIsFetchedAndSent()
        {
            try
            {
                OpenC001();
                Phone.Do("tap " + AppResources.C001AgpsSettings);
                Phone.Do("toggle " + AppResources.C014UseAGPS);
                OnUnit(FILE_TYPE.AGPS_FILE, "agps.ubx");
                Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "data", "agps.ubx")), File.ReadAllBytes(Model.DeviceAppPath.AGpsFileFullPath()));

                Phone.Do("toggle " + AppResources.C014UseAGPS);
                Assert.True(TestApp.Until(15000, () => !File.Exists(Model.DeviceAppPath.AGpsFileFullPath())));
            }
            finally { Home(); }
        }

        /// <summary>
        /// With auto wind on in C061, the unit's location message is answered with the
        /// weather service's wind for that place, even on a phone whose language writes a decimal
        /// comma; C061 shows it.
        /// </summary>
        [Fact]
        public void UnitLocationIsAnsweredWithTheWind()
        {
            var culture = CultureInfo.CurrentCulture;
            try
            {
                OpenC001();
                Phone.Do("tap " + AppResources.C061Title);
                if (Line(Phone.Show(), AppResources.WindAuto, 1).EndsWith("off"))
                {
                    Phone.Do("toggle " + AppResources.WindAuto);
                    Phone.Do("answer " + AppResources.OK);
                }
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Assert.Contains("sends its position", Phone.Do("bike gps 35.68 139.76"));
                CultureInfo.CurrentCulture = culture;
                byte[] weather = null;
                TestApp.Until(15000, () => (weather = BikeDevices.CycleComputer.Received(CycleComputerBLEUUID.GenericCommunicationUUID)) != null && BitConverter.ToInt16(weather, 0) == 1);
                Assert.Equal(1, BitConverter.ToInt16(weather, 0)); // wind information
                Assert.Equal(356800000, BitConverter.ToInt32(weather, 2));
                Assert.Equal(140, BitConverter.ToUInt16(weather, 10));
                Assert.Equal(360, BitConverter.ToUInt16(weather, 12));
                Assert.Equal(1, BitConverter.ToInt16(weather, 18));
                Assert.Contains("(140°)", TestApp.WaitFor(5000, "(140°)"));
                Phone.Do("toggle " + AppResources.WindAuto);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                Home();
            }
        }

        // ---- helpers ----

        /// <summary>The line <paramref name="offset"/> lines after the screen line that is <paramref name="label"/>.</summary>
        static string Line(string screen, string label, int offset)
        {
            var lines = screen.Split('\n').ToList();
            var at = lines.IndexOf(label);
            return at >= 0 && at + offset < lines.Count ? lines[at + offset] : "";
        }

        static string Translated(string mapCode) => Common.Translator.Map(mapCode);

        static string Token(SERVICE_KIND kind) => App.GetServiceProviderAccessor().GetAccount(kind)?.AccessToken;

        static JsonNode State() => JsonNode.Parse(Http.GetStringAsync(Server + "admin").Result);

        static void Admin(string query) => Http.PostAsync(Server + "admin?" + query, null).Result.EnsureSuccessStatusCode();

        /// <summary>Back to the root of the tab shown, answering dialogs and closing modal pages on the way.</summary>
        static void Home()
        {
            var screen = Phone.Show();
            for (var i = 0; i < 8 && !(screen.StartsWith("tabs:") && new[] { "(G003)", "(G006)", "(L001)" }.Any(screen.Contains)); i++)
            {
                var cancel = screen.Contains("[" + AppResources.Cancel + "]") ? AppResources.Cancel : AppResources.OK;
                screen = Phone.Do(screen.Contains("\nalert: ") ? "answer " + cancel
                    : screen.Contains("(ConfirmPopup)") ? "tap " + AppResources.OK
                    : screen.Split('\n').First(l => l.StartsWith("# ")).EndsWith("[" + AppResources.Close + "]") ? "tap " + AppResources.Close : "back");
            }
        }

        /// <summary>C001 of the paired cycle computer, opened from the device tab.</summary>
        static string OpenC001()
        {
            TestApp.PairedCycleComputer();
            Home();
            Phone.Do("tab 2");
            Home();
            return Phone.Do("tap P-000001");
        }

        /// <summary>Sets the app's Wi-Fi-only transfer setting (G010's switch) through its config accessor; returns what it was.</summary>
        static bool WifiOnly(bool on)
        {
            var accessor = App.GetDeviceAppConfigAccessor();
            var config = accessor.GetDeviceAppConfig();
            var was = config.IsFileSendWifiOnly;
            config.IsFileSendWifiOnly = on;
            accessor.RegisteredDeviceAppConfig(config);
            return was;
        }

        /// <summary>The third tab's root, G006.</summary>
        static void Other()
        {
            Home();
            Phone.Do("tab 3");
            Home();
        }

        /// <summary>G006 → C009.</summary>
        static string LinkedServices()
        {
            Other();
            return Phone.Do("tap " + AppResources.C009Title);
        }

        /// <summary>Signs Strava and TrainingPeaks in from C009 (Strava's free-member notice answered); returns C009.</summary>
        static string LinkStravaAndTrainingPeaks()
        {
            LinkedServices();
            if (string.IsNullOrEmpty(Token(SERVICE_KIND.STRAVA)))
            {
                Phone.Do("toggle strava");
                Phone.Do("tap stravaAuth");
                Phone.Do("answer " + AppResources.OK);
                var page = TestApp.WaitFor(5000, "alert: " + AppResources.NotAvailableStravaLiveSegment);
                if (page.Contains("alert: " + AppResources.NotAvailableStravaLiveSegment))
                    Phone.Do("answer " + AppResources.OK);
            }
            if (string.IsNullOrEmpty(Token(SERVICE_KIND.TRAINING_PEAKS)))
            {
                Phone.Do("toggle trainingPeaks");
                Phone.Do("tap trainingPeaksAuth");
                Phone.Do("answer " + AppResources.OK);
            }
            return TestApp.WaitFor(5000, AppResources.C009TrainingPeaksGetMenu);
        }

        /// <summary>Signs RideWithGPS in from C009.</summary>
        static void LinkRideWithGps()
        {
            LinkedServices();
            Phone.Do("toggle rideGps");
            Phone.Do("tap rideAuth");
            Phone.Do("type user rider@example.com");
            Phone.Do("type pass pedal-on");
            Phone.Do("tap btnLogIn");
            Phone.Do("answer " + AppResources.OK);
        }

        /// <summary>Switches each linked service off in C009 and confirms; back to G006.</summary>
        static void Unlink()
        {
            LinkedServices();
            foreach (var (kind, name) in new[] { (SERVICE_KIND.STRAVA, "strava"), (SERVICE_KIND.TRAINING_PEAKS, "trainingPeaks"), (SERVICE_KIND.RIDE_WITH_GPS, "rideGps") })
                if (!string.IsNullOrEmpty(Token(kind)))
                {
                    Phone.Do("toggle " + name);
                    Phone.Do("answer " + AppResources.Release);
                    TestApp.Until(15000, () => string.IsNullOrEmpty(Token(kind)));
                }
            Home();
        }

        /// <summary>The app to the background and back: the downloads run, and the unit syncs again.</summary>
        static void Resync()
        {
            Phone.Do("sleep");
            Phone.Do("resume");
        }

        /// <summary>The names of the unit's files of that type (the app's FileList), once some hold each text given.</summary>
        static List<string> OnUnit(FILE_TYPE type, params string[] texts)
        {
            List<string> names = null;
            TestApp.Until(15000, () =>
            {
                var listed = CycleComputerAccessor.GetBLEAccessor().GetFileListAsync(App.GetCycleComputerAccessor().GetCurrentCycleComputer().BleID, type).Result;
                names = listed?.Select(f => f.FileName).ToList() ?? new List<string>();
                return texts.All(t => names.Any(n => n.Contains(t)));
            });
            Assert.All(texts, t => Assert.Contains(names, n => n.Contains(t)));
            return names;
        }

        /// <summary>The delete of a G009 row: its context action, shown on a long press.</summary>
        static void Delete(string course)
        {
            Assert.Contains("actions: [" + AppResources.Delete + "]", Phone.Do("hold " + course));
            Phone.Do("tap " + AppResources.Delete);
        }
    }
}
