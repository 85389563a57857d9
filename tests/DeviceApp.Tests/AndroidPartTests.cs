using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using CacheDataProvider;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Map;
using DeviceApp.Model.SyvoTor;
using DeviceApp.Resource;
using DeviceApp.View;
using PhoneHost;
using Plugin.BLE.StandIn;
using Xamarin.Forms;
using Xunit;

namespace DeviceApp.Tests
{
    /// <summary>
    /// The shared halves of the Android part's jobs (issue 16), with PhoneHost's `notify` and
    /// `open` doing what 003's notification listener and activities do.
    /// </summary>
    public class AndroidPartTests
    {
        /// <summary>
        /// With the notifications on in C015 (opened as C001 opens it), a call notification from
        /// the phone's dialer reaches the cycle computer's incoming-notification characteristic
        /// through ANCSAgent; a notification from an app with no category is dropped.
        /// </summary>
        [Fact]
        public void PhoneNotificationReachesTheCycleComputer()
        {
            TestApp.PairedCycleComputer();
            Platform.Ui.Invoke(() =>
            {
                Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] = App.GetCycleComputerAccessor().GetCurrentCycleComputer();
                return NavigationU.SafePushModalAsync(Application.Current.MainPage.Navigation, new C015(), true);
            }).Wait();
            SwitchOn(AppResources.C015DeviceNotify);
            TestApp.WaitFor(5000, AppResources.C015CategoryCall);
            SwitchOn(AppResources.C015CategoryCall);
            Assert.DoesNotContain("(C015)", Phone.Do("tap " + AppResources.Close));

            Assert.Contains("no category", Phone.Do("notify com.example.game \"Level up\" You won"));
            Phone.Do("notify com.google.android.dialer \"Alice Smith\" Mobile");
            var received = Received(CycleComputerBLEUUID.ANCSforAndroidUUID, "Alice Smith");
            Assert.Equal((byte)ANCS_CATEGORY.INCOMING_CALL, received[0]);
            Assert.Contains("Alice Smith", Encoding.UTF8.GetString(received));
            Assert.EndsWith("com.google.android.dialer", Encoding.UTF8.GetString(received));
        }

        /// <summary>
        /// The cloud sign-in by browser from G011: the browser opens the replacement's authorize
        /// page, whose redirect, handed to the app as the redirect activity does, signs the app in
        /// through ReceivedLoginResultFromBrowserAsync; the account is stored with the token the
        /// redirect carried. A redirect without tokens gives the app's invalid-account message.
        /// </summary>
        [Fact]
        public void BrowserSignInResultSignsTheAppIn()
        {
            TestApp.PastTerms();
            Phone.Do("tab 3");
            var page = Phone.Do("tap " + AppResources.G006SyvotorSetting);
            if (page.Contains(AppResources.C003Auth + " ("))
            {
                Phone.Do("tap " + AppResources.SyvoTorLogout);
                Phone.Do("answer " + AppResources.OK);
                Phone.Do("tap " + AppResources.G006SyvotorSetting);
            }
            var browser = Browser("tap " + AppResources.G006AppTitle, "answer " + AppResources.OK, "answer Cancel");
            Assert.Contains("/portal/account/authorize/", browser);
            Assert.Contains("alert: " + AppResources.FailureInvalidAccount,
                Phone.Do("open " + SyvoTorAccessor.RedirectUrl + "#error=access_denied&state=" + SyvoTorAccessor.State));
            Phone.Do("answer " + AppResources.OK);

            browser = Browser("tap " + AppResources.G006AppTitle, "answer " + AppResources.OK, "answer Cancel");
            string redirect;
            using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
                redirect = http.GetAsync(browser).Result.Headers.Location.OriginalString;
            Phone.Do("open " + redirect);
            Assert.Contains(AppResources.C003Auth + " (", TestApp.WaitFor(5000, AppResources.C003Auth + " ("));
            var account = App.GetSyvoTorAccessor().GetAccount();
            Assert.Equal(ACCOUNT_TYPE.CYCLO_SPHERE, account.AccountType);
            Assert.Contains("access_token=" + account.access_token + "&", redirect);

            Phone.Do("tap " + AppResources.SyvoTorLogout);
            Phone.Do("answer " + AppResources.OK);
        }

        /// <summary>
        /// A TCX file handed to the app, as CourceFitReceiveActivity receives it, goes through
        /// CourseFileImport: the name editor offers the file's name, a name with a forbidden
        /// character is refused and the editor comes back, and a good name copies the file into
        /// the course folder and registers it as an imported course. A file of another type is
        /// refused with the app's message.
        /// </summary>
        [Fact]
        public void CourseFileIsImportedAndRegistered()
        {
            TestApp.PastTerms();
            var folder = Directory.CreateTempSubdirectory("j16-").FullName;
            var tcx = Path.Combine(folder, "Hill repeats.tcx");
            File.WriteAllText(tcx, "<?xml version=\"1.0\"?><TrainingCenterDatabase><Courses><Course><Name>Hill repeats</Name></Course></Courses></TrainingCenterDatabase>");
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "x");

            Assert.Contains(AppResources.CourseImportNotSupportedFileType + "(notes.txt)", Phone.Do("open " + Path.Combine(folder, "notes.txt")));
            Phone.Do("tap " + AppResources.OK);

            Assert.Contains("editText: \"Hill repeats\"", Phone.Do("open " + tcx));
            Phone.Do("type editText Hill/repeats");
            Assert.Contains(AppResources.CourseImportInvalidFileName, Phone.Do("tap " + AppResources.Update));
            Assert.Contains("editText: \"Hill repeats\"", Phone.Do("tap " + AppResources.OK));
            var imported = Phone.Do("tap " + AppResources.Update);
            Phone.Do("tap " + AppResources.OK);

            Assert.Contains(AppResources.CourseImportImported + "(Hill repeats_import", imported);
            var course = Course.GetCourseList().Single(c => imported.Contains("(" + c.FileName + ")"));
            Assert.StartsWith("Hill repeats_import", course.Name);
            Assert.Equal(COURSE_SOURCE.IMPORT, course.Sourse);
            Assert.Equal(File.ReadAllText(tcx), File.ReadAllText(course.FilePath));
        }

        /// <summary>Runs the commands; returns the address the phone's browser was asked to open.</summary>
        static string Browser(params string[] commands)
        {
            var printed = new StringWriter();
            var console = Console.Out;
            Console.SetOut(printed);
            try
            {
                foreach (var command in commands)
                    Phone.Do(command);
            }
            finally { Console.SetOut(console); }
            const string opens = "(the phone's browser opens ";
            var line = printed.ToString().Split('\n').LastOrDefault(l => l.StartsWith(opens)) ?? opens + ")";
            return line.Substring(opens.Length).TrimEnd(')', '\r');
        }

        /// <summary>Turns on the switch that follows the label on the screen, if it is off.</summary>
        static void SwitchOn(string label)
        {
            var lines = Phone.Show().Split('\n').ToList();
            if (lines[lines.IndexOf(label) + 1].EndsWith(": off"))
                Phone.Do("toggle " + label);
        }

        /// <summary>What the cycle computer last received on the characteristic, once it holds the text (at most 5 s).</summary>
        static byte[] Received(Guid characteristic, string text)
        {
            var until = DateTime.UtcNow.AddSeconds(5);
            byte[] bytes;
            while (((bytes = BikeDevices.CycleComputer.Received(characteristic)) == null || !Encoding.UTF8.GetString(bytes).Contains(text)) && DateTime.UtcNow < until)
                Phone.Do("wait 100");
            return bytes ?? new byte[1];
        }
    }
}
