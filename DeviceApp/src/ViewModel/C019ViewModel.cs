/*
 * Backs the C-019 list of other registered cycle computers whose settings can be copied to the
 * device being configured. The constructor builds BindingList once and skips the entry whose BleID
 * matches TargetCycleComputer. Tapping an entry either sends the user to a firmware update when
 * that entry's DB version is newer, or copies its settings and moves on to C025. The delete
 * command removes an entry from storage and from the list. OnDisappearing empties BindingList, and
 * nothing here refills it.
 */
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.System;
using static DeviceApp.Model.WizardManage;
using DeviceApp.Resource;
using DeviceApp.View;
using DeviceApp.View.Popup;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace DeviceApp.ViewModel
{
    // 項番[C-019]
    public class C019ViewModel
    {
        public INavigation Navigation { get; }
        public ObservableCollection<C019Data> BindingList { get; set; } = new ObservableCollection<C019Data>();
        public IList<CycleComputer> CycomList { get; set; } = new List<CycleComputer>();
        public System.Windows.Input.ICommand ListItemCommand { get; set; }
        public System.Windows.Input.ICommand DeleteCommand { get; set; }

        private CycleComputerAccessor accessor { get; }
        private CycleComputer cycleComputer { get; }

        public C019ViewModel(INavigation navigation)
        {
            this.Navigation = navigation;

            accessor = App.GetCycleComputerAccessor();
            
            cycleComputer = Xamarin.Forms.Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;

            // The configured device's date type formats the last connection date of every row.
            SystemConfig3 systemConfig3 = cycleComputer.CreateSystemConfig3();
 
            CycomList = accessor.GetRegisteredCycleComputerIncludeDeleted();

            if (CycomList.Count != 0) {
                foreach (CycleComputer item in CycomList) {
                    // TargetCycleComputer comes from the static WizardManage import, and its own
                    // entry is left out of the list.
                    if (!item.BleID.Equals(TargetCycleComputer.BleID))
                    {
                        // The stored time is wrapped in a DateTimeOffset and converted to local
                        // time before formatting.
                        string date = systemConfig3.Value.DateType.ToDateString(new DateTimeOffset(item.Value.LatestConnectionDateTime).LocalDateTime);
                        C019Data data = new C019Data(false) { Name = item.Value.Model, ID = item.DeviceID, Date = date};
                        data.UpdatedDate = AppResources.C019LastestUpdatedDate + Environment.NewLine + data.Date;
                        data.Computer = item;
                        BindingList.Add(data);
                    }
                }

                // Only on Android, and only when the registered list is not empty, one extra
                // C019Data(true) item is added after the device rows.
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                {
                    BindingList.Add(new C019Data(true));
                }
            }
            ListItemCommand = new Command<C019Data>(data => this.ListItem_Tapped(data));
            DeleteCommand = new Command<C019Data>(data => this.Delete_Tapped(data));
        }

        public void OnAppearing()
        {
        }

        public void OnDisappearing()
        {
            BindingList.Clear();
        }

        /// <summary>
        /// リスト行選択時
        /// </summary>
        private async void ListItem_Tapped(C019Data data)
        {
            // A DB version of 0 on the entry never blocks the copy. Example: entry 5 against
            // configured 4 asks for a firmware update and can open C016; entry 3 goes on to the
            // setup confirmation.
            if (data.Computer.Value.DBVersion != 0 && data.Computer.Value.DBVersion > this.cycleComputer.Value.DBVersion)
            {
                bool result = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", AppResources.C001FwUpdateRequired
                  , AppResources.OK, AppResources.Cancel);
                if (result)
                {
                    await NavigationU.SafePushModalAsync(this.Navigation, new C016(), true);
                }
                return;
            }

            bool setupConfirmed = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", string.Format(AppResources.C019SetupConfirmPopup, data.ID.ToString(), data.Date)
                , AppResources.C019SetupExecute, AppResources.Cancel);
            if (setupConfirmed)
            {
                ProcessingPopup processingPopup = new ProcessingPopup(AppResources.SettingPopup);

                try
                {
                    await PopupNavigation.Instance.PushAsync(processingPopup);

                    // A false result means the copy did not complete, and the failure message is
                    // shown.
                    bool complete = await this.cycleComputer.CopyFromAsync(data.Computer);
                    if (!complete)
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(string.Empty, AppResources.ProcessFailed, AppResources.OK);
                    }

                }
                catch (Exception e)
                {
                    Common.Logger.LogException(e);
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(string.Empty, AppResources.ProcessFailed, AppResources.OK);
                }
                finally
                {
                    // The popup is removed even when copying throws. A failure, returned or
                    // thrown, is shown, and the flow then continues to C025 as well.
                    await PopupNavigation.Instance.RemovePageAsync(processingPopup);
                }

                await NavigationU.SafePushAsync(this.Navigation, new C025(false), true);
            }
        }

        /// <summary>
        /// 削除選択時
        /// </summary>
        private async void Delete_Tapped(C019Data data)
        {
            bool result = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", string.Format(AppResources.C019DeleteConfirmPopup, data.ID.ToString(), data.Date)
                , AppResources.Delete, AppResources.Cancel);
            if (result)
            {
                // The storage delete is awaited before the entry leaves the list. The break is
                // needed because changing the collection inside the foreach would make the next
                // iteration throw.
                foreach (C019Data item in BindingList)
                {
                    if (data == item)
                    {
                        await accessor.DeleteCycleComputer(data.Computer, false);
                        BindingList.Remove(data);
                        break;
                    }
                }
            }
        }
    }
}
