/*
 * Keeps a heartbeat exchange alive with one cycle computer. Once started, each HeartBeated event
 * from the BLE accessor is answered by sending a heartbeat to the same BleID.
 * IsHeartBeatObserverStarted guards start and stop, so this object attaches its handler at most
 * once.
 */
using System;
using System.Threading.Tasks;
using DeviceApp.Common;
using DeviceApp.Model.BLE.CycleComputer;

namespace DeviceApp.Model.CycleComputer.Config.Device
{
    public class HeartBeatNotification
    {
        public string BleID { get; set; }

        public bool IsHeartBeatObserverStarted { get; private set; }

        private ICycleComputerBLEAccessor bleAccessor = CycleComputerAccessor.GetBLEAccessor();

        public HeartBeatNotification(string bleId)
        {
            BleID = bleId;
        }

        public async Task StartHeartBeatObserver()
        {
            try
            {
                if (!IsHeartBeatObserverStarted)
                {
                    // The flag is set before the await, so overlapping starts are ignored. On
                    // failure the catch resets it and detaches the handler, so a retry can
                    // subscribe again.
                    IsHeartBeatObserverStarted = true;
                    bleAccessor.HeartBeated += BleAccessor_HeartBeated;
                    await bleAccessor.StartHeartBeatingNotificationAsync(BleID);
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                IsHeartBeatObserverStarted = false;
                bleAccessor.HeartBeated -= BleAccessor_HeartBeated;
            }
        }

        public async Task StopHeartBeatObserver()
        {
            try
            {
                if (IsHeartBeatObserverStarted)
                {
                    IsHeartBeatObserverStarted = false;
                    bleAccessor.HeartBeated -= BleAccessor_HeartBeated;
                    await bleAccessor.StopHeartBeatingNotificationAsync(BleID);
                }
            }
            catch (Exception e)
            {
                Logger.W(e.Message);
            }
        }

        /// <summary>
        /// This is async void because it is an event handler, so exceptions are caught here; the
        /// code raising the event cannot observe them.
        /// </summary>
        private async void BleAccessor_HeartBeated(object sender, EventArgs e)
        {
            try
            {
                await bleAccessor.SendHeartBeatingAsync(BleID);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
    }
}
