using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Resource;
using DeviceApp.View;
using DeviceApp.View.Popup;
using PhoneHost;
using Plugin.BLE;
using Plugin.BLE.StandIn;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace DeviceApp.Tests
{
    /// <summary>
    /// Issue 10: the device tab's jobs (J1-J5) and the background work on the devices (BG2, BG9,
    /// BG12, BG13, BG15), run through the start with the stand-in cycle computer and sensors.
    /// </summary>
    public class DevicePairingTests
    {
        const string Unit = "P-000001", Left = "PowerSensor_L00001", Right = "PowerSensor_R00001";

        static CycleComputerAccessor Units => App.GetCycleComputerAccessor();

        /// <summary>J2: G004 → G005 → the unit: it connects and syncs, and G003 lists it; a second tap while connecting does nothing.</summary>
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
                var row = list.TemplatedItems.Single();
                list.NotifyRowTapped(0, row);
                list.NotifyRowTapped(0, row);
            }).Wait();
            var screen = AnswerSetupQuestions();

            Assert.Contains($"- SGX-CA600 | ID {Unit} | Connected", screen);
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            var unit = Units.GetRegisteredCycleComputer(Unit);
            Assert.True(unit.Value.IsConnect && unit.Value.IsInitialized);
            Assert.Equal(BikeDevices.CycleComputer.SystemVersion, unit.Value.FirmwareVersion);
            Assert.True(BikeDevices.CycleComputer.IsInitialized);
        }

        /// <summary>J2, Bluetooth off: the search for a cycle computer ends in the app's alert.</summary>
        [Fact]
        public void SearchingWithBluetoothOffGivesTheAlert()
        {
            Home();
            var bluetooth = (StandInBluetoothLE)CrossBluetoothLE.Current;
            Phone.Do("tap " + AppResources.G003AddNewDevice);
            bluetooth.IsOn = false;
            try
            {
                Assert.Contains("alert: " + AppResources.BluetoothDisableMessage, Phone.Do("tap " + AppResources.SGX_CA600));
            }
            finally
            {
                bluetooth.IsOn = true;
            }
            Assert.DoesNotContain("alert:", Phone.Do("answer " + AppResources.OK));
            Phone.Do("back");
            Assert.Contains("(G003)", Phone.Do("tap " + AppResources.Close));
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
            var screen = Phone.Do("answer " + AppResources.Cancel);
            if (TestApp.WaitFor(2000, "alert: " + AppResources.C019SetupFinishedPopup).Contains("alert: "))
                screen = Phone.Do("answer " + AppResources.OK);
            return screen;
        }

        /// <summary>Deletes the cycle computer and its settings through C001, if it is registered.</summary>
        static void RemoveCycleComputer()
        {
            if (!Home().Contains(Unit))
                return;
            Phone.Do("tap " + Unit);
            TestApp.WaitFor(5000, "(C001)");
            Phone.Do("tap " + AppResources.C001DeleteDevice);
            Phone.Do("answer " + AppResources.OK);
            Phone.Do("answer " + AppResources.C001Delete);
            TestApp.WaitFor(5000, "(G003)");
        }

        static IEnumerable<Element> Descendants(Element element)
            => ((IElementController)element).LogicalChildren.SelectMany(Descendants).Prepend(element);
    }
}
