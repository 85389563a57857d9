using System;
using System.IO;
using System.Linq;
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
    /// The shared halves of the Android part's jobs, with PhoneHost's `notify` and
    /// `open` doing what DeviceApp.Droid's notification listener and activities do.
    /// </summary>
    public class AndroidPartTests
    {
        /// <summary>
        /// With the notifications on in C015 (opened as C001 opens it), a call notification from
        /// the phone's dialer reaches the cycle computer's incoming-notification characteristic
        /// through ANCSAgent, and so does a chat message; a notification from an app with no category is dropped.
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
            SwitchOn(AppResources.C015CategoryMessage);
            Assert.DoesNotContain("(C015)", Phone.Do("tap " + AppResources.Close));

            Phone.Do("notify com.google.android.dialer \"Alice Smith\" Mobile");
            var received = Received(CycleComputerBLEUUID.ANCSforAndroidUUID, "Alice Smith");
            Assert.Equal((byte)ANCS_CATEGORY.INCOMING_CALL, received[0]);
            Assert.Contains("Alice Smith", Encoding.UTF8.GetString(received));
            Assert.EndsWith("com.google.android.dialer", Encoding.UTF8.GetString(received));
            Phone.Do("notify com.example.game \"Level up\" You won");
            Phone.Do("wait 1000");
            Assert.DoesNotContain("Level up", Encoding.UTF8.GetString(BikeDevices.CycleComputer.Received(CycleComputerBLEUUID.ANCSforAndroidUUID)));

            Phone.Do("notify jp.ecstudio.chatworkandroid Bob See you at 9");
            Assert.EndsWith("jp.ecstudio.chatworkandroid", Encoding.UTF8.GetString(Received(CycleComputerBLEUUID.ANCSforAndroidUUID, "See you at 9")));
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
            var folder = Directory.CreateTempSubdirectory("course-").FullName;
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
            return bytes;
        }
    }
}
