using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CacheDataProvider;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Log;
using DeviceApp.Resource;
using DeviceApp.View;
using DeviceApp.View.Popup;
using PhoneHost;
using Plugin.BLE.StandIn;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace DeviceApp.Tests
{
    /// <summary>
    /// The device tab's jobs and the background work on the devices, run through the start with the stand-in cycle computer and sensors.
    /// </summary>
    public class DevicePairingTests
    {
        const string Unit = "P-000001", Left = "PowerSensor_L00001", Right = "PowerSensor_R00001";

        static CycleComputerAccessor Units => App.GetCycleComputerAccessor();
        static string Model => BikeDevices.CycleComputer.Model;

        /// <summary>G004 → G005 → the unit: it connects and syncs, and G003 lists it; a second tap while connecting does nothing.</summary>
        [Fact]
        public void PairingTheCycleComputerSyncsItOnceAndListsIt()
        {
            RemoveCycleComputer();
            Phone.Do("tap " + AppResources.G003AddNewDevice);
            Phone.Do("tap " + AppResources.SGX_CA600);
            TestApp.WaitFor(10000, Unit);

            // Two taps before the connecting popup covers the list.
            Platform.Ui.Invoke(() =>
            {
                var list = Descendants(Screen.Top()).OfType<ListView>().Single();
                var row = list.TemplatedItems.First(); // P-000001, the first unit in range
                list.NotifyRowTapped(0, row);
                list.NotifyRowTapped(0, row);
            }).Wait();
            var screen = AnswerSetupQuestions();

            Assert.Contains($"- {Model} | ID {Unit} | {AppResources.Connected}", screen);
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            var unit = Units.GetRegisteredCycleComputer(Unit);
            Assert.True(unit.Value.IsConnect && unit.Value.IsInitialized);
            Assert.Equal(BikeDevices.CycleComputer.SystemVersion, unit.Value.FirmwareVersion);
            Assert.True(BikeDevices.CycleComputer.IsInitialized);
        }

        /// <summary>Bluetooth off: the search for a cycle computer ends in the app's alert.</summary>
        [Fact]
        public void SearchingWithBluetoothOffGivesTheAlert()
        {
            Home();
            Phone.Do("tap " + AppResources.G003AddNewDevice);
            Phone.Do("bluetooth off");
            try
            {
                Assert.Contains("alert: " + AppResources.BluetoothDisableMessage, Phone.Do("tap " + AppResources.SGX_CA600));
            }
            finally
            {
                Phone.Do("bluetooth on");
            }
            Assert.DoesNotContain("alert:", Phone.Do("answer " + AppResources.OK));
            Phone.Do("back");
            Assert.Contains("(G003)", Phone.Do("tap " + AppResources.Close));
        }

        /// <summary>Bluetooth switched off drops the unit; on resume the app gives its alert; switched on, the unit connects again (then it is removed).</summary>
        [Fact]
        public void BluetoothOffDropsTheUnitAndResumeGivesTheAlert()
        {
            TestApp.PairedCycleComputer();
            Home();
            Phone.Do("bluetooth off");
            try
            {
                Assert.DoesNotContain($"ID {Unit} | {AppResources.Connected}", Phone.Show());
                Phone.Do("sleep");
                Assert.Contains("alert: " + AppResources.BluetoothDisableMessage, Phone.Do("resume"));
                Phone.Do("answer " + AppResources.OK);
            }
            finally
            {
                Phone.Do("bluetooth on");
            }
            Assert.Contains($"ID {Unit} | {AppResources.Connected}", TestApp.WaitFor(10000, $"ID {Unit} | {AppResources.Connected}"));
            RemoveCycleComputer();
        }

        /// <summary>
        /// The device list with C001's auto-connect switch: the pair is one row, marked for its uncalibrated
        /// magnets, after the connected unit; switched off in C001, the unit disconnects and its
        /// row moves below the connected pair; switched on, it connects again.
        /// </summary>
        [Fact]
        public void DeviceListPutsConnectedDevicesFirstAndAutoConnectOffMovesTheUnitDown()
        {
            TestApp.PairedCycleComputer();
            PairedSensorSet();
            var rows = Rows(Home());
            Assert.Equal(2, rows.Length);
            Assert.Equal($"- {Model} | ID {Unit} | {AppResources.Connected}", rows[0]);
            Assert.Equal($"- {AppResources.SGY_PM930L} | {Left} | {AppResources.MaintenanceInformation} | {AppResources.Connected} | {AppResources.SGY_PM930R} | {Right} | {AppResources.MaintenanceInformation} | {AppResources.Connected}", rows[1]);

            Phone.Do("tap " + Unit);
            Phone.Do("toggle SwitchId");
            Assert.Contains(AppResources.Disconnected, TestApp.WaitFor(5000, "SwitchId: off", AppResources.Disconnected));
            Assert.False(Units.GetRegisteredCycleComputer(Unit).Value.IsConnect);
            Assert.DoesNotContain(BikeDevices.CycleComputer, BikeDevices.Adapter.ConnectedDevices);
            rows = Rows(Phone.Do("back"));
            Assert.Contains(Left, rows[0]);
            Assert.Equal($"- {Model} | ID {Unit} | {AppResources.Disconnected}", rows[1]);

            Phone.Do("tap " + Unit);
            Phone.Do("toggle SwitchId");
            Assert.Contains($"{BikeDevices.CycleComputer.BatteryLevel} %", TestApp.WaitFor(10000, "SwitchId: on", AppResources.Connected, " %"));
            Assert.StartsWith("- " + Model, Rows(Phone.Do("back"))[0]);
            Assert.Contains(BikeDevices.CycleComputer, BikeDevices.Adapter.ConnectedDevices);
        }

        /// <summary>A left+right set pairs left, then right, into one row; a sensor of a pair is refused with the app's alert.</summary>
        [Fact]
        public void PairingASensorSetMakesOnePairAndRefusesAPairedSensor()
        {
            RemoveSensors();
            PairedSensorSet();
            var sensors = App.GetPedallingMonitorSensorAccessor().GetRegisteredPedallingMonitorSensors();
            Assert.Equal(new[] { (Left, Right), (Right, Left) }, sensors.Select(s => (s.DeviceID, s.PairDeviceId)).OrderBy(p => p.Item1));

            Phone.Do("tap " + AppResources.G003AddNewDevice);
            Phone.Do("tap " + AppResources.SGY_PM930L);
            TestApp.WaitFor(10000, Left);
            Assert.Contains("alert: " + AppResources.G005PairPMSError, Phone.Do("tap " + Left));
            Phone.Do("answer " + AppResources.OK);
            Assert.Equal(2, App.GetPedallingMonitorSensorAccessor().GetRegisteredPedallingMonitorSensors().Count);
            Phone.Do("back");
            Assert.Contains("(G003)", Phone.Do("tap " + AppResources.Close));
        }

        /// <summary>
        /// S001, from a left sensor paired alone: adding the right side makes the pair,
        /// the switch turns it off and on, "independent" splits it (the right side switches to
        /// single mode and restarts), and delete removes each.
        /// </summary>
        [Fact]
        public void ManagingASensorPairAddsASideSwitchesSplitsAndDeletes()
        {
            RemoveSensors();
            Phone.Do("tap " + AppResources.G003AddNewDevice);
            Phone.Do("tap " + AppResources.SGY_PM930L);
            TestApp.WaitFor(10000, Left);
            Phone.Do("tap " + Left);
            TestApp.WaitFor(10000, "alert: " + AppResources.G003DialogToWizard);
            Assert.Equal($"- {AppResources.SGY_PM930L} | {Left} | {AppResources.MaintenanceInformation} | {AppResources.Connected}", Rows(Phone.Do("answer " + AppResources.Cancel)).Single());

            OpenSensor(Left);
            Phone.Do("tap " + AppResources.S001AddRightSensor);
            TestApp.WaitFor(10000, Right);
            Phone.Do("tap " + Right);
            TestApp.WaitFor(10000, "alert: " + AppResources.G003DialogToWizard);
            Assert.Contains(Right, Rows(Phone.Do("answer " + AppResources.Cancel)).Single());
            Assert.Equal(Right, App.GetPedallingMonitorSensorAccessor().GetRegisteredPedallingMonitorSensors().Single(s => s.DeviceID == Left).PairDeviceId);

            OpenSensor(Left);
            Phone.Do("toggle SwitchId");
            Assert.Contains(AppResources.Disconnected, TestApp.WaitFor(5000, AppResources.Disconnected));
            Assert.DoesNotContain(BikeDevices.LeftSensor, BikeDevices.Adapter.ConnectedDevices);
            Phone.Do("toggle SwitchId");
            TestApp.WaitFor(10000, "SwitchId: on", AppResources.Connected);
            Assert.Contains("alert: " + AppResources.S001LeftRightIndependentDialogSingle, Phone.Do("tap " + AppResources.S001LeftRightIndependent));
            Phone.Do("answer " + AppResources.OK);
            var rows = Rows(WaitUntil(20000, screen => screen.Contains("(G003)") && Rows(screen).Length == 2));
            Assert.Equal(new[] { $"- {AppResources.SGY_PM930R} | {Right}", $"- {AppResources.SGY_PM930L} | {Left}" }, rows.Select(r => string.Join(" | ", r.Split(" | ").Take(2))));
            Assert.All(App.GetPedallingMonitorSensorAccessor().GetRegisteredPedallingMonitorSensors(), s => Assert.True(string.IsNullOrEmpty(s.PairDeviceId)));

            RemoveSensors();
            Assert.Empty(App.GetPedallingMonitorSensorAccessor().GetRegisteredPedallingMonitorSensors());
        }

        /// <summary>
        /// C001's delete: keeping the settings leaves the unit's row marked deleted, and a new
        /// pairing asks whether to restore them; deleting them removes the row and its data-field
        /// folder, and a new pairing asks nothing.
        /// </summary>
        [Fact]
        public void DeletingTheUnitKeepsOrDropsItsSettings()
        {
            TestApp.PairedCycleComputer();
            var pageSets = System.IO.Path.Combine(DeviceApp.Model.DeviceAppPath.GetDataFieldDirectory(), Unit);
            DeleteCycleComputer(AppResources.C001Leave);
            Assert.True(Units.GetRegisteredCycleComputerIncludeDeleted(Unit).Value.DeleteFlag);
            Assert.True(System.IO.Directory.Exists(pageSets));
            Assert.DoesNotContain(BikeDevices.CycleComputer, BikeDevices.Adapter.ConnectedDevices);

            StartPairing();
            Assert.Contains(string.Format(AppResources.WizardExistSettings, "ID " + Unit), TestApp.WaitFor(10000, "alert: " + AppResources.WizardConnected));
            Phone.Do("answer " + AppResources.Cancel);
            Assert.Contains(Unit, AnswerSetupQuestions());
            Assert.False(Units.GetRegisteredCycleComputer(Unit).Value.DeleteFlag);

            DeleteCycleComputer(AppResources.C001Delete);
            Assert.Null(Units.GetRegisteredCycleComputerIncludeDeleted(Unit));
            Assert.False(System.IO.Directory.Exists(pageSets));
            StartPairing();
            Assert.Contains(Unit, AnswerSetupQuestions());
        }

        /// <summary>
        /// A unit that drops out of reach is connected again; one that
        /// dropped while the app slept is connected on resume, synced under the watcher's popup,
        /// and given the phone's new time zone.
        /// </summary>
        [Fact]
        public void ALostUnitIsReconnectedAndOnResumeGetsThePhonesTimeZone()
        {
            TestApp.PairedCycleComputer();
            Home();
            BikeDevices.Adapter.LoseConnectionAsync(BikeDevices.CycleComputer).Wait();
            TestApp.WaitFor(20000, $"ID {Unit} | {AppResources.Connected}");
            Assert.Contains(BikeDevices.CycleComputer, BikeDevices.Adapter.ConnectedDevices);

            Phone.Do("sleep");
            BikeDevices.Adapter.LoseConnectionAsync(BikeDevices.CycleComputer).Wait();
            Assert.Contains($"ID {Unit} | {AppResources.Searching}", Phone.Do("wait 500"));
            var zone = Environment.GetEnvironmentVariable("TZ");
            var popups = new List<string>();
            EventHandler<Page> shown = (o, page) => { if (page is ProcessingPopup) lock (popups) popups.Add("shown"); };
            EventHandler<Page> closed = (o, page) => { if (page is ProcessingPopup) lock (popups) popups.Add("closed"); };
            Phone.App.PageAppearing += shown;
            Phone.App.PageDisappearing += closed;
            try
            {
                // The phone has moved to Tokyo.
                Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
                TimeZoneInfo.ClearCachedData();
                Phone.Do("resume");
                WaitUntil(20000, _ => { lock (popups) return popups.Contains("closed"); });
                Assert.Equal("Asia/Tokyo", Units.GetRegisteredCycleComputer(Unit).CreateSystemConfig3().Value.TimeZone);
                Assert.EndsWith("Asia/Tokyo", System.Text.Encoding.UTF8.GetString(BikeDevices.CycleComputer.Received(CycleComputerBLEUUID.ControlUUID)));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
                Phone.App.PageAppearing -= shown;
                Phone.App.PageDisappearing -= closed;
            }
            Assert.Equal(new[] { "shown", "closed" }, popups);
            Assert.Contains($"ID {Unit} | {AppResources.Connected}", Phone.Show());
        }

        /// <summary>
        /// While the unit was off, a setting changed on it and others in the app; when it
        /// connects again, each side takes the newer one, and the app's store and the unit agree.
        /// </summary>
        [Fact]
        public void OnConnectTheNewerSideOfEachSettingWins()
        {
            TestApp.PairedCycleComputer();
            var unit = Units.GetRegisteredCycleComputer(Unit);
            SwitchAutoConnect("off");

            // On the unit: live segments on, with auto page and alert; then in the app: the other units of measure.
            BikeDevices.CycleComputer.ChangeOnUnit(CycleComputerBLEUUID.LiveSegmentUUID, new byte[] { 0b111 });
            Thread.Sleep(20);
            var system = unit.CreateSystemConfig1();
            var units = system.Value.UnitType == UNIT_TYPE.SI ? UNIT_TYPE.NOT_SI : UNIT_TYPE.SI;
            system.Value.UnitType = units;
            Assert.NotEqual(ERROR_CODE.NO_ERROR, system.SyncToCycleComputerAsync().Result);
            // And C048's audible selection, a setting the app has stored no row of yet.
            Phone.Do("tap " + Unit);
            Phone.Do("tap " + AppResources.C001CycleComputerSettings);
            Phone.Do("tap " + AppResources.Sound);
            Phone.Do("toggle " + AppResources.AudibleSelection);
            var clickSound = unit.CreateCurrentBike().CreateSoundConfig().Value.ClickSound;

            SwitchAutoConnect("on");
            Assert.Equal(clickSound, unit.CreateCurrentBike().CreateSoundConfig().ReadCharacteristicAsync().Result.ClickSound);
            var liveSegment = unit.CreateLiveSegmentConfig();
            Assert.True(liveSegment.Value.Validation && liveSegment.Value.AutoPage && liveSegment.Value.Alert);
            var onUnit = liveSegment.ReadCharacteristicAsync().Result;
            Assert.True(onUnit.Validation && onUnit.AutoPage && onUnit.Alert);
            Assert.Equal(units, unit.CreateSystemConfig1().Value.UnitType);
            Assert.Equal(units, unit.CreateSystemConfig1().ReadCharacteristicAsync().Result.UnitType);
        }

        /// <summary>
        /// The cap on waiting logs, which start and resume apply: logs waiting for upload past 100 MB give the
        /// "log is full" alert, and are kept.
        /// </summary>
        [Fact]
        public void UnsentLogsPastTheCapGiveTheFullAlertOnResume()
        {
            Home();
            var folder = System.IO.Path.Combine(DeviceApp.Model.DeviceAppPath.GetWorkoutLogDirectory(), Unit);
            System.IO.Directory.CreateDirectory(folder);
            var name = Guid.NewGuid().ToString("N") + ".fit";
            using (var file = System.IO.File.Create(System.IO.Path.Combine(folder, name)))
                file.SetLength(101L * 1024 * 1024);
            // A log of no registered unit, so that nothing uploads it.
            var log = new CycleComputerLog(0, Unit, name);
            try
            {
                Assert.True(log.RegisterConfig());
                Phone.Do("sleep");
                Phone.Do("resume");
                Assert.Contains("alert: " + AppResources.LogIsFull, TestApp.WaitFor(5000, "alert: " + AppResources.LogIsFull));
                Phone.Do("answer " + AppResources.OK);
                Assert.Contains(log, CycleComputerLog.AllLogs);
            }
            finally
            {
                log.Delete();
            }
        }

        // ---- helpers ----

        /// <summary>The device list, with no page pushed over it.</summary>
        static string Home()
        {
            TestApp.PastTerms();
            var screen = Phone.Do("tab 2");
            for (int i = 0; i < 5 && !screen.Contains("(G003)"); i++)
                screen = Phone.Do(screen.Contains("[" + AppResources.Close + "]") ? "tap " + AppResources.Close : "back");
            return screen;
        }

        /// <summary>Answers what G003 asks after a pairing: no wizard, and the setup-finished notice a blank unit gives.</summary>
        static string AnswerSetupQuestions()
        {
            TestApp.WaitFor(30000, "alert: " + AppResources.G003DialogToWizard);
            var blank = !BikeDevices.CycleComputer.IsInitialized;
            var screen = Phone.Do("answer " + AppResources.Cancel);
            if (blank)
            {
                TestApp.WaitFor(5000, "alert: " + AppResources.C019SetupFinishedPopup);
                screen = Phone.Do("answer " + AppResources.OK);
            }
            return screen;
        }

        /// <summary>Deletes the cycle computer and its settings through C001, if it is registered.</summary>
        static void RemoveCycleComputer()
        {
            if (Home().Contains(Unit))
                DeleteCycleComputer(AppResources.C001Delete);
        }

        /// <summary>Shows the screen until it is as asked, for at most the time given.</summary>
        static string WaitUntil(int milliseconds, Func<string, bool> done)
        {
            var until = DateTime.UtcNow.AddMilliseconds(milliseconds);
            var screen = Phone.Show();
            while (!done(screen) && DateTime.UtcNow < until)
                screen = Phone.Do("wait 100");
            return screen;
        }

        /// <summary>The rows of the device list on the screen.</summary>
        static string[] Rows(string screen) => screen.Split('\n').Where(line => line.StartsWith("- ")).ToArray();

        /// <summary>Pairs the stand-in cycle computer from G003 up to its tap in G005.</summary>
        static void StartPairing()
        {
            Home();
            Phone.Do("tap " + AppResources.G003AddNewDevice);
            Phone.Do("tap " + AppResources.SGX_CA600);
            TestApp.WaitFor(10000, Unit);
            Phone.Do("tap " + Unit);
        }

        /// <summary>C001's "connect to cycle computer" switch, turned to the state given (on: until the unit's sync has ended).</summary>
        static void SwitchAutoConnect(string state)
        {
            Home();
            Phone.Do("tap " + Unit);
            TestApp.WaitFor(5000, "(C001)");
            if (!Phone.Show().Contains("SwitchId: " + state))
                Phone.Do("toggle SwitchId");
            TestApp.WaitFor(10000, "SwitchId: " + state, state == "on" ? AppResources.Connected : AppResources.Disconnected);
            WaitUntil(10000, _ => PopupNavigation.Instance.PopupStack.Count == 0);
            Home();
        }

        /// <summary>C001's delete, with the answer given to "delete the settings too?".</summary>
        static void DeleteCycleComputer(string answer)
        {
            Home();
            Phone.Do("tap " + Unit);
            TestApp.WaitFor(5000, "(C001)");
            Phone.Do("tap " + AppResources.C001DeleteDevice);
            Phone.Do("answer " + AppResources.OK);
            Phone.Do("answer " + answer);
            Assert.DoesNotContain(Unit, TestApp.WaitFor(5000, "(G003)"));
        }

        /// <summary>Pairs the left and right stand-in sensors as a set (G004's first pedalling row), unless a pair is listed.</summary>
        static void PairedSensorSet()
        {
            if (Rows(Home()).Any(row => row.Contains(Left) && row.Contains(Right)))
                return;
            RemoveSensors();
            Phone.Do("tap " + AppResources.G003AddNewDevice);
            Phone.Do("tap " + AppResources.SGY_PM930);
            TestApp.WaitFor(10000, Left);
            Phone.Do("tap " + Left);
            TestApp.WaitFor(10000, Right);
            Phone.Do("tap " + Right);
            TestApp.WaitFor(10000, "alert: " + AppResources.G003DialogToWizard);
            Phone.Do("answer " + AppResources.Cancel);
        }

        static void OpenSensor(string id)
        {
            Home();
            Phone.Do("tap " + id);
            TestApp.WaitFor(5000, "(S001)");
        }

        /// <summary>Deletes every registered sensor through S001.</summary>
        static void RemoveSensors()
        {
            for (string id; (id = new[] { Left, Right }.FirstOrDefault(Home().Contains)) != null;)
            {
                OpenSensor(id);
                Phone.Do("tap " + AppResources.S001SensorDelete);
                Phone.Do("answer " + AppResources.Delete);
                TestApp.WaitFor(5000, "(G003)");
            }
        }

        static IEnumerable<Element> Descendants(Element element)
            => ((IElementController)element).LogicalChildren.SelectMany(Descendants).Prepend(element);
    }
}
