using System;
using System.Threading;
using DeviceApp.Resource;
using PhoneHost;
using Plugin.BLE.StandIn;
using Xunit;

namespace DeviceApp.Tests
{
    /// <summary>
    /// The pedalling-monitor sensor jobs (issue 15: J36, J42-J47) from the start, on the stand-in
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
            Phone.Do("tap SGY-PM930");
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
        /// J36: the Live tab shows what the app computes from the pair's frames: the higher
        /// cadence, the power of each side (torque × cadence × 2π/60: 12 N·m at 60 rpm gives 75 W,
        /// 8 N·m at 55 rpm 46 W), their balance and each side's efficiency; when both sensors drop, the app searches for them, and
        /// stops searching once they are back.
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
    }
}
