using System;
using System.Linq;
using System.Text;
using CacheDataProvider;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Resource;
using PhoneHost;
using Plugin.BLE.StandIn;
using Xamarin.Forms;
using Xunit;

namespace DeviceApp.Tests
{
    /// <summary>
    /// The cycle computer's setup wizard, take-over, settings search, bike, course,
    /// sensors, tools, gears, GPS, display and sound, each from the device tab as a user
    /// runs it, checked on the screen, in the app's database and on the stand-in unit.
    /// </summary>
    public class CycleComputerSetupTests
    {
        /// <summary>
        /// Returns the screen as text after the command, so every step's result can be asserted on
        /// directly.
        /// </summary>
        static string Do(string command) => Phone.Do(command);

        /// <summary>
        /// Looks the unit up again on each call, so a config made from it reflects what the app has
        /// stored by then.
        /// </summary>
        static CycleComputer Unit(string id = "P-000001") => App.GetCycleComputerAccessor().GetRegisteredCycleComputer(id);

        /// <summary>The device tab with P-000001 paired, nothing pushed over it.</summary>
        static void Root()
        {
            TestApp.PastTerms();
            // Up to eight tries to get back to the screen whose text starts with "tabs:": a
            // [Close] button on the first line means a modal page is on top and is closed,
            // anything else is popped with back. The cap keeps a stuck screen from looping
            // forever.
            for (int i = 0; i < 8 && !Phone.Show().StartsWith("tabs:"); i++)
                Do(Phone.Show().Split('\n')[0].Contains("[" + AppResources.Close + "]") ? "tap " + AppResources.Close : "back");
            Do("tab 2");
            // The loop body is empty because the condition does the work: back is sent until its
            // result no longer shows the unit's menu (C001), leaving the tab's root page.
            while (Do("back").Contains("(C001)")) { }
            TestApp.PairedCycleComputer();
        }

        /// <summary>P-000001's menu (C001), connected.</summary>
        static string Menu()
        {
            Root();
            var menu = Do("tap P-000001");
            // The first tap can miss while the row is being redrawn; if no C001 screen appears
            // within 3 s the tap is repeated and its screen replaces the one checked below.
            if (!TestApp.WaitFor(3000, "(C001)").Contains("(C001)"))
                menu = Do("tap P-000001"); // the row is drawn again while the unit syncs
            // Switch rows read as the label, a newline, then "SwitchId: on" or "off"; only a
            // switch that is off is toggled, so a unit that is already connecting is left alone.
            if (menu.Contains(AppResources.C001ConnectToCycleComputer + "\nSwitchId: off"))
                Do("toggle " + AppResources.C001ConnectToCycleComputer);
            // Waits up to 15 s for a line that is exactly the connected text and returns that
            // screen to the caller.
            return TestApp.WaitFor(15000, "\n" + AppResources.Connected + "\n");
        }

        /// <summary>The cycle computer settings (C002) of P-000001.</summary>
        static string Settings()
        {
            Menu();
            // Returns the C002 screen so a caller can read a switch's starting state from it, as
            // the turn-guide test does.
            return Do("tap " + AppResources.C001CycleComputerSettings);
        }

        static byte[] Received(Guid characteristic) => BikeDevices.CycleComputer.Received(characteristic);

        /// <summary>From the wizard's WiFi step (C025): skip it, decline the detail settings and the
        /// other services, and close the "setup finished" notice on the device tab.</summary>
        static void FinishWizardWithoutWifi()
        {
            Do("tap " + AppResources.C025SkipWifiSetting);
            Do("answer " + AppResources.Continue);
            // Each alert comes up asynchronously after the previous answer, so every answer waits
            // for its alert first; answering too early would hit no alert.
            TestApp.WaitFor(10000, "alert: " + AppResources.G003CycleComputerSetupConfirm);
            Do("answer " + AppResources.G003FinishWizard);
            TestApp.WaitFor(10000, "alert: " + AppResources.G003CooperateWithOtherServicesConfirm);
            Do("answer " + AppResources.Cancel);
            Assert.Contains("alert: " + AppResources.C019SetupFinishedPopup, TestApp.WaitFor(10000, "alert: " + AppResources.C019SetupFinishedPopup));
            // Answering OK on the finished notice must land on the device tab's root page (G003).
            Assert.Contains("(G003)", Do("answer " + AppResources.OK));
        }

        [Fact]
        public async System.Threading.Tasks.Task SetupWizardRunsFromTheMenuToTheEndAndWritesTheUnit()
        {
            Menu();
            Assert.Contains("(C018)", Do("tap " + AppResources.C001SetupWizard));
            var units = Do("tap " + AppResources.C018SetupFromBeginning);
            // The 24-hour switch has to start off, so toggling it turns the 24-hour clock on and
            // the checks at the end expect TWENTY_FOUR.
            Assert.Contains(AppResources.Msg_24HourFormat + "\nCustomSwitch: off", units);
            Do("toggle " + AppResources.Msg_24HourFormat);
            Assert.Contains("(C054)", Do("tap " + AppResources.InitNext));
            Assert.Contains("(C021)", Do("tap " + AppResources.InitNext));
            Assert.Contains("(C022)", Do("tap " + AppResources.InitNext));
            // The heart-rate strap that the unit hears is added; the others, found with it, are unchecked.
            Do("tap " + AppResources.C022SetupBtn);
            TestApp.WaitFor(10000, "#12345", "#23456", "PowerSensor_L00001", "PowerSensor_R00001");
            Do("tap PowerSensor_L00001");
            Do("tap PowerSensor_R00001");
            // Tapping a found row flips its check mark, so these three taps leave only the #12345
            // heart-rate strap checked.
            Do("tap #23456");
            Assert.Contains("(C024)", Do("tap " + AppResources.C023AddSensor));
            // Next is disabled, and not shown, until C024 has read the unit's sensors.
            TestApp.WaitFor(10000, "[" + AppResources.InitNext + "]");
            Assert.Contains("(C059)", Do("tap " + AppResources.InitNext));
            Assert.Contains("(C029)", Do("tap " + AppResources.C059SelectFromDefaultLayout));
            Assert.Contains("(C030)", Do("tap Page set 2"));
            Do("tap " + AppResources.C030PageSetSelect); // the page set goes to the unit as a file
            // Sending the page-set file can take a while, hence the 30 s wait for the WiFi step.
            Assert.Contains("(C025)", TestApp.WaitFor(30000, "(C025)"));
            FinishWizardWithoutWifi();

            Assert.Equal(TWENTYFOUR_HOUR_CLOCK.TWENTY_FOUR, Unit().CreateSystemConfig3().Value.TwentyFourHourClock);
            // Byte 0 of the system config as received: masking with 4 keeps bit 2, which is 4 when
            // the 24-hour clock is on and 0 otherwise.
            Assert.Equal(4, Received(CycleComputerBLEUUID.System3ConfigUUID)[0] & 4); // bit 2: 24-hour clock
            var pageSet = Unit().CretePageSetConfig();
            // Page-set numbers count from zero, so "Page set 2" is stored and read back as 1.
            Assert.Equal((1, 1), (pageSet.Value.CurrentPageSetNumber, (await pageSet.ReadCharacteristicAsync()).CurrentPageSetNumber)); // "Page set 2"
            var sensors = Unit().CreateCurrentBike().CreateBikeSensors();
            var strap = await sensors.GetSensorConfigable(SENSOR_TYPE.HEARTRATE);
            // The strap has already been read, so it is removed from the shared unit here, before
            // the asserts, and does not stay on the bike for other tests.
            DeletedOnUnit(sensors.BikeID, (byte)SENSOR_TYPE.HEARTRATE);
            Assert.True(strap.Value.Enable);
            Assert.True(sensors.GetRegisteredSensorConfigables().Single(s => s.Value.SensorType == SENSOR_TYPE.HEARTRATE).Value.Enable); // stored as the unit holds it
        }

        [Fact]
        public void TakeOverCopiesAnOlderUnitsSettingsToThisOneAndSendsThem()
        {
            // The rider's older unit, in range: paired, its first bike named, then removed with its settings left in the app.
            Root();
            Do("tap " + AppResources.G003AddNewDevice);
            Do("tap " + AppResources.SGX_CA600);
            // Adding an SGX-CA600 scans for units; P-000003 is the older unit the take-over will
            // copy from.
            TestApp.WaitFor(10000, "P-000003");
            Do("tap P-000003");
            TestApp.WaitFor(30000, "alert: " + AppResources.G003DialogToWizard);
            // Declining the wizard for the older unit still ends in the setup-finished notice.
            Do("answer " + AppResources.Cancel);
            TestApp.WaitFor(30000, "alert: " + AppResources.C019SetupFinishedPopup);
            Do("answer " + AppResources.OK);
            Do("tap P-000003");
            Do("tap " + AppResources.C001CycleComputerSettings);
            Do("tap " + AppResources.C002BikeName);
            Do("type editText OldBike");
            Do("tap " + AppResources.Update);
            Do("tap " + AppResources.Close);
            // Removing the device from the app leaves its settings stored, which is what the
            // take-over list offers below.
            Do("tap " + AppResources.C001DeleteDevice);
            Do("answer " + AppResources.OK);
            Assert.DoesNotContain("P-000003", Do("answer " + AppResources.C001Leave));

            Menu();
            Do("tap " + AppResources.C001SetupWizard);
            // The take-over list shows stored units by their ID, including ones no longer paired.
            var units = Do("tap " + AppResources.C018TakeOverSetup);
            Assert.Contains("ID P-000003", units);
            Assert.DoesNotContain("Dummy", units); // the list's last row, shrunk to no height
            Do("tap P-000003");
            // Confirming the take-over copies the older unit's settings to this one and carries on
            // into the wizard's remaining steps.
            Do("answer " + AppResources.C019SetupExecute);
            TestApp.WaitFor(30000, "(C025)");
            FinishWizardWithoutWifi();

            // Bike 1 is the first bike, the one renamed on the older unit.
            var bike = Unit().CreateAllBikesConfig().CreateSelectedBike(1);
            Assert.Equal("OldBike", bike.Value.BikeName);
            // The kept bike-information value for bike 1 has three bytes before the name, so
            // skipping them leaves the UTF-8 name, 7 bytes for "OldBike".
            Assert.Equal("OldBike", Encoding.UTF8.GetString(BikeDevices.CycleComputer.Kept(CycleComputerBLEUUID.BikeInformation1UUID, 1).Skip(3).ToArray()));
        }

        [Fact]
        public void SearchFindsTheTyreSettingAndOpensItsPageScrolledToItOrSaysNothingMatches()
        {
            Menu();
            Do("tap " + AppResources.Search);
            // A query that matches nothing shows one row with the no-results text.
            Assert.Contains("- " + AppResources.C039DidntFindResults, Do("type searchBar zzzq"));
            var found = Do("type searchBar wheel");
            // Result rows read "- setting | page", here the wheel circumference under the cycle
            // computer settings.
            Assert.Contains("- " + AppResources.WheelCircumference + " | " + AppResources.C001CycleComputerSettings, found);
            Assert.DoesNotContain(AppResources.C039DidntFindResults, found);
            Assert.DoesNotContain("Dummy", found);

            Assert.Contains("(C002)", Do("tap " + AppResources.WheelCircumference));
            // The first ScrollView on the top page; a ScrollY above zero shows the page opened
            // scrolled down to the chosen row rather than at its top.
            var scroll = ((Element)Screen.Top()).Descendants().OfType<ScrollView>().First();
            Assert.True(scroll.ScrollY > 0);
            Root();
        }

        [Fact]
        public async System.Threading.Tasks.Task BikeChosenNamedAndItsTyreSetReachTheUnit()
        {
            Settings();
            Do("tap " + AppResources.C002BikeSelect);
            // Picks bike 2 as the current bike, so the name and tyre set after it apply to bike 2.
            Do("pick Select Bike 2");
            Do("tap " + AppResources.Update);
            Do("tap " + AppResources.C002BikeName);
            Do("type editText Road1");
            Do("tap " + AppResources.Update);
            Do("tap " + AppResources.WheelCircumference);
            // The first tyre choice, which the asserts below expect as a 1096 mm circumference.
            Do("pick Picker 1");
            // The settings page is kept before Root, because its bike row is checked after
            // leaving.
            var page = Do("tap " + AppResources.Update);
            Root();

            Assert.Contains("Bike 2 (Road1)", page);
            var bike = Unit().CreateCurrentBike();
            // The app's stored bike and the unit's copy must both hold bike 2, the name and 1096
            // mm.
            Assert.Equal((2, "Road1", 1096.0), (bike.BikeID, bike.Value.BikeName, bike.Value.TirePerimeter));
            var onUnit = await bike.ReadCharacteristicAsync();
            Assert.Equal((2, "Road1", 1096.0), (onUnit.BikeID, onUnit.BikeName, onUnit.TirePerimeter));
        }

        [Fact]
        public void BikeNameOutsideAsciiAndTyreOver3000mmAreRefused()
        {
            Settings();
            var before = Unit().CreateCurrentBike().Value.TirePerimeter;
            Do("tap " + AppResources.C002BikeName);
            // The name field drops characters outside ASCII, so the typed Japanese text never
            // appears in it.
            var name = Do("type editText ロード");
            Assert.DoesNotContain("ロード", name);
            Do("tap " + AppResources.Cancel);

            Do("tap " + AppResources.WheelCircumference);
            var tyre = Do("pick Picker 3");
            // The third tyre choice is outside the range, so the page shows the valid range of 1
            // to 3000.
            Assert.Contains(AppResources.RangeOfTheValidValues + Environment.NewLine + "1～3000", tyre);
            // While the value is out of range the Update button is not offered; the host answers
            // "nothing to tap".
            Assert.StartsWith("nothing to tap", Do("tap " + AppResources.Update));
            Do("tap " + AppResources.Cancel);
            Root();
            // Cancelling both edits must leave the stored tyre circumference as it was before the
            // test.
            Assert.Equal(before, Unit().CreateCurrentBike().Value.TirePerimeter);
        }

        [Fact]
        public async System.Threading.Tasks.Task TurnGuideSwitchedReachesTheUnit()
        {
            // The test works from either starting state: it reads the switch first and expects the
            // opposite afterwards.
            bool guide = Settings().Contains(AppResources.C002TurnGuide + "\nSwitchId: on");
            var page = Do("toggle " + AppResources.C002TurnGuide);
            Root();

            Assert.Contains(AppResources.C002TurnGuide + "\nSwitchId: " + (guide ? "off" : "on"), page);
            // Polls for up to 5 s, because the stored value changes only some time after the
            // switch flips.
            TestApp.Until(5000, () => Unit().CreateCourseConfig().Value.Navigation == !guide); // saved after the page flips
            var course = Unit().CreateCourseConfig();
            Assert.Equal((!guide, !guide), (course.Value.Navigation, (await course.ReadCharacteristicAsync()).Navigation));
        }

        [Fact]
        public void WizardAndNorthUpAreRefusedWhileTheUnitRecords()
        {
            Menu();
            BikeDevices.CycleComputer.IsRecording = true;
            try
            {
                Assert.Contains("alert: " + AppResources.LoggingWizard, Do("tap " + AppResources.C001SetupWizard));
                Assert.Contains("(C001)", Do("answer " + AppResources.OK));
                Do("tap " + AppResources.C001CycleComputerSettings);
                // While recording, toggling North Up shows the "cannot change while logging"
                // message instead of changing it.
                Assert.Contains(AppResources.CannotChangeInLogging, Do("toggle " + AppResources.NorthUp));
                Do("tap " + AppResources.OK);
                // The switch must still be off after the message, and the stored value below must
                // stay false.
                Assert.Contains(AppResources.NorthUp + "\nSwitchId: off", Phone.Show());
            }
            finally
            {
                BikeDevices.CycleComputer.IsRecording = false;
            }
            Root();
            Assert.False(Unit().CreateCourseConfig().Value.NorthUp);
        }

        /// <summary>A sensor added on the unit itself: ANT, [flags][bike][type][id u16][name].</summary>
        static void AddedOnUnit(int bike, byte type, ushort id) => BikeDevices.CycleComputer.ChangeOnUnit(CycleComputerBLEUUID.SensorAddUUID,
            new byte[] { 0, (byte)bike, type }.Concat(BitConverter.GetBytes(id)).Concat(Encoding.UTF8.GetBytes("#" + id)).ToArray());

        /// <summary>
        /// Sends only the bike and the sensor type, so it removes that bike's sensor of that type
        /// whatever its id.
        /// </summary>
        static void DeletedOnUnit(int bike, byte type) => BikeDevices.CycleComputer.ChangeOnUnit(CycleComputerBLEUUID.SensorDeleteUUID, new[] { (byte)bike, type });

        [Fact]
        public async System.Threading.Tasks.Task HeartRateStrapTheUnitFindsIsAddedToTheBike()
        {
            Settings();
            // Made before navigating, so its BikeID is still at hand in the finally block below.
            var sensors = Unit().CreateCurrentBike().CreateBikeSensors();
            Do("tap " + AppResources.Sensors);
            Do("tap " + AppResources.C040AddSensor);
            TestApp.WaitFor(10000, "#12345", "#23456", "PowerSensor_L00001", "PowerSensor_R00001");
            // Found together, all four start checked: the pedalling monitors and the light are unchecked.
            Do("tap PowerSensor_L00001");
            Do("tap PowerSensor_R00001");
            // The screen after the last uncheck, split into rows for the per-sensor checks below.
            var found = Do("tap #23456").Split('\n');
            var added = Do("tap " + AppResources.C023AddSensor);
            Root();
            try
            {
                // Unchecked rows start with "- [ ] |" and checked ones with "- [x] |"; each row
                // ends with the sensor's name.
                Assert.StartsWith("- [ ] |", found.Single(l => l.EndsWith("| #23456")));
                Assert.StartsWith("- [x] |", found.Single(l => l.EndsWith("| #12345")));
                Assert.Contains("(C040)", added);
                Assert.Contains("| #12345 | " + AppResources.Connected, added);
                Assert.DoesNotContain("PowerSensor", added);
                // Single also proves the strap is the bike's only stored sensor, so none of the
                // unchecked ones were added.
                Assert.Equal("12345", sensors.GetRegisteredSensorConfigables().Single().Value.DeviceID);
                Assert.Equal("12345", (await sensors.GetSensorConfigable(SENSOR_TYPE.HEARTRATE)).Value.DeviceID);
            }
            finally
            {
                // Removes the strap from the shared unit even when an assert has failed.
                DeletedOnUnit(sensors.BikeID, (byte)SENSOR_TYPE.HEARTRATE);
            }
        }

        [Fact]
        public void SensorNeedingAnotherAntChannelWhenAllAreTakenIsRefused()
        {
            Settings();
            int bike = Unit().CreateCurrentBike().BikeID;
            // Eight kinds of sensor on the bike take all eight channels; a cadence sensor comes near.
            var taken = new[] { SENSOR_TYPE.DI2, SENSOR_TYPE.SHIFTER, SENSOR_TYPE.POWER_METER, SENSOR_TYPE.SMART_TRAINER,
                SENSOR_TYPE.PMS_R, SENSOR_TYPE.PMS_L, SENSOR_TYPE.HEARTRATE, SENSOR_TYPE.SPEED };
            foreach (var type in taken)
                AddedOnUnit(bike, (byte)type, (ushort)(100 + type));
            // Advertised as a cadence sensor with id 97 (bytes 97, 0), which the list shows as
            // "#97".
            var cadence = new byte[] { 0, (byte)SENSOR_TYPE.CADENCE, 97, 0 };
            BikeDevices.CycleComputer.SensorsInRange.Add(cadence);
            try
            {
                Do("tap " + AppResources.Sensors);
                Do("tap " + AppResources.C040AddSensor);
                TestApp.WaitFor(10000, "#97");
                // Tapping the cadence sensor shows the no-free-channel message, because all eight
                // channels are taken.
                Assert.Contains(AppResources.NoFreeChannel, Do("tap #97"));
                Assert.Contains("(C023)", Do("tap " + AppResources.OK));
                // After OK the sensor is not selected, so the add button is not offered.
                Assert.StartsWith("nothing to tap", Do("tap " + AppResources.C023AddSensor));
            }
            finally
            {
                // Takes the cadence sensor out of range and deletes all eight sensors, returning
                // the shared unit to how it was.
                BikeDevices.CycleComputer.SensorsInRange.Remove(cadence);
                foreach (var type in taken)
                    DeletedOnUnit(bike, (byte)type);
                Root();
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task SensorRenamedSwitchedOffAndDeletedOnTheUnit()
        {
            Settings();
            var sensors = Unit().CreateCurrentBike().CreateBikeSensors();
            AddedOnUnit(sensors.BikeID, (byte)SENSOR_TYPE.HEARTRATE, 4242);
            Do("tap " + AppResources.Sensors);
            // The unit's addition reaches the list as the sensor named "#4242".
            TestApp.WaitFor(10000, "#4242"); // the unit's addition reaches the list a moment later
            Do("tap #4242");
            Do("tap " + AppResources.SensorName);
            Do("type editText HR-strap");
            Do("tap " + AppResources.Update);
            // Turns the sensor off, which the list then shows as disabled and OFF.
            Do("toggle " + AppResources.HeartRate);
            Do("back");
            // Rows read "| name | state | switch", so this row proves both the new name and the
            // switch-off.
            Assert.Contains("| HR-strap | " + AppResources.Disable + " | " + AppResources.OFF, TestApp.WaitFor(5000, "| HR-strap | " + AppResources.Disable + " | " + AppResources.OFF));
            var onUnit = (await sensors.GetSensorConfigable(SENSOR_TYPE.HEARTRATE)).Value;
            Assert.Equal(("HR-strap", false), (onUnit.Name, onUnit.Enable));
            Assert.Equal(("HR-strap", false), (sensors.GetRegisteredSensorConfigables().Single().Value.Name, sensors.GetRegisteredSensorConfigables().Single().Value.Enable));

            Do("tap HR-strap");
            Do("tap " + AppResources.C041DelectSensor);
            Assert.DoesNotContain("HR-strap", Do("answer " + AppResources.OK));
            Root();
            // After deletion the unit has no heart-rate sensor and the app stores none for the
            // bike.
            Assert.Null(await sensors.GetSensorConfigable(SENSOR_TYPE.HEARTRATE));
            Assert.Empty(sensors.GetRegisteredSensorConfigables());
        }

        [Fact]
        public async System.Threading.Tasks.Task BalanceAndVirtualPowerSetInToolsReachTheUnit()
        {
            Settings();
            var bike = Unit().CreateCurrentBike();
            bool virtualPower = bike.CreateVirtualPowerSetting().Value.IsEnableVirtualPower;
            Do("tap " + AppResources.C002Tool);
            Do("tap " + AppResources.LRBalance);
            // Choosing 48 on the left leaves 100 − 48 = 52 on the right, shown as "48 : 52".
            Do("pick Left/right 48");
            Assert.Contains(AppResources.LRBalance + "\n48 : 52", Do("tap " + AppResources.Update));
            Do("tap " + AppResources.C060Title);
            // Virtual power is flipped from the state read above, so the asserts expect its
            // opposite.
            Do("toggle " + AppResources.UseVirtualPower);
            Root();

            var tool = bike.CreateToolConfig();
            // Only the right share is stored: 52 in the app and on the unit.
            Assert.Equal((52, 52), (tool.Value.RightPedalBalance, (await tool.ReadCharacteristicAsync()).RightPedalBalance));
            var power = bike.CreateVirtualPowerSetting();
            Assert.Equal((!virtualPower, !virtualPower), (power.Value.IsEnableVirtualPower, (await power.ReadCharacteristicAsync()).IsEnableVirtualPower));
        }

        [Fact]
        public async System.Threading.Tasks.Task ChainringAndCassetteChosenInGearsReachTheUnit()
        {
            Settings();
            // The gears page must start with a 25 T top sprocket and an 11 T low one.
            Assert.Contains(AppResources.Top + "\n25\nT\n" + AppResources.Low + "\n11\nT", Do("tap " + AppResources.Gear));
            Do("tap " + AppResources.Outer);
            Do("pick Outer 50");
            Do("tap " + AppResources.Update);
            Do("tap " + AppResources.Inner);
            Do("pick Inner 34");
            Do("tap " + AppResources.Update);
            Do("tap " + AppResources.Top);
            // Raising the top sprocket from 25 to 28 replaces only the largest cog of the
            // cassette.
            Do("pick Top 28");
            var page = Do("tap " + AppResources.Update);
            Root();

            Assert.Contains("50 - 34 T", page);
            // The page lists the cassette from the largest cog down, while the stored SprocketGear
            // below lists it from 11 up, joined by commas.
            Assert.Contains("28-25-23-21-19-17-15-14-13-12-11 T", page);
            var bike = Unit().CreateCurrentBike();
            var rings = bike.CreateChainRingConfig();
            var onUnit = await rings.ReadCharacteristicAsync();
            Assert.Equal((50, 34, 50, 34), (rings.Value.ChainOuter, rings.Value.ChainInner, onUnit.ChainOuter, onUnit.ChainInner));
            var cassette = bike.CreateGearConfig();
            Assert.Equal("11,12,13,14,15,17,19,21,23,25,28", cassette.Value.SprocketGear);
            Assert.Equal(cassette.Value.SprocketGear, (await cassette.ReadCharacteristicAsync()).SprocketGear);
        }

        [Fact]
        public async System.Threading.Tasks.Task GpsBacklightAndClickSoundSetPerBikeReachTheUnit()
        {
            Settings();
            var bike = Unit().CreateCurrentBike();
            bool gps = bike.CreateGPSConfig().Value.Validation, click = bike.CreateSoundConfig().Value.ClickSound;
            // Each new value differs from the current one: brightness 7 unless it is already 7,
            // then 6; volume 2 unless it is already 2, then 1. The change is always visible.
            int brightness = bike.CreateDisplayConfig().Value.Brightness == 7 ? 6 : 7, volume = bike.CreateSoundConfig().Value.Volume == 2 ? 1 : 2;
            Do("tap " + AppResources.GPS);
            Do("toggle " + AppResources.GPS);
            Do("back");
            Do("tap " + AppResources.Display);
            // The slider row shows its value and its 0 to 10 range.
            Assert.Contains($"Slider: {brightness} (0-10)", Do($"slide \"{AppResources.BrightnessSetting}\" {brightness}"));
            Do("tap " + AppResources.BackLightTimer);
            // A 30-second backlight, stored and read back as SEC_30.
            Do("pick Backlight 30");
            Do("tap " + AppResources.Update);
            Do("back");
            Do("tap " + AppResources.Sound);
            Do("slide Slider " + volume);
            Do("toggle " + AppResources.AudibleSelection);
            Root();

            var gpsConfig = bike.CreateGPSConfig();
            Assert.Equal((!gps, !gps), (gpsConfig.Value.Validation, (await gpsConfig.ReadCharacteristicAsync()).Validation));
            var display = bike.CreateDisplayConfig();
            var shown = await display.ReadCharacteristicAsync();
            Assert.Equal((BACK_LIGHT_TIMER.SEC_30, BACK_LIGHT_TIMER.SEC_30, brightness, brightness), (display.Value.BackLightTimerEnum, shown.BackLightTimerEnum, display.Value.Brightness, shown.Brightness));
            var sound = bike.CreateSoundConfig();
            var heard = await sound.ReadCharacteristicAsync();
            Assert.Equal((!click, !click, volume, volume), (sound.Value.ClickSound, heard.ClickSound, sound.Value.Volume, heard.Volume));
        }

        /// <summary>In C043 the GPS-speed row dragged to the top sends the new speed priority to the unit.</summary>
        [Fact]
        public async System.Threading.Tasks.Task SpeedPriorityDraggedToTheTopReachesTheUnit()
        {
            Settings();
            var bike = Unit().CreateCurrentBike();
            var was = bike.CreateSpeedPriorityConfig().Value.SpeedPriority.ToArray();
            // The expected order moves GPS to the front and keeps the others in their order, so
            // [A, GPS, B] becomes [GPS, A, B].
            var order = was.Where(p => p != SPEED_PRIORITY.GPS).Prepend(SPEED_PRIORITY.GPS).ToArray();
            Do("tap " + AppResources.Tools);
            Do("tap " + AppResources.SpeedPriority);
            try
            {
                // Dragging the GPS-speed row to place 1 must show it as priority 1.
                Assert.Contains($"- {AppResources.Priority}1  {AppResources.GPSSpeed}\n", Do("drag " + AppResources.GPSSpeed + " 1"));
                Assert.Equal(order, (await bike.CreateSpeedPriorityConfig().ReadCharacteristicAsync()).SpeedPriority);
                Assert.Equal(order, bike.CreateSpeedPriorityConfig().Value.SpeedPriority);
                // Drags the row back to its old place, counted from 1, to restore the shared
                // unit's priority.
                Do($"drag {AppResources.GPSSpeed} {Array.IndexOf(was, SPEED_PRIORITY.GPS) + 1}");
            }
            finally { Root(); }
        }
    }
}
