using System;
using System.Linq;
using System.Threading.Tasks;
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Resource;
using PhoneHost;
using Plugin.BLE.StandIn;
using Xunit;

namespace DeviceApp.Tests
{
    /// <summary>
    /// The cycle computer's settings, data-field pages, WiFi, notifications, live partners
    /// and information, each run from the device list as a user runs it; the
    /// screen, the app's database (its own config classes) and the unit (read back through the app's
    /// Bluetooth code) must agree.
    /// </summary>
    public class CycleComputerSettingsTests
    {
        /// <summary>
        /// Reads the unit object from the app-wide Properties dictionary; the indexer throws if the
        /// entry is absent. Every test opens the unit's pages through Menu, Settings or
        /// OpenFirstNumericalField before it reads this.
        /// </summary>
        static CycleComputer Unit => (CycleComputer)Xamarin.Forms.Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer];

        /// <summary>Opens the paired unit's menu (C001), or a row of it.</summary>
        static string Menu(string row = null)
        {
            TestApp.PairedCycleComputer();
            // Tapping the device row opens the unit's menu (C001), and the returned text is that
            // screen.
            var menu = Phone.Do("tap P-000001");
            // With no row given, the menu screen itself is returned; otherwise it is the screen
            // that the tapped row opened.
            return row == null ? menu : Phone.Do("tap " + row);
        }

        /// <summary>Opens the unit's settings (C002), then each row given in turn.</summary>
        static string Settings(params string[] rows)
        {
            // Each tap returns the new screen, and only the last one is kept, so callers assert on
            // the page that the last row opened. With no rows given, this is C002 itself.
            var screen = Menu(AppResources.C001CycleComputerSettings);
            foreach (var row in rows)
                screen = Phone.Do("tap " + row);
            return screen;
        }

        /// <summary>Closes what the test opened: alerts, popups, pushed and modal pages, down to the device list.</summary>
        static void BackToDeviceList()
        {
            // The loop closes one layer per step and stops after 12 steps, so a screen that never
            // leads back to the device list cannot hang the test.
            for (int i = 0; i < 12; i++)
            {
                var screen = Phone.Show();
                // The title is the first line that starts with "# ". When there is none, the empty
                // string makes every title check false and the step falls through to "back".
                var title = screen.Split('\n').FirstOrDefault(l => l.StartsWith("# ")) ?? "";
                // Alerts come first and popups second. Cancel is chosen wherever the screen offers
                // it, so closing a leftover question or picker does not confirm it.
                if (screen.Contains("alert: "))
                    Phone.Do("answer " + (screen.Contains("[" + AppResources.Cancel + "]") ? AppResources.Cancel : AppResources.OK));
                else if (title.Contains("Popup"))
                    Phone.Do("tap " + (screen.Contains("[" + AppResources.Cancel + "]") ? AppResources.Cancel : AppResources.OK));
                else if (title.Contains("(G003)"))
                    return;
                else
                    Phone.Do(title.Contains("[" + AppResources.Close + "]") ? "tap " + AppResources.Close : "back");
            }
        }

        /// <summary>Waits (at most 5 s) until the check holds; returns whether it does.</summary>
        static async Task<bool> Within(Func<Task<bool>> check)
        {
            // Polls every 100 ms for up to 5 s. The check runs once more after the loop, so the
            // result reflects the latest state even when the deadline has passed. An exception
            // from the check is not caught and fails the test.
            var until = DateTime.UtcNow.AddSeconds(5);
            while (!await check() && DateTime.UtcNow < until)
                await Task.Delay(100);
            return await check();
        }

        /// <summary>Picks an item in the open picker popup, named by the last word of its title.</summary>
        static string Pick(string title, string item) => Phone.Do($"pick {title.Split(' ').Last()} {item}");

        /// <summary>What the app's database holds, once it holds the expected value (at most 5 s).</summary>
        static T Stored<T>(T expected, Func<T> read)
        {
            // Works like Within but synchronously. It returns the last value read even when it
            // never matched, so an Assert.Equal on the result reports what the database actually
            // holds rather than a bare false.
            var until = DateTime.UtcNow.AddSeconds(5);
            var value = read();
            // The static object.Equals compares tuples element by element. For example, (true,
            // 280) equals a freshly built (true, 280).
            while (!Equals(value, expected) && DateTime.UtcNow < until)
            {
                System.Threading.Thread.Sleep(100);
                value = read();
            }
            return value;
        }

        /// <summary>
        /// Reads the app's stored system config rather than the unit. The tests use it to choose
        /// kilometres or miles, and kilograms or pounds.
        /// </summary>
        static bool IsSI => Unit.CreateSystemConfig1().Value.UnitType == UNIT_TYPE.SI;

        /// <summary>
        /// The maximum power alert is switched on and given a new threshold on C049. The unit reads
        /// back that threshold, and the app's database holds both the switch and the value.
        /// </summary>
        [Fact]
        public async Task MaximumPowerAlertReachesTheUnit()
        {
            try
            {
                Assert.Contains("(C049)", Settings(AppResources.Alerts));
                // The switch is toggled only when it is off, so the alert always ends up enabled.
                // The stored tuple is later expected to start with true.
                if (!Unit.CreateTrainingAlertConfig().Value.MaxPowerValidation)
                    Phone.Do("toggle " + AppResources.MaxPowerAlert);
                // Chooses a value other than the current one: a current 280 becomes 290, and
                // anything else becomes 280.
                var watts = Unit.CreateTrainingAlertConfig().Value.MaxPower == 280 ? 290 : 280;
                Phone.Do("tap " + AppResources.Threshold);
                Pick(AppResources.Threshold, $"{watts} {AppResources.WattUnit}");
                Assert.Contains(watts.ToString(), Phone.Do("tap " + AppResources.Update));

                Assert.True(await Within(async () => (await Unit.CreateTrainingAlertConfig().ReadCharacteristicAsync()).MaxPower == watts));
                // The pattern "is var stored" always matches. It only names Value once so that
                // both fields come from the same read; the default branch is never taken.
                Assert.Equal((true, watts), Stored((true, watts), () => Unit.CreateTrainingAlertConfig().Value is var stored ? (stored.MaxPowerValidation, stored.MaxPower) : default));
            }
            finally { BackToDeviceList(); }
        }

        /// <summary>The minimum power alert is offered only below the maximum (C049ViewModel's pickers).</summary>
        [Fact]
        public void MinimumPowerAlertIsOfferedOnlyBelowTheMaximum()
        {
            try
            {
                Settings(AppResources.Alerts);
                // The config is read once before the toggles, so its flags describe the state at
                // the moment the page opened. The test sets the maximum alert off and the minimum
                // alert on.
                var alerts = Unit.CreateTrainingAlertConfig().Value;
                if (alerts.MaxPowerValidation)
                    Phone.Do("toggle " + AppResources.MaxPowerAlert);
                if (!alerts.MinPowerValidation)
                    Phone.Do("toggle " + AppResources.MinPowerAlert);
                Assert.Contains("(PickerPopup)", Phone.Do("tap " + AppResources.Threshold));
                // The maximum itself is refused by the minimum picker and the value one below it
                // is accepted. With a maximum of 280, for example, 280 is refused and 279 is
                // accepted.
                Assert.Contains("is not in", Pick(AppResources.Threshold, $"{alerts.MaxPower} {AppResources.WattUnit}"));
                Assert.DoesNotContain("is not in", Pick(AppResources.Threshold, $"{alerts.MaxPower - 1} {AppResources.WattUnit}"));
                // Cancel closes the picker without Update, so nothing is written to the unit.
                Phone.Do("tap " + AppResources.Cancel);
            }
            finally { BackToDeviceList(); }
        }

        /// <summary>
        /// The unit of measure changed on C020 reaches the unit and the app's stored config, and is
        /// also copied into the app-wide settings.
        /// </summary>
        [Fact]
        public async Task UnitsOfMeasureReachTheUnitAndTheAppSettings()
        {
            try
            {
                Assert.Contains("(C020)", Settings(AppResources.System, AppResources.C051DateTimeUnit));
                var before = Unit.CreateSystemConfig1().Value.UnitType;
                // The target is whichever of SI and NOT_SI is not current, as judged by the stored
                // config.
                var other = IsSI ? UNIT_TYPE.NOT_SI : UNIT_TYPE.SI;
                Phone.Do("tap " + AppResources.measurement_unit);
                Pick(AppResources.measurement_unit, other.ToText());
                Phone.Do("tap " + AppResources.Update);
                Assert.Contains(other.ToText(), TestApp.WaitFor(5000, "(C020)", other.ToText()));

                Assert.True(await Within(async () => (await Unit.CreateSystemConfig1().ReadCharacteristicAsync()).UnitType == other));
                Assert.Equal(other, Stored(other, () => Unit.CreateSystemConfig1().Value.UnitType));
                // The app-wide device-app config must follow the unit's setting, not only the
                // unit's own config.
                Assert.Equal(other, App.GetDeviceAppConfigAccessor().GetDeviceAppConfig().UnitType);
                // Restores the earlier unit on the screen so that later tests see the same system.
                // Only the screen is waited for here.
                Phone.Do("tap " + AppResources.measurement_unit);
                Pick(AppResources.measurement_unit, before.ToText());
                Phone.Do("tap " + AppResources.Update);
                TestApp.WaitFor(5000, "(C020)", before.ToText());
            }
            finally { BackToDeviceList(); }
        }

        /// <summary>The date format picked on C020, named by its own pattern, is the one the unit gets.</summary>
        [Fact]
        public async Task DateFormatReachesTheUnit()
        {
            try
            {
                Settings(AppResources.System, AppResources.C051DateTimeUnit);
                // DDMMYYYY switches to MMDDYYYY, and any other current type switches to DDMMYYYY.
                // The picker's items are labelled with the pattern string, not the enum name.
                var (other, pattern) = Unit.CreateSystemConfig3().Value.DateType == DATE_TYPE.DDMMYYYY ? (DATE_TYPE.MMDDYYYY, "MM/dd/yyyy") : (DATE_TYPE.DDMMYYYY, "dd/MM/yyyy");
                Phone.Do("tap " + AppResources.DateFormat);
                Pick(AppResources.DateFormat, pattern);
                Assert.Contains(pattern, Phone.Do("tap " + AppResources.Update));
                Assert.True(await Within(async () => (await Unit.CreateSystemConfig3().ReadCharacteristicAsync()).DateType == other));
            }
            finally { BackToDeviceList(); }
        }

        /// <summary>
        /// The auto-sleep time picked on C052 reaches the unit and the database, and a value
        /// outside the picker's range is refused.
        /// </summary>
        [Fact]
        public async Task AutoSleepTimeReachesTheUnit()
        {
            try
            {
                Assert.Contains("(C052)", Settings(AppResources.Device));
                // 10 minutes becomes 12, and anything else becomes 10, so the new value always
                // differs from the current one.
                var minutes = Unit.CreateDeviceConfig().Value.AutoSleepTime == 10 ? 12 : 10;
                Phone.Do("tap " + AppResources.AutoSleepTime);
                // Picking 60 minutes is refused and leaves the picker open, so the next pick sets
                // the real value in the same popup.
                Assert.Contains("is not in", Pick(AppResources.AutoSleepTime, $"60 {AppResources.Min}"));
                Pick(AppResources.AutoSleepTime, $"{minutes} {AppResources.Min}");
                Assert.Contains(minutes.ToString(), Phone.Do("tap " + AppResources.Update));

                Assert.True(await Within(async () => (await Unit.CreateDeviceConfig().ReadCharacteristicAsync()).AutoSleepTime == minutes));
                Assert.Equal(minutes, Stored(minutes, () => Unit.CreateDeviceConfig().Value.AutoSleepTime));
            }
            finally { BackToDeviceList(); }
        }

        /// <summary>
        /// Auto lap is switched on with a distance trigger of 5.0 in the display unit; the unit
        /// receives the distance in kilometres.
        /// </summary>
        [Fact]
        public async Task AutoLapByDistanceReachesTheUnit()
        {
            try
            {
                Assert.Contains("(C053)", Settings(AppResources.C002Log));
                // Auto lap is enabled first, so that the trigger and distance rows apply.
                if (!Unit.CreateLogConfig().Value.AutoLap)
                    Phone.Do("toggle " + AppResources.AutoLap);
                Phone.Do("tap " + AppResources.AutoLapTrigger);
                Pick(AppResources.AutoLapTrigger, AUTO_LAP_TYPE.DISTANCE.ToText());
                Phone.Do("tap " + AppResources.Update);
                var unit = IsSI ? AppResources.KilometerUnit : AppResources.MileUnit;
                Phone.Do("tap " + AppResources.AutoLapDistance);
                Pick(AppResources.AutoLapDistance, $"5.0 {unit}");
                Assert.Contains("5.0", Phone.Do("tap " + AppResources.Update));

                // The unit keeps kilometres. In miles, 5.0 mi is about 5 × 1.609 = 8.05 km, and
                // the tolerance of 0.1 covers rounding.
                double km = IsSI ? 5.0 : 8.05;
                Assert.True(await Within(async () => Math.Abs((await Unit.CreateLogConfig().ReadCharacteristicAsync()).IntervalDistance - km) < 0.1));
                Assert.Equal((true, AUTO_LAP_TYPE.DISTANCE), Stored((true, AUTO_LAP_TYPE.DISTANCE), () => (Unit.CreateLogConfig().Value.AutoLap, Unit.CreateLogConfig().Value.AutoLapType)));
                Assert.InRange(Unit.CreateLogConfig().Value.IntervalDistance, km - 0.1, km + 0.1);
            }
            finally { BackToDeviceList(); }
        }

        /// <summary>
        /// The cadence average on C055, the five-minute MMP on C057 and the live-segment alert on
        /// C056 each reach the unit and the database.
        /// </summary>
        [Fact]
        public async Task AveragesMmpAndLiveSegmentReachTheUnit()
        {
            try
            {
                Assert.Contains("(C055)", Settings(AppResources.C002Average));
                // Flips between averaging with and without zero values.
                var cadence = Unit.CreateAverageConfig().Value.AverageCadence == AVERAGE_TYPE.WITH_ZERO_VALUE ? AVERAGE_TYPE.WITHOUT_ZERO_VALUE : AVERAGE_TYPE.WITH_ZERO_VALUE;
                Phone.Do("tap " + AppResources.AverageCadence);
                Pick(AppResources.AverageCadence, cadence.ToText());
                Phone.Do("tap " + AppResources.Update);
                Assert.True(await Within(async () => (await Unit.CreateAverageConfig().ReadCharacteristicAsync()).AverageCadence == cadence));
                Assert.Equal(cadence, Stored(cadence, () => Unit.CreateAverageConfig().Value.AverageCadence));

                Phone.Do("back");
                // From C002, Rider opens C054 and MMP opens C057. The two screens are joined so
                // that a single Contains finds C057 in the second one.
                Assert.Contains("(C057)", Phone.Do("tap " + AppResources.Rider) + Phone.Do("tap " + AppResources.MMP));
                var watts = Unit.CreateMMPConfig().Value.MMPFiveMin == 275 ? 285 : 275;
                Phone.Do("tap " + AppResources.MMP5);
                Pick(AppResources.MMP5, $"{watts} {AppResources.WattUnit}");
                Phone.Do("tap " + AppResources.Update);
                Assert.True(await Within(async () => (await Unit.CreateMMPConfig().ReadCharacteristicAsync()).MMPFiveMin == watts));
                Assert.Equal(watts, Stored(watts, () => Unit.CreateMMPConfig().Value.MMPFiveMin));

                // Two backs lead from C057 through C054 to C002, where the LiveSegment row is
                // found.
                Phone.Do("back");
                Phone.Do("back");
                // The expected value is the negation of the stored one, because a single toggle
                // follows.
                var alert = !Unit.CreateLiveSegmentConfig().Value.Alert;
                Assert.Contains("(C056)", Phone.Do("tap " + AppResources.LiveSegment));
                Phone.Do("toggle " + AppResources.SegmentAlert);
                Assert.True(await Within(async () => (await Unit.CreateLiveSegmentConfig().ReadCharacteristicAsync()).Alert == alert));
                Assert.Equal(alert, Stored(alert, () => Unit.CreateLiveSegmentConfig().Value.Alert));
            }
            finally { BackToDeviceList(); }
        }

        /// <summary>The rider's weight, its decimal too, reaches the unit; outside 20-400 kg the picker refuses it.</summary>
        [Fact]
        public async Task RiderWeightReachesTheUnitAndOutOfRangeIsRefused()
        {
            try
            {
                Assert.Contains("(C054)", Settings(AppResources.Rider));
                // In pounds, the whole part is 143 and 2.20462 lb make one kilogram. The unit
                // keeps kilograms, so a read value is multiplied by perKg before it is compared.
                var (unit, whole, perKg) = IsSI ? (AppResources.KilogramUnit, 65, 1.0) : (AppResources.PoundUnit, 143, 2.20462);
                Phone.Do("tap " + AppResources.WeightTaijyu);
                // A value of 10 is below the valid range, and the picker shows the range message.
                var refused = Phone.Do($"pick {unit} 10");
                Assert.Contains(AppResources.RangeOfTheValidValues, refused);
                // Update on a refused value leaves the weight popup open instead of writing.
                Assert.Contains("(NumberPicker1Plus1)", Phone.Do("tap " + AppResources.Update));
                Phone.Do($"pick {unit} {whole}");
                // The second picker holds the decimal digit, so 5 gives .5.
                Assert.Contains("Picker#2: 5 v", Phone.Do("pick Picker#2 5"));
                Assert.Contains(whole + ".5", Phone.Do("tap " + AppResources.Update));

                // For example, 143.5 lb is stored as about 65.091 kg, and 65.091 × 2.20462 gives
                // 143.5. The tolerance of 0.06 absorbs the rounding of the stored kilograms.
                Assert.True(await Within(async () => Math.Abs((await Unit.CreateRiderConfig().ReadCharacteristicAsync()).Weight * perKg - whole - 0.5) < 0.06));
                // The int cast drops the .5. The added 0.01 keeps a product such as 64.9999 from
                // truncating to 64.
                Assert.Equal(whole, Stored(whole, () => (int)(Unit.CreateRiderConfig().Value.Weight * perKg + 0.01)));
            }
            finally { BackToDeviceList(); }
        }

        /// <summary>The rider's name reaches the unit and leaves the FTP's update time as it was.</summary>
        [Fact]
        public async Task RiderNameReachesTheUnitAndLeavesTheFtpDate()
        {
            try
            {
                Settings(AppResources.Rider);
                // The FTP date is captured before the edit and later compared with the app's
                // stored copy, not with a read from the unit.
                var ftpDate = Unit.CreateRiderConfig().Value.FTPLastUpdateDate;
                // Alternates between two names, so the new one always differs from the current
                // one.
                var name = Unit.CreateRiderConfig().Value.Name == "Rider Two" ? "Rider Three" : "Rider Two";
                Phone.Do("tap " + AppResources.Name);
                Phone.Do("type editText " + name);
                Assert.Contains(name, Phone.Do("tap " + AppResources.Update));
                Assert.True(await Within(async () => (await Unit.CreateRiderConfig().ReadCharacteristicAsync()).Name == name));
                Assert.Equal(ftpDate, Unit.CreateRiderConfig().Value.FTPLastUpdateDate);
            }
            finally { BackToDeviceList(); }
        }

        /// <summary>
        /// Toggling parameter sync on C050 reaches the unit and the database.
        /// </summary>
        [Fact]
        public async Task CloudSyncOptionReachesTheUnit()
        {
            try
            {
                Assert.Contains("(C050)", Settings(AppResources.SyvoTor));
                var sync = !Unit.CreateSyvoTorSyncConfig().Value.ParameterSync;
                Phone.Do("toggle " + AppResources.ParameterSync);
                Assert.True(await Within(async () => (await Unit.CreateSyvoTorSyncConfig().ReadCharacteristicAsync()).ParameterSync == sync));
                Assert.Equal(sync, Stored(sync, () => Unit.CreateSyvoTorSyncConfig().Value.ParameterSync));
            }
            finally { BackToDeviceList(); }
        }

        /// <summary>The page set and page chosen on C005, and the label theme, reach the unit.</summary>
        [Fact]
        public async Task PageSetPageAndThemeReachTheUnit()
        {
            try
            {
                Assert.Contains("(C005)", Menu(AppResources.C001DataFieldSettings));
                // Page set 1 switches to 2, and any other current number switches to 1.
                // PageSetName looks the set up by that number.
                var set = Unit.CretePageSetConfig().Value.CurrentPageSetNumber == 1 ? 2 : 1;
                var current = PageSetName(Unit.CretePageSetConfig().Value.CurrentPageSetNumber);
                TestApp.WaitFor(5000, current);
                // The row shows the current set's name, and tapping it opens the page-set picker
                // with its Update button.
                Phone.Do("tap " + current);
                TestApp.WaitFor(5000, "[" + AppResources.Update + "]");
                Pick(AppResources.C005ChangePageSetTitle, PageSetName(set));
                Assert.Contains(PageSetName(set), Phone.Do("tap " + AppResources.Update));
                // The screen marks the chosen page with an asterisk, here "*3".
                Assert.Contains("*3", Phone.Do("pick page 3"));

                Assert.True(await Within(async () => (await Unit.CretePageSetConfig().ReadCharacteristicAsync()) is var current
                    && (current.CurrentPageSetNumber, current.CurrentPageNumber) == (set, 3)));
                Assert.Equal((set, 3), Stored((set, 3), () => Unit.CretePageSetConfig().Value is var stored ? (stored.CurrentPageSetNumber, stored.CurrentPageNumber) : default));

                var theme = Unit.CreateSystemConfig2().Value.LabelPattern == LABEL_PATTERN.PATTERN1 ? LABEL_PATTERN.PATTERN2 : LABEL_PATTERN.PATTERN1;
                // PATTERN1 is shown as Simple and PATTERN2 as Traditional. The row carries the
                // current theme's name, so the test taps the opposite of the target: for a target
                // of PATTERN1, the current theme and therefore the tapped row is Traditional.
                var themeName = theme == LABEL_PATTERN.PATTERN1 ? AppResources.Simple : AppResources.Traditional;
                Phone.Do("tap " + (theme == LABEL_PATTERN.PATTERN1 ? AppResources.Traditional : AppResources.Simple));
                Pick(AppResources.Theme, themeName);
                Assert.Contains($"[{themeName}]", Phone.Do("tap " + AppResources.Update));
                Assert.True(await Within(async () => (await Unit.CreateSystemConfig2().ReadCharacteristicAsync()).LabelPattern == theme));
                Assert.Equal(theme, Stored(theme, () => Unit.CreateSystemConfig2().Value.LabelPattern));
            }
            finally { BackToDeviceList(); }
        }

        /// <summary>
        /// The list from GetPageSets is indexed directly by the page-set number that the tests use.
        /// </summary>
        static string PageSetName(int index) => Model.DataField.PageSetManager.GetPageSets(Unit.DeviceID)[index].PageSet.Name;

        /// <summary>The page-set file as the app keeps it and as the unit received it.</summary>
        static (string App, string Unit) PageSetFile(int index)
        {
            // The file name comes from the CYCLE_COMPUTER_PAGESET table. The app's copy sits under
            // the data-field directory in a folder named by DeviceID, and ReadAllBytes throws if
            // that file is missing.
            var name = Model.DataField.Define.CYCLE_COMPUTER_PAGESET[index] + ".xml";
            var kept = System.IO.File.ReadAllBytes(System.IO.Path.Combine(Model.DeviceAppPath.GetDataFieldDirectory(), Unit.DeviceID, name));
            var received = BikeDevices.CycleComputer.FileContent(name);
            // Both copies are decoded as UTF-8 so they can be compared as text. The unit's copy is
            // null until the unit has received the file.
            return (System.Text.Encoding.UTF8.GetString(kept), received == null ? null : System.Text.Encoding.UTF8.GetString(received));
        }

        /// <summary>Opens the first numerical field of page 1 of the current page set (C005 → C035 → C038).</summary>
        static (string Field, string Screen) OpenFirstNumericalField()
        {
            Menu(AppResources.C001DataFieldSettings);
            // Page 1 is selected first, so the custom data-field page opens on page 1.
            Phone.Do("pick page 1");
            var page = Phone.Do("tap " + AppResources.C005CustomDataField);
            Assert.Contains("(C035)", page);
            // The first line that starts with "[" and contains " | " is taken as the first field's
            // button, and its brackets are trimmed so it can be tapped.
            var field = page.Split('\n').First(l => l.StartsWith("[") && l.Contains(" | ")).Trim('[', ']');
            var screen = Phone.Do("tap " + field);
            // A field may first open a type chooser (C036); choosing Numerical leads on to C038.
            if (screen.Contains("(C036)"))
                screen = Phone.Do("tap " + AppResources.Numerical);
            Assert.Contains("(C038)", screen);
            return (field, screen);
        }

        /// <summary>A field chosen on C038 is saved in the page-set file, the file uploaded, then the current page written.</summary>
        [Fact]
        public async Task EditedFieldIsUploadedThenThePageWritten()
        {
            try
            {
                var (field, _) = OpenFirstNumericalField();
                var set = Unit.CretePageSetConfig().Value.CurrentPageSetNumber;
                // The choice flips with the field's current text: a cadence field becomes heart
                // rate, and any other field becomes cadence.
                var (choice, type) = field.Contains(AppResources.Cadence) ? (AppResources.Shinpakusu, "HEARTRATE") : (AppResources.Cadence, "CADENCE");
                Phone.Do("tap " + choice);
                Assert.Contains("(C035)", Phone.Do("tap data_field_check"));

                // First throws unless page 1 of the set holds a part with the chosen data type, so
                // this line also checks that the edit was saved in the app's page set.
                var part = Model.DataField.PageSetManager.GetPageSets(Unit.DeviceID)[set].PageSet.Pages[0].Parts
                    .First(p => p.PartsAttributeSets.Any(a => a.Name == "Ndatatype" && a.Value == type));
                // Waits until the unit's file mentions the type, and then requires the whole file
                // to match the app's copy.
                Assert.True(await Within(() => Task.FromResult(PageSetFile(set).Unit?.Contains(type) == true)));
                Assert.Equal(PageSetFile(set).App, PageSetFile(set).Unit);
                Assert.True(await Within(async () => (await Unit.CretePageSetConfig().ReadCharacteristicAsync()) is var current
                    && (current.CurrentPageSetNumber, current.CurrentPageNumber) == (set, 1)));
                // Expects the app's stored page update time to settle at DateTime.MinValue within
                // 5 s.
                Assert.Equal(DateTime.MinValue, Stored(DateTime.MinValue, () => Unit.CretePageSetConfig().Value.PageUpdateDateTime));
            }
            finally { BackToDeviceList(); }
        }

        /// <summary>
        /// A field by a sample page: C032's filter (C033) by a layout pattern (C034) offers only samples
        /// of that layout, and the one applied to a page reaches the unit in the page-set file.
        /// </summary>
        [Fact]
        public async Task SamplePageOfTheChosenLayoutReachesTheUnit()
        {
            try
            {
                Menu(AppResources.C001DataFieldSettings);
                Phone.Do("tap " + AppResources.C005SelectSamplePage);
                // The filter (C033) opens by itself on the first visit; later C032's filter button opens it.
                var screen = TestApp.WaitFor(5000, "(C033)");
                if (!screen.Contains("(C033)"))
                    Phone.Do("tap " + screen.Split('\n').Last(l => l.StartsWith("[")).Trim('[', ']'));
                Assert.Contains("(C034)", Phone.Do("tap " + AppResources.C033SelectLayoutPatternButton));
                Phone.Do("tap p2004_layout_");
                Phone.Do("tap data_field_check");
                var samples = Phone.Do("tap " + AppResources.C033ConfirmButton);
                Assert.Contains("(C032)", samples);
                // Picks, in SamplePages, the segment of the screen's second line that lies between
                // its first and second '/'.
                Phone.Do("pick SamplePages " + samples.Split('\n')[1].Split('/')[1]);
                // Page 2 of the pager is the second page, and it matches Pages[1] in the
                // zero-based list read below.
                Phone.Do("pick pagerView 2");
                Phone.Do("tap p0016_icon");

                var set = Unit.CretePageSetConfig().Value.CurrentPageSetNumber;
                var page = Model.DataField.PageSetManager.GetPageSets(Unit.DeviceID)[set].PageSet.Pages[1];
                // The layout patterns chosen in the filter are kept in the app's Properties. The
                // page's LayoutType is a string of the enum's integer value, hence the int cast
                // and ToString.
                var layouts = (System.Collections.Generic.List<Model.DataField.DATA_FIELD_LAYOUT>)Xamarin.Forms.Application.Current.Properties[PropertiesKey.SelectedSampleLayoutPattern];
                Assert.Contains(layouts, layout => ((int)layout).ToString() == page.LayoutType);
                // Joins every attribute value of every part in order, so two pages compare equal
                // only when their fields match one for one.
                static string Fields(Model.DataField.Page p) => string.Join(",", p.Parts.SelectMany(part => part.PartsAttributeSets.Select(a => a.Value)));
                Assert.Equal(Fields(Model.DataField.PageSetManager.GetSamplePages().First(sample => sample.LayoutType == page.LayoutType)), Fields(page));
                Assert.True(await Within(() => Task.FromResult(PageSetFile(set).App == PageSetFile(set).Unit)));
            }
            finally { BackToDeviceList(); }
        }

        /// <summary>C038 builds its numerical menu from the shipped table: the battery item holds one row per light (L1-L4).</summary>
        [Fact]
        public void NumericalMenuListsEachLightUnderBattery()
        {
            try
            {
                OpenFirstNumericalField();
                // Under Battery, the Light item lists one unchecked row per light, and the test
                // checks the first (L1) and the last (L4).
                Phone.Do("tap " + AppResources.Battery);
                var lights = Phone.Do("tap Light");
                Assert.Contains("- [ ] | L1", lights);
                Assert.Contains("- [ ] | L4", lights);
                // data_field_cancel leaves C038 without saving the field.
                Phone.Do("tap data_field_cancel");
            }
            finally { BackToDeviceList(); }
        }

        /// <summary>
        /// Joining a Wi-Fi network fails with a wrong password and succeeds with the right one.
        /// Switching Wi-Fi off is refused while the unit records, and deleting the network makes
        /// the unit forget it.
        /// </summary>
        [Fact]
        public async Task WifiJoinsWithItsPasswordIsRefusedWhileRecordingAndIsForgotten()
        {
            var unit = BikeDevices.CycleComputer;
            try
            {
                Settings(AppResources.WiFiSettings);
                Assert.Contains("- lab-ap", TestApp.WaitFor(8000, "(C026)", "- lab-ap"));
                Phone.Do("tap lab-ap");
                Phone.Do("type EntryInputPassword wrong-pass");
                Phone.Do("tap " + AppResources.Decision);
                Assert.Contains(AppResources.ConnectingWifiIsFailure, TestApp.WaitFor(5000, AppResources.ConnectingWifiIsFailure));
                Phone.Do("tap " + AppResources.OK);
                // After the failed attempt, the unit has joined no network.
                Assert.Null(unit.WifiJoined);

                Phone.Do("tap lab-ap");
                Phone.Do("type EntryInputPassword correct-horse");
                Phone.Do("tap " + AppResources.Decision);
                Assert.True(await Within(() => Task.FromResult(unit.WifiJoined == "lab-ap")));
                // The app's view of the access points must show the network as both connected and
                // registered.
                Assert.True(await Within(() => Task.FromResult(Unit.CreateWifiAccessPoints().GetWifiAccessPointConfigs()
                    .Any(a => a.Value.SSID == "lab-ap" && a.Value.IsConncted && a.Value.IsRegistered))));

                unit.IsRecording = true;
                Phone.Do("toggle " + AppResources.WiFi);
                Assert.Contains(AppResources.CannotChangeInLogging, TestApp.WaitFor(5000, AppResources.CannotChangeInLogging));
                Assert.True((await Unit.CreateWifiConfig().ReadCharacteristicAsync()).Validation);
                Assert.Equal("lab-ap", unit.WifiJoined);

                // Recording is cleared before the message is closed, so the later delete is not
                // refused as well.
                unit.IsRecording = false;
                Phone.Do("tap " + AppResources.OK);
                Phone.Do("tap " + AppResources.WiFiSettings);
                TestApp.WaitFor(8000, "(C026)", "lab-ap");
                Assert.Contains("actions: [" + AppResources.Delete + "]", Phone.Do("hold lab-ap"));
                Phone.Do("tap " + AppResources.Delete);
                // The long-press menu's Delete is then confirmed in an alert whose button is also
                // Delete.
                Phone.Do("answer " + AppResources.Delete);
                Assert.True(await Within(() => Task.FromResult(unit.WifiJoined == null && !unit.WifiSaved.ContainsKey("lab-ap"))));
            }
            finally
            {
                // Clears recording even when an assertion failed, so later tests do not find the
                // unit recording.
                unit.IsRecording = false;
                BackToDeviceList();
            }
        }

        /// <summary>
        /// The call category on C015 reaches the unit and the database, with notifications switched
        /// on first.
        /// </summary>
        [Fact]
        public async Task NotificationCategoryReachesTheUnit()
        {
            try
            {
                Assert.Contains("(C015)", Menu(AppResources.C001DeviceNotificationSettings));
                // Notifications are enabled first, and the unit must report both that switch and
                // the new category value.
                if (!Unit.CreateIncomingNotification().Value.Validation)
                    Phone.Do("toggle " + AppResources.C015DeviceNotify);
                var calls = !Unit.CreateIncomingNotification().Value.IncomingCall;
                Phone.Do("toggle " + AppResources.C015CategoryCall);
                Assert.True(await Within(async () => (await Unit.CreateIncomingNotification().ReadCharacteristicAsync()) is var read
                    && read.Validation && read.IncomingCall == calls));
                Assert.Equal(calls, Stored(calls, () => Unit.CreateIncomingNotification().Value.IncomingCall));
            }
            finally { BackToDeviceList(); }
        }

        /// <summary>A partner found in range is added to a channel, renumbered and deleted.</summary>
        [Fact]
        public async Task LivePartnerIsAddedRenumberedAndDeleted()
        {
            try
            {
                Assert.Contains("(C006)", Menu(AppResources.C001LivePartnerSettings));
                // The channel rows are grayed out (untappable) while C006 reads the unit's partners.
                for (var until = DateTime.UtcNow.AddSeconds(10); Phone.Do("tap " + AppResources.AddPartner).StartsWith("nothing to tap") && DateTime.UtcNow < until;)
                    Phone.Do("wait 200");
                Assert.Contains("- [ ] | #P-000002", TestApp.WaitFor(5000, "(C008)", "- [ ] | #P-000002"));
                // Adding with no partner selected brings up no alert.
                Assert.DoesNotContain("alert:", Phone.Do("tap " + AppResources.C008AddNewPartner));
                Phone.Do("tap P-000002");
                Phone.Do("tap " + AppResources.C008AddNewPartner);
                TestApp.WaitFor(5000, "alert: " + AppResources.C008AddNewPartnerComplete);
                // The completion alert is answered, and C006 must then list the partner; the two
                // screens are joined for one Contains.
                Assert.Contains("P-000002", Phone.Do("answer " + AppResources.OK) + TestApp.WaitFor(5000, "(C006)", "P-000002"));

                var partners = Unit.CreateLivePartners();
                // Single throws unless exactly one channel is enabled, so the unit must have held
                // no other enabled partner.
                var added = (await partners.GetLivePartnerConfigs()).Single(p => p.Value.Enable);
                Assert.Equal((2, "P-000002"), (added.Value.DeviceNumber, added.Value.Name));
                var channel = added.Value.ChannelID;

                Assert.Contains("(C007)", Phone.Do("tap P-000002"));
                // Partner number 2 becomes 1, and any other number becomes 2.
                var number = added.Value.PartnerNumber == 2 ? 1 : 2;
                Phone.Do("tap " + AppResources.C007ConnectingType);
                Pick(AppResources.C007ConnectingType, PARTNER_TYPE.PARTNER.ToText(number));
                Phone.Do("tap " + AppResources.Update);
                // The partner is read back by the channel it was added on, since renumbering keeps
                // the channel.
                Assert.True(await Within(async () => (await partners.GetLivePartnerConfig(channel)).Value.PartnerNumber == number));

                Phone.Do("tap " + AppResources.C007ButtonExplainPartner);
                // The explain-partner button leads to an alert whose Delete removes the partner,
                // and its channel then reads as disabled.
                Phone.Do("answer " + AppResources.Delete);
                Assert.True(await Within(async () => !(await partners.GetLivePartnerConfig(channel)).Value.Enable));
                Assert.Contains("(C006)", TestApp.WaitFor(5000, "(C006)"));
            }
            finally { BackToDeviceList(); }
        }

        [Fact]
        public void DeviceInformationShowsWhatTheUnitReports()
        {
            try
            {
                var info = Menu(AppResources.C001DeviceInformation);
                Assert.Contains("(C017)", info);
                Assert.Contains(BikeDevices.CycleComputer.Model, info);
                Assert.Contains("000001", info);
                Assert.Contains(BikeDevices.CycleComputer.SystemVersion, info);
                Assert.Equal(BikeDevices.CycleComputer.SystemVersion, Unit.Value.FirmwareVersion);
            }
            finally { BackToDeviceList(); }
        }
    }
}
