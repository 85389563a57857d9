/*
 * Backs the page that shows one partner entry, chosen by channel, of the cycle computer stored in
 * the application properties. OnAttachView subscribes to connection changes, loads the partner and
 * starts a timer that reloads it on the main thread. OnDetachView undoes all three, and the
 * isActive flag turns later timer ticks and dialog callbacks into no-ops. The partner object
 * loaded by Refresh is shared with the picker and delete commands, which change it and write it
 * back to the device. A disconnection shows one alert and then leaves the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using Xamarin.Auth;

using DeviceApp.View;
using DeviceApp.View.Popup;
using DeviceApp.Common;
using DeviceApp.Resource;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Partner;

namespace DeviceApp.ViewModel
{
    public class C007ViewModel : NotifyPropertyChangedBase
    {
        private string username;
        private string deviceStatusName;
        private string deviceNumber;
        private string partnerTypeName;
        private bool isPartner;

        public string UserName { get { return username; } private set { if(username != value) { username = value; OnPropertyChanged(nameof(UserName)); } } }
        public string DeviceStatusName { get { return deviceStatusName; } private set { if(deviceStatusName != value) { deviceStatusName = value; OnPropertyChanged(nameof(DeviceStatusName)); } } }
        public string DeviceNumber { get { return deviceNumber; } private set { if (deviceNumber != value) { deviceNumber = value; OnPropertyChanged(nameof(DeviceNumber)); } } }
        public string PartnerTypeName { get { return partnerTypeName; } private set { if (partnerTypeName != value) { partnerTypeName = value; OnPropertyChanged(nameof(PartnerTypeName)); } } }
        public bool IsPartner { get { return isPartner; } private set { if (isPartner != value) { isPartner = value; OnPropertyChanged(nameof(IsPartner)); } } }

        public int Channel { get; }

        public ICommand PartnerTypeCommand { get; }
        public ICommand DeleteCommand { get; }

        private DeviceApp.Model.CycleComputer.CycleComputer cycleComputer;
        private LivePartner partner;
        private readonly LivePartners partners;

        private readonly INavigation Navigation;
        private readonly IList<string> partnerTypeSelection;

        /// <summary>
        /// Holds the pending disconnection alert. While it is non-null no second alert is raised;
        /// OnAttachView sets it back to null.
        /// </summary>
        private Task DisconnectedAlert = null;


        public C007ViewModel(int channel, INavigation navigation)
        {
            // The page must be opened with a cycle computer stored under this key; otherwise the
            // cast gives null and the next line throws.
            cycleComputer = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer]
                as DeviceApp.Model.CycleComputer.CycleComputer;
            partners = cycleComputer.CreateLivePartners();

            Navigation = navigation;
            Channel = channel;

            // One display text per partner number, with index 0 holding number 1; if
            // PARTNER_NUMBER were 3, the list would hold the texts for 1, 2 and 3. The picker and
            // its callback index this list directly.
            partnerTypeSelection = Enumerable.Range(0, CacheDataProvider.Define.PARTNER_NUMBER).Select((n) => {
                return DeviceApp.Common.CacheDataDefineExtends.ToText(CacheDataProvider.PARTNER_TYPE.PARTNER, n + 1);
            }).ToList();

            PartnerTypeCommand = new Command(async () => { await PartnerType_Tapped(); });
            DeleteCommand = new Command(async () => { await Delete_Tapped(); });
        }


        private bool isActive = false;
        private System.Timers.Timer timer;

        /// <summary>
        /// Refresh is started before the timer, and its task is returned so the caller can await
        /// the first load.
        /// </summary>
        public Task OnAttachView()
        {
            this.isActive = true;
            this.cycleComputer.ChangeConnectionStateEvent += ChangeConnectionStateCycleComputer;
            var result = this.Refresh();
            this.StartTimer();

            this.DisconnectedAlert = null;

            return result;
        }

        public void OnDetachView()
        {
            this.isActive = false;
            this.cycleComputer.ChangeConnectionStateEvent -= ChangeConnectionStateCycleComputer;
            this.StopTimer();
        }

        /// <summary>
        /// Stops at the first failed check: inactive, not connected (alert, then leave), or entry
        /// not enabled (leave). Only a connected device with an enabled entry updates the bound
        /// properties, and each setter raises a change only when the value differs.
        /// </summary>
        private async Task Refresh()
        {
            if (!isActive)
            {
                return;
            }

            if (this.cycleComputer.GetConnectionStatus() != CacheDataProvider.DEVICE_STATUS.CONNECTED)
            {
                await this.ShowDisconnectedAlert();
                return;
            }

            // Replaces the shared partner object on each load, so the commands act on the most
            // recent read.
            this.partner = await this.partners.GetLivePartnerConfig(this.Channel);

            if(!this.partner.Value.Enable)
            {
                await NavigationU.SafePopAsync(this.Navigation, typeof(C007), null);
                return;
            }

            this.IsPartner = (this.partner.Value.Type == CacheDataProvider.PARTNER_TYPE.PARTNER);
            this.UserName = this.partner.Value.Name;
            this.DeviceStatusName = this.partner.Value.DeviceStatus.ToText();
            this.DeviceNumber = this.partner.Value.DeviceNumberText;
            this.PartnerTypeName = this.partner.Value.Type.ToText(this.partner.Value.PartnerNumber);
        }

        /// <summary>
        /// Creating the timer only when none exists keeps a repeated attach from adding a second
        /// timer and handler.
        /// </summary>
        private void StartTimer()
        {
            if (timer == null)
            {
                // The interval is in milliseconds, so 5000 gives a reload every five seconds.
                timer = new System.Timers.Timer(5000);
                timer.Elapsed += this.Timer_Elapsed;
                timer.Start();
            }
        }

        private void StopTimer()
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Elapsed -= this.Timer_Elapsed;
                timer.Dispose();
                timer = null;
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so Refresh, which sets bound
        /// properties and may navigate, is posted to the main thread.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () => {
                await this.Refresh();
            });
        }


        private async Task PartnerType_Tapped()
        {
            // PartnerNumber counts from 1 and the picker from 0, so partner number 2 preselects
            // index 1.
            var SelectedIndex = (this.partner.Value.PartnerNumber - 1);
            await ShowPickerPopupAsync(AppResources.C007ConnectingType, this.partnerTypeSelection, SelectedIndex, async (sender, arg) => {

                if (!isActive)
                {
                    return;
                }

                // Only a confirmed choice writes. Index 0 becomes PartnerNumber 1, the entry is
                // saved to the device, and the label is taken from the same list the picker
                // showed.
                if (arg.Update) {
                    this.partner.Value.PartnerNumber = arg.SelectedIndex + 1;
                    await this.partner.UpdateAsync();
                    this.PartnerTypeName = this.partnerTypeSelection[arg.SelectedIndex];
                }
            });
        }


        private async Task Delete_Tapped()
        {
            // The type text here is built without a partner number, unlike the label set in
            // Refresh.
            var message = string.Format(AppResources.C007DeletePopup, this.partner.Value.Type.ToText(), this.UserName);

            var result = await Application.Current.MainPage.DisplayAlert(string.Empty, message, AppResources.Delete, AppResources.Cancel);

            // The dialog can stay open after the page detaches; a confirmation that comes later is
            // ignored.
            if (!isActive)
            {
                return;
            }

            if (result)
            {
                // Runs under an activity indicator in this order: delete the entry, wait, switch
                // off the partner's BLE channel, then leave the page.
                await PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () => {

                    await this.partner.DeleteAsync();

                    // 反映されるまで数秒かかるので待つ。
                    await Task.Delay(1000);

                    // The channel is switched off only after the delete and the wait have
                    // finished.
                    await cycleComputer.CreateBLEChannelConfig().SetPartnerChannelAsync(this.partner.Value.ChannelID, false);

                    await NavigationU.SafePopAsync(this.Navigation, typeof(C007), null);
                });
            }
        }


        private void ChangeConnectionStateCycleComputer(object sender, DeviceApp.Model.CycleComputer.CycleComputerEventArgs e)
        {
            // Any state other than CONNECTED counts as a disconnection. The event may arrive off the
            // main thread, so the alert is posted to it.
            if (e.State != CacheDataProvider.DEVICE_STATUS.CONNECTED)
            {
                Device.BeginInvokeOnMainThread(async () => {
                    await this.ShowDisconnectedAlert();
                });
            }
        }


        /// <summary>
        /// A non-null DisconnectedAlert means an alert has already been raised since attach.
        /// Event-driven and refresh-driven calls therefore yield one alert, and the page is popped
        /// once the user dismisses it.
        /// </summary>
        private async Task ShowDisconnectedAlert()
        {
            if (this.DisconnectedAlert != null)
            {
                return;
            }

            this.DisconnectedAlert = Application.Current.MainPage.DisplayAlert("", AppResources.CycleComputerConnectionCut, AppResources.OK);

            await this.DisconnectedAlert;

            await NavigationU.SafePopAsync(this.Navigation, typeof(C007), null);
        }
    }
}
