using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using DeviceApp.Model.SyvoTor;
using DeviceApp.Resource;
using PhoneHost;
using Plugin.BLE.StandIn;
using Xunit;

namespace DeviceApp.Tests
{
    /// <summary>
    /// The cloud jobs from the start, against the local replacement of the cloud service
    /// (stubs/Servers, its seeded account rider@example.com / pedal-on): sign-in, profile, log upload
    /// and the sent-logs list, app settings and terms, and the background checks.
    /// </summary>
    public class CloudTests
    {
        static readonly HttpClient Http = new HttpClient();
        static string Server => SyvoTorAccessor.CYCLO_SPHERE_URI.Substring(0, SyvoTorAccessor.CYCLO_SPHERE_URI.Length - "/portal/".Length);
        static JsonObject Store() => JsonNode.Parse(Http.GetStringAsync(Server + "/admin").Result)!.AsObject();
        static JsonObject Profile() => Store()["accounts"]!["rider@example.com"]!["profile"]!.AsObject();
        internal static void Admin(string query) => Http.PostAsync(Server + "/admin?" + query, null).Result.EnsureSuccessStatusCode();
        static bool Uploaded(string log) => Store()["uploads"]!.AsArray().Any(u => (string)u!["file"]! == log);

        /// <summary>The Other tab's menu, with nothing pushed on it.</summary>
        static string OtherMenu()
        {
            TestApp.PastTerms();
            var screen = Phone.Show();
            for (var i = 0; i < 4 && screen.Contains("(ConfirmPopup)"); i++)
                screen = Phone.Do("tap " + AppResources.OK);
            screen = Phone.Do("tab 3");
            for (var i = 0; i < 4 && !screen.Contains("(G006)"); i++)
                screen = Phone.Do("back");
            return screen;
        }

        /// <summary>What G011 shows for the app itself: the line under its title.</summary>
        static string AppStatus(string g011)
        {
            var lines = g011.Split('\n');
            return lines[Array.IndexOf(lines, AppResources.G006AppTitle) + 1];
        }

        /// <summary>Opens G011 from the Other tab, signed out (signing out first where signed in).</summary>
        static string SignedOutG011()
        {
            OtherMenu();
            Phone.Do("tap " + AppResources.G006SyvotorSetting);
            var g011 = TestApp.WaitFor(5000, "(G011)", AppResources.SyvoTorLogout);
            if (AppStatus(g011).StartsWith(AppResources.C003Auth))
            {
                Phone.Do("tap " + AppResources.SyvoTorLogout);
                Phone.Do("answer " + AppResources.OK);
                TestApp.WaitFor(5000, "(G006)");
                Phone.Do("tap " + AppResources.G006SyvotorSetting);
                g011 = TestApp.WaitFor(5000, "(G011)", AppResources.SyvoTorLogout);
            }
            return g011;
        }

        /// <summary>The browser sign-in from G011's app row, with what the user types on the service's page.</summary>
        static string BrowserSignIn(string password)
        {
            Phone.Do("tap " + AppResources.G006AppTitle);
            Phone.Do("answer " + AppResources.OK);
            TestApp.WaitFor(3000, "prompt: ");
            return Phone.Do("answer rider@example.com " + password);
        }

        /// <summary>Signs in (afresh, unless the app's token is one the cloud still takes), and returns to the Other tab.</summary>
        static void SignIn()
        {
            TestApp.PastTerms();
            if (Store()["tokens"]![App.GetSyvoTorAccessor().AccessToken] is JsonObject token && !(bool)token["expired"]!)
            {
                OtherMenu();
                return;
            }
            SignedOutG011();
            BrowserSignIn("pedal-on");
            TestApp.WaitFor(5000, AppResources.C003Auth + " (");
            OtherMenu();
        }

        /// <summary>G010's Wi-Fi-only switch set as given (this machine's network is not Wi-Fi); an upload popup it brings stays.</summary>
        static void WifiOnly(bool on)
        {
            OtherMenu();
            var settings = Phone.Do("tap " + AppResources.G006DeviceAppSetting);
            if (settings.Contains("CustomSwitch: " + (on ? "off" : "on")))
                Phone.Do("toggle CustomSwitch");
            Phone.Do("back");
        }

        /// <summary>C003's upload-by-app switch turned on for the paired cycle computer (C001 → C003), and closed.</summary>
        static void UploadByApp()
        {
            TestApp.PairedCycleComputer();
            TestApp.WaitFor(15000, "P-000001 | " + AppResources.Connected);
            Phone.Do("tap P-000001");
            TestApp.WaitFor(5000, "(C001)");
            Phone.Do("tap " + AppResources.C001LogDataUpdateSettings);
            var c003 = TestApp.WaitFor(5000, "(C003)");
            if (c003.Contains("SwitchId: off"))
            {
                // The logs the unit already holds go up first: their popup is closed.
                Phone.Do("toggle logUploadSwitch");
                if (TestApp.WaitFor(5000, "(ConfirmPopup)").Contains("(ConfirmPopup)"))
                    Phone.Do("tap " + AppResources.OK);
            }
            Phone.Do("tap " + AppResources.Close);
            Phone.Do("back");
        }

        /// <summary>
        /// Closes the upload popups as they come (two uploads give two, in either order),
        /// until one holds every text given, for at most 15 s; returns that one, else the screen.
        /// </summary>
        /// <summary>A ride of that many minutes, ending now, recorded on the unit; returns its log's name.</summary>
        static string Ride(int minutes) => Regex.Match(Phone.Do("bike ride " + minutes), @"\d{8}_\d{6}\.fit").Value;

        static string UploadPopup(params string[] texts)
        {
            var until = DateTime.UtcNow.AddSeconds(15);
            while (DateTime.UtcNow < until)
            {
                var screen = TestApp.WaitFor(500, "(ConfirmPopup)");
                if (!screen.Contains("(ConfirmPopup)"))
                    continue;
                Phone.Do("tap " + AppResources.OK);
                if (texts.All(screen.Contains))
                    return screen;
            }
            return Phone.Show();
        }

        /// <summary>
        /// A wrong password typed on the service's sign-in page comes back as the app's
        /// message and leaves the app signed out; the right one signs the app in, and the account
        /// is sent to the connected cycle computer, which signs in as the same rider.
        /// </summary>
        [Fact]
        public void SignInReachesTheAppAndTheUnit()
        {
            TestApp.PairedCycleComputer();
            TestApp.WaitFor(15000, "P-000001 | " + AppResources.Connected);
            SignedOutG011();

            BrowserSignIn("pedal-off");
            Assert.Contains("alert: " + AppResources.FailureInvalidAccount, TestApp.WaitFor(3000, AppResources.FailureInvalidAccount));
            Assert.Equal(AppResources.C003Unauth, AppStatus(Phone.Do("answer " + AppResources.OK)));

            BrowserSignIn("pedal-on");
            var nickname = (string)Profile()["nickname"]!;
            var g011 = TestApp.WaitFor(5000, $"P-000001 | {AppResources.C003Auth} ({nickname})");
            Assert.Equal($"{AppResources.C003Auth} ({nickname})", AppStatus(g011));
            Assert.Contains($"P-000001 | {AppResources.C003Auth} ({nickname})", g011);
            Assert.Equal(nickname, BikeDevices.CycleComputer.SignedInAs);
            OtherMenu();
        }

        /// <summary>
        /// The nickname, birthday and weight edited on G007 are what the cloud keeps; an
        /// empty nickname can't be sent (Update stays disabled);
        /// a pull on G007 shows what the cloud keeps.
        /// </summary>
        [Fact]
        public void ProfileEditsReachTheCloud()
        {
            SignIn();
            var before = (string)Profile()["nickname"]!;
            Phone.Do("tap " + AppResources.G006RiderSetting);
            TestApp.WaitFor(5000, before);

            Phone.Do("tap " + AppResources.Username);
            Phone.Do("type editText");
            Assert.Contains("nothing to tap", Phone.Do("tap " + AppResources.Update));
            Phone.Do("type editText tester01");
            Phone.Do("tap " + AppResources.Update);
            TestApp.WaitFor(5000, "tester01");
            Assert.Equal("tester01", (string)Profile()["nickname"]!);

            Phone.Do("tap " + AppResources.BirthDay);
            Phone.Do("pick DatePicker 1990-03-21");
            Phone.Do("tap " + AppResources.Update);
            TestApp.WaitFor(5000, "1990/03/21");
            Assert.Equal("1990-03-21", (string)Profile()["birthday"]!);

            Phone.Do("tap " + AppResources.WeightTaijyu);
            Phone.Do("pick Picker 70");
            Phone.Do("tap " + AppResources.Update);
            TestApp.WaitFor(5000, "\n70.");
            Assert.Equal(70, Math.Floor((double)Profile()["weight"]!["value"]!));
            Assert.True((long)Profile()["weight"]!["timestamp"]! > DateTimeOffset.UtcNow.AddMinutes(-5).ToUnixTimeMilliseconds());

            // Changed elsewhere (on the service's site), the profile comes back with a pull on G007.
            var put = new HttpRequestMessage(HttpMethod.Put, Server + "/api/v1/resources/users") { Content = new StringContent("{\"nickname\":\"" + before + "\"}") };
            put.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.GetSyvoTorAccessor().AccessToken);
            Http.SendAsync(put).Result.EnsureSuccessStatusCode();
            Phone.Do("pull");
            Assert.Contains("\n" + before + "\n", TestApp.WaitFor(5000, "\n" + before + "\n"));
            OtherMenu();
        }

        /// <summary>
        /// A ride on the cycle computer is downloaded and uploaded by the app; the
        /// server keeps the unit's file, the success popup names it and G008 lists it as sent. A
        /// second upload of the same file is answered "uploaded before" (112), which counts as sent.
        /// Deleting its row (long press, confirmed) takes it off the list.
        /// </summary>
        [Fact]
        public void RideLogReachesTheCloudAndIsListedAsSent()
        {
            SignIn();
            WifiOnly(false);
            UploadByApp();
            var uploads = Store()["uploads"]!.AsArray().Count;

            // The newest ride, so its row comes first among the sent logs.
            var log = Ride(5);
            Assert.Contains(log, UploadPopup(AppResources.UploadedLogdataList, log));
            var kept = Store()["uploads"]!.AsArray().Last()!;
            Assert.Equal(log, (string)kept["file"]!);
            Assert.Equal(uploads + 1, Store()["uploads"]!.AsArray().Count);

            OtherMenu();
            var list = Phone.Do("tap " + AppResources.G006SyvotorLog);
            var row = $"- {log.Replace(".fit", "")}\n(P-000001) | {AppResources.Sent} | {AppResources.G008ReUploadButton}";
            Assert.Contains(row, list);
            Assert.DoesNotContain("Dummy", list);

            Phone.Do("tap " + AppResources.G008ReUploadButton);
            Assert.Contains(log, UploadPopup(AppResources.UploadedLogdataList, log));
            Assert.Contains(row, Phone.Show());
            Assert.Equal(uploads + 1, Store()["uploads"]!.AsArray().Count);

            Assert.Contains("actions: [" + AppResources.Delete + "]", Phone.Do("hold " + log.Replace(".fit", "")));
            Phone.Do("tap " + AppResources.Delete);
            Assert.DoesNotContain(log.Replace(".fit", ""), Phone.Do("answer " + AppResources.OK));
            OtherMenu();
            Assert.DoesNotContain(log.Replace(".fit", ""), Phone.Do("tap " + AppResources.G006SyvotorLog));
            OtherMenu();
        }

        /// <summary>
        /// With uploads held to Wi-Fi (and no Wi-Fi here), the log fails as offline
        /// with the Wi-Fi-only advice; once the limit is lifted, the waiting log is sent.
        /// </summary>
        [Fact]
        public void OfflineUploadIsRetriedWhenTheNetworkIsAllowed()
        {
            SignIn();
            WifiOnly(true);
            UploadByApp();

            var log = Ride(30);
            var failed = UploadPopup(AppResources.LogUploadFailedFromOffline);
            Assert.Contains(AppResources.NextUploadMessageForWifiOnly, failed);
            Assert.False(Uploaded(log));

            WifiOnly(false);
            Assert.Contains(log, UploadPopup(AppResources.UploadedLogdataList, log));
            Assert.True(Uploaded(log));
            OtherMenu();
        }

        /// <summary>
        /// An upload with an expired token fails as "login expired". On resume the log is
        /// tried again (still expired), and the cloud refresh gets a new app token and fetches the
        /// firmware lists and map catalogue again (the app drops them on sleep); after signing in
        /// again, the next resume sends the log.
        /// </summary>
        [Fact]
        public void ExpiredLoginFailsTheUploadAndResumeSendsItOnceSignedIn()
        {
            SignIn();
            WifiOnly(false);
            UploadByApp();
            Admin("expire_tokens=cloud");
            var clientTokens = Store()["tokens"]!.AsObject().Count(t => (string)t.Value!["kind"]! == "client");

            var log = Ride(90);
            Assert.Contains(AppResources.UploadFailedFromExpiredLogin, UploadPopup(AppResources.UploadFailedFromExpiredLogin));

            Phone.Do("sleep");
            Phone.Do("resume");
            Assert.Contains(AppResources.UploadFailedFromExpiredLogin, UploadPopup(AppResources.UploadFailedFromExpiredLogin));
            Assert.True(TestApp.Until(5000, () => Store()["tokens"]!.AsObject().Count(t => (string)t.Value!["kind"]! == "client") > clientTokens
                && App.GetSyvoTorAccessor().GetCacheMaps().Continents.Count > 0
                && DeviceApp.Model.DataProvider.DataProviderAccessor.GetCacheDataProvider().GetFirmwares(DeviceApp.Model.SyvoTor.SyvoTorAccessor.CYCLO_SPHERE_FIRMWARE_CA600).Any()));
            Assert.False(Uploaded(log));

            SignIn();
            Phone.Do("sleep");
            Phone.Do("resume");
            Assert.Contains(log, UploadPopup(AppResources.UploadedLogdataList, log));
            Assert.True(Uploaded(log));
            OtherMenu();
        }

        /// <summary>
        /// While the cloud is under maintenance (503, status 130) the resume check notices it,
        /// and the cloud pages give the maintenance message instead of calling it; once it is over,
        /// the next resume clears the state.
        /// </summary>
        [Fact]
        public void MaintenanceIsNoticedOnResume()
        {
            TestApp.PastTerms();
            OtherMenu();
            Admin("maintenance=on");
            try
            {
                Phone.Do("sleep");
                Phone.Do("resume");
                Assert.Contains("alert: " + AppResources.ServerMaintenanceMsg, TestApp.WaitFor(5000, AppResources.ServerMaintenanceMsg));
                Phone.Do("answer " + AppResources.OK);
                Assert.True(SyvoTorAccessor.IsMaintenanceNow);

                Phone.Do("tap " + AppResources.G006RiderSetting);
                Assert.Contains(AppResources.ServerMaintenanceMsg, TestApp.WaitFor(3000, "(ConfirmPopup)"));
                Phone.Do("tap " + AppResources.OK);
            }
            finally
            {
                Admin("maintenance=off");
            }
            Phone.Do("sleep");
            Phone.Do("resume");
            Assert.True(TestApp.Until(5000, () => !SyvoTorAccessor.IsMaintenanceNow));
            Assert.DoesNotContain(AppResources.ServerMaintenanceMsg, Phone.Show());
            OtherMenu();
        }

        /// <summary>
        /// The unit of measure chosen on G010 is kept and sent to the cloud profile; the
        /// legal pages open at the cloud's documents; a new terms version on the server is seen
        /// as new until agreed.
        /// </summary>
        [Fact]
        public void AppSettingsAndTermsFollowTheCloud()
        {
            SignIn();
            Phone.Do("tap " + AppResources.G006DeviceAppSetting);
            Phone.Do("tap " + AppResources.measurement_unit);
            Phone.Do("pick Units " + AppResources.Units2);
            Assert.Contains(AppResources.Units2, Phone.Do("tap " + AppResources.Update));
            Assert.True(TestApp.Until(3000, () => (int)Profile()["measurement_unit"]! == 2));
            Phone.Do("tap " + AppResources.measurement_unit);
            Phone.Do("pick Units " + AppResources.Units1);
            Phone.Do("tap " + AppResources.Update);
            Assert.True(TestApp.Until(3000, () => (int)Profile()["measurement_unit"]! == 1));
            OtherMenu();

            var terms = Phone.Do("tap " + AppResources.G006TermsOfService);
            var page = terms.Split('\n').Single(l => l.StartsWith("web: ")).Substring(5);
            Assert.StartsWith(SyvoTorAccessor.CYCLO_SPHERE_URI + SyvoTorAccessor.CYCLO_SPHERE_TERMS, page);
            Assert.Contains("<html", Http.GetStringAsync(page).Result);
            OtherMenu();

            var accessor = App.GetSyvoTorAccessor();
            var version = (string)Store()["legal_version"]!;
            Admin("legal_version=2099.1");
            try
            {
                Assert.True(accessor.IsNewLegalAsync().Result);
                accessor.AgreeLegal();
                Assert.False(accessor.IsNewLegalAsync().Result);
            }
            finally
            {
                Admin("legal_version=" + version);
                accessor.IsNewLegalAsync().Wait();
                accessor.AgreeLegal();
            }
        }
    }
}
