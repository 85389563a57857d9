using System;
using System.IO;
using CacheDataProvider;
using DeviceApp.Model;
using DeviceApp.Model.PMS;
using DeviceApp.Resource;
using PhoneHost;
using Plugin.BLE.StandIn;
using Plugin.Clipboard;
using Xunit;

namespace DeviceApp.Tests
{
    /// <summary>
    /// The pedalling-monitor sensor jobs from the start, on the stand-in
    /// pair PowerSensor_L00001 / PowerSensor_R00001, whose cranks turn at the rider's cadence and
    /// torque that a test sets.
    /// </summary>
    public class PedallingSensorTests
    {
        static PedallingSensorStandIn Left => BikeDevices.LeftSensor;
        static PedallingSensorStandIn Right => BikeDevices.RightSensor;

        /// <summary>
        /// Pairs the stand-in sensors as a user does (G003 → G004 → G005, left then right), if
        /// they aren't registered yet, declining the wizard and the update offer; returns the
        /// device list.
        /// </summary>
        static string PairedSensors()
        {
            TestApp.PastTerms();
            var list = Phone.Do("tab 2");
            if (list.Contains("PowerSensor_R00001"))
                return list;
            Phone.Do("tap " + AppResources.G003AddNewDevice);
            Phone.Do("tap " + AppResources.SGY_PM930);
            TestApp.WaitFor(10000, "PowerSensor_L00001");
            Phone.Do("tap PowerSensor_L00001");
            TestApp.WaitFor(20000, "PowerSensor_R00001");
            Phone.Do("tap PowerSensor_R00001");
            TestApp.WaitFor(30000, "alert: " + AppResources.G003DialogToWizard);
            Phone.Do("answer " + AppResources.Cancel);
            if (TestApp.WaitFor(3000, "alert: ").Contains("alert: "))
                Phone.Do("answer " + AppResources.Cancel);
            return Phone.Show();
        }

        /// <summary>S001 of the pair, from the device list.</summary>
        static string Settings()
        {
            PairedSensors();
            return Phone.Do("tap PowerSensor_L00001");
        }

        /// <summary>Shows the screen until it no longer holds the text, for at most the time given.</summary>
        static string WaitWithout(int milliseconds, string text)
        {
            var until = DateTime.UtcNow.AddMilliseconds(milliseconds);
            var screen = Phone.Show();
            while (screen.Contains(text) && DateTime.UtcNow < until)
                screen = Phone.Do("wait 100");
            return screen;
        }

        static PedallingMonitorSensor InApp(PedallingSensorStandIn sensor)
            => App.GetPedallingMonitorSensorAccessor().GetCurrentPedallingMonitorSensor(sensor.IsRight ? SENSOR_TYPE.PMS_R : SENSOR_TYPE.PMS_L);

        /// <summary>The sensor restarts (a new battery, say): the app connects again and reads it anew.</summary>
        static void Restart(PedallingSensorStandIn sensor)
        {
            BikeDevices.Adapter.LoseConnectionAsync(sensor).Wait();
            var until = DateTime.UtcNow.AddSeconds(20);
            while (!InApp(sensor).HasCompletedInitializeServices && DateTime.UtcNow < until)
                Phone.Do("wait 100");
        }

        static void OutOfRange(params PedallingSensorStandIn[] sensors)
        {
            foreach (var sensor in sensors)
            {
                BikeDevices.Adapter.InRange.Remove(sensor);
                BikeDevices.Adapter.LoseConnectionAsync(sensor).Wait();
            }
        }

        static void BackInRange(params PedallingSensorStandIn[] sensors)
        {
            foreach (var sensor in sensors)
                BikeDevices.Adapter.ComeIntoRange(sensor);
        }

        /// <summary>
        /// The Live tab shows what the app computes from the pair's frames: the higher
        /// cadence, the power of each side (torque × cadence × 2π/60: 12 N·m at 60 rpm gives
        /// 75 W, 8 N·m at 55 rpm 46 W), their balance and each side's efficiency; when both
        /// sensors drop, the app searches for them, and stops searching once they are back.
        /// </summary>
        [Fact]
        public void LiveTabShowsThePairsPedallingAndSearchesWhenItDrops()
        {
            PairedSensors();
            (Left.Cadence, Left.Torque, Right.Cadence, Right.Torque) = (60, 12, 55, 8);
            try
            {
                Phone.Do("tab 1");
                var live = TestApp.WaitFor(10000, "121", "62 : 38");
                Assert.Contains("(L001)", live);
                Assert.Contains("\n60\nrpm\n121\nW\n62 : 38\n%\n62\n%\n62\n%", live);

                OutOfRange(Left, Right);
                Assert.Contains(AppResources.CommonSearchDevice, TestApp.WaitFor(5000, AppResources.CommonSearchDevice));
                BackInRange(Left, Right);
                Assert.Contains("(L001)", WaitWithout(30000, AppResources.CommonSearchDevice));
            }
            finally
            {
                BackInRange(Left, Right);
                (Left.Cadence, Left.Torque, Right.Cadence, Right.Torque) = (50, 10, 50, 10);
                Phone.Do("tab 2");
            }
        }

        /// <summary>
        /// The setup wizard from S001: S004 (the update declined), S003, S005 (the magnet
        /// calibration skipped), S002 (zero calibration); its last Next returns to the device list
        /// with the wizard's closing alert and, the pair monitoring pedalling, opens the Live tab.
        /// </summary>
        [Fact]
        public void SetupWizardRunsThroughItsPagesAndOpensTheLiveTab()
        {
            Settings();
            Assert.Contains("(S004PMSFirmwareUpdate)", Phone.Do("tap " + AppResources.S001SetupWizard));
            if (TestApp.WaitFor(2000, "alert: ").Contains("alert: "))
                Phone.Do("answer " + AppResources.Cancel);
            Assert.Contains("(S003ModeSelection)", Phone.Do("tap " + AppResources.InitNext));
            Phone.Do("tap " + AppResources.InitNext);
            Assert.Contains("(S005)", TestApp.WaitFor(5000, "alert: " + AppResources.S005Popup));
            Phone.Do("answer " + AppResources.OK);
            Assert.Contains("(S002PmsZeroPointCalibrate)", Phone.Do("tap " + AppResources.InitNext));
            Phone.Do("tap " + AppResources.S002Btn);
            TestApp.WaitFor(10000, AppResources.S002RResult + AppResources.S002ResultSuccess);
            Phone.Do("tap " + AppResources.InitNext);
            var done = TestApp.WaitFor(5000, "alert: " + AppResources.G003SetupWizardPopup);
            Assert.Contains("(G003)", done);
            Assert.Contains("(L001)", Phone.Do("answer " + AppResources.DialogOk));
            Phone.Do("tab 2");
        }

        /// <summary>
        /// With the cranks at rest the force preview reads 0 N on both sides; calibrating, both
        /// sensors succeed;
        /// a sensor whose battery is low fails, with the app's low-battery message.
        /// </summary>
        [Fact]
        public void ZeroCalibrationAtRestSucceedsAndALowBatteryFailsWithItsMessage()
        {
            Settings();
            (Left.Cadence, Right.Cadence) = (0, 0);
            try
            {
                Phone.Do("tap " + AppResources.S001ZeroCalibration);
                var atRest = TestApp.WaitFor(5000, "PowerSensor_L00001\nConnected\n0 N\n0 N", "PowerSensor_R00001\nConnected\n0 N\n0 N");
                Assert.Contains("PowerSensor_L00001\nConnected\n0 N\n0 N", atRest);
                Assert.Contains("PowerSensor_R00001\nConnected\n0 N\n0 N", atRest);

                Phone.Do("tap " + AppResources.S002Btn);
                var done = TestApp.WaitFor(10000, AppResources.S002LResult + AppResources.S002ResultSuccess, AppResources.S002RResult + AppResources.S002ResultSuccess);
                Assert.Contains(AppResources.S002LResult + AppResources.S002ResultSuccess, done);
                Assert.Contains(AppResources.S002RResult + AppResources.S002ResultSuccess, done);

                Phone.Do("bike battery right 30");
                Phone.Do("tap " + AppResources.S002Btn);
                var failed = TestApp.WaitFor(10000, AppResources.S002ResultLowBattery);
                Assert.Contains(AppResources.S002RResult + string.Format(AppResources.S002ResultFailure, 1), failed);
                Assert.Contains(AppResources.S002LResult + AppResources.S002ResultSuccess, failed);
            }
            finally
            {
                (Left.Cadence, Right.Cadence) = (50, 50);
                Phone.Do("bike battery right 100");
                Phone.Do("tap " + AppResources.Close);
                Phone.Do("back");
            }
        }

        /// <summary>
        /// Dual power mode switches both sensors (the right one told the left one's ANT id,
        /// 00001); each restarts and the app reads its mode back. From dual, pedalling-monitor mode
        /// goes to the right sensor only, and a second tap brings the left one. With a side gone,
        /// the page searches for it and nothing can be switched.
        /// </summary>
        [Fact]
        public void ModeSelectionSwitchesThePairAndWaitsForAMissingSide()
        {
            Settings();
            Phone.Do("tap " + AppResources.S001ModeSelect);
            Phone.Do("tap " + AppResources.S003DualPowerMode);
            var dual = TestApp.WaitFor(20000, AppResources.S003SuccessMode);
            Assert.Contains($"PowerSensor_L00001\nConnected\n{AppResources.S003Mode_DUAL}\n", dual);
            Assert.Contains($"PowerSensor_R00001\nConnected\n{AppResources.S003Mode_DUAL}\n", dual);
            Assert.Equal((0x03, 0x02), (Left.Mode, Right.Mode));

            Phone.Do("tap " + AppResources.S003PedalingMonitorMode);
            var rightOnly = TestApp.WaitFor(20000, $"PowerSensor_R00001\nConnected\n{AppResources.PedalingMonitor}\n");
            Assert.Contains($"PowerSensor_L00001\nConnected\n{AppResources.S003Mode_DUAL}\n", rightOnly);
            Phone.Do("tap " + AppResources.S003PedalingMonitorMode);
            TestApp.WaitFor(20000, $"PowerSensor_L00001\nConnected\n{AppResources.PedalingMonitor}\n");
            Assert.Equal((0x05, 0x04), (Left.Mode, Right.Mode));

            try
            {
                OutOfRange(Right);
                var searching = TestApp.WaitFor(5000, AppResources.CommonSearchDevice);
                Assert.Contains(AppResources.CommonSearchDevice, searching);
                Assert.DoesNotContain(AppResources.S003DualPowerMode, searching);
            }
            finally
            {
                BackInRange(Right);
                WaitWithout(10000, AppResources.CommonSearchDevice);
                Phone.Do("tap " + AppResources.Close);
                Phone.Do("back");
            }
        }

        /// <summary>
        /// The magnet calibration counts each side's crank turns from its start; turning too
        /// fast brings the app's warning, turning slowly again clears it; after five turns on each
        /// side Save stores the calibration, which the app reads back from the sensor.
        /// </summary>
        [Fact]
        public void MagnetCalibrationCountsFiveTurnsWarnsWhenTooFastAndSaves()
        {
            Settings();
            try
            {
                Phone.Do("tap " + AppResources.S001MagnetCalibration);
                TestApp.WaitFor(5000, "alert: " + AppResources.S005Popup);
                Phone.Do("answer " + AppResources.OK);
                (Left.Cadence, Right.Cadence) = (70, 70);
                Phone.Do("tap " + AppResources.S005CalibrationStart);
                Assert.Contains(AppResources.S005Popup2, TestApp.WaitFor(5000, AppResources.S005Popup2));
                (Left.Cadence, Right.Cadence) = (59, 59);
                var counted = TestApp.WaitFor(10000, "[" + AppResources.S005Save + "]");
                Assert.Matches(@"PowerSensor_L00001\nConnected\n[5-9]/5\n[\s\S]*PowerSensor_R00001\nConnected\n[5-9]/5\n", counted);

                Phone.Do("tap " + AppResources.S005Save);
                Assert.Contains("[" + AppResources.S005Saved + "]", TestApp.WaitFor(10000, AppResources.S005Saved));
                Assert.True(InApp(Left).GetMaintenanceInfo().MagnetCalibrated && InApp(Right).GetMaintenanceInfo().MagnetCalibrated);
            }
            finally
            {
                (Left.Cadence, Right.Cadence) = (50, 50);
                Phone.Do("tap " + AppResources.Close);
                Phone.Do("back");
            }
        }

        /// <summary>
        /// When the link drops during the magnet calibration and comes back before Save, the
        /// calibration goes on to Save: no save was asked, so nothing ends as a failure.
        /// </summary>
        [Fact]
        public void MagnetCalibrationGoesOnWhenTheLinkDropsBeforeSave()
        {
            Settings();
            try
            {
                Phone.Do("tap " + AppResources.S001MagnetCalibration);
                TestApp.WaitFor(5000, "alert: " + AppResources.S005Popup);
                Phone.Do("answer " + AppResources.OK);
                Phone.Do("tap " + AppResources.S005CalibrationStart);
                Phone.Do("bluetooth off");
                Phone.Do("wait 2000");
                Phone.Do("bluetooth on");
                Assert.Contains("[" + AppResources.S005Save + "]", TestApp.WaitFor(15000, "[" + AppResources.S005Save + "]"));
            }
            finally
            {
                Phone.Do("bluetooth on");
                Phone.Do("tap " + AppResources.Close);
                Phone.Do("back");
            }
        }

        /// <summary>
        /// Once the maker releases a newer sensor firmware (the local server's release switch)
        /// and the app has read the list again on resume, the update downloads it and flashes each
        /// side in turn through IDFUService, which leaves the sensors running the image's version;
        /// a sensor whose battery is low is refused first, with the app's message.
        /// </summary>
        [Fact]
        public void FirmwareUpdateFlashesTheServersImageAndRefusesALowBattery()
        {
            const string Released = "1.003"; // the release in stubs/Servers/data/firmwares.json
            PairedSensors();
            CloudTests.Admin("firmware_release=on"); // the maker releases its newer firmware
            Phone.Do("sleep");
            Phone.Do("resume");
            TestApp.Until(10000, () => App.GetPedallingMonitorSensorAccessor().GetLatestFirmwareVersion().firmware_version == Released);
            Phone.Do("bike battery left 10");
            Restart(Left);
            Restart(Right);
            try
            {
                Phone.Do("tap PowerSensor_L00001");
                Assert.Contains(AppResources.LatestFirmwareVersion + "\n" + Released, Phone.Do("tap " + AppResources.S001FWUpdate));
                TestApp.WaitFor(5000, "alert: ");
                Phone.Do("answer " + AppResources.S004Update);
                Assert.Contains("alert: " + AppResources.LowBatteryRemainWarning, TestApp.WaitFor(5000, AppResources.LowBatteryRemainWarning));
                Phone.Do("answer " + AppResources.OK);
                Phone.Do("tap " + AppResources.Close);

                Phone.Do("bike battery left 100");
                Restart(Left);
                Phone.Do("tap " + AppResources.S001FWUpdate);
                TestApp.WaitFor(5000, "alert: ");
                Phone.Do("answer " + AppResources.S004Update);
                var done = TestApp.WaitFor(20000, AppResources.ProcessDone);
                Assert.Contains("progress: 100%\n" + AppResources.ProcessDone, done);
                Assert.Contains("PowerSensor_L00001\nConnected\n" + AppResources.S004CurrentVersion + "\n" + Released + "\n[" + AppResources.S004Latest + "]", done);
                Assert.Contains("PowerSensor_R00001\nConnected\n" + AppResources.S004CurrentVersion + "\n" + Released + "\n[" + AppResources.S004Latest + "]", done);
                Assert.True(File.Exists(Path.Combine(DeviceAppPath.GetFirmwareDirectory(), DeviceApp.Model.SyvoTor.SyvoTorAccessor.CYCLO_SPHERE_FIRMWARE_PMS930, Released + ".zip")));
                Phone.Do("tap " + AppResources.Close);
                Assert.Contains("\n" + Released + "\n", Phone.Do("tap " + AppResources.S001DeviceInfo));
            }
            finally
            {
                CloudTests.Admin("firmware_release=off");
                Phone.Do("bike battery left 100");
                Phone.Do("tap " + AppResources.Close);
                Phone.Do("back");
            }
        }

        /// <summary>
        /// S006 shows each side's device information as the sensor reports it (the left one,
        /// then the right one on a tap); S007 shows the maintenance information read at connection,
        /// with the app's diagnosis (a low battery asks for a new one, an uncalibrated magnet for
        /// the calibration), and copies both sides' raw data to the clipboard.
        /// </summary>
        [Fact]
        public void DeviceAndMaintenanceInformationShowWhatTheSensorsReport()
        {
            PairedSensors();
            (Left.MagnetCalibrated, Right.MagnetCalibrated) = (false, true);
            Phone.Do("bike battery right 30");
            Restart(Left);
            Restart(Right);
            try
            {
                Phone.Do("tap PowerSensor_L00001");
                var left = Phone.Do("tap " + AppResources.S001DeviceInfo);
                Assert.Contains(Left.Model + "\n", left);
                Assert.Contains("PMSL000001AA", left);
                Assert.Contains("\n" + Left.FirmwareVersion + "\n", left);
                Assert.Contains("PMSR000001AA", Phone.Do("tap PowerSensor_R00001"));
                Phone.Do("tap " + AppResources.Close);

                var maintenance = Phone.Do("tap " + AppResources.S001MaintenanceInfo);
                Assert.Contains(AppResources.S007MessageCalibration, maintenance);
                Assert.Contains("\nNEW\n", maintenance);
                Assert.Contains("\n" + AppResources.S007NotMagnetCalibrated + "\n", maintenance);
                var right = Phone.Do("tap PowerSensor_R00001");
                Assert.Contains(AppResources.S007MessageBattery, right);
                Assert.Contains("\nLOW\n", right);
                Assert.Contains("\n" + AppResources.S007MagnetCalibrated + "\n", right);
                Phone.Do("tap " + AppResources.S007DiagnosticInfo);
                var copied = ((MemoryClipboard)CrossClipboard.Current).Text;
                Assert.Contains(InApp(Left).GetMaintenanceInfo().RawData, copied);
                Assert.Contains(InApp(Right).GetMaintenanceInfo().RawData, copied);
            }
            finally
            {
                Phone.Do("bike battery right 100");
                Restart(Right);
                Phone.Do("tap " + AppResources.Close);
                Phone.Do("back");
            }
        }
    }
}
